/*
 * Extends the Xamarin.Forms Switch with an OffColor bindable property that binds two-way by
 * default and is read and written through GetValue and SetValue.
 */
using Xamarin.Forms;

namespace QuadeVio.Catalyst.CustomControls
{
    public class CustomSwitch : Switch
    {
        public static readonly BindableProperty OffColorProperty = BindableProperty.Create(
              "CustomSwitch",
              typeof(Color),
              typeof(CustomSwitch),
              null,
              BindingMode.TwoWay);

        public CustomSwitch()
        {
            // Every new switch starts with a transparent OffColor until something sets it.
            this.OffColor = Color.Transparent;
        }

        public Color OffColor
        {
            get { return (Color)this.GetValue(OffColorProperty); }
            set { this.SetValue(OffColorProperty, value); }
        }
    }
}
