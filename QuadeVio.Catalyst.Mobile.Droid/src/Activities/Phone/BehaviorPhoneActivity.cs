/*
 * Runs the phone screen for recording behavior data. OnCreate inflates the layout and loads a
 * navigation fragment into its own container. That fragment's callback is ShowFragment, which
 * swaps the recording fragment in the main container and starts on the Event screen. Close returns
 * to the activity built by TargetActivityFactory with ClearTop set. The close button's click
 * handler is attached in OnResume and detached in OnPause, and OnDestroy releases the widget
 * references.
 */
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Fragments;
using QuadeVio.Catalyst.Mobile.Droid.Fragments.Behaviors;
using QuadeVio.Catalyst.Mobile.Droid.Model;
using System;
using System.Collections.Generic;

namespace QuadeVio.Catalyst.Mobile.Droid.Activities.Phone
{
    /// <summary>
    /// AdjustResize makes the window shrink to fit when the soft keyboard opens, so the recording
    /// inputs stay reachable.
    /// </summary>
    [Activity(Label = "BehaviorPhoneActivity", Theme = "@style/LegacyTheme", WindowSoftInputMode = SoftInput.AdjustResize)]
    public class BehaviorPhoneActivity : TeachingActivity
    {
        /// <summary>
        /// Page name passed with every analytics call this class makes.
        /// </summary>
        private const string PageNameAnalytics = "BehaviorPhoneActivity";
        /// <summary>
        /// The recording fragment now in fragmentContainer; null until the first ShowFragment call,
        /// then replaced on each later call.
        /// </summary>
        private Fragment activeFragment;
        private Button closeButton;
        private TextView titleLabel;
        private HorizontalScrollView scrollView;
        /// <summary>
        /// Must exist before ShowFragment runs, because ShowFragment calls EnableButtons on it.
        /// </summary>
        BehaviorNavFragment navigation;
        View view;

        public BehaviorPhoneActivity()
        {
        }

        /// <summary>
        /// Constructor the Xamarin runtime uses when it wraps an existing Java instance.
        /// </summary>
        public BehaviorPhoneActivity(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {

        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            view = this.LayoutInflater.Inflate(Resource.Layout.behavior_phone, null);
            this.SetContentView(view);
            // The activity itself is passed as the touch listener for the whole root view.
            view.SetOnTouchListener(this);
            view.Background = MainApplication.Instance.GetDrawable(Resource.Drawable.background_behavior, 768, 699);

            closeButton = view.FindViewById<Button>(Resource.Id.clostButton);
            titleLabel = view.FindViewById<TextView>(Resource.Id.titleLabel);
            scrollView = view.FindViewById<HorizontalScrollView>(Resource.Id.scrollView);
            scrollView.HorizontalScrollBarEnabled = false;

            // The callback is wired before the fragment is loaded, so taps in the navigation bar
            // go straight to ShowFragment.
            navigation = BehaviorNavFragment.NewInstance();
            navigation.SetCallBack(ShowFragment);
            LoadFragment(navigation, true, Resource.Id.navigationContainer, false);
            // Opens on the ABC Event screen, since Event falls to the default branch below.
            ShowFragment(QuadeVio.Catalyst.Mobile.Droid.Model.BehaviorFragment.Event);
        }

        /// <summary>
        /// Replaces the current recording fragment with the one for the chosen behavior, sets the
        /// title, logs the choice and loads the new fragment.
        /// </summary>
        private void ShowFragment(QuadeVio.Catalyst.Mobile.Droid.Model.BehaviorFragment behavior)
        {
            // The old fragment is destroyed first, so only one recording fragment is ever held in
            // the container.
            if (activeFragment != null)
                DestroyFragment(activeFragment);

            navigation.EnableButtons();
            switch (behavior)
            {
                case QuadeVio.Catalyst.Mobile.Droid.Model.BehaviorFragment.Frequency:
                    activeFragment = BehaviorFrequencyFragment.NewInstance();
                    titleLabel.Text = "Record Frequency";
                    break;
                case QuadeVio.Catalyst.Mobile.Droid.Model.BehaviorFragment.PartialInterval:
                    activeFragment = BehaviorPartialIntervalFragment.NewInstance();
                    titleLabel.Text = "Record Partial Interval Data";
                    break;
                case QuadeVio.Catalyst.Mobile.Droid.Model.BehaviorFragment.Rate:
                    activeFragment = BehaviorRateFragment.NewInstance();
                    titleLabel.Text = "Record Rate";
                    break;
                case QuadeVio.Catalyst.Mobile.Droid.Model.BehaviorFragment.Duration:
                    activeFragment = BehaviorDurationFragment.NewInstance();
                    titleLabel.Text = "Record Duration";
                    break;
                case QuadeVio.Catalyst.Mobile.Droid.Model.BehaviorFragment.Momentary:
                    activeFragment = BehaviorMomentarySampleFragment.NewInstance();
                    titleLabel.Text = "Start/Stop Momentary Time Sample";
                    break;
                // Handles Event and any value not listed above. Only this fragment gets the Close
                // callback, which lets it end the activity itself.
                default:
                    activeFragment = BehaviorEventFragment.NewInstance();
                    (activeFragment as BehaviorEventFragment).SetCallBack(Close);
                    titleLabel.Text = "Record ABC Data";
                    break;
            }

            Dictionary<string, string> analytics = new Dictionary<string, string>();
            // The enum name is logged, e.g. "Frequency" for the Frequency screen.
            analytics.Add("Behavior", behavior.ToString());
            analyticsService.TrackMethod(PageNameAnalytics, "ShowFragment", analytics);

            LoadFragment(activeFragment, true, Resource.Id.fragmentContainer, false);
        }

        private void Close()
        {
            // The scrolling menu is refreshed before the activity is left, so the target screen
            // shows current data.
            analyticsService.TrackAction(PageNameAnalytics, "Close");
            TeachingService.Instance.RefreshScrollingMenu();
            Intent intent = new Intent();
            // ClearTop brings back an existing instance of the target activity instead of stacking
            // a new one on top.
            intent.SetFlags(ActivityFlags.ClearTop);
            intent.SetClass(this, TargetActivityFactory.Create());
            StartActivity(intent);
            Finish();
        }
        public void CloseClick(object sender, System.EventArgs e)
        {
            Close();
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Subscribing on resume and unsubscribing on pause keeps a single handler attached
            // through repeated pause/resume cycles.
            closeButton.Click += CloseClick;
        }

        protected override void OnPause()
        {
            base.OnPause();

            if (closeButton != null)
                closeButton.Click -= CloseClick;
        }

        protected override void OnDestroy()
        {
            // Dropping the background drawable and the widget references lets them be collected
            // before the base class tears down the activity.
            if (view != null)
                view.Background = null;

            closeButton.NullSafeDispose();
            titleLabel.NullSafeDispose();
            scrollView.NullSafeDispose();

            closeButton = null;
            titleLabel = null;
            scrollView = null;

            base.OnDestroy();
            Dispose();
        }
    }
}
