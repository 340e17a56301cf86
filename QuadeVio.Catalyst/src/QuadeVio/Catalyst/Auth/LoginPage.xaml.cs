/*
 * Builds a LoginViewModel from services that mostly come from the Autofac container and makes it
 * the page's binding source. The view model's handlers are added each time the page appears and
 * removed when it disappears. After disappearing, the page drops its binding context; a later
 * OnAppearing binds the view model again.
 */
using Autofac;
using QuadeVio.Catalyst.ViewModels.Auth;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Utilities;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;

namespace QuadeVio.Catalyst.Auth
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        private LoginViewModel vm;

        public LoginPage(IContainer container, bool isAddingUser = false, bool fromLogOut = false, bool skipToStudentList = false)
        {
            InitializeComponent();
            // The main page and cookie service come from Xamarin's DependencyService, not the
            // container passed in.
            var mainPage = DependencyService.Get<IMainPage>();
            var identityService = container.Resolve<IIdentityService>();
            var authService = container.Resolve<IAuthService>();
            var authTokenService = container.Resolve<IAuthTokenService>();
            var internetConnectivityService = container.Resolve<IInternetConnectivity>();
            var cookieService = DependencyService.Get<ICookieService>();
            var analyticsService = container.Resolve<IAnalyticsService>();
            var authProvider = container.Resolve<IAuthProvider>();
            var synchronizationProvider = container.Resolve<ISynchronizationProvider>();

            vm = new LoginViewModel(identityService,
                                    authService,
                                    authProvider,
                                    mainPage,
                                    authTokenService,
                                    internetConnectivityService,
                                    cookieService,
                                    analyticsService,
                                    synchronizationProvider,
                                    isAddingUser,
                                    skipToStudentList);

            BindingContext = vm;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            BindingContext = vm;

            // Handlers are attached before the user-selection check runs.
            vm?.AddHandlers();
            vm?.ShouldNavigateToUserSelection();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // This pairs with AddHandlers in OnAppearing so the view model stops receiving events.
            vm?.RemoveHandlers();

            // Clearing the context detaches every XAML binding on this page.
            BindingContext = null;
        }
    }
}
