/*
 * Gives the compiled-XAML phone page a parameterless constructor that builds its markup-defined
 * controls.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.StudentSelection.Phone
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageStudentsPhone : ContentPage
    {
        public ManageStudentsPhone()
        {
            // Named XAML elements stay null until this generated call runs.
            InitializeComponent();
        }
    }
}
