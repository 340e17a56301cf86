/*
 * Contract for refreshing the sync token; the optional argument names the page reported to
 * analytics and defaults to "Synchronization Service".
 */
using System.Threading.Tasks;

namespace QuadeVio.Catalyst.Infrastructure.Services.Interfaces
{
    public interface ISyncTokenService
    {
        Task Refresh(string pageNameAnalytics = "Synchronization Service");
    }
}
