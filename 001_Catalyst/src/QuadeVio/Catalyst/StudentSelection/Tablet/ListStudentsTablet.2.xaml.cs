using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.StudentSelection.Tablet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListStudentsTablet : ContentPage
    {
    }
}
