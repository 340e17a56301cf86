/*
 * Builds the tablet student row. LoadDataTemplate creates one row per call. The row has a tap
 * bound to StudentSelectedCommand on the BindingContext of the element that FindRoot locates, a
 * 5-unit selection strip, the bound FullName and a favorite star. CreateTrigger switches the
 * colors and font weight based on IsStudentCellSelected. FindRoot searches only parentValues,
 * which the page sets when it creates this object.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.StudentSelection.Tablet
{
    public partial class ListStudentsTablet : ContentPage
    {
        private sealed partial class StudentCellTemplate {
            internal object LoadDataTemplate() {
                var cell = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0d,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                // Root is looked up while the row is being built. The command comes from that
                // element's BindingContext and receives the student item through ".".
                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.StudentSelectedCommand", source: FindRoot()));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                cell.GestureRecognizers.Add(tap);

                var row = new StackLayout
                {
                    Margin = new Thickness(4d, 0d, 0d, 0d),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal
                };
                // The setter values are DynamicResource references, so the applied color follows
                // the named resource instead of a fixed value.
                row.Triggers.Add(CreateTrigger(typeof(StackLayout), "True", VisualElement.BackgroundColorProperty, new DynamicResource("LighterGreen")));
                row.Triggers.Add(CreateTrigger(typeof(StackLayout), "False", VisualElement.BackgroundColorProperty, new DynamicResource("White")));

                var selectionBar = new BoxView
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 5d
                };
                selectionBar.Triggers.Add(CreateTrigger(typeof(BoxView), "True", VisualElement.BackgroundColorProperty, new DynamicResource("GreenPinPage")));
                selectionBar.Triggers.Add(CreateTrigger(typeof(BoxView), "False", VisualElement.BackgroundColorProperty, new DynamicResource("White")));
                row.Children.Add(selectionBar);

                var nameLabel = new Label();
                nameLabel.SetDynamicResource(VisualElement.StyleProperty, "NormalLabel");
                nameLabel.SetBinding(Label.TextProperty, new Binding("FullName"));
                nameLabel.SetDynamicResource(Label.TextColorProperty, "Gray28");
                nameLabel.VerticalOptions = LayoutOptions.End;
                // The name is bold while the row's IsStudentCellSelected is true and plain
                // otherwise.
                nameLabel.Triggers.Add(CreateTrigger(typeof(Label), "True", Label.FontAttributesProperty, FontAttributes.Bold));
                nameLabel.Triggers.Add(CreateTrigger(typeof(Label), "False", Label.FontAttributesProperty, FontAttributes.None));
                row.Children.Add(nameLabel);

                var favoriteImage = new Image
                {
                    Margin = new Thickness(0d, 0d, 5d, 0d),
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                // The star shows only for favorite students. Its image is always "star_inactive",
                // because nothing here binds or triggers Source.
                favoriteImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFavorite"));
                favoriteImage.Source = ImageSource.FromFile("star_inactive");
                row.Children.Add(favoriteImage);

                cell.Children.Add(row);

                var separator = new BoxView
                {
                    Margin = new Thickness(5d, 0d, 0d, 0d)
                };
                separator.SetDynamicResource(VisualElement.StyleProperty, "SeparatorBoxview");
                cell.Children.Add(separator);

                return cell;
            }

            /// <summary>
            /// Unlike the playlist cells, these triggers bind to IsStudentCellSelected. Each
            /// applies one setter while the value matches and undoes it otherwise.
            /// </summary>
            private static DataTrigger CreateTrigger(Type targetType, string value, BindableProperty property, object setterValue) {
                var trigger = new DataTrigger(targetType)
                {
                    Binding = new Binding("IsStudentCellSelected"),
                    Value = value
                };
                trigger.Setters.Add(new Setter { Property = property, Value = setterValue });
                return trigger;
            }

            /// <summary>
            /// Walks parentValues in order and returns the first "root" found in the name scope of
            /// a bindable value. It skips values that are not bindable or have no scope, and
            /// returns null when none holds the name.
            /// </summary>
            private object FindRoot() {
                foreach (var value in parentValues)
                {
                    var bindable = value as BindableObject;
                    if (bindable == null)
                        continue;
                    var scope = NameScope.GetNameScope(bindable);
                    var found = scope?.FindByName("root");
                    if (found != null)
                        return found;
                }
                return null;
            }
        }
    }
}
