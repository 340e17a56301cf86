/*
 * Builds, in code, the view tree for one student row: a vertical root holding a horizontal name
 * row and a styled separator below it. The root first walks the parentValues sequence to find an
 * element registered under the name "root", so that a tap can reach a command on that element's
 * binding context. Inside the name row, a narrow marker bar, the name label and the row background
 * each carry a pair of data triggers on IsStudentCellSelected. These triggers switch colours and
 * bold text between the selected and unselected looks. A favourite star follows IsFavorite.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace QuadeVio.Catalyst.StudentSelection.Phone
{
    public partial class ListStudentsPhone : ContentPage
    {
        private sealed partial class StudentCellTemplate
        {
            /// <summary>
            /// Creates a new, unshared tree on each call and returns it as object, so every row
            /// gets its own views, triggers and gesture recognizer.
            /// </summary>
            internal object LoadDataTemplate()
            {
                StackLayout TibicStudentNameRootStackLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                // If no scope yields "root", this stays null and the command binding below has no
                // explicit source.
                object rootReference = null;
                // Stops at the first BindableObject whose name scope resolves "root"; entries that
                // are not BindableObjects, or that have no scope, are skipped.
                foreach (BindableObject parent in parentValues.OfType<BindableObject>())
                {
                    INameScope scope = NameScope.GetNameScope(parent);
                    rootReference = scope?.FindByName("root");
                    if (rootReference != null)
                        break;
                }

                TapGestureRecognizer TibicStudent = new TapGestureRecognizer();
                // The path runs through BindingContext, so the command comes from the root
                // element's context rather than from the row's item.
                TibicStudent.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.StudentSelectedCommand", source: rootReference));
                // "." binds the row's own binding context, so the tapped item itself is passed to
                // the command.
                TibicStudent.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                TibicStudentNameRootStackLayout.GestureRecognizers.Add(TibicStudent);

                StackLayout TibicStudentNameStackLayout = new StackLayout
                {
                    Margin = new Thickness(4, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal
                };

                // Both values of IsStudentCellSelected have a trigger, so a row that is reused or
                // deselected goes back to the White background instead of keeping LighterGreen.
                DataTrigger selectedRowTrigger = new DataTrigger(typeof(StackLayout))
                {
                    Binding = new Binding("IsStudentCellSelected"),
                    Value = "True"
                };
                selectedRowTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = new DynamicResource("LighterGreen") });
                TibicStudentNameStackLayout.Triggers.Add(selectedRowTrigger);

                DataTrigger unselectedRowTrigger = new DataTrigger(typeof(StackLayout))
                {
                    Binding = new Binding("IsStudentCellSelected"),
                    Value = "False"
                };
                unselectedRowTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = new DynamicResource("White") });
                TibicStudentNameStackLayout.Triggers.Add(unselectedRowTrigger);

                // A 5-unit-wide bar at the row's left edge; the triggers below make it
                // GreenPinPage when selected and White otherwise.
                BoxView TibicStudentNameBoxView = new BoxView
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 5
                };

                DataTrigger selectedMarkerTrigger = new DataTrigger(typeof(BoxView))
                {
                    Binding = new Binding("IsStudentCellSelected"),
                    Value = "True"
                };
                selectedMarkerTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = new DynamicResource("GreenPinPage") });
                TibicStudentNameBoxView.Triggers.Add(selectedMarkerTrigger);

                DataTrigger unselectedMarkerTrigger = new DataTrigger(typeof(BoxView))
                {
                    Binding = new Binding("IsStudentCellSelected"),
                    Value = "False"
                };
                unselectedMarkerTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = new DynamicResource("White") });
                TibicStudentNameBoxView.Triggers.Add(unselectedMarkerTrigger);

                TibicStudentNameStackLayout.Children.Add(TibicStudentNameBoxView);

                Label bySNLabel = new Label();
                // Style is set before the TextColor resource, so Gray28 overrides any text colour
                // that NormalLabel would give.
                bySNLabel.SetDynamicResource(VisualElement.StyleProperty, "NormalLabel");
                bySNLabel.SetBinding(Label.TextProperty, new Binding("FullName"));
                bySNLabel.SetDynamicResource(Label.TextColorProperty, "Gray28");
                bySNLabel.VerticalOptions = LayoutOptions.End;

                // Selection makes the name bold; the matching trigger below resets it to
                // FontAttributes.None.
                DataTrigger selectedLabelTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("IsStudentCellSelected"),
                    Value = "True"
                };
                selectedLabelTrigger.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
                bySNLabel.Triggers.Add(selectedLabelTrigger);

                DataTrigger unselectedLabelTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("IsStudentCellSelected"),
                    Value = "False"
                };
                unselectedLabelTrigger.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.None });
                bySNLabel.Triggers.Add(unselectedLabelTrigger);

                TibicStudentNameStackLayout.Children.Add(bySNLabel);

                // EndAndExpand takes the leftover width and pushes the star to the right edge, 5
                // units in. The source stays "star_inactive" whatever the item's state.
                Image TibicStudentIsFavoriteImage = new Image
                {
                    Margin = new Thickness(0, 0, 5, 0),
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Source = "star_inactive"
                };
                // The star is hidden unless IsFavorite is true, and takes no space when hidden.
                TibicStudentIsFavoriteImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFavorite"));
                TibicStudentNameStackLayout.Children.Add(TibicStudentIsFavoriteImage);

                TibicStudentNameRootStackLayout.Children.Add(TibicStudentNameStackLayout);

                // The separator's look comes from the SeparatorBoxview style. Its 5-unit left
                // margin lines it up with the end of the marker bar.
                BoxView TibicStudentNameBoxView1 = new BoxView
                {
                    Margin = new Thickness(5, 0, 0, 0)
                };
                TibicStudentNameBoxView1.SetDynamicResource(VisualElement.StyleProperty, "SeparatorBoxview");
                TibicStudentNameRootStackLayout.Children.Add(TibicStudentNameBoxView1);

                return TibicStudentNameRootStackLayout;
            }
        }
    }
}
