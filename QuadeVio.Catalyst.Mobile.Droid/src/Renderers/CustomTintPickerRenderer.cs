/*
 * Android renderer that colors a picker's native underline. When a new element is attached, it
 * sets the control's background tint to the element's TintColor.
 */
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.CustomControls;
using QuadeVio.Catalyst.Mobile.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace QuadeVio.Catalyst.Mobile.Droid.Renderers
{
    public class CustomTintPickerRenderer : PickerRenderer
    {
        public CustomTintPickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            // The tint is applied only when a new element attaches, so later TintColor changes are
            // not picked up.
            if (Control == null || e.NewElement == null) return;

            // A direct cast, so this renderer must only be used with CustomTintPicker elements or
            // it throws InvalidCastException.
            var customPicker = (CustomTintPicker)Element;
            Control.BackgroundTintList = ColorStateList.ValueOf(customPicker.TintColor.ToAndroid());
        }
    }
}
