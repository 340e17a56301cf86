/*
 * Builds, in code, the view for one favorite student in the favorites list of ListStudentsPhone. A
 * tap on the cell runs FavoriteStudentSelectedCommand from the BindingContext of the nearest
 * ancestor ListStudentsPhone, with the student item as parameter. Pairs of data triggers built by
 * CreateSelectionTrigger drive the cell's look from the item's IsStudentCellSelected. When true,
 * the row gets a green background and pin, a bold name and the active star; when false, white
 * backgrounds, a regular name and the inactive star.
 */
#pragma warning disable RECS0092 // Warns when a type is generic enumerable but does not derive from IEnumerable

using System;

using System.Collections;

using System.Collections.Generic;





















using Xamarin.Forms;

using Xamarin.Forms.Internals;

using Xamarin.Forms.Xaml;





namespace QuadeVio.Catalyst.StudentSelection.Phone

{


    public partial class ListStudentsPhone : ContentPage

    {

        private sealed partial class FavoriteStudentTemplate

        {

            internal object LoadDataTemplate()

            {

                var cell = new StackLayout

                {

                    HorizontalOptions = LayoutOptions.FillAndExpand,

                    Orientation = StackOrientation.Vertical,

                    Spacing = 0d,

                    VerticalOptions = LayoutOptions.FillAndExpand

                };



                var tapGesture = new TapGestureRecognizer();

                // FindAncestor resolves only once the cell sits under the page in the visual tree;
                // until then the command is unset and a tap runs nothing.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,

                    new Binding("BindingContext.FavoriteStudentSelectedCommand",

                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ListStudentsPhone))));

                // Binding "." passes the student item itself, so the command knows which favorite
                // was tapped.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                cell.GestureRecognizers.Add(tapGesture);



                var row = new StackLayout

                {

                    Margin = new Thickness(4d, 0d, 0d, 0d),

                    HorizontalOptions = LayoutOptions.FillAndExpand,

                    Orientation = StackOrientation.Horizontal

                };

                // Each property gets one trigger for true and one for false, so both states set an
                // explicit value; a null IsStudentCellSelected matches neither trigger.
                row.Triggers.Add(CreateSelectionTrigger(typeof(StackLayout), true, VisualElement.BackgroundColorProperty, new DynamicResource("LighterGreen")));

                row.Triggers.Add(CreateSelectionTrigger(typeof(StackLayout), false, VisualElement.BackgroundColorProperty, new DynamicResource("White")));



                var selectionPin = new BoxView

                {

                    VerticalOptions = LayoutOptions.FillAndExpand,

                    WidthRequest = 5d

                };

                selectionPin.Triggers.Add(CreateSelectionTrigger(typeof(BoxView), true, VisualElement.BackgroundColorProperty, new DynamicResource("GreenPinPage")));

                selectionPin.Triggers.Add(CreateSelectionTrigger(typeof(BoxView), false, VisualElement.BackgroundColorProperty, new DynamicResource("White")));

                row.Children.Add(selectionPin);



                var nameLabel = new Label

                {

                    VerticalOptions = LayoutOptions.End

                };

                nameLabel.SetDynamicResource(VisualElement.StyleProperty, "NormalLabel");

                nameLabel.SetBinding(Label.TextProperty, new Binding("FullName"));

                // Set directly on the label, this text color takes precedence over any text color
                // the NormalLabel style sets.
                nameLabel.SetDynamicResource(Label.TextColorProperty, "Gray28");

                nameLabel.Triggers.Add(CreateSelectionTrigger(typeof(Label), true, Label.FontAttributesProperty, FontAttributes.Bold));

                nameLabel.Triggers.Add(CreateSelectionTrigger(typeof(Label), false, Label.FontAttributesProperty, FontAttributes.None));

                row.Children.Add(nameLabel);



                // EndAndExpand pushes the star to the row's right end, 5 units in from the edge.
                var starImage = new Image

                {

                    Margin = new Thickness(0d, 0d, 5d, 0d),

                    HorizontalOptions = LayoutOptions.EndAndExpand

                };

                starImage.Triggers.Add(CreateSelectionTrigger(typeof(Image), true, Image.SourceProperty, ImageSource.FromFile("star_active")));

                starImage.Triggers.Add(CreateSelectionTrigger(typeof(Image), false, Image.SourceProperty, ImageSource.FromFile("star_inactive")));

                row.Children.Add(starImage);



                cell.Children.Add(row);



                // The cell's spacing is 0, so this separator sits directly under the row.
                var separator = new BoxView

                {

                    Margin = new Thickness(5d, 0d, 0d, 0d)

                };

                separator.SetDynamicResource(VisualElement.StyleProperty, "SeparatorBoxview");

                cell.Children.Add(separator);



                return cell;

            }



            /// <summary>
            /// Compares the bound IsStudentCellSelected with the boxed bool isSelected. value may
            /// be a plain object or a DynamicResource, which the setter resolves against the
            /// element's resources.
            /// </summary>
            private static DataTrigger CreateSelectionTrigger(Type targetType, bool isSelected, BindableProperty property, object value)

            {

                var trigger = new DataTrigger(targetType)

                {

                    Binding = new Binding("IsStudentCellSelected"),

                    Value = isSelected

                };

                trigger.Setters.Add(new Setter { Property = property, Value = value });

                return trigger;

            }

        }

    }

}
