/*
 * Hosts the session settings on phones and builds their SessionSettingsViewModel once, in the
 * constructor. The view model gets the container's unit of work and analytics service and the
 * platform's IMainPage. The view model and the XAML-built content are kept in fields and attached
 * only while the page is on screen. OnAppearing restores both and OnDisappearing detaches them, so
 * leaving and returning reuses the same view model.
 */
using System;

using Autofac;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using QuadeVio.Catalyst.IoC;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.CustomControls;
using QuadeVio.Catalyst.ViewModels.SessionSettings;

namespace QuadeVio.Catalyst.SessionSettings.Phone
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SessionSettingsPhone : ContentPage
    {
        SessionSettingsViewModel vm;
        View pageContent;

        public SessionSettingsPhone(Guid orgId, Guid studentCaseId, Guid therapistId, string sessionGroupId, SessionKind sessionKind)
        {
            InitializeComponent();
            // Captured right after InitializeComponent, because OnDisappearing sets Content to
            // null and OnAppearing needs this view to put back.
            pageContent = Content;

            var container = DependencySingleton.Instance.Container;

            var unitOfWork = container.Resolve<IUnitOfWork>();
            var mainPage = DependencyService.Get<IMainPage>();
            var analisticsService = container.Resolve<IAnalyticsService>();

            vm = new SessionSettingsViewModel(unitOfWork, mainPage, analisticsService, orgId, studentCaseId, therapistId, sessionGroupId, sessionKind);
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
