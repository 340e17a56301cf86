/*
 * Shows a phone page for managing users. The constructor takes services from the shared Autofac
 * container and the global main page and builds one ManageUsersViewModel, which the page keeps for
 * its whole life. Each time the page appears, it binds that view model. Each time it disappears,
 * it unbinds it.
 */
using System;
using Autofac;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.IoC;
using QuadeVio.Catalyst.ViewModels.Auth.Users;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.Auth.Phone
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhoneManageUsers : ContentPage
    {
        public ManageUsersViewModel viewModel;
        public IContainer container;
        /// <summary>
        /// Kept so that OnAppearing can repeat the skip request, since the view model also receives
        /// it once at construction.
        /// </summary>
        bool skipToStudentList;
        public PhoneManageUsers(bool skipToStudentList = false)
        {
            InitializeComponent();
            container = DependencySingleton.Instance.Container;

            var mainPage = DependencyService.Get<IMainPage>(DependencyFetchTarget.GlobalInstance);
            var unitOfWork = container.Resolve<IUnitOfWork>();
            var authService = container.Resolve<IAuthService>();
            var authTokenService = container.Resolve<IAuthTokenService>();
            var analyticsService = container.Resolve<IAnalyticsService>();
            var requestProvider = container.Resolve<IRequestProvider>();

            this.skipToStudentList = skipToStudentList;
            viewModel = new ManageUsersViewModel(
                mainPage,
                unitOfWork,
                authService,
                authTokenService,
                analyticsService,
                requestProvider,
                null,
                null,
                skipToStudentList
                );
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Binding is set here, not in the constructor, so it comes back whenever the page
            // reappears after OnDisappearing cleared it.
            BindingContext = viewModel;
            if (skipToStudentList)
            {
                // Runs on every appearance while the flag is true, not just the first.
                viewModel?.ShouldSkipToStudentList();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (BindingContext != null)
            {
                // Detaches the view model while the page is hidden; the viewModel field still
                // holds it for the next OnAppearing.
                BindingContext = null;
            }
        }
    }
}
