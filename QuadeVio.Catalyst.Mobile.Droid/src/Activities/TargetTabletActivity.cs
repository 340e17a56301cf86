/*
 * Runs the tablet teaching screen. OnCreate inflates the layout, makes this activity the touch
 * listener of its root view, sets up the scroll menu and targets, and loads the tab menu fragment
 * into the left pane. When the intent flags that video permissions were refused, the next OnResume
 * shows an alert asking the user to allow camera and audio in Settings.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Fragments.Tablet;
using Java.Lang;
using Console = System.Diagnostics.Debug;
using AlertDialog = Android.App.AlertDialog;

namespace QuadeVio.Catalyst.Mobile.Droid.Activities
{
    [Activity(Label = "TargetActivity", Theme = "@style/LegacyTheme", WindowSoftInputMode = SoftInput.AdjustPan)]
    public class TargetTabletActivity : TeachingActivity
    {
        private View view;
        
        private bool videoPermissionDenied = false;
        
        public TargetTabletActivity()
        {
        }

        public TargetTabletActivity(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        protected override void OnCreate ( Bundle savedInstanceState ) {
            base.OnCreate (savedInstanceState);
            // Read only here; OnResume clears it after alerting, so later resumes of the same
            // instance show nothing.
            videoPermissionDenied = Intent.GetBooleanExtra("VideoPermissionDenied", false);
            view = LayoutInflater.Inflate (Resource.Layout.activity_target_tablet, null);
            view.SetOnTouchListener (this);
            SetContentView (view);
            view.Background = MainApplication.Instance.GetDrawable (Resource.Drawable.background, 1280, 800);
            ConfigureScrollMenu ();
            ConfiugreTargets ();
            
            LoadFragment (TabMenuFragment.NewInstance (), true, Resource.Id.fragment_left_page_content);

        }

        protected override void OnResume()
        {
            base.OnResume();

            if (videoPermissionDenied)
            {
                ShowAlert("Permission Not Given", "Please go to Settings and allow Permissions for Camera and Audio");
                videoPermissionDenied = false;
            }
        }

      
        protected void ShowAlert(string title, string message)
        {
            AlertDialog.Builder dialog = new AlertDialog.Builder(this);
            dialog.SetMessage(message);
            dialog.SetTitle(title);
            // Ok has no action of its own, so tapping it only dismisses the dialog.
            dialog.SetPositiveButton("Ok", delegate
            {

            });
            dialog.Create();
            dialog.Show();
        }

        protected override void OnPause () {
            base.OnPause ();
        }

        protected override void OnDestroy () {
            view.NullSafeDispose ();
            base.OnDestroy ();
            Dispose ();
        }


    }
}
