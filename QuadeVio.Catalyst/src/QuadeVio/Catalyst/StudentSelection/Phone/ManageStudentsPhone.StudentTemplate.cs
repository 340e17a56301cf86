/*
 * Builds, on demand, the item template for the phone student list. Each time the returned
 * DataTemplate needs a view, its factory lambda builds a new tree: an outer bordered Frame around
 * an inner white Frame, an icon bound to ImageUrl, a bold name bound to Name, and an underlined
 * "Remove" label. The icon and name bindings read from the list item. The Remove tap reads its
 * command from the BindingContext of the element named "root" in this page's name scope, and
 * passes the item's StudentCaseId to that command.
 */
using QuadeVio.Catalyst.XamarinEffects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.StudentSelection.Phone
{
    public partial class ManageStudentsPhone : ContentPage
    {
        /// <summary>
        /// Returns the template without building any views. The lambda below runs once for each
        /// item that needs a view, so no element is shared between rows.
        /// </summary>
        private DataTemplate CreateStudentTemplate()
        {
            var template = new DataTemplate(() =>
            {
                // Inner white card. Its 1-unit margin sits inside the outer frame's Gray80 border,
                // and it is rounded to 5 while the outer frame uses 8.
                var cell = new Frame
                {
                    HasShadow = false,
                    Margin = new Thickness(1),
                    Padding = new Thickness(0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                cell.SetDynamicResource(VisualElement.BackgroundColorProperty, "White");
                cell.SetValue(RoundCornersEffect.CornerRadiusProperty, 5);
                // The outer frame is what the factory returns. A left margin of 20 indents each
                // row more than the top and right margins of 8, and with no bottom margin, stacked
                // rows end up 8 units apart.
                var frame = new Frame
                {
                    Margin = new Thickness(20, 8, 8, 0),
                    Padding = new Thickness(0),
                    HasShadow = false
                };
                frame.SetDynamicResource(Frame.BorderColorProperty, "Gray80");
                frame.SetValue(RoundCornersEffect.CornerRadiusProperty, 8);
                var root = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Start,
                    Spacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                root.SetValue(RoundCornersEffect.CornerRadiusProperty, 8);
                var rootLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(5, 5, 0, 5)
                };
                var iconFrame = new Frame
                {
                    BackgroundColor = new Color(1, 1, 1, 1),
                    Padding = new Thickness(0),
                };
                iconFrame.SetDynamicResource(Frame.BorderColorProperty, "Green");
                iconFrame.HasShadow = false;
                iconFrame.HeightRequest = 40;
                iconFrame.WidthRequest = 40;
                iconFrame.HorizontalOptions = LayoutOptions.Center;
                iconFrame.VerticalOptions = LayoutOptions.Center;
                // OnPlatform converts implicitly to a float for the running platform. On iOS, 20
                // is half of the 40-unit side, so the corners form a full circle. Platforms not
                // listed get the OnPlatform default.
                iconFrame.CornerRadius = new OnPlatform<float> { Android = 80, iOS = 20 };

                var img = new Image
                {
                    HorizontalOptions = LayoutOptions.Center
                };
                // ImageUrl is read from the row's item, which the DataTemplate sets as the
                // BindingContext inherited by this whole tree.
                img.SetBinding(Image.SourceProperty, new Binding("ImageUrl"));
                img.VerticalOptions = LayoutOptions.Center;
                iconFrame.Content = img;
                rootLayout.Children.Add(iconFrame);
                var studentLayout = new StackLayout
                {
                    Padding = new Thickness(5, 5, 0, 5),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                };
                var nameLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                var label = new Label
                {
                    FontAttributes = (FontAttributes)new FontAttributesConverter().ConvertFromInvariantString("Bold"),
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                label.SetDynamicResource(Label.StyleProperty, "NormalLabel");
                label.SetBinding(Label.TextProperty, new Binding("Name"));
                label.SetDynamicResource(Label.TextColorProperty, "Gray20");
                nameLayout.Children.Add(label);
                studentLayout.Children.Add(nameLayout);
                // End alignment pushes Remove to the right side of studentLayout, after nameLayout
                // has taken the expanded space.
                var removeLabel = new Label
                {
                    Padding = new Thickness(0, 0, 14, 0),
                    FontSize = 13,
                    HorizontalOptions = LayoutOptions.End,
                    HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Start"),
                    MinimumWidthRequest = 200,
                    Text = "Remove",
                    TextColor = new Color(0.7333333492279053, 0.21568627655506134, 0.20392157137393951, 1),
                    TextDecorations = (TextDecorations)new TextDecorationConverter().ConvertFromInvariantString("Underline"),
                    VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center"),
                    Effects =
                    {
                        new UnderlineEffect()
                    }
                };
                var tap = new TapGestureRecognizer();
                // The command comes from the BindingContext of the element that the page's
                // FindByName returns for "root" while the factory runs, not from the row item. One
                // page-level command therefore serves every row, and each row's StudentCaseId is
                // passed as its argument.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.RemoveStudentCommand", source: this.FindByName<object>("root")));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("StudentCaseId"));
                tap.NumberOfTapsRequired = 1;
                removeLabel.GestureRecognizers.Add(tap);
                studentLayout.Children.Add(removeLabel);
                rootLayout.Children.Add(studentLayout);
                root.Children.Add(rootLayout);
                cell.Content = root;
                frame.Content = cell;
                // Only the outer frame is returned; the inner frame, layouts, icon and labels
                // reach the list through it.
                return frame;
            });
            return template;
        }
    }
}
