/*
 * Shows maintenance session settings on a phone. The constructor stores the group, organization,
 * case and therapist identifiers and gets the services once: from the Autofac container and from
 * Xamarin's DependencyService. Each appearance builds a fresh view model from them and binds it.
 * Each disappearance drops the view model and clears the binding.
 */
using System;
using Autofac;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.IoC;
using QuadeVio.Catalyst.ViewModels.SessionSettings;

namespace QuadeVio.Catalyst.SessionSettings.Phone
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MaintenanceSessionSettingsPhone : ContentPage
    {
        private readonly Guid orgId;
        private readonly Guid studentCaseId;
        private readonly Guid therapistId;
        private readonly string maintGroupId;

        private MaintenanceSettingsViewModel vm;

        private readonly IUnitOfWork unitOfWork;
        private readonly IAnalyticsService analyticsSerive;
        private readonly IMainPage mainPage;

        public MaintenanceSessionSettingsPhone(string maintGroupId, Guid orgId, Guid studentCaseId, Guid therapistId)
        {
            InitializeComponent();

            this.orgId = orgId;
            this.studentCaseId = studentCaseId;
            this.therapistId = therapistId;
            this.maintGroupId = maintGroupId;

            var container = DependencySingleton.Instance.Container;

            unitOfWork = container.Resolve<IUnitOfWork>();
            analyticsSerive = container.Resolve<IAnalyticsService>();
            mainPage = DependencyService.Get<IMainPage>();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The view model is rebuilt on every appearance, so no view-model state carries over
            // from an earlier visit.
            vm = new MaintenanceSettingsViewModel (unitOfWork, mainPage, analyticsSerive, maintGroupId, orgId, studentCaseId, therapistId);

            BindingContext = vm;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Clearing both the field and the binding lets this view model be released while the
            // page is hidden; OnAppearing builds a new one.
            vm = null;

            BindingContext = null;
        }
    }
}
