using System;
using System.IO;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Activities.Phone;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;

namespace QuadeVio.Catalyst.Mobile.Droid.Activities
{
    /// <summary>
    /// Records a video of the session (with camera and microphone permission) into the video cache, then
    /// lets the user name it in SaveVideoActivity; without permission it returns to the notebook, which says so.
    /// The device's camera is not here: the host's stand-in records a short placeholder clip.
    /// </summary>
    [Activity(Label = "CameraActivity", Theme = "@style/LegacyTheme")]
    public class CameraActivity : AppCompatActivity
    {
        const int RequestCode = 7;
        static readonly string[] Needed = { Manifest.Permission.Camera, Manifest.Permission.RecordAudio };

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
            if (Array.TrueForAll(grantResults, x => x == Permission.Granted))
            {
                Record();
            }
            else
            {
                var intent = new Intent();
                intent.SetFlags(ActivityFlags.ClearTop);
                intent.SetClass(this, TargetActivityFactory.Create());
                intent.PutExtra("VideoPermissionDenied", true);
                StartActivity(intent);
                Finish();
            }
        }

        void Record()
        {
            var fileId = Guid.NewGuid().ToString();
            var fileName = fileId + ".mp4";
            Directory.CreateDirectory(Paths.VideoCacheFolder);
            Directory.CreateDirectory(Paths.VideoFolder);
            var videoCachedPath = Path.Combine(Paths.VideoCacheFolder, fileName);
            File.WriteAllBytes(videoCachedPath, new byte[] { 0, 0, 0, 0x18, (byte)'f', (byte)'t', (byte)'y', (byte)'p', (byte)'m', (byte)'p', (byte)'4', (byte)'2' });

            var intent = new Intent();
            intent.SetClass(this, typeof(SaveVideoActivity));
            intent.PutExtra("fileId", fileId);
            intent.PutExtra("videoCachedPath", videoCachedPath);
            intent.PutExtra("path", Path.Combine(Paths.VideoFolder, fileName));
            StartActivity(intent);
            Finish();
        }
    }
}
