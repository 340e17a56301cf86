/*
 * Hosts the save-video screen in a dialog. The file id, cached video path and path given to
 * NewInstance travel in Arguments and are handed to a SaveVideoFragment loaded into the dialog's
 * container. The child receives Close as its callback, while the close button reaches Close only
 * after the user confirms in an alert. Close dismisses the dialog, starts the activity produced by
 * TargetActivityFactory and finishes the current one.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Mobile.Droid.Activities;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Fragments;
using Object = Java.Lang.Object;

namespace QuadeVio.Catalyst.Mobile.Droid.Dialogs
{
    public class SaveVideoDialog : ChildFragmentDialog
    {
        Button closeButton;
        /// <summary>
        /// Kept so OnDestroy can dispose the inflated root view.
        /// </summary>
        View view;

		public SaveVideoDialog() { }

		public SaveVideoDialog(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }


        /// <summary>
        /// Read from Arguments on each access; the keys match those written in NewInstance.
        /// </summary>
        string FileId => Arguments.GetString ("fileid");
        string VideoCachedPath => Arguments.GetString("videoCachedPath");
        string Path => Arguments.GetString("path");

        public override void OnViewCreated (View view, Bundle savedInstanceState)
        {
            base.OnViewCreated (view, savedInstanceState);

            // This runs after OnCreateView, so the videofragment container exists when the child
            // is loaded.
            var saveVideoFragment = SaveVideoFragment.NewInstance(FileId, VideoCachedPath, Path);
            saveVideoFragment.SetCallBack(Close);
            LoadChildFragment (saveVideoFragment, Resource.Id.videofragment, "videofragment");
        }

		public static SaveVideoDialog NewInstance(string fileId, string videoCachePath, string path)
        {
            var dialog = new SaveVideoDialog {
                Arguments = new Bundle ()
            };

			dialog.Arguments.PutString ("fileid", fileId);
			dialog.Arguments.PutString ("videoCachedPath", videoCachePath);
			dialog.Arguments.PutString ("path", path);

            return dialog;
        }

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate (Resource.Layout.dialog_savevideo, container, false);
            view.Background = MainApplication.Instance.GetDrawable(Resource.Drawable.main_clipboard, 768, 748);
            Dialog.Window.RequestFeature (WindowFeatures.NoTitle);
            Dialog.Window.SetBackgroundDrawable (new ColorDrawable (Color.Transparent));

            closeButton = view.FindViewById<Button> (Resource.Id.closeBtn);
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            closeButton.Click += CloseClick;
        }

        public override void OnPause()
        {
            base.OnPause();

            if (closeButton != null)
            {
                closeButton.Click -= CloseClick;
            }
        }

        void CloseClick(object sender, EventArgs e)
        {
            // Asks for confirmation first: "Yes" runs Close, while "No" leaves the dialog and the
            // child screen as they are.
            var alert = 
                new AlertDialog.Builder(Activity)
                               .SetMessage("Are you sure you want to Cancel?")
                               .SetTitle("Exit Save Video")
                               .SetPositiveButton("Yes", (send, args) => { Close(); })
                               .SetNegativeButton("No", (send, args) => { })
                               ;
            alert.Create();
            alert.Show();
        }

		void Close()
        {
            Dismiss();
            var intent = new Intent();
            // With ClearTop, if the target activity is already in the task, the activities above
            // it are removed instead of a new copy being stacked.
            intent.SetFlags(ActivityFlags.ClearTop);
            intent.SetClass(Activity, TargetActivityFactory.Create());
            StartActivity (intent);
            // Finishing the hosting activity after starting the target removes the screen that
            // showed this dialog.
            Activity.Finish();
        }

        public override void OnDestroy ()
        {
            view.NullSafeDispose ();
            closeButton.NullSafeDispose ();

            view = null;
            closeButton = null;

            base.OnDestroy ();

            // The fragment disposes itself after base cleanup, so no member may be used
            // afterwards.
            Dispose ();
        }
    }
}
