/*
 * Contract for fetching security policies for a user in an organization, returning a bool.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public interface ISecurityPolicyClient
    {
        bool GetSecurityPolciesAsync(Guid organizationId, Guid userId, string token, long ticks);
    }
}
