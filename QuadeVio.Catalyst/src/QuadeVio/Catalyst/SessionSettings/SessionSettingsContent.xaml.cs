/*
 * The session settings of a playlist, shared by SessionSettingsPhone and SessionSettingsTablet: apply
 * to every session, reset to default, auto advance, momentum (on or off, and its type) and how the
 * next target is selected, bound to the page's SessionSettingsViewModel; the close button saves and
 * returns (GoBack).
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.SessionSettings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SessionSettingsContent : ContentView
    {
        public SessionSettingsContent()
        {
            InitializeComponent();
        }
    }
}
