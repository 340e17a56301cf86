/*
 * Code-behind whose constructor builds the compiled XAML duration row, creating its controls,
 * bindings and DurationMask field.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.DataTemplates.SoapNoteDataTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DurationInputFieldTemplate : QuadeVio.Catalyst.CustomControls.NoHighlightCell
	{
		public DurationInputFieldTemplate ()
		{
			InitializeComponent ();
		}
    }
}
