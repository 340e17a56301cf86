/*
 * Contract for fetching a user in an organization, given a token and a ticks value, returning a
 * bool.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public interface IUserClient
    {
        bool GetUserAsync(Guid organizationId, Guid userId, string token, long ticks);
    }
}
