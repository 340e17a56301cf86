/*
 * Phone page that lists students for one organization and user. The constructor loads the XAML,
 * builds a ListStudentsViewModel from platform and container services, and binds the page to it.
 * OnDisappearing then detaches the view model and the content, and OnAppearing reattaches the same
 * instances, so both are created once per page.
 */
using Autofac;
using QuadeVio.Catalyst.Core;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.ViewModels.StudentSelection;
using QuadeVio.Catalyst.IoC;

namespace QuadeVio.Catalyst.StudentSelection.Phone
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListStudentsPhone : ContentPage
    {
        ListStudentsViewModel vm;
        View pageContent;

        public ListStudentsPhone(Guid orgId, Guid userId)
        {
            this.InitializeComponent();
            // Kept because OnDisappearing sets Content to null, and OnAppearing restores the
            // layout from this field.
            pageContent = Content;

            // IMainPage and IToastMessage come from DependencyService and the rest from the
            // Autofac container. If a service is not registered in the container, Resolve throws
            // and the page is not constructed.
            var mainPage = DependencyService.Get<IMainPage>();
            var container = DependencySingleton.Instance.Container;
            var unitOfWork = container.Resolve<IUnitOfWork>();
            var toast = DependencyService.Get<IToastMessage>();
            var analytics = container.Resolve<IAnalyticsService>();
            var dataService = container.Resolve<ITrialDataService>();
            var programService = container.Resolve<IProgramService>();
            var tokenService = container.Resolve<IAuthTokenService>();

            vm = new ListStudentsViewModel(mainPage, unitOfWork, toast, analytics, dataService, programService, tokenService, orgId, userId, null, null);
            BindingContext = vm;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Content = pageContent;
            BindingContext = vm;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            BindingContext = null;
            Content = null;
        }
    }
}
