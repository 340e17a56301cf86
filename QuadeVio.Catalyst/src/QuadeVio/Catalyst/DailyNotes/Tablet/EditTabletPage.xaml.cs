/*
 * The tablet page that creates or edits a daily note (DailyNoteActivity.ToEdit): the note list stays
 * in view, greyed out, beside the shared edit form; Cancel in the header leaves through the list view
 * model, which is bound while the page shows.
 */
using QuadeVio.Catalyst.ViewModels.DailyNotes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.DailyNotes.Tablet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditTabletPage : ContentPage
    {
        readonly DailyNotesListViewModel viewModel;
        View pageContent;

        public EditTabletPage(DailyNotesListViewModel viewModel)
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
