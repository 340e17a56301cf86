/*
 * Loads this page's XAML at runtime, stores its named controls in fields, and builds in code one
 * item view for a list of momentum types. Each item is a tappable layout that holds a checkbox and
 * a name label, both bound to the item. Enabled state and the tap command come from the page's own
 * BindingContext through the root field. The label turns bold while the item's IsChecked is set.
 * ItemTemplateLoader here carries only the same two fields.
 */
namespace QuadeVio.Catalyst.SessionSettings.Tablet
{
	using Xamarin.Forms;
	using Xamarin.Forms.Internals;
	public partial class SessionSettingsTablet : global::Xamarin.Forms.ContentPage
	{
		private void __InitComponentRuntime()
		{
			// The XAML must be loaded first, because the FindByName lookups below can only find
			// elements that this load has created.
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(SessionSettingsTablet));
			root = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ContentPage>(this, "root");
			targetSwitch = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::QuadeVio.Catalyst.CustomControls.CustomSwitch>(this, "targetSwitch");
			momentumSwitch = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::QuadeVio.Catalyst.CustomControls.CustomSwitch>(this, "momentumSwitch");
		}

		private sealed class MomentumTypeTemplateLoader
		{
			internal object[] parentValues;
			/// <summary>
			/// Bindings use this page as their source, so they read the page's view model instead
			/// of the list item.
			/// </summary>
			internal SessionSettingsTablet root;

			public MomentumTypeTemplateLoader()
			{
			}

			/// <summary>
			/// Each call builds a new, separate view tree for one item.
			/// </summary>
			internal object LoadDataTemplate()
			{
				var itemLayout = new StackLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.Start
				};
				// Each item gets its own name scope, so its names stay apart from the page's.
				NameScope.SetNameScope(itemLayout, new NameScope());
				// The path starts with BindingContext on the page, so every item is disabled
				// together when MomentumControlEnabled is false.
				itemLayout.SetBinding(VisualElement.IsEnabledProperty, new Binding("BindingContext.MomentumControlEnabled", BindingMode.OneWay, source: root));

				var tapGesture = new TapGestureRecognizer();
				tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.MomentumTypeSelectedCommand", source: root));
				// The path "." passes the bound item itself to the command.
				tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
				itemLayout.GestureRecognizers.Add(tapGesture);

				var rowLayout = new StackLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					InputTransparent = true,
					Orientation = StackOrientation.Horizontal,
					VerticalOptions = LayoutOptions.Start
				};

				var checkBox = new CheckBox
				{
					HorizontalOptions = LayoutOptions.Start,
					VerticalOptions = LayoutOptions.Start
				};
				checkBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsChecked"));
				checkBox.SetDynamicResource(VisualElement.StyleProperty, "CheckboxStyle");
				rowLayout.Children.Add(checkBox);

				var nameLabel = new Label();
				nameLabel.SetDynamicResource(VisualElement.StyleProperty, "BlackTitleLabel");
				nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
				nameLabel.VerticalOptions = LayoutOptions.Center;

				var checkedTrigger = new DataTrigger(typeof(Label))
				{
					Binding = new Binding("IsChecked"),
					Value = "True"
				};
				checkedTrigger.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
				nameLabel.Triggers.Add(checkedTrigger);

				// A second trigger sets the weight back to normal when IsChecked turns false.
				var uncheckedTrigger = new DataTrigger(typeof(Label))
				{
					Binding = new Binding("IsChecked"),
					Value = "False"
				};
				uncheckedTrigger.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.None });
				nameLabel.Triggers.Add(uncheckedTrigger);

				rowLayout.Children.Add(nameLabel);
				itemLayout.Children.Add(rowLayout);
				return itemLayout;
			}
		}

		private sealed partial class ItemTemplateLoader
		{
			internal object[] parentValues;
			internal SessionSettingsTablet root;

			public ItemTemplateLoader()
			{
			}
		}
	}
}
