/*
 * Exposes one asynchronous operation that syncs recorded data points.
 */
using System.Threading.Tasks;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public interface IOfflineDataService
    {
        Task SyncDataPoints();
    }
}
