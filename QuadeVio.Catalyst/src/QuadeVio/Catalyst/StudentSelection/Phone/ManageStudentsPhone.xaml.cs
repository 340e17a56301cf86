/*
 * Hosts the student management page. The constructor resolves the unit of work, analytics and
 * main-page services once and keeps the content built from XAML. Each appearance reattaches that
 * content and binds a new ManageStudentsViewModel built from the stored org and user ids. Each
 * disappearance cleans up the view model and detaches both the binding context and the content.
 */
namespace QuadeVio.Catalyst.StudentSelection.Phone {

    using Autofac;
    using QuadeVio.Catalyst.Infrastructure.Repositories;
    using QuadeVio.Catalyst.Infrastructure.Services;
    using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
    using QuadeVio.Catalyst.IoC;
    using QuadeVio.Catalyst.ViewModels.StudentSelection;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageStudentsPhone : ContentPage {

        private ManageStudentsViewModel vm;
        private View pageContent;

        private IContainer container;
        private IUnitOfWork unitOfWork;
        private IMainPage mainPage;
        private IAnalyticsService analyticsService;

        private System.Guid orgId;
        private System.Guid userId;

        public ManageStudentsPhone(System.Guid orgid, System.Guid userid) {
            InitializeComponent();
            // Kept so that OnAppearing can put the same tree back after OnDisappearing has set
            // Content to null.
            this.pageContent = this.Content;

            this.container = DependencySingleton.Instance.Container;
            this.unitOfWork = this.container.Resolve<IUnitOfWork>();
            this.mainPage = DependencyService.Get<IMainPage>();
            this.analyticsService = this.container.Resolve<IAnalyticsService>();

            this.orgId = orgid;
            this.userId = userid;
        }

        protected override void OnDisappearing() {
            base.OnDisappearing();
            // The null check covers the case where vm has not yet been created, since it is only
            // assigned in OnAppearing.
            this.vm?.Cleanup();
            this.BindingContext = null;
            this.Content = null;
        }

        protected override void OnAppearing() {
            base.OnAppearing();

            this.Content = this.pageContent;

            this.vm = new ManageStudentsViewModel(this.mainPage, this.unitOfWork, this.analyticsService, this.orgId, this.userId);
            this.BindingContext = this.vm;
        }
    }
}
