/*
 * What PinTabletPage's code-built layout (PinTabletPage.Layout.cs) and its user-cell template
 * (PinTabletPage.UserCellTemplate.cs) use but do not declare: the named elements, the user template
 * loader (which builds the user cell) and the loader of
 * the PIN dots, one image per PinImages item.
 */
using Xamarin.Forms;

namespace QuadeVio.Catalyst.Auth.Tablet
{
    public partial class PinTabletPage
    {
        private StackLayout userSelectionArea;
        private Button btn0, btn1, btn2, btn3, btn4, btn5, btn6, btn7, btn8, btn9, clear, unlock;

        private sealed partial class UserCellTemplate
        {
            internal object[] parentValues;
        }

        private sealed class UserTemplateLoader
        {
            internal object[] parentValues;
            internal PinTabletPage root;
            internal object LoadDataTemplate() => new UserCellTemplate { parentValues = parentValues }.LoadDataTemplate();
        }

        private sealed class PinImageTemplateLoader
        {
            internal object[] parentValues;
            internal PinTabletPage root;

            internal object LoadDataTemplate()
            {
                var dot = new Image { HeightRequest = 20, WidthRequest = 20, VerticalOptions = LayoutOptions.Center };
                dot.SetBinding(Image.SourceProperty, new Binding("."));
                return dot;
            }
        }
    }
}
