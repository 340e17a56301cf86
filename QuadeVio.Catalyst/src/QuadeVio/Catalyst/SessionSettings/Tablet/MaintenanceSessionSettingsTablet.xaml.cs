/*
 * Tablet page for maintenance session settings. The constructor keeps the group and ID values and
 * resolves shared services. Each time the page appears it builds a new
 * MaintenanceSettingsViewModel and binds it, and it drops that view model when the page
 * disappears.
 */
using Autofac;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.IoC;
using QuadeVio.Catalyst.ViewModels.SessionSettings;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.SessionSettings.Tablet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MaintenanceSessionSettingsTablet : ContentPage
    {
        /// <summary>
        /// These values stay unused until OnAppearing passes them to the view model.
        /// </summary>
        Guid orgId, studentCaseId, therapistId;
        string maintGroupId;
        MaintenanceSettingsViewModel vm;
        IUnitOfWork unitOfWork;
        IAnalyticsService analyticsSerive;
        IMainPage mainPage;
        public MaintenanceSessionSettingsTablet(string maintGroupId, Guid orgId, Guid studentCaseId, Guid therapistId)
        {
            InitializeComponent();
            this.orgId = orgId;
            this.studentCaseId = studentCaseId;
            this.therapistId = therapistId;
            this.maintGroupId = maintGroupId;
            // The unit of work and analytics service come from the Autofac container, while
            // IMainPage comes from the Xamarin DependencyService, so both must be registered
            // before the page is constructed.
            var container = DependencySingleton.Instance.Container;
            unitOfWork = container.Resolve<IUnitOfWork>();
            analyticsSerive = container.Resolve<IAnalyticsService>();
            mainPage = DependencyService.Get<IMainPage>();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The view model is rebuilt on every appearance, so its state is not carried over
            // between showings.
            vm = new MaintenanceSettingsViewModel(unitOfWork, mainPage, analyticsSerive, maintGroupId, orgId, studentCaseId, therapistId);
            BindingContext = vm;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            vm = null;
            // Clearing BindingContext detaches the bindings until the next OnAppearing binds a new
            // view model.
            BindingContext = null;
        }
    }
}
