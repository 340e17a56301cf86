/*
 * Builds the tablet playlist cell. LoadPlaylistCellTemplate builds one item view per call and is
 * set as PlaylistsList's item template when the page first gets a binding context. The card
 * matches the phone playlist layout: a gray rounded border around a white card with a selection
 * bar, a settings icon, a title row with an arrow, and links shown only when the item is selected.
 * Item properties bind to the playlist item. The start-session and navigation commands use this
 * page as their binding source, so they follow the page's BindingContext and receive the item as
 * their parameter.
 */
using System;
using QuadeVio.Catalyst.XamarinEffects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.StudentSelection.Tablet
{
    public partial class ListStudentsTablet : ContentPage
    {
        /// <summary>
        /// InitializeComponent builds the XAML tree. The item templates for its lists are assigned
        /// later, in OnBindingContextChanged.
        /// </summary>
        public ListStudentsTablet()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The DataTemplate calls this once per playlist that needs a view, so every call returns a
        /// new, unshared tree rooted at the outer StackLayout.
        /// </summary>
        private View LoadPlaylistCellTemplate()
        {
            var cell = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var border = new StackLayout
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // The border stack supplies the gray color and rounded corners. The card's 1-unit
            // margin below lets that gray show as a thin outline around the white card.
            border.SetValue(RoundCornersEffect.CornerRadiusProperty, 8);
            border.SetDynamicResource(VisualElement.BackgroundColorProperty, "GrayBorderColor");

            var card = new StackLayout
            {
                Margin = new Thickness(1),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            card.SetValue(RoundCornersEffect.CornerRadiusProperty, 8);
            card.SetDynamicResource(VisualElement.BackgroundColorProperty, "White");

            // A 7-unit strip at the top of the card; its color shows the selection state through
            // the two IsSelected triggers.
            var selectionBar = new BoxView { HeightRequest = 7d };
            selectionBar.Triggers.Add(CreateSelectionTrigger(typeof(BoxView), "True", VisualElement.BackgroundColorProperty, Color.FromHex("#006262")));
            selectionBar.Triggers.Add(CreateSelectionTrigger(typeof(BoxView), "False", VisualElement.BackgroundColorProperty, Color.FromHex("#CCCCCC")));
            card.Children.Add(selectionBar);

            var header = new StackLayout
            {
                Padding = new Thickness(5),
                Orientation = StackOrientation.Horizontal
            };

            var settingsImage = new Image
            {
                Margin = new Thickness(5, 0, 5, 0),
                Source = ImageSource.FromFile("setting"),
                VerticalOptions = LayoutOptions.Center
            };
            // Source starts as "setting", which the True trigger repeats. Only an unselected item
            // swaps to "setting_inactive", and the starting image returns when that trigger
            // releases.
            settingsImage.Triggers.Add(CreateSelectionTrigger(typeof(Image), "True", Image.SourceProperty, ImageSource.FromFile("setting")));
            settingsImage.Triggers.Add(CreateSelectionTrigger(typeof(Image), "False", Image.SourceProperty, ImageSource.FromFile("setting_inactive")));
            // The toggle binds to the item's own ToggleCellCommand with the item as its parameter,
            // not to the page's view model.
            var toggleTap = new TapGestureRecognizer();
            toggleTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ToggleCellCommand"));
            toggleTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            settingsImage.GestureRecognizers.Add(toggleTap);
            header.Children.Add(settingsImage);

            var titleRow = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center
            };
            // Tapping the title row invokes the page view model's StartTeachingSessionCommand with
            // this playlist item as the parameter.
            titleRow.GestureRecognizers.Add(CreateRootCommandTap("BindingContext.StartTeachingSessionCommand"));

            var titleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            titleLabel.SetDynamicResource(VisualElement.StyleProperty, "BlackTitleLabel");
            titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
            // Selected titles are bold and unselected ones plain.
            titleLabel.Triggers.Add(CreateSelectionTrigger(typeof(Label), "True", Label.FontAttributesProperty, FontAttributes.Bold));
            titleLabel.Triggers.Add(CreateSelectionTrigger(typeof(Label), "False", Label.FontAttributesProperty, FontAttributes.None));
            titleRow.Children.Add(titleLabel);

            var arrowFrame = new Frame
            {
                Padding = new Thickness(1),
                CornerRadius = 8f,
                HasShadow = false
            };
            arrowFrame.SetDynamicResource(Frame.BorderColorProperty, "Green");

            var arrowContainer = new StackLayout { Padding = new Thickness(10) };
            arrowContainer.SetValue(RoundCornersEffect.CornerRadiusProperty, 8);
            arrowContainer.SetDynamicResource(VisualElement.BackgroundColorProperty, "White");
            arrowContainer.Children.Add(new Image
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = ImageSource.FromFile("long_right_arrow"),
                VerticalOptions = LayoutOptions.Center
            });
            arrowFrame.Content = arrowContainer;
            titleRow.Children.Add(arrowFrame);

            header.Children.Add(titleRow);
            card.Children.Add(header);

            var separator = new BoxView();
            separator.SetDynamicResource(VisualElement.StyleProperty, "SeparatorBoxview");
            card.Children.Add(separator);

            var links = new StackLayout
            {
                Margin = new Thickness(40, 0, 0, 0),
                Spacing = 15d
            };
            // All links are hidden while the item is not selected. Session Settings also needs
            // IsSessionSettingsVisible, whereas Programs to Run has no extra condition.
            links.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelected"));

            var sessionSettingsLabel = new Label
            {
                Margin = new Thickness(0, 5, 0, 0),
                Text = "Session Settings"
            };
            sessionSettingsLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSessionSettingsVisible"));
            sessionSettingsLabel.SetDynamicResource(VisualElement.StyleProperty, "GrayUnderlineLabel");
            sessionSettingsLabel.GestureRecognizers.Add(CreateRootCommandTap("BindingContext.NavigateToSessionSettingsCommand"));
            sessionSettingsLabel.Effects.Add(new UnderlineEffect());
            links.Children.Add(sessionSettingsLabel);

            var programsLabel = new Label
            {
                Margin = new Thickness(0, 0, 0, 5),
                Text = "Programs to Run"
            };
            programsLabel.SetDynamicResource(VisualElement.StyleProperty, "GrayUnderlineLabel");
            programsLabel.GestureRecognizers.Add(CreateRootCommandTap("BindingContext.NavigateToPlaylistProgramCommand"));
            programsLabel.Effects.Add(new UnderlineEffect());
            links.Children.Add(programsLabel);

            card.Children.Add(links);
            border.Children.Add(card);
            cell.Children.Add(border);

            var playlistsSeparator = new BoxView { Margin = new Thickness(40, 10, 40, 10) };
            // Placed after the border, outside the card, and visible only for items where
            // IsPlaylistsSeparator is true.
            playlistsSeparator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPlaylistsSeparator"));
            playlistsSeparator.SetDynamicResource(VisualElement.StyleProperty, "SeparatorBoxview");
            cell.Children.Add(playlistsSeparator);

            return cell;
        }

        /// <summary>
        /// Returns a trigger bound to the item's IsSelected. It applies its one setter while the
        /// value matches and undoes it when the value no longer matches, so calls come in True and
        /// False pairs.
        /// </summary>
        private static DataTrigger CreateSelectionTrigger(Type targetType, string value, BindableProperty property, object setterValue)
        {
            var trigger = new DataTrigger(targetType)
            {
                Binding = new Binding("IsSelected"),
                Value = value
            };
            trigger.Setters.Add(new Setter { Property = property, Value = setterValue });
            return trigger;
        }

        /// <summary>
        /// commandPath is resolved against this page, so "BindingContext.X" reads command X from
        /// the page's current view model and rebinds if that BindingContext changes. The "." path
        /// makes the item view's own BindingContext, the playlist item, the command parameter.
        /// </summary>
        private TapGestureRecognizer CreateRootCommandTap(string commandPath)
        {
            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, source: this));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            return tap;
        }
    }
}
