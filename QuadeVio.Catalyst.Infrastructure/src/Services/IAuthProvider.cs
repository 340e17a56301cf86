/*
 * Bundles the organization, user, registration and policy clients; the properties are named
 * Service but typed as the concrete Client classes.
 */
using QuadeVio.Catalyst.Infrastructure.Clients;
using QuadeVio.Catalyst.Infrastructure.Services;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public interface IAuthProvider
    {
        OrganizationClient OrganizationService { get; }
        UserClient UserService { get; }
        RegistrationClient RegistrationService { get; }
        SecurityPolicyClient PolicyService { get; }
    }
}
