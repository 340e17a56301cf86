/*
 * Builds the tablet sign-in page by taking the main-page and cookie services from
 * DependencyService and the other services from the Autofac container, then passing them, with the
 * two flags, into a LoginViewModel that becomes the binding context. Each time the page appears it
 * hooks up the view model's handlers and then asks whether to go to user selection. When the page
 * disappears it unhooks those handlers and clears the binding context.
 */
using QuadeVio.Catalyst.ViewModels.Auth;
using Autofac;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Utilities;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;

namespace QuadeVio.Catalyst.Auth.Tablet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginTabletPage : ContentPage
    {
        LoginViewModel vm;
        public LoginTabletPage(IContainer container, bool isAddingUser = false, bool skipToStudentList = false)
        {
            InitializeComponent();
            var mainPage = DependencyService.Get<IMainPage>();
            var cookieService = DependencyService.Get<ICookieService>();
            var identityService = container.Resolve<IIdentityService>();
            var authService = container.Resolve<IAuthService>();
            var authTokenService = container.Resolve<IAuthTokenService>();
            var networkService = container.Resolve<IInternetConnectivity>();
            var analyticsService = container.Resolve<IAnalyticsService>();
            var authProvider = container.Resolve<IAuthProvider>();
            var syncService = container.Resolve<ISynchronizationProvider>();

            vm = new LoginViewModel(identityService, authService, authProvider, mainPage, authTokenService, networkService, cookieService, analyticsService, syncService, isAddingUser, skipToStudentList);
            BindingContext = vm;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            BindingContext = vm;
            vm?.AddHandlers();
            // Runs after AddHandlers, so whatever that call registers is already in place.
            vm?.ShouldNavigateToUserSelection();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            vm?.RemoveHandlers();
            // The view model is kept so a later OnAppearing can rebind it and add its handlers again.
            BindingContext = null;
        }
    }
}
