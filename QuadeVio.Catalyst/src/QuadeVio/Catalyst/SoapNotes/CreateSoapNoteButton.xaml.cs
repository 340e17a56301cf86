/*
 * Shows a Save button whose tap runs SaveCommand on the view model passed to the constructor.
 */
using QuadeVio.Catalyst.ViewModels.SoapNotes;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.SoapNotes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateSoapNoteButton : ContentView
    {
        public CreateSoapNoteButton(CreateEditSoapNoteViewModel viewModel)
        {
            InitializeComponent();
            // The button's Command binding looks up SaveCommand on this view model.
            BindingContext = viewModel;
        }
    }
}
