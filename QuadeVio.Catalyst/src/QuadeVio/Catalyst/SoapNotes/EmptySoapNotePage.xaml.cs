/*
 * Shows a placeholder page for a student case that has no SOAP note yet, with a button that opens
 * a template-picking modal. The constructor looks up the student's settings and, when both
 * teaching sessions and time sheets are off, hides the create button and shows a notice instead.
 * The page view model calls back into ShowModal, and the modal view model gets CancelModal and the
 * create action. Content and bindings are attached on appearing and detached on disappearing, so
 * the page can be shown again.
 */
using System;
using System.Collections.Generic;
using Autofac;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.IoC;
using QuadeVio.Catalyst.RealmDomain;
using QuadeVio.Catalyst.ViewModels.SoapNotes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.SoapNotes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmptySoapNotePage : ContentPage
    {

        SoapNoteViewModel viewModel;
        SoapNoteTemplatesModalViewModel templateModalViewModel;
        View pageContent;

        public EmptySoapNotePage(Action create, Guid studentCaseId, 
            Action exitClick, List<SoapNoteTemplates> templates)
        {
            InitializeComponent();
            // Kept here because OnDisappearing sets Content to null; OnAppearing puts it back from
            // this field.
            pageContent = Content;

            var studentDefaults = DependencySingleton.Instance.Container.Resolve<IUnitOfWork>()
                .StudentRepository.Get(studentCaseId);

            // If no student is found, the default button and text stay as they are.
            if (studentDefaults != null)
            {
                if (!studentDefaults.IsUsingTeachingSessions && !studentDefaults.RequireTimeSheet)
                {
                    CreateButton.IsVisible = false;
                    StartDescription.Text = "SOAP notes are turned off.";
                    Container.HeightRequest = 70;
                }
            }

            viewModel = new SoapNoteViewModel(ShowModal, exitClick); 

            // The modal view model receives the page view model alongside the create and cancel
            // callbacks.
            templateModalViewModel = new SoapNoteTemplatesModalViewModel(templates, create, CancelModal, viewModel);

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
            Content = pageContent;
            BindingContext = viewModel;
            TemplateModal.BindingContext = templateModalViewModel;

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Clearing the modal's binding as well as the page's drops both view model references
            // while the page is hidden.
            TemplateModal.BindingContext = null;
            BindingContext = null;
            //release memory
            Content = null;
        }
    }
}
