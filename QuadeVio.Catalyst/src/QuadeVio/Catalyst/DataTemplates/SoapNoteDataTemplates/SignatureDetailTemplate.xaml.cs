/*
 * Code-behind that only builds the XAML-defined cell; its content comes entirely from bindings to
 * the displayed item.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.DataTemplates.SoapNoteDataTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignatureDetailTemplate : CustomControls.NoHighlightCell
    {
		public SignatureDetailTemplate()
        {
            // Builds the layout and assigns SignatureContent, which stays null until this runs.
            InitializeComponent();
        }
	}
}
