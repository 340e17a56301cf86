/*
 * Android edit text that switches Enabled off and back on each time it is attached to a window,
 * after the base attach logic runs.
 */
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Views.InputMethods;
using Xamarin.Forms.Platform.Android;

namespace QuadeVio.Catalyst.Mobile.Droid.CustomAndroidControls
{
    public class CustomReadOnlyEditText : FormsEditText
    {
        public CustomReadOnlyEditText(Context context) : base(context) { }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            Enabled = false;
            Enabled = true;
        }
    }
}
