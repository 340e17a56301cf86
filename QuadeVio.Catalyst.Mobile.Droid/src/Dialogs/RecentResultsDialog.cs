/*
 * Hosts the recent-results screen inside a dialog with a "Recent Results" title and a close
 * button. OnCreateView inflates a shared child-top layout, hides its back button and clears the
 * window chrome. OnViewCreated then places a RecentResultsFragment into the frame container
 * through LoadChildFragment. The child gets Dismiss as its callback, so either the child or the
 * close button can close the dialog.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Mobile.Droid.Fragments.Assessments.Preferences;
using Object = Java.Lang.Object;

namespace QuadeVio.Catalyst.Mobile.Droid.Dialogs
{
    public class RecentResultsDialog : ChildFragmentDialog
    {
        Button closeButton;
        TextView titleLabel;
        Button backButton;

        public RecentResultsDialog() { }

		public RecentResultsDialog(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

		public static RecentResultsDialog NewInstance ()
        {
            var dialog = new RecentResultsDialog ();

			return dialog;
        }

        public override void OnViewCreated (View view, Bundle savedInstanceState)
        {
            base.OnViewCreated (view, savedInstanceState);

            titleLabel.Text = "Recent Results";

            var recentResultsFragment = RecentResultsFragment.NewInstance ();
            // Passing Dismiss lets the child close its host dialog without holding a reference to
            // it.
            recentResultsFragment.SetCallBack(Dismiss);
            // The container must already exist before the child is loaded, which is why this
            // happens in OnViewCreated rather than OnCreateView.
            LoadChildFragment (recentResultsFragment, Resource.Id.frame, "resultFrame");
        }

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = LayoutInflater.From (Activity).Inflate (Resource.Layout.dialog_childtop, null);

            Dialog.Window.RequestFeature (WindowFeatures.NoTitle);
            Dialog.Window.SetBackgroundDrawable (new ColorDrawable (Color.Transparent));

			closeButton = view.FindViewById<Button> (Resource.Id.closeBtn);

			backButton = view.FindViewById<Button> (Resource.Id.backBtn);
            // The shared layout includes a back button this dialog does not use. Gone removes it
            // from layout entirely, rather than leaving an invisible gap.
            backButton.Visibility = ViewStates.Gone;
            titleLabel = view.FindViewById<TextView> (Resource.Id.titleLabel);

            return view;
        }

        public override void OnPause ()
        {
            base.OnPause ();

            // Detaching in OnPause balances the subscription made in OnResume, so handlers do not
            // accumulate across resumes.
            if (closeButton != null)
            {
                closeButton.Click -= DismissedClick;
            }
		}

		public override void OnResume ()
		{
			base.OnResume ();
			closeButton.Click += DismissedClick;
		}

        void DismissedClick(object sender, EventArgs args)
        {
            Dismiss ();
        }

        public override void OnDestroy ()
        {
			titleLabel.NullSafeDispose ();
            closeButton.NullSafeDispose ();
            backButton.NullSafeDispose ();

            closeButton = null;
            titleLabel = null;
            backButton = null;

            // Fields are nulled so no reference to the disposed views remains, and the fragment
            // disposes itself after base cleanup.
            base.OnDestroy ();

            Dispose ();
        }

    }
}
