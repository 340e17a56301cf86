/*
 * The phone PIN screen of the user chosen on PhoneManageUsers (MainPageImplementor.NavigateToPinScreen):
 * the user's name and location, the PIN dots and the keypad of PinScreenViewModel, which unlocks to
 * the student list. "Change User" goes back to the user list; the build number opens the build
 * information.
 */
using System;
using Autofac;
using QuadeVio.Catalyst.Auth.BuildInformation;
using QuadeVio.Catalyst.Infrastructure.Clients;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.IoC;
using QuadeVio.Catalyst.ViewModels.Auth;
using Serilog;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.Auth.Phone
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PinPhonePage : ContentPage
    {
        /// <summary>
        /// This is null after OnDisappearing until the next OnAppearing, and also when the
        /// constructor failed, which is why every use is null-conditional.
        /// </summary>
        PinScreenViewModel vm;
        readonly bool skipToStudentList;
        /// <summary>
        /// Captures the constructor arguments so that OnAppearing can rebuild an identical view
        /// model after OnDisappearing has dropped the previous one.
        /// </summary>
        readonly Func<PinScreenViewModel> createViewModel;

        public PinPhonePage(string firstName, string lastName, string location, string pin, string userId, bool skipToStudentList = false)
        {
            InitializeComponent();
            this.skipToStudentList = skipToStudentList;
            var container = DependencySingleton.Instance.Container;
            try
            {
                createViewModel = () => new PinScreenViewModel(container.Resolve<IOrganizationClient>(), container.Resolve<IAuthService>(), container.Resolve<IUnitOfWork>(),
                    DependencyService.Get<IMainPage>(), container.Resolve<IAuthTokenService>(), container.Resolve<IAnalyticsService>(),
                    container.Resolve<IRequestProvider>(), container.Resolve<IUserClient>(), container.Resolve<ISupportedMobileVersionsClient>(),
                    firstName, lastName, location, pin, userId, skipToStudentList);
                // If resolving or constructing throws here, the error is logged and vm stays null.
                // Because createViewModel is already assigned, OnAppearing then tries again.
                vm = createViewModel();
                BindingContext = vm;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error loading the PIN page");
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (vm == null)
            {
                vm = createViewModel?.Invoke();
                BindingContext = vm;
            }
            // This runs on every appearance, not only the first, so each return to the page with
            // the flag set asks the view model again.
            if (skipToStudentList)
            {
                vm?.ShouldSkipToStudentList();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The view model is cleaned up first, then the binding and the field are cleared, so
            // the next OnAppearing builds a fresh instance.
            vm?.CleanUp();
            BindingContext = null;
            vm = null;
        }

        void ChangeUser_Tapped(object sender, EventArgs e)
        {
            // Cleans up the view model before asking the main page to show the user list.
            vm?.CleanUp();
            DependencyService.Get<IMainPage>()?.NavigateToUserSelectionScreen(false);
        }

        async void BuildInformationTap_EventHandler(object sender, EventArgs e)
        {
            // Opened modally; the modal pops itself when Close is tapped.
            await Navigation.PushModalAsync(new BuildInformationModal());
        }
    }
}
