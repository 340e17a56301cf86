/*
 * The tablet signature cell: the signature is drawn in place on a pad. Each finished stroke keeps the
 * strokes on the controls view model and stores the drawing, as a base64 PNG, in its Answer; clearing
 * the pad empties both. A rebound cell shows the strokes the view model kept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuadeVio.Catalyst.ViewModels.SoapNotes;
using Serilog;
using SignaturePad.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.DataTemplates.SoapNoteDataTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignatureTabletTemplate : CustomControls.NoHighlightCell
    {
        SoapNoteControlsViewModel viewModel;

        public SignatureTabletTemplate()
        {
            InitializeComponent();
            signaturePad.StrokeCompleted += SignaturePad_StrokeCompleted;
            signaturePad.Cleared += SignaturePad_Cleared;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            viewModel = null;
            var strokes = (BindingContext as SoapNoteControlsViewModel)?.InternalStrokes;
            if (strokes != null && strokes.Any()) signaturePad.Strokes = strokes;
            viewModel = BindingContext as SoapNoteControlsViewModel;
        }

        void SignaturePad_Cleared(object sender, EventArgs e)
        {
            if (viewModel == null) return;
            viewModel.Answer = "";
            viewModel.InternalStrokes = new List<List<Point>>();
        }

        async void SignaturePad_StrokeCompleted(object sender, EventArgs e)
        {
            if (viewModel == null) return;
            try
            {
                viewModel.InternalStrokes = signaturePad.Strokes;
                using (var stream = await signaturePad.GetImageStreamAsync(SignatureImageFormat.Png, true, true))
                using (var memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    viewModel.Answer = Convert.ToBase64String(memory.ToArray());
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error converting signature image.");
            }
        }
    }
}
