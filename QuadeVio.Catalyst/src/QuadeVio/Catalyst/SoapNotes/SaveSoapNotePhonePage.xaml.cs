/*
 * The phone page that creates or edits a SOAP note (SoapNotePhoneActivity), the phone twin of
 * CreateEditSoapNotePage: the form's controls in a list with Save below, and a signature overlay that
 * the Sign button of a signature control opens. The pad shows the strokes the control kept; each
 * finished stroke goes to the view model as strokes and as a base64 PNG, and clearing empties both.
 */
using System;
using System.IO;
using System.Linq;
using Autofac;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.IoC;
using QuadeVio.Catalyst.ViewModels.SoapNotes;
using Serilog;
using SignaturePad.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.SoapNotes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaveSoapNotePhonePage : ContentPage
    {
        private CreateEditSoapNoteViewModel viewModel;
        private IUnitOfWork unitOfWork;
        private IAnalyticsService analyticsService;
        /// <summary>
        /// True only while ShowStrokes writes to the pad, so the Cleared and StrokeCompleted events
        /// caused by that write are not passed on to the view model.
        /// </summary>
        private bool loadingStrokes;
        /// <summary>
        /// The XAML-built content, kept so OnAppearing can put it back after OnDisappearing has set
        /// Content to null.
        /// </summary>
        private View pageContent;

        public SaveSoapNotePhonePage(Guid organizationId, Guid studentCaseId, Guid therapistId, Guid formId, Action loadResponses, string therapistName,
            Guid soapNoteTemplateId, Action<string, string> cancelDialog, Action resetTimeout, string locale, Action<string, string> errorDialog, bool isKindle = false)
        {
            InitializeComponent();
            pageContent = Content;
            // Initialize must run before the view model is built, since it supplies the unit of
            // work and analytics service passed to it.
            Initialize();
            Log.Information("Entering Create Mode of SOAP Note. StudentId {0} | OrganizationId {1} | TherapistId {2}", studentCaseId, organizationId, therapistId);
            resetTimeout();
            viewModel = new CreateEditSoapNoteViewModel(unitOfWork, analyticsService, organizationId, studentCaseId, therapistId, formId, therapistName, soapNoteTemplateId,
                cancelDialog, loadResponses, locale, errorDialog, ShowStrokes);
            // Create mode starts with no saved answers and no response timestamp; the edit
            // constructor passes the note's own instead.
            viewModel.UpdateControlsAndControlKeys(null, isKindle, null);
            // Called last because the Save button is built around the finished view model.
            AddCreateButton();
        }

        public SaveSoapNotePhonePage(Guid formId, SoapNoteListViewModel soapNote, SoapNoteItemViewModel itemViewModel, Action loadResponses,
            Guid studentCaseId, Guid organizationId, Guid soapNoteTemplateId, Guid therapistId, Action<string, string> cancelDialog, Action resetTimeout, string locale, Action<string, string> errorDialog, bool isKindle = false)
        {
            InitializeComponent();
            pageContent = Content;
            resetTimeout();
            Initialize();
            Log.Information("Entering Edit Mode of SOAP Note. StudentId {0} | OrganizationId {1} | TherapistId {2}", studentCaseId, organizationId, therapistId);
            viewModel = new CreateEditSoapNoteViewModel(unitOfWork, analyticsService, itemViewModel, soapNote, studentCaseId, organizationId, soapNoteTemplateId, formId, therapistId,
                cancelDialog, loadResponses, locale, errorDialog, ShowStrokes);
            viewModel.UpdateControlsAndControlKeys(soapNote.Answers, isKindle, soapNote.ResponseTimestampUTC);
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
            // Clearing first leaves CustomFields holding exactly the button and a spacer below it,
            // whatever the XAML put there.
            CustomFields.Children.Clear();
            CustomFields.Children.Add(new CreateSoapNoteButton(viewModel));
            CustomFields.Children.Add(new SpacerView());
        }

        /// <summary>Called by the view model when a signature control opens the overlay.</summary>
        private void ShowStrokes(SoapNoteControlsViewModel control)
        {
            // Setting Strokes or calling Clear can raise the pad's events. The flag makes the
            // handlers ignore them, and finally resets it even if the write throws.
            loadingStrokes = true;
            try
            {
                // A control whose strokes are null or empty gets a blank pad instead of keeping
                // the previous control's signature.
                if (control.InternalStrokes != null && control.InternalStrokes.Any())
                    signaturePad.Strokes = control.InternalStrokes;
                else
                    signaturePad.Clear();
            }
            finally
            {
                loadingStrokes = false;
            }
        }

        private void Clear_Clicked(object sender, EventArgs e) => signaturePad.Clear();

        private void SignaturePad_Cleared(object sender, EventArgs e)
        {
            // A clear made by the user reaches the view model; a clear done by ShowStrokes does
            // not.
            if (!loadingStrokes) viewModel?.ClearCompletedCommand.Execute(null);
        }

        private async void SignaturePad_StrokeCompleted(object sender, EventArgs e)
        {
            if (loadingStrokes || viewModel == null) return;
            try
            {
                // The strokes are handed over before the image is built, so if the PNG step fails
                // the view model still has the new strokes but no new image.
                viewModel.SetSignatureStrokesForControl(signaturePad.Strokes);
                // The PNG stream is copied into memory and sent to StrokeCompletedCommand as
                // base64 text.
                using (var stream = await signaturePad.GetImageStreamAsync(SignatureImageFormat.Png, true, true))
                using (var memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    viewModel.StrokeCompletedCommand.Execute(Convert.ToBase64String(memory.ToArray()));
                }
            }
            catch (Exception ex)
            {
                // The handler is async void, so errors from the image conversion are logged here
                // and go no further.
                Log.Error(ex, "Error converting signature image.");
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Content = pageContent;
            // Handlers are attached here and removed in OnDisappearing, so each appearance holds
            // one subscription and a hidden page sends nothing to the view model.
            signaturePad.StrokeCompleted += SignaturePad_StrokeCompleted;
            signaturePad.Cleared += SignaturePad_Cleared;
            BindingContext = viewModel;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            signaturePad.StrokeCompleted -= SignaturePad_StrokeCompleted;
            signaturePad.Cleared -= SignaturePad_Cleared;
            BindingContext = null;
            Content = null;
        }
    }
}
