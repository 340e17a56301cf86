/*
 * Loads the compiled XAML layout, whose bindings read Label, ShowAsterisk and CaptureCommand from
 * the binding context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.DataTemplates.SoapNoteDataTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignaturePhoneTemplate : CustomControls.NoHighlightCell
    {
        public SignaturePhoneTemplate()
        {
            // The named Sign button exists only after this call runs.
            InitializeComponent();
        }
    }
}
