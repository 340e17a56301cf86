/*
 * Loads a page whose XAML centers two labels, with per-platform font sizes, saying SOAP Notes is
 * turned off.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.SoapNotes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TurnedOffPage : ContentPage
    {
        public TurnedOffPage()
        {
            InitializeComponent();
        }
    }
}
