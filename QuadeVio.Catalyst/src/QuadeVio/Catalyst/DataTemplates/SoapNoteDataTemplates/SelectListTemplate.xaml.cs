/*
 * Code-behind for the select-list cell; the XAML layout and its bindings to the cell's
 * BindingContext do all the work.
 */
using QuadeVio.Catalyst.ViewModels.SoapNotes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.DataTemplates.SoapNoteDataTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectListTemplate
    {
        SoapNoteControlsViewModel viewModel;
        public SelectListTemplate()
        {
            // Must run first, since it creates the named XAML elements.
            InitializeComponent();
        }
    }
}
