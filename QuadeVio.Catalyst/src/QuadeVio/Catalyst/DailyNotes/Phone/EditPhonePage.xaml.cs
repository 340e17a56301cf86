/*
 * The phone page that creates or edits a daily note (DailyNoteActivity.ToEdit): the header's Cancel
 * and the shared edit form, bound to the list view model while the page shows.
 */
using QuadeVio.Catalyst.ViewModels.DailyNotes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.DailyNotes.Phone
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditPhonePage : ContentPage
    {
        readonly DailyNotesListViewModel viewModel;
        View pageContent;

        public EditPhonePage(DailyNotesListViewModel viewModel)
        {
            InitializeComponent();
            pageContent = Content;
            this.viewModel = viewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Content = pageContent;
            BindingContext = viewModel;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Content = null;
            BindingContext = null;
        }
    }
}
