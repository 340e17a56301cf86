/*
 * Shows a tablet page whose view model lives only while the page is on screen. The constructor
 * resolves the unit of work and analytics service from the shared Autofac container, gets the
 * main-page service from Xamarin's DependencyService, and stores the organisation and user ids.
 * Each appearance restores the saved content and binds a new view model; each disappearance cleans
 * that view model up and detaches both binding and content.
 */
using Autofac;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.IoC;
using QuadeVio.Catalyst.ViewModels.StudentSelection;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.StudentSelection.Tablet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageStudentsTablet : ContentPage
    {
        private ManageStudentsViewModel vm;
        private View pageContent;

        private readonly IContainer container;
        private readonly IUnitOfWork unitOfWork;
        private readonly IMainPage mainPage;
        private readonly IAnalyticsService analyticsService;
        private Guid orgId;
        private Guid userId;

        public ManageStudentsTablet(Guid orgid, Guid userid)
        {
            InitializeComponent();
            // Saved so OnAppearing can put the XAML-built content back after OnDisappearing sets
            // Content to null.
            pageContent = Content;

            container = DependencySingleton.Instance.Container;
            unitOfWork = container.Resolve<IUnitOfWork>();
            mainPage = DependencyService.Get<IMainPage>(DependencyFetchTarget.GlobalInstance);
            analyticsService = container.Resolve<IAnalyticsService>();
            orgId = orgid;
            userId = userid;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // vm is null until the first OnAppearing, hence the null-conditional call.
            vm?.Cleanup();
            BindingContext = null;
            Content = null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Content = pageContent;
            // A new view model is built on every appearance rather than reusing the one cleaned up
            // on disappearing.
            vm = new ManageStudentsViewModel(mainPage, unitOfWork, analyticsService, orgId, userId);
            BindingContext = vm;
        }
    }
}
