/*
 * Creates the page's view model with the page's Navigation, makes it the binding context, and then
 * gives it the page's error and reload handlers as its OnError and OnReload callbacks.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using QuadeVio.Catalyst.ViewModels;

namespace QuadeVio.Catalyst.StudentSelection.Phone
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StudentDetailPhone : ContentPage
    {
        public StudentDetailPhone()
        {
            InitializeComponent();
            StudentDetailVM studentDetailVM = new StudentDetailVM(null, Navigation);
            BindingContext = studentDetailVM;
            studentDetailVM.OnError = OnError;
            studentDetailVM.OnReload = OnReload;
        }
    }
}
