/*
 * Asynchronously checks registration and first login today, and unlocks with a PIN and unique
 * identifier, returning a PinLoginModel.
 */
using QuadeVio.Catalyst.Models;
using System.Threading.Tasks;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public interface IAuthService
    {
        Task<bool> IsRegistered();
        Task<bool> FirstTimeLoginToday();
        Task<PinLoginModel> Unlock(string pin, string uniqueIdentifier);
    }
}
