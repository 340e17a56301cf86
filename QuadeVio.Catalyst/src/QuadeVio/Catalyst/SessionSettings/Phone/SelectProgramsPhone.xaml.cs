/*
 * Builds a program-selection page for phones by pulling a unit of work and program service from
 * the shared Autofac container and the global main page from DependencyService, then passing them
 * to SelectProgramViewModel. The page detaches its view and bindings when it disappears and
 * restores both when it appears again.
 */
using Autofac;

using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.ViewModels.SessionSettings;

using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.SessionSettings.Phone
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectProgramsPhone : ContentPage
    {        
        public SelectProgramViewModel viewModel;
        public IContainer container;
        /// <summary>
        /// Holds the view that InitializeComponent built, so it survives while Content is set to
        /// null off screen.
        /// </summary>
        private View pageContent;
        public SelectProgramsPhone(Guid orgId, Guid userId, string sessionGroupID, SessionKind kind)
        {
            InitializeComponent();
            pageContent = Content;

            container = IoC.DependencySingleton.Instance.Container;

            var main = DependencyService.Get<IMainPage>(DependencyFetchTarget.GlobalInstance);
            IUnitOfWork unitOfWork = container.Resolve<IUnitOfWork>();
            IProgramService programService = container.Resolve<IProgramService>();

            viewModel = new SelectProgramViewModel(main, unitOfWork, orgId, userId, sessionGroupID, kind, programService);

            BindingContext = viewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Restores the saved view and view model that OnDisappearing cleared.
            Content = pageContent;
            BindingContext = viewModel;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Unbinds the view model before dropping the view.
            BindingContext = null;
            Content = null;
        }
    }
}
