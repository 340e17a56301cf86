/*
 * Loads a view whose XAML is a single empty StackLayout requesting 70 units of height.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.SoapNotes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpacerView : ContentView
    {
        public SpacerView()
        {
            InitializeComponent();
        }
    }
}
