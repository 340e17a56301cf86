using QuadeVio.Catalyst.Infrastructure;
using QuadeVio.Catalyst.Shared;
using QuadeVio.Catalyst.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.StudentSelection.Tablet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("StudentSelection/Tablet/ListStudentsTablet.xaml")]
    public partial class ListStudentsTablet : ContentPage
    {
    }
}
