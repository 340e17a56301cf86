/*
 * Shows the save-video screen for one recorded video on a phone. The video is identified by the
 * fileId, videoCachedPath and path extras, which are handed to a SaveVideoFragment. The fragment's
 * callback and a confirmed tap on the close button both run Close, which returns to the target
 * screen given by TargetActivityFactory with ClearTop and finishes this activity. The close
 * handler is attached in OnResume and detached in OnPause, and the three values are saved and
 * restored under their own keys.
 */
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Fragments;
using System;

namespace QuadeVio.Catalyst.Mobile.Droid.Activities.Phone
{
    [Activity(Label = "SaveVideoActivity", Theme = "@style/LegacyTheme", WindowSoftInputMode = SoftInput.AdjustResize)]
    public class SaveVideoActivity : TeachingActivity
    {
        private View view;
        private Button closeButton;
        private SaveVideoFragment saveVideo;
        private string videoCachedPath;
        private string path;
        private string fileId;

        public SaveVideoActivity()
        {
        }

        public SaveVideoActivity(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            view = this.LayoutInflater.Inflate(Resource.Layout.save_video_phone, null);
            this.SetContentView(view);
            view.Background = MainApplication.Instance.GetDrawable(Resource.Drawable.background_small_max, 411, 400);

            closeButton = view.FindViewById<Button>(Resource.Id.clostButton);

            fileId = this.Intent.GetStringExtra("fileId");
            videoCachedPath = this.Intent.GetStringExtra("videoCachedPath");
            path = this.Intent.GetStringExtra("path");

            var saveVideo = SaveVideoFragment.NewInstance(fileId, videoCachedPath, path);
            // When the fragment is done it leaves through Close, the same path as a confirmed
            // cancel.
            saveVideo.SetCallBack(Close);
            LoadFragment(saveVideo, true, Resource.Id.rootContaier, false);
        }

        public override void OnSaveInstanceState(Bundle outState, PersistableBundle outPersistentState)
        {
            base.OnSaveInstanceState(outState, outPersistentState);

            // These are the same keys as the intent extras read in OnCreate.
            outState.PutString("fileId", fileId);
            outState.PutString("videoCachedPath", videoCachedPath);
            outState.PutString("path", path);
        }

        public override void OnRestoreInstanceState(Bundle savedInstanceState, PersistableBundle persistentState)
        {
            base.OnRestoreInstanceState(savedInstanceState, persistentState);

            fileId = savedInstanceState.GetString("fileId");
            videoCachedPath = savedInstanceState.GetString("videoCachedPath");
            path = savedInstanceState.GetString("path");
        }


        protected override void OnPause()
        {
            base.OnPause();

            // The check guards against a null closeButton, because OnDestroy sets it to null.
            if (closeButton != null)
                closeButton.Click -= CloseClick;
        }

        protected override void OnResume()
        {
            base.OnResume();

            // The handler is attached on each resume and removed on each pause, so it is never
            // added twice.
            closeButton.Click += CloseClick;
        }

        private void CloseClick(object sender, System.EventArgs e)
        {
            // Only Yes closes the screen; No lets the dialog dismiss with nothing done.
            AlertDialog.Builder alert = new AlertDialog.Builder(this)
                .SetMessage("Are you sure you want to Cancel?")
                .SetTitle("Exit Save Video")
                .SetPositiveButton("Yes", (send, args) =>
                {
                    Close();
                })
                .SetNegativeButton("No", (send, args) => { }); ;
            alert.Create();
            alert.Show();
        }

        private void Close()
        {
            Intent intent = new Intent();
            // ClearTop returns to an existing target activity in the task rather than stacking a
            // new one, and Finish removes this screen as well.
            intent.SetFlags(ActivityFlags.ClearTop);
            intent.SetClass(this, TargetActivityFactory.Create());
            StartActivity(intent);
            Finish();
        }

        protected override void OnDestroy()
        {
            view.NullSafeDispose();
            closeButton.NullSafeDispose();

            closeButton = null;
            view = null;

            base.OnDestroy();
            Dispose();
        }
    }
}
