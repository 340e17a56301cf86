/*
 * Code-behind that loads this cell's compiled XAML layout, whose bindings resolve against each
 * row's binding context.
 */
using QuadeVio.Catalyst.CustomControls;
using QuadeVio.Catalyst.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.DataTemplates.SoapNoteDataTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NumericInputTemplate : NoHighlightCell
    {
        public NumericInputTemplate()
        {
            // Builds the XAML-declared views; without this call the cell stays empty.
            InitializeComponent();
        }
    }
}
