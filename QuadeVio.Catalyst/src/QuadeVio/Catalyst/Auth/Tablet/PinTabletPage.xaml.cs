/*
 * Code-behind of the tablet PIN screen, which has a user list and a PIN keypad. It resolves its
 * services from the container and builds two view models: PinScreenViewModel as the page's binding
 * context and ManageUsersViewModel for userSelectionArea. Two of the PIN view model's methods are
 * handed to the list as callbacks, so the list can call back into it. Both view models are dropped
 * in OnDisappearing and rebuilt in OnAppearing.
 */
using System;
using Autofac;
using QuadeVio.Catalyst.Auth.BuildInformation;
using QuadeVio.Catalyst.IoC;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.ViewModels.Auth;
using QuadeVio.Catalyst.ViewModels.Auth.Users;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.Infrastructure.Clients;

namespace QuadeVio.Catalyst.Auth.Tablet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PinTabletPage : ContentPage
    {
        PinScreenViewModel vm;
        ManageUsersViewModel listVm;
        /// <summary>
        /// Nothing in this class sets or reads this property; the page binds to the vm field.
        /// </summary>
        public PinScreenViewModel PinScreenViewModel { get; set; }

        bool skipToStudentList;
        string userId;
        public PinTabletPage(
            string userId = null,
            bool skipToStudentList = false)
        {
            InitializeComponent();

            // Kept for the page's lifetime, so every rebuild in OnAppearing selects the same user
            // again and passes the same flag.
            this.userId = userId;
            this.skipToStudentList = skipToStudentList;
            CreateViewModels();
        }

        void CreateViewModels()
        {

            // These resolutions sit outside the try, so a failure here throws out of the
            // constructor or OnAppearing instead of being written to the console.
            var container = DependencySingleton.Instance.Container;
            var mainPage = DependencyService.Get<IMainPage>();
            var unitOfWork = container.Resolve<IUnitOfWork>();
            var authService = container.Resolve<IAuthService>();
            var authTokenService = container.Resolve<IAuthTokenService>();
            var analyticsService = container.Resolve<IAnalyticsService>();
            var requestProvider = container.Resolve<IRequestProvider>();
            var organizationClient = container.Resolve<IOrganizationClient>();
            var userService = container.Resolve<IUserClient>();
            var supportedMobileVersionsClient = container.Resolve<ISupportedMobileVersionsClient>();

            try
            {
                // The five empty strings are the first name, last name, location, PIN and user id,
                // so the PIN view model starts with no user.
                vm = new PinScreenViewModel(organizationClient, authService, unitOfWork, mainPage, authTokenService, analyticsService, requestProvider, userService, supportedMobileVersionsClient, "", "", "", "", "", skipToStudentList);
                // The list receives the PIN view model's SetCorrectPinForSelectedUser and
                // SetOpacityForRightSide as callbacks, so vm must be built first.
                listVm = new ManageUsersViewModel(mainPage, unitOfWork, authService, authTokenService, analyticsService, requestProvider, vm.SetCorrectPinForSelectedUser, vm.SetOpacityForRightSide, skipToStudentList);

                // The list area gets its own binding context, which the user cell's Remove link
                // reaches by the name userSelectionArea.
                userSelectionArea.BindingContext = listVm;

                if (!string.IsNullOrEmpty(userId))
                {
                    // On a return to this page with a user id, the list preselects that user.
                    listVm.SetSelectedUserOnReturn(userId);
                }

                BindingContext = vm;
            }
            catch (Exception ex)
            {
                // Errors are only written to the console. If the list view model throws, vm is
                // already set, so OnAppearing does not rebuild it until the next OnDisappearing
                // clears vm.
                Console.WriteLine(ex);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            vm?.CleanUp();
            // Both view models are released on every disappearance; OnAppearing recreates them
            // when vm is null.
            listVm?.RemoveConnectivity();

            if (userSelectionArea != null)
            {
                userSelectionArea.BindingContext = null;
            }

            BindingContext = null;
            vm = null;
            listVm = null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This is true only after OnDisappearing; on the first appearance the constructor's
            // view models are still set.
            if (vm == null)
            {
                CreateViewModels();
            }
            // This is checked on every appearance, so each return with the flag set asks the view
            // model again.
            if (skipToStudentList)
            {
                vm?.ShouldSkipToStudentList();
            }
        }

        async void BuildInformationTap_EventHandler(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new BuildInformationModal());
        }
    }
}
