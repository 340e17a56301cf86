/*
 * Shows a signature pad and keeps its drawing as the Answer of the control view model that
 * GetControl returns for the entry id, which also becomes the binding context. Each completed
 * stroke renders the whole pad to PNG on a background task and stores it base64-encoded; clearing
 * the pad empties Answer. CleanUp detaches both handlers.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using QuadeVio.Catalyst.ViewModels.SoapNotes;
using Serilog;
using SignaturePad.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.SoapNotes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CaptureSignatureView : ContentView
    {
        private SoapNoteControlsViewModel controlViewModel;

        public CaptureSignatureView(Guid entryId, CreateEditSoapNoteViewModel viewModel)
        {
            InitializeComponent();
            controlViewModel = viewModel.GetControl(entryId);
            signaturePad.StrokeCompleted += SignaturePad_StrokeCompleted;
            signaturePad.Cleared += SignaturePad_Cleared;
            BindingContext = controlViewModel;
        }

        private void SignaturePad_Cleared(object sender, EventArgs e)
        {
            controlViewModel.Answer = "";
        }

        private void SignaturePad_StrokeCompleted(object sender, EventArgs e)
        {
            // Not awaited, so the stroke handler returns at once; LoadImage catches and logs its
            // own exceptions.
            Task.Run(() => LoadImage());
        }

        private async Task LoadImage()
        {
            Stream stream = null;
            try
            {
                stream = await signaturePad.GetImageStreamAsync(SignatureImageFormat.Png, true, true);
                using (MemoryStream memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    byte[] bytes = memory.ToArray();
                    // Answer gets the full image every time, replacing the value from earlier
                    // strokes.
                    controlViewModel.Answer = Convert.ToBase64String(bytes);
                }

                // Nulling after disposal makes the finally block skip it, so finally disposes only
                // when copying or encoding threw.
                stream.Dispose();
                stream = null;
                return;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error converting signature image.");
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                    stream = null;
                }
            }

        }

        /// <summary>
        /// After this, strokes and clears no longer update Answer.
        /// </summary>
        public void CleanUp()
        {
            if (signaturePad != null)
            {
                signaturePad.StrokeCompleted -= SignaturePad_StrokeCompleted;
                signaturePad.Cleared -= SignaturePad_Cleared;
            }
        }
    }
}
