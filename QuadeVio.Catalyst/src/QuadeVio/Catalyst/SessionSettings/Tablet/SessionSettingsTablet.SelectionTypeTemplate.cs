/*
 * Gives the tablet page a parameterless constructor and a factory for the selection-type item
 * template. Each time the template is applied, the lambda builds a fresh view tree that binds to
 * the page through this. Its enabled state and tap command come from the page's BindingContext,
 * and the check box and name come from the item. The row is input-transparent, so a tap reaches
 * only the container's gesture, which sends the item to SelectionTypesSelectedCommand.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace QuadeVio.Catalyst.SessionSettings.Tablet
{
	public partial class SessionSettingsTablet : ContentPage
	{
		/// <summary>
		/// Builds only the XAML layout; the view model and the saved content are set by the
		/// constructor in SessionSettingsTablet.xaml.cs.
		/// </summary>
		public SessionSettingsTablet()
		{
			InitializeComponent();
		}

		private DataTemplate CreateSelectionTypeTemplate()
		{
			return new DataTemplate(() =>
			{
				var container = new StackLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.Start
				};
				container.SetBinding(VisualElement.IsEnabledProperty,
					new Binding("BindingContext.MomentumControlEnabled", BindingMode.TwoWay, source: this));

				var tapGesture = new TapGestureRecognizer();
				tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
					new Binding("BindingContext.SelectionTypesSelectedCommand", source: this));
				tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
				container.GestureRecognizers.Add(tapGesture);

				var row = new StackLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					InputTransparent = true,
					Orientation = StackOrientation.Horizontal,
					VerticalOptions = LayoutOptions.Start
				};

				var checkBox = new CheckBox
				{
					HorizontalOptions = LayoutOptions.Start
				};
				checkBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsChecked"));
				// Unlike the container's binding, this path is read from the item, not from the
				// page's view model.
				checkBox.SetBinding(VisualElement.IsEnabledProperty, new Binding("MomentumControlEnabled"));
				checkBox.SetDynamicResource(VisualElement.StyleProperty, "CheckboxStyle");
				checkBox.VerticalOptions = LayoutOptions.Start;
				row.Children.Add(checkBox);

				var nameLabel = new Label();
				nameLabel.SetDynamicResource(VisualElement.StyleProperty, "BlackTitleLabel");
				nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
				nameLabel.VerticalOptions = LayoutOptions.Center;

				// Bold while the item's IsChecked is true, regular while it is false.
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

				row.Children.Add(nameLabel);
				container.Children.Add(row);
				return container;
			});
		}
	}
}
