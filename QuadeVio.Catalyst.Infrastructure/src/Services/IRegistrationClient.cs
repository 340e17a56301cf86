using System;
using System.Threading.Tasks;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public interface IRegistrationClient
    {
        /// <summary>
        /// Saves the user registration asynchronously.
        /// </summary>
        /// <returns>The user registration asynchronous.</returns>
        /// <param name="organizationId">Organization id.</param>
        /// <param name="userId">User id.</param>
        /// <param name="currentVersion">Current version.</param>
        Task<bool> SaveUserRegistrationAsync(Guid organizationId, Guid userId, int currentVersion);

        /// <summary>
        /// Registers the new device asynchronous.
        /// </summary>
        /// <returns>The new device asynchronous.</returns>
        /// <param name="organizationId">Organization id.</param>
        /// <param name="deviceId">Device id.</param>
        /// <param name="name">Name.</param>
        /// <param name="userId">User id.</param>
        Task<bool> RegisterNewDeviceAsync(Guid organizationId, string deviceId, string name, Guid userId);
    }
}
