/*
 * Code-behind for a list cell whose views are declared in its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.DataTemplates.SoapNoteDataTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InputFieldTemplate : CustomControls.NoHighlightCell
    {
        public InputFieldTemplate()
        {
            // Creates the XAML-declared views; without this call the cell stays empty.
            InitializeComponent();
        }
    }
}
