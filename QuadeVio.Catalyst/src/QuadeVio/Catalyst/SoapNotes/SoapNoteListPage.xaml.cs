/*
 * Shows a student's SOAP note list and lets the user start a note, choosing a template first when
 * several exist. The constructor builds both view models, which receive the page's ShowModal and
 * CancelModal callbacks to open and close the template modal. OnAppearing binds them and restores
 * the page content. OnDisappearing unbinds them and clears the content.
 */
using System;
using System.Collections.Generic;
using Autofac;
using QuadeVio.Catalyst.CustomControls;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.RealmDomain;
using Student = QuadeVio.Catalyst.Domain.Student;
using User = QuadeVio.Catalyst.Domain.User;
using SoapNoteTemplates = QuadeVio.Catalyst.RealmDomain.SoapNoteTemplates;
using QuadeVio.Catalyst.ViewModels.SoapNotes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.SoapNotes
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SoapNoteListPage : ContentPage
    {
        private SoapNoteViewModel soapNoteViewModel;
        private SoapNoteTemplatesModalViewModel templateModalViewModel;
        /// <summary>
        /// Stays false when no student is given, and then the create button's visibility is not
        /// changed here.
        /// </summary>
        private bool isUsingTeachingSession = false;
        private Guid organizationId;
        /// <summary>
        /// Keeps the content built by InitializeComponent so OnAppearing can put it back after
        /// OnDisappearing sets Content to null.
        /// </summary>
        private View pageContent;

        public SoapNoteListPage(IUnitOfWork unitOfWork, IAnalyticsService analyticsService, List<SoapNoteListViewModel> soapNotes, User user, Student student, Guid organizationId, Action create, Action resetTimeout, Action loadSummary, Action exitClick, List<SoapNoteTemplates> templates)
        {
            InitializeComponent();
            pageContent = this.Content;
            // With exactly one template, create runs directly; with none or several, ShowModal
            // opens the template picker. A null student passes the default case id.
            soapNoteViewModel = new SoapNoteViewModel(unitOfWork, analyticsService, organizationId, user, soapNotes, templates.Count == 1 ? create : ShowModal, student != null ? student.StudentCaseId : default, resetTimeout, loadSummary, exitClick);
            templateModalViewModel = new SoapNoteTemplatesModalViewModel(templates, create, CancelModal, soapNoteViewModel);
            if (student != null)
            {
                isUsingTeachingSession = student.IsUsingTeachingSessions || student.RequireTimeSheet;
                CreateButton.IsVisible = isUsingTeachingSession;
            }
        }

        void ShowModal()
        {
            templateModalViewModel.ShowTemplateModal();
        }

        void CancelModal()
        {
            templateModalViewModel.HideTemplateModal();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Needed because OnDisappearing nulls Content, so a page shown again would otherwise
            // be blank.
            this.Content = pageContent;
            BindingContext = soapNoteViewModel;
            TemplateModal.BindingContext = templateModalViewModel;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Clears both binding contexts when the page leaves, so the view models stop feeding
            // it until OnAppearing binds them again.
            TemplateModal.BindingContext = null;
            this.BindingContext = null;
            this.Content = null;
        }


    }
}
