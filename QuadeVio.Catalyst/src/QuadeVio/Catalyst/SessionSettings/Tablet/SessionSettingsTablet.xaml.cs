/*
 * Hosts the session settings on tablets in the same way as the phone page. The constructor
 * resolves IUnitOfWork and IAnalyticsService from the Autofac container and IMainPage from
 * DependencyService. It then builds one SessionSettingsViewModel for the given organization,
 * student case, therapist, session group and kind. That view model and the XAML content are
 * attached in OnAppearing and released in OnDisappearing.
 */
using System;
using QuadeVio.Catalyst.IoC;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.ViewModels.SessionSettings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.Enums;
using Autofac;

namespace QuadeVio.Catalyst.SessionSettings.Tablet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SessionSettingsTablet : ContentPage
    {
        SessionSettingsViewModel vm;
        View pageContent;

        public SessionSettingsTablet(Guid orgId, Guid studentCaseId, Guid therapistId, string sessionGroupId, SessionKind sessionKind)
        {
            InitializeComponent();
            // Must follow InitializeComponent, because that call creates the content this field
            // keeps for OnAppearing.
            pageContent = Content;

            var container = DependencySingleton.Instance.Container;

            IUnitOfWork unitOfWork = container.Resolve<IUnitOfWork>();
            IMainPage mainPage = DependencyService.Get<IMainPage>();
            IAnalyticsService analyticsService = container.Resolve<IAnalyticsService>();
            vm = new SessionSettingsViewModel(unitOfWork, mainPage, analyticsService, orgId, studentCaseId, therapistId, sessionGroupId, sessionKind);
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

            // Both are set again from vm and pageContent on the next OnAppearing, so the same view
            // model survives a round trip.
            BindingContext = null;
            Content = null;
        }
    }
}
