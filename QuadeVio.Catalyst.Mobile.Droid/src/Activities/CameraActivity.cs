/*
 * Records a session video through the device camera app. OnCreate asks for camera and microphone
 * permission. The result callback calls Record, which creates the folders and starts a capture
 * intent aimed at a cache file. OnActivityResult passes the file id and both paths to
 * SaveVideoActivity. The activity finishes itself on every path except an unrelated request code.
 */
using System;
using System.IO;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Activities.Phone;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;

namespace QuadeVio.Catalyst.Mobile.Droid.Activities
{
    /// <summary>
    /// Has the device's camera app record a video of the session (with camera and microphone permission) into the
    /// video cache, then lets the user name it in SaveVideoActivity; without permission it returns to the notebook,
    /// which says so.
    /// </summary>
    [Activity(Label = "CameraActivity", Theme = "@style/LegacyTheme")]
    public class CameraActivity : AppCompatActivity
    {
        /// <summary>
        /// The two codes tell the permission callback apart from the capture result.
        /// </summary>
        const int RequestCode = 7, CaptureCode = 8;
        static readonly string[] Needed = { Manifest.Permission.Camera, Manifest.Permission.RecordAudio };

        /// <summary>
        /// Record sets these, and OnActivityResult reads them.
        /// </summary>
        string fileId, videoCachedPath;

        public CameraActivity() { }

        public CameraActivity(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestedOrientation = MainApplication.Instance.SetScreenOrientation();
            ActivityCompat.RequestPermissions(this, Needed, RequestCode);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            if (requestCode != RequestCode)
            {
                return;
            }
            // TrueForAll is true for an empty array, so an empty grant result starts recording.
            if (Array.TrueForAll(grantResults, x => x == Permission.Granted))
            {
                Record();
            }
            else
            {
                var intent = new Intent();
                intent.SetFlags(ActivityFlags.ClearTop);
                intent.SetClass(this, TargetActivityFactory.Create());
                // The extra tells the target activity why it was opened.
                intent.PutExtra("VideoPermissionDenied", true);
                StartActivity(intent);
                Finish();
            }
        }

        void Record()
        {
            fileId = Guid.NewGuid().ToString();
            // CreateDirectory does nothing when a folder already exists.
            Directory.CreateDirectory(Paths.VideoCacheFolder);
            Directory.CreateDirectory(Paths.VideoFolder);
            videoCachedPath = Path.Combine(Paths.VideoCacheFolder, fileId + ".mp4");

            var capture = new Intent(MediaStore.ActionVideoCapture);
            // The camera app cannot write to a plain file path, so it gets a FileProvider content
            // URI; its authority must match a provider declared for the package.
            capture.PutExtra(MediaStore.ExtraOutput, FileProvider.GetUriForFile(ApplicationContext, ApplicationContext.PackageName + ".provider", new Java.IO.File(videoCachedPath)));
            // This flag gives the camera app write access to that URI.
            capture.AddFlags(ActivityFlags.GrantWriteUriPermission);
            StartActivityForResult(capture, CaptureCode);
        }

        /// <summary>Once the camera app has recorded the video, the user names it; without one, back to the notebook.</summary>
        protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode != CaptureCode)
            {
                return;
            }
            if (resultCode == Result.Ok)
            {
                var intent = new Intent();
                intent.SetClass(this, typeof(SaveVideoActivity));
                intent.PutExtra("fileId", fileId);
                intent.PutExtra("videoCachedPath", videoCachedPath);
                // The final path reuses the same id in the video folder, while the cached path
                // goes along separately.
                intent.PutExtra("path", Path.Combine(Paths.VideoFolder, fileId + ".mp4"));
                StartActivity(intent);
            }
            // The activity finishes whether or not a video was recorded.
            Finish();
        }
    }
}
