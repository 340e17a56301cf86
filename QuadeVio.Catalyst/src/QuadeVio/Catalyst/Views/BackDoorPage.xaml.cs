/*
 * Builds the developer page from its XAML, then binds it to a view model given the IMainPage
 * implementation from the DependencyService. The bindings supply the shown values, the environment
 * picker and the buttons.
 */
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BackDoorPage : ContentPage
    {
        #region Constructors

        public BackDoorPage()
        {
            InitializeComponent();
            // Get returns null if no IMainPage implementation is registered, and the view model
            // then receives null.
            var mainPage = DependencyService.Get<IMainPage>();
            BindingContext = new BackdoorPageViewModel(mainPage);
        }

        #endregion
    }
}
