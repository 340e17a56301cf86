/*
 * Hosts a compiled XAML note list bound to Notes and a two-way SelectedNote.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.DailyNotes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListComponent : StackLayout
    {
        public ListComponent()
        {
            // Builds the XAML children, including NoteList, before they can be used.
            InitializeComponent();
        }
    }
}
