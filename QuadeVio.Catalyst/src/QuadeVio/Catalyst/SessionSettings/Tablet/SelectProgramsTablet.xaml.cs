/*
 * Builds the program-selection page by resolving services from the shared Autofac container and
 * the Xamarin DependencyService, then handing them with the session identifiers to a view model
 * that the page binds to.
 */
using System;
using Autofac;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.IoC;
using QuadeVio.Catalyst.ViewModels;
using QuadeVio.Catalyst.ViewModels.SessionSettings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.SessionSettings.Tablet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectProgramsTablet : ContentPage
    {
        public SelectProgramsTablet(Guid orgId, Guid userId, string sessionGroupID, SessionKind kind)
        {
            InitializeComponent();
            pageContent = Content;
            container = DependencySingleton.Instance.Container;
            var mainPage = DependencyService.Get<IMainPage>();
            var unitOfWork = container.Resolve<IUnitOfWork>();
            var programService = container.Resolve<IProgramService>();
            // The view model receives the org, user, session group and kind along with the
            // services, so it decides which programs are listed.
            viewModel = new SelectProgramViewModel(mainPage, unitOfWork, orgId, userId, sessionGroupID, kind, programService);
            // XAML bindings such as Programs, IsErrorValidationVisibile and
            // ExitSelectProgramCommand resolve against this view model.
            BindingContext = viewModel;
        }
        public SelectProgramViewModel viewModel;
        public IContainer container; 
        View pageContent;
        /// <summary>
        /// On disappearing.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Content is only built by InitializeComponent in the constructor, so OnAppearing puts
            // that content back if this instance is displayed again.
            BindingContext = null;
            Content = null;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Content = pageContent;
            BindingContext = viewModel;
        }
    }
}
