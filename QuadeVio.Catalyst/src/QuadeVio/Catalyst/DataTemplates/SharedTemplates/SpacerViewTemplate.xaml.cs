/*
 * Code-behind for an empty list cell whose markup asks only for a 70-unit-high layout.
 */
using QuadeVio.Catalyst.CustomControls;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.DataTemplates.SharedTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SpacerViewTemplate : NoHighlightCell
	{
		public SpacerViewTemplate()
		{
			InitializeComponent();
		}
	}
}
