using System;

namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    public interface IOrganizationClient
    {
        /// <summary>
        /// Gets the organizations asynchronous.
        /// </summary>
        /// <returns>The organizations asynchronous.</returns>
        /// <param name="organizationId">Organization identifier.</param>
        /// <param name="token">Token.</param>
        /// <param name="ticks">Ticks.</param>
        bool GetOrganizationsAsync(Guid organizationId, string token, long ticks);
    }
}
