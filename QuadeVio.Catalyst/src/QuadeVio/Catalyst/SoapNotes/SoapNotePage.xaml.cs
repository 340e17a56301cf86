using System;
using System.Collections.Generic;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.Utilities;
using QuadeVio.Catalyst.RealmDomain;
using Student = QuadeVio.Catalyst.Domain.Student;
using User = QuadeVio.Catalyst.Domain.User;
using SoapNoteTemplates = QuadeVio.Catalyst.RealmDomain.SoapNoteTemplates;
using QuadeVio.Catalyst.ViewModels.SoapNotes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.IoC;
using Autofac;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;

namespace QuadeVio.Catalyst.SoapNotes
{
    /// <summary>
    /// SoapNotePage. SoapNotePage xaml.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SoapNotePage : ContentPage
    {
        private IUnitOfWork unitOfWork;
        private IAnalyticsService analyticsService;
        private SoapNoteViewModel soapNoteViewModel;
        private SoapNoteTemplatesModalViewModel templateModalViewModel;
        private User user;
        private bool isUsingTeschingSession;
        private Guid organizationId;
        private View pageContent;
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="soapNotes">The list of notes that will be shown in the note list.</param>
        /// <param name="organizationId">The GUID of the current organization.</param>
        /// <param name="userId">The GUID of the user to validate permissions.</param>
        /// <param name="edit">Action the viewmodel will perform when the user taps edit button.</param>
        /// <param name="create">Action the viewmodel will perform when the user taps create button or create modal button.</param>
        /// <param name="exit">Action the viewmodel will perform when the user taps exit button.</param>
        /// <param name="studentCaseId">The GUID of the current case.</param>
        /// <param name="resetTimeout">Method to reset application timeout</param>
        /// <param name="loadListPage">Method to navigate to SoapNotes list page</param>
        /// <param name="templates">List of SoapNote templates</param>
        /// <param name="isKindle">Flag for Amazon Kindle devices</param>
        public SoapNotePage(
            List<SoapNoteListViewModel> soapNotes,
            Guid organizationId,
            Guid userId,
            Action<SoapNoteListViewModel, SoapNoteItemViewModel> edit,
            Action create,
            Action exit,
            Guid studentCaseId,
            Action resetTimeout,
            Action loadListPage,
            List<SoapNoteTemplates> templates,
            bool isKindle = false)
        {
            InitializeComponent();
            pageContent = Content;
            unitOfWork = DependencySingleton.Instance.Container.Resolve<IUnitOfWork>();
            analyticsService = DependencySingleton.Instance.Container.Resolve<IAnalyticsService>();
            Student student = unitOfWork.StudentRepository.Get(studentCaseId);
            user = unitOfWork.UserRepository.Get(userId);
            soapNoteViewModel = new SoapNoteViewModel(
                unitOfWork,
                analyticsService,
                organizationId,
                user,
                soapNotes,
                edit,
                templates.Count == 1 ? create : ShowModal, 
                exit,
                studentCaseId,
                loadListPage,
                resetTimeout);
            templateModalViewModel = new SoapNoteTemplatesModalViewModel(templates, create, CancelModal, soapNoteViewModel);
            templateModalViewModel.HideTemplateModal();
            if (student != null)
            {
                isUsingTeschingSession = student.IsUsingTeachingSessions || student.RequireTimeSheet;
                CreateButton.IsVisible = isUsingTeschingSession;
            }
        }

        /// <summary>
        /// Calls the "ShowTemplateModal" method
        /// </summary>
        private void ShowModal()
        {
            templateModalViewModel.ShowTemplateModal();
        }

        /// <summary>
        /// Calls the "HideTemplateModal" method
        /// </summary>
        private void CancelModal()
        {
            templateModalViewModel.HideTemplateModal();
        }

        #region view events overrides

        /// <summary>
        /// OnAppearing. Implementation of the OnAppearing of the view.
        /// Assigns the view models as BindingContext of the page and of the template modal.
        /// </summary>
        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                Content = pageContent;
                BindingContext = soapNoteViewModel;
                TemplateModal.BindingContext = templateModalViewModel;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// OnDisappearing. Implementation of the OnDissapearing. Clears the BindingContext of the page
        /// and of the template modal, and the page content.
        /// </summary>
        protected override void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();
                TemplateModal.BindingContext = null;
                BindingContext = null;
                Content = null;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        #endregion view events overrides
    }
}
