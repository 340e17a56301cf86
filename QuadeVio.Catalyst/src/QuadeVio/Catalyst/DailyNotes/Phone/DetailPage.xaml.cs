/*
 * Shows a daily notes list view model on a phone page, detaching the page's content and binding
 * context while it is hidden and restoring both each time it appears.
 */
using QuadeVio.Catalyst.ViewModels.DailyNotes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.DailyNotes.Phone
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailPage : ContentPage
    {
        DailyNotesListViewModel _viewModel;
        View pageContent;
        public DetailPage(DailyNotesListViewModel ViewModel)
        {
            InitializeComponent();
            // Holds the XAML-built view so OnAppearing can put it back after OnDisappearing has
            // set Content to null.
            pageContent = this.Content;
            _viewModel = ViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.Content = pageContent;
            this.BindingContext = _viewModel;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            this.Content = null;
            this.BindingContext = null;
        }
    }
}
