/*
 * The edit form of a daily note, shared by the phone and tablet edit pages: the selected note's title
 * (75 characters at most, with the count left) and body, and the Save Draft and Publish commands of
 * the list view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.DailyNotes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditComponent : StackLayout
    {
        public EditComponent()
        {
            InitializeComponent();
        }
    }
}
