/*
 * Pairs with compiled XAML markup that binds two stacked labels to each item's Label and Answer
 * properties.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.DataTemplates.SoapNoteDetailTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SoapNoteLabelViewTemplate : CustomControls.NoHighlightCell
	{
		public SoapNoteLabelViewTemplate ()
		{
			// Builds the labels and their bindings from the markup.
			InitializeComponent ();
		}
	}
}
