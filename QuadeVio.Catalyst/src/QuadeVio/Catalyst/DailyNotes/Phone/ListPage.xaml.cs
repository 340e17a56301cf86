using QuadeVio.Catalyst.ViewModels.DailyNotes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.DailyNotes.Phone
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListPage : ContentPage
    {
        DailyNotesListViewModel dailyNoteViewModel = null;
        View pageContent = null;

        /// <summary>
        /// Constructor of the class.
        /// </summary>
        /// <param name="viewModel">Field</param>
        public ListPage(DailyNotesListViewModel viewModel)
        {
            InitializeComponent();
            pageContent = Content;
            dailyNoteViewModel = viewModel;
        }

        /// <summary>
        /// OnAppearing event of the page.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Content = pageContent;
            BindingContext = dailyNoteViewModel;
        }

        /// <summary>
        /// OnDisAppearing event of the page.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Content = null;
            BindingContext = null;
        }
    }
}
