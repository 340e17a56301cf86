/*
 * A picker whose underline takes TintColor; the Android renderer (CustomTintPickerRenderer) reads it.
 */
using Xamarin.Forms;

namespace QuadeVio.Catalyst.CustomControls
{
    public class CustomTintPicker : Picker
    {
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(CustomTintPicker), Color.Default);

        public Color TintColor
        {
            get => (Color)GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }
    }
}
