/*
 * Code-behind for a list cell whose XAML layout binds to the row's Label, ShowAsterisk, Answer and
 * FieldColor.
 */
using QuadeVio.Catalyst.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.DataTemplates.SoapNoteDataTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TextFieldTemplate : NoHighlightCell
    {
        public TextFieldTemplate()
        {
            InitializeComponent();
        }
    }
}
