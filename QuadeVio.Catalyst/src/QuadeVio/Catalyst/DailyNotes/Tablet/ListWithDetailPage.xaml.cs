/*
 * Shows a XAML-built page bound to a daily-notes list view model only while it is on screen. The
 * constructor stores the built content and the view model, OnAppearing restores both, and
 * OnDisappearing detaches them.
 */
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
        private View pageContent;

        #endregion Fields

        #region Constructors

        public ListWithDetailPage(DailyNotesListViewModel DisplayViewModel)
        {
            try
            {
                InitializeComponent();
                // Stored so that OnAppearing can put the content back after OnDisappearing has set
                // it to null.
                pageContent = Content;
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
            Content = pageContent;
            BindingContext = displayViewModel;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Both are cleared while the page is off screen and are restored from the stored
            // fields when it appears again.
            Content = null;
            BindingContext = null;
        }

        #endregion Methods
    }
}
