/*
 * The launcher activity, shown with the splash theme, which at once starts MainActivity with
 * ClearTop and then finishes itself, so the user is never left on the splash screen.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;
using QuadeVio.Catalyst.Extensions;
using Plugin.CurrentActivity;

namespace QuadeVio.Catalyst.Mobile.Droid.Activities
{
    [Activity(Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = false)]
    public class SplashActivity : AppCompatActivity
    {

        public SplashActivity() { }
        public SplashActivity(System.IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        protected override void OnCreate ( Bundle bundle ) {
            base.OnCreate (bundle);
            var mIntent = new Intent ();
            mIntent.SetFlags (ActivityFlags.ClearTop);
            mIntent.SetClass (this, typeof (MainActivity));
            StartActivity (mIntent);
            Finish ();
        }

        protected override void OnDestroy () {
            base.OnDestroy ();
            // Releases the managed peer after the Java activity has been destroyed.
            Dispose ();
        }
    }
}
