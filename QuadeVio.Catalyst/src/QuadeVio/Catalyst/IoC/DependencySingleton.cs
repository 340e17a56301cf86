/*
 * Holds one Autofac container for the app and hands it out through a lazily created shared
 * instance. Register must run before Container is read, because the container field is static and
 * stays null until Register builds it. Register gathers Microsoft dependency-injection
 * registrations for HTTP clients and copies them into an Autofac builder. It then maps each
 * interface to one concrete type and builds the container.
 */
namespace QuadeVio.Catalyst.IoC
{
    using System.Net.Http;
    using Autofac;
    using Autofac.Extensions.DependencyInjection;
    using QuadeVio.Catalyst.Domain.Interfaces;
    using QuadeVio.Catalyst.Infrastructure.Clients;
    using QuadeVio.Catalyst.Infrastructure.Databases;
    using QuadeVio.Catalyst.Infrastructure.Repositories;
    using QuadeVio.Catalyst.Infrastructure.Services;
    using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
    using QuadeVio.Catalyst.Infrastructure.Utilities;
    using Microsoft.Extensions.DependencyInjection;

    public class DependencySingleton
    {
        private static DependencySingleton instance = null;

        /// <summary>
        /// Static, so every DependencySingleton object sees the same container, including any
        /// object made through the public constructor.
        /// </summary>
        private static IContainer container;

        public DependencySingleton()
        {
        }

        public static DependencySingleton Instance
        {
            get
            {
                // Creates the object on the first read; later reads return that same object.
                if (instance == null)
                {
                    instance = new DependencySingleton();
                }

                return instance;
            }
        }

        public IContainer Container
        {
            get
            {
                // Null until Register has run.
                return container;
            }
        }

        public void Register()
        {
            var services = new ServiceCollection();
            // Adds IHttpClientFactory to the service collection. It reaches Autofac only through
            // the Populate call below, so it must be added before that call.
            services.AddHttpClient();

            var builder = new ContainerBuilder();

            builder.Populate(services);

            // No lifetime is set here, so Autofac's default applies and each resolve builds a new
            // object.
            builder.RegisterType<StudentRepository>().As<IStudentRepository>();
            builder.RegisterType<DatabaseEncryption>().As<IDatabaseEncryption>();
            builder.RegisterType<IdentityService>().As<IIdentityService>();
            builder.RegisterType<UnitOfWork>().As<IUnitOfWork>();
            builder.RegisterType<InternetConnectivity>().As<IInternetConnectivity>();
            builder.RegisterType<AuthTokenService>().As<IAuthTokenService>();
            builder.RegisterType<RequestProvider>().As<IRequestProvider>();
            builder.RegisterType<OrganizationClient>().As<IOrganizationClient>();
            builder.RegisterType<UserClient>().As<IUserClient>();
            builder.RegisterType<SaveVideoService>().As<ISaveVideoService>();
            builder.RegisterType<SecurityPolicyClient>().As<ISecurityPolicyClient>();
            builder.RegisterType<AuthService>().As<IAuthService>();
            builder.RegisterType<AuthProvider>().As<IAuthProvider>();
            builder.RegisterType<RegistrationClient>().As<IRegistrationClient>();
            builder.RegisterType<OfflineDataService>().As<IOfflineDataService>();
            builder.RegisterType<AzureClient>().As<IAzureClient>();
            builder.RegisterType<FormResponseClient>().As<IFormResponseClient>();
            builder.RegisterType<FormResponseAnswerClient>().As<IFormResponseAnswerClient>();
            builder.RegisterType<DocumentDownloadService>().As<IDocumentDownloadService>();
            builder.RegisterType<SynchronizationProvider>().As<ISynchronizationProvider>();
            // Resolving ITrialDataService yields a TrialDataClient.
            builder.RegisterType<TrialDataClient>().As<ITrialDataService>();
            builder.RegisterType<AnalyticsService>().As<IAnalyticsService>();
            builder.RegisterType<ProgramService>().As<IProgramService>();
            builder.RegisterType<AzureTokenService>().As<IAzureTokenService>();
            builder.RegisterType<FormSecurityService>().As<IFormSecurityService>();
            builder.RegisterType<SyncTokenRefreshService>().As<ISyncTokenService>();
            builder.RegisterType<SupportedMobileVersionsClient>().As<ISupportedMobileVersionsClient>();
            // Each HttpClient request asks the factory for a new client. This relies on the
            // factory that Populate copied in.
            builder.Register(x => x.Resolve<IHttpClientFactory>().CreateClient()).As<HttpClient>();
            // Calling Register again replaces the stored container with a freshly built one.
            container = builder.Build();
        }
    }
}
