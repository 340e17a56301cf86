/*
 * Loads the template-selection modal's XAML layout and, on tablets only, stretches its ParentFrame
 * to fill the width.
 */
using QuadeVio.Catalyst.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.SoapNotes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectTemplateModal : Frame
    {
        public SelectTemplateModal()
        {
            // Runs first because it creates ParentFrame, which the tablet branch below then
            // changes.
            InitializeComponent();
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                ParentFrame.HorizontalOptions = LayoutOptions.FillAndExpand;
            }
        }
    }
}
