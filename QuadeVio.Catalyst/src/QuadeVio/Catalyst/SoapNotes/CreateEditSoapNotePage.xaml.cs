/*
 * Shows a Xamarin.Forms page that fills in a SOAP note, either as a new note or as an edit of an
 * existing one. Each constructor first resolves the unit of work and analytics service from the
 * container, then builds the view model with them, asks it for the form's controls and adds the
 * create button. The XAML-built content is cached once so the page can drop its content and
 * binding context when it disappears and restore both when it appears again.
 */
using System;
using System.Collections.Generic;
using Autofac;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.IoC;
using QuadeVio.Catalyst.ViewModels.SoapNotes;
using Serilog;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.SoapNotes
{
    /// <summary>
    /// This is the page that contains the SOAP Notes items.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateEditSoapNotePage : ContentPage
    {
        private CreateEditSoapNoteViewModel viewModel;
        private IUnitOfWork unitOfWork;
        private IAnalyticsService analyticsService;
        private List<Tuple<Guid, SoapNoteControlsViewModel>> itemsToAdd;
        private FormMode mode;
        /// <summary>
        /// Holds the content built by InitializeComponent, because OnDisappearing sets Content to
        /// null and OnAppearing needs this reference to put it back.
        /// </summary>
        private View pageContent;

        public CreateEditSoapNotePage(Guid organizationId, Guid studentCaseId, Guid therapistId, Guid formId, Action loadResponses, string therapistName,
            Guid soapNoteTemplateId, Action<string, string> cancelDialog, Action resetTimeout, string locale, Action<string, string> errorDialog, bool isKindle = false)
        {
            InitializeComponent();
            pageContent = Content;
            this.mode = FormMode.New;
            // Must run before the view model is created, since the unit of work and analytics
            // service it resolves are passed to the view model's constructor.
            Initialize();
            Log.Information("Entering Create Mode of SOAP Note. StudentId {StudentId} | OrganizationId {OrganizationId} | TherapistId {TherapistId}", studentCaseId, organizationId, therapistId);

            resetTimeout();
            viewModel = new CreateEditSoapNoteViewModel(unitOfWork, analyticsService, organizationId, studentCaseId, therapistId, formId, therapistName, soapNoteTemplateId, cancelDialog, loadResponses, locale, errorDialog);
            // A new note has no prior answers or response timestamp, so both are passed as null.
            itemsToAdd = viewModel.UpdateControlsAndControlKeys(null, isKindle, null);
            AddCreateButton();
        }

        public CreateEditSoapNotePage(Guid formId, SoapNoteListViewModel soapNote, SoapNoteItemViewModel itemViewModel, Action loadResponses,
            Guid studentCaseId, Guid organizationId, Guid soapNoteTemplateId, Guid therapistId, Action<string, string> cancelDialog, Action resetTimeout, string locale, Action<string, string> errorDialog, bool isKindle = false )
        {

            InitializeComponent();
            pageContent = Content;
            this.mode = FormMode.Edit;
            resetTimeout();
            // Must come before the TrackMethod call and the view model construction below, both of
            // which use the services resolved here.
            Initialize();
            Log.Information("Entering Edit Mode of SOAP Note. StudentId {StudentId} | OrganizationId {OrganizationId} | TherapistId {TherapistId}", studentCaseId, organizationId, therapistId);

            var properties = new Dictionary<string, string>
                {
                    { "User Id ", therapistId.ToString() },
                    { "Student Case Id", studentCaseId.ToString() },
                    { "Organization Id", organizationId.ToString() },
                    { "Form Mode", "Edit" }
                };

            analyticsService.TrackMethod("CreateEditSoapNotePage", "Constructor", properties);

            viewModel = new CreateEditSoapNoteViewModel(unitOfWork, analyticsService, itemViewModel, soapNote, studentCaseId, organizationId, soapNoteTemplateId, formId, therapistId, cancelDialog, loadResponses, locale, errorDialog);
            // Seeds the controls with the existing note's answers and timestamp; soapNote is
            // dereferenced here, so a null soapNote throws inside the constructor.
            itemsToAdd = viewModel.UpdateControlsAndControlKeys(soapNote.Answers, isKindle, soapNote.ResponseTimestampUTC);
            AddCreateButton();
        }

        private void Initialize()
        {
            var container = DependencySingleton.Instance.Container;
            unitOfWork = container.Resolve<IUnitOfWork>();
            analyticsService = container.Resolve<IAnalyticsService>();
        }

        private void AddCreateButton()
        {
            try
            {
                // Clearing first means the container ends up with just the button and spacer each
                // time this runs.
                CustomFields.Children.Clear();
                CustomFields.Children.Add(new CreateSoapNoteButton(viewModel));
                CustomFields.Children.Add(new SpacerView());
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so the constructor still finishes and the page
                // opens without the button.
                Log.Error(e, "Error loading SOAP Note Controls");
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // Restores the cached content before binding, because a previous OnDisappearing
                // left Content null.
                Content = pageContent;

                BindingContext = viewModel;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();
                // Clearing the binding context and content on each disappearance detaches the view
                // model from the visual tree until the page appears again.
                BindingContext = null;
                Content = null;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
    }
}
