/*
 * Shows trial sheet data by swapping a list fragment and a graph fragment in one container. The
 * list fragment receives UpdateTitle and LoadGraph as callbacks: it sets the date title and, when
 * a target is chosen, switches the container to that target's graph and hides the arrow buttons.
 * The arrow buttons ask the list fragment for a new date, show it as the title and refresh its
 * table. Close returns to the target activity type from TargetActivityFactory. Click handlers are
 * attached on resume and removed on pause.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Fragments.TrialSheets;
using AndroidX.AppCompat.App;
using QuadeVio.Catalyst.Extensions;

namespace QuadeVio.Catalyst.Mobile.Droid.Activities
{
    [Activity(Label = "TrialSheetPhoneActivity", Theme = "@style/LegacyTheme", WindowSoftInputMode = SoftInput.AdjustPan)]
    public class TrialSheetActivity : TeachingActivity
    {
        const string PageNameAnalytics = "TrialSheetActivity";
        Button closeButton, leftButton, rightButton;
        TextView titleLabel;
        TrialSheetsFragment trialSheetFragment;
        TargetGraphFragment graphFragment;
        View view;

        public TrialSheetActivity()
        {

        }

        public TrialSheetActivity(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {

        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            view = this.LayoutInflater.Inflate(Resource.Layout.TrialSheetActivity, null);
            this.SetContentView(view);
            // Sets the background from fixed 411 by 400 BinderPage2 values.
            view.Background = MainApplication.Instance.GetDrawable(Resource.Drawable.BinderPage2, 411, 400);

            closeButton = view.FindViewById<Button>(Resource.Id.closeButton);
            rightButton = view.FindViewById<Button>(Resource.Id.rightButton);
            leftButton = view.FindViewById<Button>(Resource.Id.leftButton);
            titleLabel = view.FindViewById<TextView>(Resource.Id.dateLabel);

            LoadList();
        }

        /// <summary>
        /// Tablets get 700 by 600 with BinderPage1; other devices get 411 by 400 with BinderPage2.
        /// A new object is built on each read.
        /// </summary>
        TrialSheetBackground TrialSheetBg
        {
            get
            {
                if (DeviceSingleton.Instance.DeviceInfo.IsTablet)
                {
                    return new TrialSheetBackground(width: 700, height: 600, bg: Resource.Drawable.BinderPage1);
                }

                return new TrialSheetBackground(width: 411, height: 400, bg: Resource.Drawable.BinderPage2);
            }
        }

        protected override void OnPause()
        {
            base.OnPause();

            // Null checks cover a pause after OnDestroy has cleared the fields.
            if (closeButton != null)
                closeButton.Click -= CloseClick;

            if (rightButton != null)
                rightButton.Click -= RightClick;

            if (leftButton != null)
                leftButton.Click -= LeftClick;
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The buttons were found in OnCreate, so they are assumed present here.
            closeButton.Click += CloseClick;
            rightButton.Click += RightClick;
            leftButton.Click += LeftClick;
        }

        /// <summary>
        /// Removes the graph if one was shown, then puts a fresh list fragment in the container and
        /// shows the arrows.
        /// </summary>
        void LoadList()
        {
            if (graphFragment != null)
            {
                DestroyFragment(graphFragment);
            }

            trialSheetFragment = TrialSheetsFragment.NewInstance();
            // The fragment reports its date title through UpdateTitle and a chosen target through
            // LoadGraph.
            trialSheetFragment.SetCallBack(UpdateTitle, LoadGraph);

            LoadFragment(trialSheetFragment, true, Resource.Id.trialSheetContainer, false, "");
            ShowListControls();
        }

        /// <summary>
        /// Swaps the list for a graph of the given target; the arrows are hidden because they drive
        /// only the list.
        /// </summary>
        void LoadGraph(Target target)
        {
            if(trialSheetFragment != null)
            {
                DestroyFragment(trialSheetFragment);
            }

            graphFragment = TargetGraphFragment.NewInstance();
            graphFragment.SelectedTarget = target;
            LoadFragment(graphFragment, true, Resource.Id.trialSheetContainer, false, "");
            ShowGraphControls();
        }

        private void CloseClick(object sender, EventArgs e)
        {
            analyticsService.TrackAction(PageNameAnalytics, "CloseClick");

            Android.Content.Intent intent = new Android.Content.Intent();
            intent.SetFlags(Android.Content.ActivityFlags.ClearTop);
            // TargetActivityFactory.Create supplies the activity type to return to, and ClearTop
            // drops activities above it.
            intent.SetClass(this, TargetActivityFactory.Create());
            StartActivity(intent);

            Finish();
        }

        void BackClick(object sender, EventArgs e)
        {
            analyticsService.TrackAction(PageNameAnalytics, "BackClick");

            ShowListControls();
            LoadList();
        }

        void RightClick(object sender, EventArgs e)
        {
            analyticsService.TrackAction(PageNameAnalytics, "RightClick");
            // Passes 1 here and 0 in LeftClick. The returned text becomes the title before the
            // table is refreshed, and trialSheetFragment must be loaded.
            var date = trialSheetFragment.GetUpdateDate(1);
            UpdateTitle(date);
            trialSheetFragment.UpdateTable();
        }

        public void LeftClick(object sender, EventArgs e)
        {
            analyticsService.TrackAction(PageNameAnalytics, "LeftClick");
            var date = trialSheetFragment.GetUpdateDate(0);
            UpdateTitle(date);
            trialSheetFragment.UpdateTable();
        }

        void UpdateTitle(string title)
        {
            titleLabel.Text = title;
        }

        void ShowListControls()
        {
            rightButton.Visibility = ViewStates.Visible;
            leftButton.Visibility = ViewStates.Visible;
        }

        void ShowGraphControls()
        {
            // Gone hides the arrows and frees their layout space.
            rightButton.Visibility = ViewStates.Gone;
            leftButton.Visibility = ViewStates.Gone;
        }

        protected override void OnDestroy()
        {
            if(view != null)
            {
                // Clears the background before the view is disposed.
                view.Background = null;
            }

            closeButton.NullSafeDispose();
            rightButton.NullSafeDispose();
            leftButton.NullSafeDispose();
            view.NullSafeDispose();

            closeButton = null;
            rightButton = null;
            leftButton = null;
            view = null;

            base.OnDestroy();
            Dispose();
        }
    }

    /// <summary>
    /// Read-only holder for a background's width, height and drawable resource id, as built by
    /// TrialSheetBg.
    /// </summary>
    public class TrialSheetBackground
    {
        public TrialSheetBackground(int width, int height, int bg)
        {
            Width = width;
            Height = height;
            Background = bg;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public int Background { get; private set; }
    }
}
