/*
 * Code-behind that fills the shared resource dictionary from its compiled XAML.
 */
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst
{
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class AppResourceDictionary
    {
        public AppResourceDictionary()
        {
            // Adds the XAML's colors and styles to this dictionary.
            InitializeComponent();
        }
    }
}
