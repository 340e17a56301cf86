/*
 * Shows SOAP-note data for one student case by building a single SoapNoteViewModel from the
 * repository-loaded user and the caller's callbacks. The XAML content is built once and held in a
 * field. The page attaches that content and the view model each time it appears, and detaches both
 * when it disappears.
 */
using QuadeVio.Catalyst.ViewModels.SoapNotes;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;

namespace QuadeVio.Catalyst.SoapNotes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SoapNoteSummaryPage : ContentPage
    {
        private SoapNoteViewModel soapNoteViewModel;
        private User user;
        private bool isUsingTeschingSession;
        private Guid organizationId;
        private View pageContent;


        public SoapNoteSummaryPage(
            IUnitOfWork unitOfWork,
            IAnalyticsService analyticsService,
            List<SoapNoteListViewModel> soapNotes,
            Guid organizationId,
            Guid userId,
            Action<SoapNoteListViewModel, SoapNoteItemViewModel> edit,
            Action create,
            Guid studentCaseId,
            Action resetTimeout,
            Action loadListPage,
            bool isKindle = false
        )
        {
            InitializeComponent();
            // OnDisappearing sets Content to null, so this field is the only reference used to
            // restore it.
            pageContent = Content;
            user = unitOfWork.UserRepository.Get(userId);
            soapNoteViewModel = new SoapNoteViewModel(unitOfWork, analyticsService, organizationId, user, soapNotes, edit, create, null, studentCaseId, loadListPage, resetTimeout, isKindle);
            var student = unitOfWork.StudentRepository.Get(studentCaseId);
            if (student != null)
            {
                // The flag stays false when no student matches studentCaseId.
                isUsingTeschingSession = (student.IsUsingTeachingSessions || student.RequireTimeSheet);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Both are reattached on every appearance because OnDisappearing clears them; the same
            // view model instance is reused each time.
            Content = pageContent;
            BindingContext = soapNoteViewModel;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Clearing these unhooks the visual tree and its bindings from the view model while
            // the page is hidden.
            Content = null;
            BindingContext = null;
        }
    }


}
