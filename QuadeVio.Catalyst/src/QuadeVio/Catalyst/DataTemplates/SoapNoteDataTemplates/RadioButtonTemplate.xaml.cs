/*
 * Code-behind for the choice-question cell: all display and tap handling come from XAML bindings,
 * so the constructor only builds the view.
 */
using QuadeVio.Catalyst.ViewModels.SoapNotes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.DataTemplates.SoapNoteDataTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadioButtonTemplate
    {
        private SoapNoteControlsViewModel viewModel;

        public RadioButtonTemplate()
        {
            InitializeComponent();
        }
    }
}
