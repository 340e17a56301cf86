/*
 * Implements IOfflineDataService with empty bodies: SyncDataPoints completes immediately, and
 * AddOfflineData accepts any class type and does nothing.
 */
using System.Threading.Tasks;
namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public class OfflineDataService : IOfflineDataService
    {
        public OfflineDataService()
        {
        }

        public async Task SyncDataPoints()
        {
            await Task.CompletedTask;
        }

        public void AddOfflineData<T>() where T : class { }
    }
}
