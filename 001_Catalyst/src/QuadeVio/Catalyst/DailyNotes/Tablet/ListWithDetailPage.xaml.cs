using System;
using QuadeVio.Catalyst.ViewModels.DailyNotes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.DailyNotes.Tablet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListWithDetailPage : ContentPage
    {
        #region Fields

        private DailyNotesListViewModel displayViewModel;

        #endregion Fields

        #region Constructors

        public ListWithDetailPage(DailyNotesListViewModel DisplayViewModel)
        {
            try
            {
                InitializeComponent();
                displayViewModel = DisplayViewModel;
            }
            catch (Exception e)
            {
                Serilog.Log.Error(e, "Exception loading DailyNotesPage");
            }
        }

        #endregion Constructors

        #region Methods

        protected override void OnAppearing()
        {
            base.OnAppearing();
            BindingContext = displayViewModel;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Content = null;
            BindingContext = null;
        }

        #endregion Methods
    }
}
