/*
 * Contract for downloading a Document from blob storage with a SAS string, returning a bool.
 */
using QuadeVio.Catalyst.RealmDomain;
using System.Threading.Tasks;

namespace QuadeVio.Catalyst.Infrastructure.V1.Bootstrap
{
    public interface IAzureBlobStorage
    {
        Task<bool> DownloadDocument(Document doc, string SAS);
    }
}
