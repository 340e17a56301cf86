/*
 * Builds the playlist card used as a list item on the phone student detail page. LoadDataTemplate
 * first finds the element named "root" among the values in parentValues, then builds a bordered
 * card. The card holds a selection bar, a settings icon, a tappable title with an arrow, and two
 * links that show only for the selected playlist. Item state such as IsSelected, Title,
 * IsSessionSettingsVisible, IsPlaylistsSeparator and ToggleCellCommand binds to the list item. The
 * start-session and navigation commands bind to the BindingContext of the root element, and each
 * tap passes the item itself as its parameter.
 */
#pragma warning disable RCS1059 // Avoid locking on publicly accessible instance.
#pragma warning disable RCS1213 // Remove unused member declaration.
namespace QuadeVio.Catalyst.StudentSelection.Phone {
	using System;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;
	using QuadeVio.Catalyst.XamarinEffects;
	
	
	public partial class StudentDetailPhone : global::Xamarin.Forms.ContentPage {
		private sealed partial class PlaylistCellTemplate {
			internal object LoadDataTemplate() {
				// Takes the first Element in parentValues whose name scope holds "root" and skips
				// values that are not Elements. When nothing matches, root stays null, and the
				// three bindings below that use root as their source get null.
				var root = parentValues.OfType<Element>()
					.Select(parent => parent.FindByName<object>("root"))
					.FirstOrDefault(found => found != null);

				// The outer item view returned to the list; its 5-unit bottom margin spaces
				// successive playlist cards.
				var container = new StackLayout {
					Margin = new Thickness(0, 0, 0, 5),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand
				};

				// A gray, rounded background. The white card inside it sits 1 unit in from every
				// side, so the gray shows as a thin rounded outline.
				var border = new StackLayout {
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand
				};
				border.SetValue(RoundCornersEffect.CornerRadiusProperty, 8);
				border.SetDynamicResource(VisualElement.BackgroundColorProperty, "GrayBorderColor");

				var card = new StackLayout {
					Margin = new Thickness(1),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand
				};
				card.SetValue(RoundCornersEffect.CornerRadiusProperty, 8);
				card.SetDynamicResource(VisualElement.BackgroundColorProperty, "White");

				var selectionBar = new BoxView { HeightRequest = 7 };
				// The bar, icon and title each get a True and a False trigger on IsSelected, so
				// each switches between two looks as the item's selection changes.
				selectionBar.Triggers.Add(CreateIsSelectedTrigger(typeof(BoxView), "True", VisualElement.BackgroundColorProperty, Color.FromHex("#006262")));
				selectionBar.Triggers.Add(CreateIsSelectedTrigger(typeof(BoxView), "False", VisualElement.BackgroundColorProperty, Color.FromHex("#CCCCCC")));
				card.Children.Add(selectionBar);

				var header = new StackLayout {
					Padding = new Thickness(5),
					Orientation = StackOrientation.Horizontal
				};

				var settingImage = new Image {
					Margin = new Thickness(5, 0, 5, 0),
					Source = ImageSource.FromFile("setting"),
					VerticalOptions = LayoutOptions.Center
				};
				// The True trigger sets the same image that Source already holds; only the False
				// case changes the icon.
				settingImage.Triggers.Add(CreateIsSelectedTrigger(typeof(Image), "True", Image.SourceProperty, ImageSource.FromFile("setting")));
				settingImage.Triggers.Add(CreateIsSelectedTrigger(typeof(Image), "False", Image.SourceProperty, ImageSource.FromFile("setting_inactive")));
				// ToggleCellCommand and its parameter come from the playlist item itself. The
				// title and link commands, by contrast, come from root.
				settingImage.GestureRecognizers.Add(CreateTap(new Binding("ToggleCellCommand")));
				header.Children.Add(settingImage);

				var titlePanel = new StackLayout {
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Orientation = StackOrientation.Horizontal,
					VerticalOptions = LayoutOptions.Center
				};
				// Tapping the title row runs StartTeachingSessionCommand from root's
				// BindingContext, with this playlist item as the parameter.
				var startTap = CreateTap(new Binding("BindingContext.StartTeachingSessionCommand", source: root));
				startTap.NumberOfTapsRequired = 1;
				titlePanel.GestureRecognizers.Add(startTap);

				var titleLabel = new Label {
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.Center
				};
				titleLabel.SetDynamicResource(VisualElement.StyleProperty, "BlackTitleLabel");
				titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
				titleLabel.Triggers.Add(CreateIsSelectedTrigger(typeof(Label), "True", Label.FontAttributesProperty, FontAttributes.Bold));
				titleLabel.Triggers.Add(CreateIsSelectedTrigger(typeof(Label), "False", Label.FontAttributesProperty, FontAttributes.None));
				titlePanel.Children.Add(titleLabel);

