/*
 * Builds the view for one selection-type item of the session settings in code and returns it as
 * the item's root view. The outer layout reads MomentumControlEnabled and
 * SelectionTypesSelectedCommand from the BindingContext of root, so it follows the page's view
 * model. The check box and name bind to the item itself. A tap anywhere on the item sends the item
 * as the command's parameter.
 */
using Xamarin.Forms;

namespace QuadeVio.Catalyst.SessionSettings.Phone
{
    public partial class SessionSettingsPhone : ContentPage
    {
        private sealed partial class SelectionTypeTemplate
        {
            internal object LoadDataTemplate()
            {
                var itemLayout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // OneWay from root's BindingContext, so the whole item is enabled or disabled by
                // the page's view model, not by the item.
                itemLayout.SetBinding(VisualElement.IsEnabledProperty,
                    new Binding("BindingContext.MomentumControlEnabled", BindingMode.OneWay, source: root));

                var tapGesture = new TapGestureRecognizer();
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.SelectionTypesSelectedCommand", source: root));
                // Binding "." passes the item itself, not the page's view model, so the command
                // learns which selection type was tapped.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                itemLayout.GestureRecognizers.Add(tapGesture);

                // InputTransparent keeps the check box and label from taking touches, so every tap
                // reaches the gesture on itemLayout and the check box only shows the state the
                // item holds.
                var contentLayout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    InputTransparent = true
                };

                var checkBox = new CheckBox
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start
                };
                checkBox.SetDynamicResource(VisualElement.StyleProperty, "CheckboxStyle");
                // Reads the item's IsChecked, so the box changes only when that value changes.
                checkBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsChecked"));
                contentLayout.Children.Add(checkBox);

                var nameLabel = new Label();
                nameLabel.SetDynamicResource(VisualElement.StyleProperty, "BlackTitleLabel");
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                nameLabel.VerticalOptions = LayoutOptions.Center;

                // The two triggers switch the name between bold and regular as the item's
                // IsChecked turns true or false.
                var checkedTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("IsChecked"),
                    Value = "True"
                };
                checkedTrigger.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
                nameLabel.Triggers.Add(checkedTrigger);

                var uncheckedTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("IsChecked"),
                    Value = "False"
                };
                uncheckedTrigger.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.None });
                nameLabel.Triggers.Add(uncheckedTrigger);

                contentLayout.Children.Add(nameLabel);
                itemLayout.Children.Add(contentLayout);
                // The item becomes this layout's BindingContext when the template is applied,
                // which is what the item-relative bindings above resolve against.
                return itemLayout;
            }
        }
    }
}
