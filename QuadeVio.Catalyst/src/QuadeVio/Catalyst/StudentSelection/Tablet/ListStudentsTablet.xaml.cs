/*
 * Builds a ListStudentsViewModel from services taken from the Xamarin DependencyService and the
 * Autofac container, and binds the page to it. Disappearing calls CleanUp and clears both
 * BindingContext and Content. Appearing again restores the saved content, rebinds and calls
 * RegisterHandlers, so the view model's handlers follow the page's visibility.
 */
using System;
using Autofac;
using Serilog;
using Xamarin.Forms;
using QuadeVio.Catalyst.IoC;
using QuadeVio.Catalyst.ViewModels.StudentSelection;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using Xamarin.Forms.Xaml;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;

namespace QuadeVio.Catalyst.StudentSelection.Tablet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListStudentsTablet : ContentPage
    {
        private readonly ListStudentsViewModel vm;
        private View pageContent;
        private Guid orgId;
        private Guid userId;

        public ListStudentsTablet(Guid orgId, Guid userId, string studentcaseId = null, string sessionGroupId = null)
        {
            InitializeComponent();
            // Saved because OnDisappearing sets Content to null and OnAppearing puts this view
            // back.
            pageContent = Content;

            var mainPage = DependencyService.Get<IMainPage>();

            var container = DependencySingleton.Instance.Container;
            var unitOfWork = container.Resolve<IUnitOfWork>();
            var toastService = DependencyService.Get<IToastMessage>();
            var analitycsService = container.Resolve<IAnalyticsService>();
            var trialDataService = container.Resolve<ITrialDataService>();
            var programService = container.Resolve<IProgramService>();
            var authService = container.Resolve<IAuthTokenService>();

            vm = new ListStudentsViewModel(mainPage, unitOfWork, toastService, analitycsService, trialDataService, programService, authService, orgId,
                userId, studentcaseId, sessionGroupId);
            BindingContext = vm;
        }

        async void FetchTrialDataTapped(object sender, EventArgs e)
        {
            // Any other FetchTrialText value skips the command and only flashes the label: 1500 ms
            // fading in, then 1500 ms fading out, with TrialDataFetched true for those three
            // seconds.
            if (vm.FetchTrialText.Equals("Fetch Trial Data"))
            {
                vm.FetchTrialDataCommand.Execute(null);
            }
            else
            {
                vm.TrialDataFetched = true;
                await TrialDataFetchedText.FadeTo(1, 1500);
                await TrialDataFetchedText.FadeTo(0, 1500);
                vm.TrialDataFetched = false;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Content is null only after OnDisappearing, so the first appearance skips this block
            // because the constructor has already bound the view model.
            if (Content == null)
            {
                Content = pageContent;
                BindingContext = vm;
                vm?.RegisterHandlers();
            }
        }

        protected override void OnDisappearing()
        {
            // if view disappear for some reason, clean up the view model
            base.OnDisappearing();
            vm?.CleanUp();
            BindingContext = null;
            Content = null;
        }
    }
}
