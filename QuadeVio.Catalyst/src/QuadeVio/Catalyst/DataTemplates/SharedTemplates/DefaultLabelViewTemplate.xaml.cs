/*
 * Code-behind for a list cell that shows its binding context's Label as 14-point black text.
 */
using QuadeVio.Catalyst.CustomControls;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.DataTemplates.SharedTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DefaultLabelViewTemplate : NoHighlightCell
	{
		public DefaultLabelViewTemplate()
		{
			InitializeComponent();
		}
	}
}
