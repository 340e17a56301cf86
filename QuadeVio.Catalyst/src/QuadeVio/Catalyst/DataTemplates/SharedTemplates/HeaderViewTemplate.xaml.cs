/*
 * Code-behind for a list cell that shows its binding context's Label in bold 18-point text.
 */
using QuadeVio.Catalyst.CustomControls;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.DataTemplates.SharedTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HeaderViewTemplate : NoHighlightCell
	{
		public HeaderViewTemplate()
		{
			InitializeComponent();
		}
	}
}
