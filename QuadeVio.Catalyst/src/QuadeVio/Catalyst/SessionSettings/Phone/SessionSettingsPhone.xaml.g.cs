#pragma warning disable 1591

namespace QuadeVio.Catalyst.SessionSettings.Phone {
    
    
    public partial class SessionSettingsPhone : global::Xamarin.Forms.ContentPage {
        
        private void InitializeComponent() {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(SessionSettingsPhone));
            root = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ContentPage>(this, "root");
            targetSwitch = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::QuadeVio.Catalyst.CustomControls.CustomSwitch>(this, "targetSwitch");
            momentumSwitch = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::QuadeVio.Catalyst.CustomControls.CustomSwitch>(this, "momentumSwitch");
        }
        
        private global::Xamarin.Forms.DataTemplate CreateMomentumTypeTemplate() {
            return new global::Xamarin.Forms.DataTemplate(() => {
                var itemLayout = new global::Xamarin.Forms.StackLayout {
                    VerticalOptions = global::Xamarin.Forms.LayoutOptions.Start,
                    HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand
                };
                itemLayout.SetBinding(global::Xamarin.Forms.VisualElement.IsEnabledProperty,
                    new global::Xamarin.Forms.Binding("BindingContext.MomentumControlEnabled", global::Xamarin.Forms.BindingMode.TwoWay, source: this));
                
                var tapGesture = new global::Xamarin.Forms.TapGestureRecognizer();
                tapGesture.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandProperty,
                    new global::Xamarin.Forms.Binding("BindingContext.MomentumTypeSelectedCommand", source: this));
                tapGesture.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandParameterProperty, new global::Xamarin.Forms.Binding("."));
                itemLayout.GestureRecognizers.Add(tapGesture);
                
                var rowLayout = new global::Xamarin.Forms.StackLayout {
                    VerticalOptions = global::Xamarin.Forms.LayoutOptions.Start,
                    HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand,
                    Orientation = global::Xamarin.Forms.StackOrientation.Horizontal,
                    InputTransparent = true
                };
                
                var checkBox = new global::Xamarin.Forms.CheckBox {
                    HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start,
                    VerticalOptions = global::Xamarin.Forms.LayoutOptions.Start
                };
                checkBox.SetDynamicResource(global::Xamarin.Forms.VisualElement.StyleProperty, "CheckboxStyle");
                checkBox.SetBinding(global::Xamarin.Forms.CheckBox.IsCheckedProperty, new global::Xamarin.Forms.Binding("IsChecked"));
                rowLayout.Children.Add(checkBox);
                
                var nameLabel = new global::Xamarin.Forms.Label {
                    VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center
                };
                nameLabel.SetDynamicResource(global::Xamarin.Forms.VisualElement.StyleProperty, "BlackTitleLabel");
                nameLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("Name"));
                
                var checkedTrigger = new global::Xamarin.Forms.DataTrigger(typeof(global::Xamarin.Forms.Label)) {
                    Binding = new global::Xamarin.Forms.Binding("IsChecked"),
                    Value = "True"
                };
                checkedTrigger.Setters.Add(new global::Xamarin.Forms.Setter {
                    Property = global::Xamarin.Forms.Label.FontAttributesProperty,
                    Value = global::Xamarin.Forms.FontAttributes.Bold
                });
                nameLabel.Triggers.Add(checkedTrigger);
                
                var uncheckedTrigger = new global::Xamarin.Forms.DataTrigger(typeof(global::Xamarin.Forms.Label)) {
                    Binding = new global::Xamarin.Forms.Binding("IsChecked"),
                    Value = "False"
                };
                uncheckedTrigger.Setters.Add(new global::Xamarin.Forms.Setter {
                    Property = global::Xamarin.Forms.Label.FontAttributesProperty,
                    Value = global::Xamarin.Forms.FontAttributes.None
                });
                nameLabel.Triggers.Add(uncheckedTrigger);
                
                rowLayout.Children.Add(nameLabel);
                itemLayout.Children.Add(rowLayout);
                return itemLayout;
            });
        }
    }
}
