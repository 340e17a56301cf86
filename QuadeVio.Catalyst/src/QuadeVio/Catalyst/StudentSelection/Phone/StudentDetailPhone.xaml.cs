/*
 * Phone page for one student's details. The constructor resolves services from the Autofac
 * container and DependencyService, then builds one ListStudentsViewModel for the given org, user,
 * student case and optional session group, and keeps it for the page's lifetime. Disappearing
 * cleans up the view model and detaches the binding context and content. Appearing reattaches them
 * only after such a detach, and registers the view model's handlers again. The fetch-trial tap
 * either runs the fetch command or briefly fades a confirmation label in and out.
 */
using System;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.IoC;
using QuadeVio.Catalyst.Shared;
using QuadeVio.Catalyst.ViewModels.StudentSelection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Autofac;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.StudentSelection.Tablet;


namespace QuadeVio.Catalyst.StudentSelection.Phone
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("StudentSelection/Phone/StudentDetailPhone.xaml")]
    public partial class StudentDetailPhone : ContentPage
    {
        private ListStudentsViewModel vm;
        private View pageContent;
        public StudentDetailPhone(Guid orgId, Guid userId, string studentCaseId, string sessionGroupId = null)
        {
            InitializeComponent();
            pageContent = Content;

            var mainPage = DependencyService.Get<IMainPage>();
            var container = DependencySingleton.Instance.Container;
            var unitOfWork = container.Resolve<IUnitOfWork>();
            var toastMessage = DependencyService.Get<IToastMessage>();
            var analyticsService = container.Resolve<IAnalyticsService>();

            var trialDataService = container.Resolve<ITrialDataService>();
            var programService = container.Resolve<IProgramService>();
            var authTokenService = container.Resolve<IAuthTokenService>();

            vm = new ListStudentsViewModel(mainPage, unitOfWork,
            toastMessage, analyticsService, trialDataService, programService, authTokenService, orgId, userId, studentCaseId, sessionGroupId);
            BindingContext = vm;
        }
        
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // On the first appearance, Content is still the tree from InitializeComponent, so this
            // block runs only after OnDisappearing has cleared it.
            if (Content == null)
            {
                Content = pageContent;
                BindingContext = vm;
                vm?.RegisterHandlers();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            vm?.CleanUp();
            BindingContext = null;
            Content = null;
        }

        private async void FetchTrialDataTapped(object sender, EventArgs e)
        {
            // This is an exact, case-sensitive comparison, so any other FetchTrialText takes the
            // else branch.
            if(vm.FetchTrialText.Equals("Fetch Trial Data"))
            {
                //Fetch trial data
                vm.FetchTrialDataCommand.Execute(null);
            }
            else
            {
                //Show trial data fetch text animation
                vm.TrialDataFetched = true;
                // The label fades in over 1500 ms and out over another 1500 ms, so
                // TrialDataFetched stays true for about three seconds.
                await TrialDataFetchedText.FadeTo(1, 1500);
                await TrialDataFetchedText.FadeTo(0, 1500);
                vm.TrialDataFetched = false;
            }
        }
    }
}
