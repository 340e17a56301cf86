/*
 * Hands out four API clients: user, organization, security policy and registration. Each is
 * created on first access from the injected request provider and token service, then cached in a
 * field for later calls.
 */
using QuadeVio.Catalyst.Infrastructure.Clients;
using QuadeVio.Catalyst.Infrastructure.Repositories;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public class AuthProvider : IAuthProvider
    {
        /// <summary>
        /// Passed to the policy, organization and registration clients. UserService builds its
        /// client with a new UnitOfWork instead.
        /// </summary>
        private IUnitOfWork unitOfWork;
        private IRequestProvider requestProvider;
        private IAuthTokenService authTokenService;
        private UserClient userService;
        private OrganizationClient organizationService;
        private SecurityPolicyClient policyService;
        private RegistrationClient registrationService;
        #region Constructor

        public AuthProvider(IUnitOfWork unitOfWork,
            IRequestProvider requestProvider,
            IAuthTokenService authTokenService)
        {
            this.unitOfWork = unitOfWork;
            this.requestProvider = requestProvider;
            this.authTokenService = authTokenService;
        }
        #endregion
        #region Public Properties

        public UserClient UserService
        {
            get
            {
                // The ?? creates the client only while the field is still null, and the assignment
                // expression returns the new instance, so every later call gets the same object.
                return this.userService ??
                   (this.userService = new UserClient(this.requestProvider, new UnitOfWork(), authTokenService));
            }
        }

        public SecurityPolicyClient PolicyService
        {
            get
            {
                return this.policyService ??
                   (this.policyService = new SecurityPolicyClient(this.requestProvider, this.unitOfWork, authTokenService));
            }
        }

        public OrganizationClient OrganizationService
        {
            get
            {
                return this.organizationService ??
                   (this.organizationService = new OrganizationClient(this.requestProvider, this.unitOfWork, authTokenService));
            }
        }

        public RegistrationClient RegistrationService
        {
            get
            {
                return this.registrationService ??
                   (this.registrationService = new RegistrationClient(this.requestProvider, this.unitOfWork, authTokenService));
            }
        }

        #endregion

    }
}
