/*
 * Shows a dialog that hosts two child fragments: a navigation strip and one behavior-recording
 * fragment at a time. OnCreateView inflates the layout and caches the close button, title label
 * and scroll view; OnViewCreated then loads the navigation fragment, gives it ShowFragment as its
 * callback and opens the Event view. Each ShowFragment call removes the current recording
 * fragment, builds the one for the chosen BehaviorFragment value, sets the matching title and adds
 * the new fragment to the behavior container. The close button is wired in OnResume and unwired in
 * OnPause, and closing also asks TeachingService to refresh its scrolling menu.
 */
namespace QuadeVio.Catalyst.Mobile.Droid.Dialogs
{
    using System;
    using Android.Content;
    using Android.OS;
    using Android.Runtime;
    using Android.Views;
    using Android.Widget;
    using AndroidX.Fragment.App;
    using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
    using QuadeVio.Catalyst.Extensions;
    using QuadeVio.Catalyst.Mobile.Droid.Fragments.Behaviors;
    using QuadeVio.Catalyst.Infrastructure.Services;
    using QuadeVio.Catalyst.Mobile.Droid.Model;
    using JavaObject = Java.Lang.Object;
    public class BehaviorDialog : ChildFragmentDialog
    {
        private Button closeButton;
        private TextView titleLabel;
        private HorizontalScrollView scrollView;
        /// <summary>
        /// Child fragment in wrapper_navigation; it calls back into ShowFragment when the user
        /// picks a behavior type.
        /// </summary>
        private BehaviorNavFragment navigation;
        /// <summary>
        /// The recording fragment now in wrapper_behavior. ShowFragment keeps it so it can remove
        /// it before adding the next one, because LoadChildFragment adds rather than replaces.
        /// </summary>
        private Fragment activeFragment;

        public BehaviorDialog()
        {
        }

        public BehaviorDialog(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // navigation must be assigned before the first ShowFragment call below, because
            // ShowFragment calls navigation.EnableButtons.
            this.navigation = BehaviorNavFragment.NewInstance();
            this.navigation.SetCallBack(this.ShowFragment);
            this.LoadChildFragment(this.navigation, Resource.Id.wrapper_navigation, "navigationframe");

            // Opens on the ABC (Event) view. titleLabel is already set here, since OnCreateView
            // runs before OnViewCreated.
            this.ShowFragment(BehaviorFragment.Event);
        }

        public static BehaviorDialog NewInstance()
        {
            var dialog = new BehaviorDialog();
            return dialog;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.Dialog_Fragment_BehaviorData_In_Session, container, false);
            view.Background = MainApplication.Instance.GetDrawable(Resource.Drawable.bg_dialogbox_mediumsize, 768, 699);
            // Drops the window title and clears the window background, so only the inflated view's
            // own drawable frames the dialog.
            this.Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            this.Dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));

            this.closeButton = view.FindViewById<Button>(Resource.Id.ib_close_dialog);
            this.titleLabel = view.FindViewById<TextView>(Resource.Id.tvw_fragmentdata_title);
            this.scrollView = view.FindViewById<HorizontalScrollView>(Resource.Id.scrl_behaviors_menu);
            this.scrollView.HorizontalScrollBarEnabled = false;

            return view;
        }

        /// <summary>
        /// Dismisses first, then asks TeachingService to rebuild its scrolling menu.
        /// </summary>
        public void CloseClick(object sender, EventArgs e)
        {
            this.Dismiss();

            TeachingService.Instance.RefreshScrollingMenu();
        }

        private void ShowFragment(BehaviorFragment behavior)
        {
            // Removes the previous recording fragment; without this, each switch would stack
            // another fragment in wrapper_behavior.
            if (this.activeFragment != null)
            {
                this.DestroyFragment(this.activeFragment);
            }

            this.navigation.EnableButtons();

            switch (behavior)
            {
                case BehaviorFragment.Frequency:
                    this.activeFragment = BehaviorFrequencyFragment.NewInstance();
                    this.titleLabel.Text = "Record Frequency";
                    break;
                case BehaviorFragment.PartialInterval:
                    this.activeFragment = BehaviorPartialIntervalFragment.NewInstance();
                    this.titleLabel.Text = "Record Partial Interval Data";
                    break;
                case BehaviorFragment.Rate:
                    this.activeFragment = BehaviorRateFragment.NewInstance();
                    this.titleLabel.Text = "Record Rate";
                    break;
                case BehaviorFragment.Duration:
                    this.activeFragment = BehaviorDurationFragment.NewInstance();
                    this.titleLabel.Text = "Record Duration";
                    break;
                case BehaviorFragment.Momentary:
                    this.activeFragment = BehaviorMomentarySampleFragment.NewInstance();
                    this.titleLabel.Text = "Start/Stop Momentary Time Sample";
                    break;
                // Covers Event and any value not listed above. Only the event fragment gets
                // Dismiss as its callback, so it can close the whole dialog itself.
                default:
                    this.activeFragment = BehaviorEventFragment.NewInstance();
                    (this.activeFragment as BehaviorEventFragment).SetCallBack(this.Dismiss);
                    this.titleLabel.Text = "Record ABC Data";
                    break;
            }

            this.LoadChildFragment(this.activeFragment, Resource.Id.wrapper_behavior, "behaviorframe");
        }

        public override void OnResume()
        {
            base.OnResume();

            // Paired with the removal in OnPause, so each resume leaves exactly one Click
            // subscription.
            this.closeButton.Click += this.CloseClick;
        }


        public override void OnPause()
        {
            base.OnPause();

            if (this.closeButton != null)
            {
                this.closeButton.Click -= this.CloseClick;
            }
        }

        public override void OnDestroy()
        {
            // Releases the cached views and clears the fields before the base teardown runs; the
            // dialog then disposes itself after base.OnDestroy returns.
            this.closeButton.NullSafeDispose();
            this.titleLabel.NullSafeDispose();
            this.scrollView.NullSafeDispose();
            this.closeButton = null;
            this.titleLabel = null;
            this.scrollView = null;

            base.OnDestroy();
            this.Dispose();
        }
    }
}
