/*
 * Asynchronously fetches supported mobile versions using an auth token.
 */
using System.Threading.Tasks;

namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    public interface ISupportedMobileVersionsClient
    {
        Task GetSupportedMobileVersions(string authToken);
    }
}
