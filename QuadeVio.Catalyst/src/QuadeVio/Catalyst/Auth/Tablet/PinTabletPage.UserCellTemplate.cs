/*
 * Builds, in code, the list cell for one user on the tablet PIN screen. The cell is a rounded card
 * with a coloured strip on its left edge, an initials circle, the user's name and location, a sync
 * spinner and a Remove link. Every visual value is bound to the user item except Remove's command,
 * which comes from the user list's binding context, found by name through the scopes in
 * parentValues. Each call to LoadDataTemplate returns a new cell with its own name scope.
 */
namespace QuadeVio.Catalyst.Auth.Tablet
{
    using QuadeVio.Catalyst.CustomControls;
    using QuadeVio.Catalyst.XamarinEffects;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;

    public partial class PinTabletPage : ContentPage
    {
        private sealed partial class UserCellTemplate
        {
            internal object LoadDataTemplate()
            {
                var cell = new NoHighlightCell();
                // Each cell gets a fresh name scope, separate from the page's scope.
                NameScope.SetNameScope(cell, new NameScope());

                var outerFrame = new Frame
                {
                    Margin = new Thickness(16, 5, 16, 5),
                    Padding = new Thickness(0),
                    BorderColor = Color.FromHex("#CCCCCC"),
                    CornerRadius = 8,
                    HasShadow = false
                };

                var innerFrame = new Frame
                {
                    Margin = new Thickness(1),
                    Padding = new Thickness(0),
                    CornerRadius = 5,
                    HasShadow = false,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                // A dynamic resource, so the background follows the application resource stored
                // under the White key, including later replacements of that entry.
                innerFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "White");

                var cardLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.Start
                };
                // Sets RoundCornersEffect's corner radius attached property on the card, using the
                // same radius of 8 as the outer frame.
                cardLayout.SetValue(RoundCornersEffect.CornerRadiusProperty, 8);

                // A strip 5 wide at the card's left edge. Its height comes from FillAndExpand
                // inside the horizontal card, not from the HeightRequest of 1, and its colour
                // comes from the item's SelectedColor.
                var selectionMarker = new BoxView
                {
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 5
                };
                selectionMarker.SetBinding(VisualElement.BackgroundColorProperty, new Binding("SelectedColor"));
                cardLayout.Children.Add(selectionMarker);

                var contentLayout = new StackLayout
                {
                    Padding = new Thickness(5, 5, 0, 5),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                // Background and opacity are bound on contentLayout, not on the card, so an item
                // with a low Opacity dims its content while the left strip stays at full opacity.
                contentLayout.SetBinding(VisualElement.BackgroundColorProperty, new Binding("CellBackgroundColor"));
                contentLayout.SetBinding(VisualElement.OpacityProperty, new Binding("Opacity"));

                // OnPlatform gives a corner radius of 20 on iOS, which is half the 40 by 40 size,
                // and 80 on Android. On any other platform it falls back to its Default, which is
                // 0 for float.
                var initialsFrame = new Frame
                {
                    Padding = new Thickness(0),
                    HasShadow = false,
                    HeightRequest = 40,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 40,
                    CornerRadius = (float)new OnPlatform<float> { Android = 80f, iOS = 20f }
                };
                initialsFrame.SetBinding(VisualElement.BackgroundColorProperty, new Binding("InitialCircleColor"));

                var initialsLabel = new Label
                {
                    Padding = new Thickness(0),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 23,
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // The circle's text and text colour come from the item's UserInitials and
                // LetterColoring.
                initialsLabel.SetBinding(Label.TextProperty, new Binding("UserInitials"));
                initialsLabel.SetBinding(Label.TextColorProperty, new Binding("LetterColoring"));
                initialsFrame.Content = initialsLabel;
                contentLayout.Children.Add(initialsFrame);

                var detailsLayout = new StackLayout
                {
                    Padding = new Thickness(5, 5, 0, 5),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0
                };

                var userInfoLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.Fill
                };

                var nameLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    VerticalOptions = LayoutOptions.EndAndExpand
                };
                // The name colour is the Gray20 dynamic resource, while the location label below
                // uses a fixed colour.
                nameLabel.SetBinding(Label.TextProperty, new Binding("FullName"));
                nameLabel.SetDynamicResource(Label.TextColorProperty, "Gray20");
                userInfoLayout.Children.Add(nameLabel);

                var locationLabel = new Label
                {
                    TextColor = Color.FromHex("#474747"),
                    VerticalOptions = LayoutOptions.EndAndExpand
                };
                locationLabel.SetBinding(Label.TextProperty, new Binding("Location"));
                userInfoLayout.Children.Add(locationLabel);
                detailsLayout.Children.Add(userInfoLayout);

                var actionsLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Orientation = StackOrientation.Horizontal
                };

                var syncIndicator = new ActivityIndicator
                {
                    HeightRequest = 20,
                    HorizontalOptions = LayoutOptions.Start,
                    WidthRequest = 20,
                    Color = Color.Black
                };
                // IsSyncing drives both spinning and visibility, so while it is false the
                // indicator is hidden and takes no room in the row.
                syncIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsSyncing"));
                syncIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSyncing"));
                actionsLayout.Children.Add(syncIndicator);

                var removeLabel = new Label
                {
                    Padding = new Thickness(0, 0, 14, 0),
                    FontSize = 13,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Text = "Remove",
                    TextColor = Color.FromHex("#BB3734"),
                    TextDecorations = TextDecorations.Underline,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // The Remove link shows only while the item's ManagingUsers is true.
                removeLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ManagingUsers"));

                var removeTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                // The command lives on the user list's view model, not on the item. So the binding
                // source is the userSelectionArea element, found through FindByName, and the path
                // goes through its BindingContext. If no scope holds that name, the source is
                // null.
                removeTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.RemoveUserCommand", source: FindByName("userSelectionArea")));
                // The command parameter is the user item of this cell itself.
                removeTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                removeLabel.GestureRecognizers.Add(removeTap);
                removeLabel.Effects.Add(new UnderlineEffect());
                actionsLayout.Children.Add(removeLabel);

                detailsLayout.Children.Add(actionsLayout);
                contentLayout.Children.Add(detailsLayout);
                cardLayout.Children.Add(contentLayout);
                innerFrame.Content = cardLayout;
                outerFrame.Content = innerFrame;
                // The result is an outer frame (grey border, radius 8) around an inner frame
                // (radius 5, margin 1), which holds the card.
                cell.View = outerFrame;
                return cell;
            }

            /// <summary>
            /// Walks parentValues in order and returns the first match for name in the name scope
            /// of any BindableObject among them. Values that are not bindable, or that have no
            /// scope, are skipped. Returns null when nothing matches, and throws if parentValues
            /// itself is null.
            /// </summary>
            private object FindByName(string name)
            {
                foreach (var value in parentValues)
                {
                    var scope = value is BindableObject bindable ? NameScope.GetNameScope(bindable) : null;
                    var found = scope?.FindByName(name);
                    if (found != null)
                        return found;
                }

                return null;
            }
        }
    }
}
