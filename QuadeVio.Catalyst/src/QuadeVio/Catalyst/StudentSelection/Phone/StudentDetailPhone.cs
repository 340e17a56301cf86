/*
 * Builds a student detail screen entirely in code: a top bar with a back tap and title, then a
 * scrollable rounded card holding the student's name and favourite star, a clear-progress link, a
 * fetch button with a hidden status label, a last-sync row with a refresh button, and a bound list
 * of playlists. Nearly every value and command is bound by property name to the page's
 * BindingContext, which is never set here, so whatever sets it must expose all those names.
 * CreateDataTrigger packages the repeated pattern of swapping one property, an image source or an
 * opacity, between two values as a bound flag reads "True" or "False".
 */
using QuadeVio.Catalyst;
using QuadeVio.Catalyst.XamarinEffects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadeVio.Catalyst.StudentSelection.Phone {
	public partial class StudentDetailPhone : ContentPage {
		public StudentDetailPhone () {
			InitializeComponent ();
		}

		private void InitializeComponent () {
			var trialDataFetchedLabel = new Label ();
			// The same page reference is handed to the playlist template loader further down, so
			// this assignment has to stay before that point.
			root = this;
			// The label is stored in a field before it is configured further down; it starts at
			// opacity 0, so other members can fade in "All data fetched." without rebuilding the
			// layout.
			TrialDataFetchedText = trialDataFetchedLabel;

			// Merging AppResourceDictionary into the page's own dictionary is what lets the style
			// and colour keys used below, such as "PageTitle" or "Green", resolve through dynamic
			// lookup.
			var pageResources = new ResourceDictionary ();
			pageResources.MergedDictionaries.Add (new AppResourceDictionary ());
			Resources = pageResources;

			// Spacing 0 keeps the navigation bar flush against the body with no gap between them.
			var pageLayout = new StackLayout { Spacing = 0 };

			// Navigation bar
			var navigationBar = new StackLayout ();
			navigationBar.SetDynamicResource (VisualElement.StyleProperty, "NavigationBarStackLayout");
			navigationBar.Effects.Add (new SafeAreaPaddingEffect ());

			// The tap recognizer sits on this padded layout rather than on the arrow image, so the
			// padding widens the touch target around the arrow.
			var backButton = new StackLayout { Padding = new Thickness (5, 5, 10, 5) };
			var backTap = new TapGestureRecognizer ();
			backTap.SetBinding (TapGestureRecognizer.CommandProperty, "NavigateToStudentListCommand");
			backButton.GestureRecognizers.Add (backTap);
			backButton.Children.Add (new Image {
				HorizontalOptions = LayoutOptions.Start,
				Source = ImageSource.FromFile ("back_arrow"),
				VerticalOptions = LayoutOptions.CenterAndExpand
			});
			navigationBar.Children.Add (backButton);

			var titleLabel = new Label { Text = "Student Dashboard" };
			titleLabel.SetDynamicResource (VisualElement.StyleProperty, "PageTitle");
			navigationBar.Children.Add (titleLabel);
			pageLayout.Children.Add (navigationBar);

			// Page body
			var contentLayout = new StackLayout {
				Padding = new Thickness (10),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			contentLayout.SetDynamicResource (VisualElement.BackgroundColorProperty, "GrayPageBackground");

			var scrollView = new ScrollView {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			// Padding of 1 leaves a one-unit strip around the white card, so the border colour
			// shows as a thin outline.
			var cardFrame = new Frame {
				Padding = new Thickness (1),
				CornerRadius = 8,
				HasShadow = false
			};
			cardFrame.SetDynamicResource (Frame.BorderColorProperty, "GrayBorderColor");

			var cardLayout = new StackLayout {
				Padding = new Thickness (20),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			// The radius 8 matches the Frame's CornerRadius so the inner white layout's corners
			// line up with the outline.
			cardLayout.SetValue (RoundCornersEffect.CornerRadiusProperty, 8);
			cardLayout.SetDynamicResource (VisualElement.BackgroundColorProperty, "White");

			// Student name and favourite star
			var studentHeader = new StackLayout { Orientation = StackOrientation.Horizontal };

			var favoriteImage = new Image { Margin = new Thickness (0, 0, 5, 0) };
			// Two triggers cover both states; while IsStudentFavorite matches neither, for example
			// before a BindingContext is set, no setter applies and the image has no source.
			favoriteImage.Triggers.Add (CreateDataTrigger (typeof (Image), "IsStudentFavorite", "True", Image.SourceProperty, ImageSource.FromFile ("star_active")));
			favoriteImage.Triggers.Add (CreateDataTrigger (typeof (Image), "IsStudentFavorite", "False", Image.SourceProperty, ImageSource.FromFile ("star_inactive")));
			var favoriteTap = new TapGestureRecognizer ();
			favoriteTap.SetBinding (TapGestureRecognizer.CommandProperty, "FavoriteStudentCommand");
			favoriteImage.GestureRecognizers.Add (favoriteTap);
			studentHeader.Children.Add (favoriteImage);

			var studentNameLabel = new Label {
				FontAttributes = FontAttributes.Bold,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			studentNameLabel.SetDynamicResource (VisualElement.StyleProperty, "TitleLabel");
			studentNameLabel.SetBinding (Label.TextProperty, "SelectedStudentFullname");
			// A dynamic resource set directly on TextColor takes precedence over any colour the
			// "TitleLabel" style would apply.
			studentNameLabel.SetDynamicResource (Label.TextColorProperty, "Gray20");
			studentHeader.Children.Add (studentNameLabel);
			cardLayout.Children.Add (studentHeader);

			// Clear progress and fetch trial data
			var actionsRow = new StackLayout {
				Orientation = StackOrientation.Horizontal,
				Spacing = 0
			};
			actionsRow.Children.Add (new Image {
				Margin = new Thickness (0, 0, 3, 0),
				HorizontalOptions = LayoutOptions.Start,
				Source = ImageSource.FromFile ("history")
			});

			var clearProgressLabel = new Label {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Text = "Clear Progress Bars",
				TextDecorations = TextDecorations.Underline,
				VerticalOptions = LayoutOptions.Center
			};
			clearProgressLabel.SetDynamicResource (VisualElement.StyleProperty, "GrayUnderlineLabel");
			clearProgressLabel.SetDynamicResource (Label.TextColorProperty, "Gray28");
			var clearProgressTap = new TapGestureRecognizer ();
			clearProgressTap.SetBinding (TapGestureRecognizer.CommandProperty, "ClearProgressBarsCommand");
			clearProgressLabel.GestureRecognizers.Add (clearProgressTap);
			clearProgressLabel.Effects.Add (new UnderlineEffect ());
			actionsRow.Children.Add (clearProgressLabel);

			// EndAndExpand takes the leftover width in the horizontal row and pushes the fetch
			// column to the right edge.
			var fetchColumn = new StackLayout {
				HorizontalOptions = LayoutOptions.EndAndExpand,
				VerticalOptions = LayoutOptions.Start
			};

			// The negative top margin of 15 lifts the status label up into the space above the
			// button; opacity 0, unlike IsVisible false, keeps that space reserved, so the button
			// does not shift when the label fades in.
			trialDataFetchedLabel.Margin = new Thickness (0, -15, 0, 0);
			trialDataFetchedLabel.FontSize = 12;
			trialDataFetchedLabel.HorizontalOptions = LayoutOptions.End;
			trialDataFetchedLabel.Opacity = 0;
			trialDataFetchedLabel.Text = "All data fetched.";
			fetchColumn.Children.Add (trialDataFetchedLabel);

			var fetchButton = new StackLayout {
				Padding = new Thickness (10),
				HorizontalOptions = LayoutOptions.EndAndExpand,
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.Center
			};
			fetchButton.SetValue (RoundCornersEffect.CornerRadiusProperty, 7);
			fetchButton.SetDynamicResource (VisualElement.BackgroundColorProperty, "Green");
			// Opacity only dims the button; the tap recognizer below stays attached and still
			// fires while greyed out.
			fetchButton.Triggers.Add (CreateDataTrigger (typeof (StackLayout), "IsFetchButtonGreyedOut", "True", VisualElement.OpacityProperty, 0.5));
			fetchButton.Triggers.Add (CreateDataTrigger (typeof (StackLayout), "IsFetchButtonGreyedOut", "False", VisualElement.OpacityProperty, 1d));
			var fetchTap = new TapGestureRecognizer ();
			// Unlike the other taps on this page, which bind commands, this one calls an event
			// handler on the page itself.
			fetchTap.Tapped += FetchTrialDataTapped;
			fetchButton.GestureRecognizers.Add (fetchTap);

			var fetchLabel = new Label ();
			fetchLabel.SetDynamicResource (VisualElement.StyleProperty, "NormalLabel");
			fetchLabel.SetBinding (Label.TextProperty, "FetchTrialText");
			fetchLabel.SetDynamicResource (Label.TextColorProperty, "White");
			fetchButton.Children.Add (fetchLabel);

			fetchColumn.Children.Add (fetchButton);
			actionsRow.Children.Add (fetchColumn);
			cardLayout.Children.Add (actionsRow);

			// Last sync and refresh
			var syncRow = new StackLayout {
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				Spacing = 0
			};

			var lastSyncLabel = new Label ();
			lastSyncLabel.SetBinding (Label.TextProperty, "LastSyncDateText");
			lastSyncLabel.SetDynamicResource (VisualElement.StyleProperty, "BlackTitleLabel");
			// These local values are set after the style, and local values win over style setters,
			// so the style cannot override this size, alignment or padding.
			lastSyncLabel.FontSize = 15;
			lastSyncLabel.HorizontalOptions = LayoutOptions.End;
			lastSyncLabel.HorizontalTextAlignment = TextAlignment.End;
			lastSyncLabel.FontAttributes = FontAttributes.Bold;
			lastSyncLabel.VerticalOptions = LayoutOptions.Center;
			lastSyncLabel.Padding = new Thickness (0, 0, 10, 0);
			syncRow.Children.Add (lastSyncLabel);

			var syncButton = new StackLayout {
				Padding = new Thickness (10),
				HorizontalOptions = LayoutOptions.EndAndExpand,
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.Center
			};
			syncButton.SetValue (RoundCornersEffect.CornerRadiusProperty, 7);
			syncButton.SetDynamicResource (VisualElement.BackgroundColorProperty, "Green");
			// Same dimming pair as the fetch button, driven by its own flag, so the two buttons
			// grey out independently.
			syncButton.Triggers.Add (CreateDataTrigger (typeof (StackLayout), "IsSyncRefreshButtonGreyedOut", "True", VisualElement.OpacityProperty, 0.5));
			syncButton.Triggers.Add (CreateDataTrigger (typeof (StackLayout), "IsSyncRefreshButtonGreyedOut", "False", VisualElement.OpacityProperty, 1d));
			var syncTap = new TapGestureRecognizer ();
			syncTap.SetBinding (TapGestureRecognizer.CommandProperty, "SyncRefreshCommand");
			syncButton.GestureRecognizers.Add (syncTap);

			var syncImage = new Image ();
			// The icon switches to "check" when the refresh reports complete and back to "refresh"
			// otherwise.
			syncImage.Triggers.Add (CreateDataTrigger (typeof (Image), "IsSyncRefreshComplete", "True", Image.SourceProperty, ImageSource.FromFile ("check")));
			syncImage.Triggers.Add (CreateDataTrigger (typeof (Image), "IsSyncRefreshComplete", "False", Image.SourceProperty, ImageSource.FromFile ("refresh")));
			syncButton.Children.Add (syncImage);

			syncRow.Children.Add (syncButton);
			cardLayout.Children.Add (syncRow);

			// Playlists
			var playlistsLabel = new Label {
				Margin = new Thickness (0, 10, 0, 0),
				Text = "Playlists"
			};
			playlistsLabel.SetDynamicResource (VisualElement.StyleProperty, "NormalLabel");
			cardLayout.Children.Add (playlistsLabel);

			var separator = new BoxView ();
			separator.SetDynamicResource (VisualElement.StyleProperty, "SeparatorBoxview");
			cardLayout.Children.Add (separator);

			var playlistsLayout = new StackLayout {
				Margin = new Thickness (0, 0, 0, 10),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Vertical,
				Spacing = 5,
				VerticalOptions = LayoutOptions.Center
			};
			// Each item in the bound Playlists collection becomes one child of this layout, built
			// from the template set on the next lines.
			playlistsLayout.SetBinding (BindableLayout.ItemsSourceProperty, new Binding ("Playlists", BindingMode.TwoWay));
			var playlistTemplateLoader = new PlaylistTemplateLoader { root = this };
			// DataTemplate keeps LoadDataTemplate as a factory and calls it once for every item to
			// create that item's view.
			BindableLayout.SetItemTemplate (playlistsLayout, new DataTemplate (playlistTemplateLoader.LoadDataTemplate));
			cardLayout.Children.Add (playlistsLayout);

			// The tree is nested inside out, card into frame into scroll view into body, and
			// Content is assigned last so the page receives a complete tree.
			cardFrame.Content = cardLayout;
			scrollView.Content = cardFrame;
			contentLayout.Children.Add (scrollView);
			pageLayout.Children.Add (contentLayout);
			Content = pageLayout;
		}

		/// <summary>
		/// Example: (typeof(StackLayout), "IsFetchButtonGreyedOut", "True", OpacityProperty, 0.5)
		/// gives a trigger that sets Opacity to 0.5 while the bound value matches "True" and drops
		/// that setter when it stops matching. setterValue must already have the property's type,
		/// which is why callers pass 1d rather than 1 for opacity.
		/// </summary>
		private static DataTrigger CreateDataTrigger (System.Type targetType, string path, string value, BindableProperty property, object setterValue) {
			var trigger = new DataTrigger (targetType) {
				Binding = new Binding (path),
				Value = value
			};
			trigger.Setters.Add (new Setter { Property = property, Value = setterValue });
			return trigger;
		}
	}
}