				var arrowFrame = new Frame {
					Padding = new Thickness(1),
					CornerRadius = 8,
					HasShadow = false
				};
				arrowFrame.SetDynamicResource(Frame.BorderColorProperty, "Green");

				var arrowPanel = new StackLayout {
					Padding = new Thickness(10)
				};
				arrowPanel.SetValue(RoundCornersEffect.CornerRadiusProperty, 8);
				arrowPanel.SetDynamicResource(VisualElement.BackgroundColorProperty, "White");
				arrowPanel.Children.Add(new Image {
					HorizontalOptions = LayoutOptions.EndAndExpand,
					Source = ImageSource.FromFile("long_right_arrow"),
					VerticalOptions = LayoutOptions.Center
				});
				arrowFrame.Content = arrowPanel;
				titlePanel.Children.Add(arrowFrame);

				header.Children.Add(titlePanel);
				card.Children.Add(header);

				var separator = new BoxView();
				separator.SetDynamicResource(VisualElement.StyleProperty, "SeparatorBoxview");
				card.Children.Add(separator);

				var links = new StackLayout {
					Margin = new Thickness(40, 0, 0, 0),
					Spacing = 15
				};
				// The whole link block is hidden unless this playlist is selected. Session
				// Settings also needs IsSessionSettingsVisible, while Programs to Run shows
				// whenever the block does.
				links.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelected"));

				var sessionSettingsLabel = new Label {
					Margin = new Thickness(0, 5, 0, 0),
					Text = "Session Settings"
				};
				sessionSettingsLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSessionSettingsVisible"));
				sessionSettingsLabel.SetDynamicResource(VisualElement.StyleProperty, "GrayUnderlineLabel");
				var sessionSettingsTap = CreateTap(new Binding("BindingContext.NavigateToSessionSettingsCommand", source: root));
				sessionSettingsTap.NumberOfTapsRequired = 1;
				sessionSettingsLabel.GestureRecognizers.Add(sessionSettingsTap);
				sessionSettingsLabel.Effects.Add(new UnderlineEffect());
				links.Children.Add(sessionSettingsLabel);

				var programsLabel = new Label {
					Margin = new Thickness(0, 0, 0, 5),
					Text = "Programs to Run"
				};
				programsLabel.SetDynamicResource(VisualElement.StyleProperty, "GrayUnderlineLabel");
				var programsTap = CreateTap(new Binding("BindingContext.NavigateToPlaylistProgramCommand", source: root));
				programsTap.NumberOfTapsRequired = 1;
				programsLabel.GestureRecognizers.Add(programsTap);
				programsLabel.Effects.Add(new UnderlineEffect());
				links.Children.Add(programsLabel);

				card.Children.Add(links);
				border.Children.Add(card);
				container.Children.Add(border);

				var playlistsSeparator = new BoxView {
					Margin = new Thickness(40, 10, 40, 10)
				};
				// A separator below the bordered card, outside it, shown only for items whose
				// IsPlaylistsSeparator is true.
				playlistsSeparator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPlaylistsSeparator"));
				playlistsSeparator.SetDynamicResource(VisualElement.StyleProperty, "SeparatorBoxview");
				container.Children.Add(playlistsSeparator);

				return container;
			}

			/// <summary>
			/// Builds a DataTrigger for targetType. It applies its single setter while the item's
			/// IsSelected matches value, and undoes it when the value stops matching.
			/// </summary>
			private static DataTrigger CreateIsSelectedTrigger(Type targetType, string value, BindableProperty property, object setterValue) {
				var trigger = new DataTrigger(targetType) {
					Binding = new Binding("IsSelected"),
					Value = value
				};
				trigger.Setters.Add(new Setter { Property = property, Value = setterValue });
				return trigger;
			}

			/// <summary>
			/// Binds the tap's command through the given binding. The "." path passes the whole
			/// bound item as the command parameter.
			/// </summary>
			private static TapGestureRecognizer CreateTap(BindingBase command) {
				var tap = new TapGestureRecognizer();
				tap.SetBinding(TapGestureRecognizer.CommandProperty, command);
				tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
				return tap;
			}
		}
	}
}
#pragma warning restore RCS1213 // Remove unused member declaration.
#pragma warning restore RCS1059 // Avoid locking on publicly accessible instance.
