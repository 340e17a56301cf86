/*
 * Collects a title and description for a captured video, saves its record, moves the cached file
 * to its final path and uploads it in the background. NewInstance packs the file id and both paths
 * into the arguments, SetCallBack supplies the action run after saving, and the save button is
 * wired only while the fragment is resumed. SaveClick works in order: validate, save the record,
 * move the file, close, then start the upload from the moved file.
 */
#region Using Directives
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using Android.Widget;
using Autofac;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.IoC;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using Serilog;
using System.IO;
#endregion

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments
{
    public class SaveVideoFragment : BaseFragment
    {
        private EditText titleLabel;
        private EditText descriptionLabel;
        private Button saveButton;
        /// <summary>
        /// Each fragment instance owns its own unit of work, used for the video record.
        /// </summary>
        private UnitOfWork unitOfWork = new UnitOfWork();
        private Action Close;

        public SaveVideoFragment()
        {

        }

        public SaveVideoFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {

        }

        public static SaveVideoFragment NewInstance(string fileId, string videoCachePath, string path)
        {
            var fragment = new SaveVideoFragment { Arguments = new Bundle() };
            fragment.Arguments.PutString("fileid", fileId);
            fragment.Arguments.PutString("videoCachedPath", videoCachePath);
            fragment.Arguments.PutString("path", path);
            return fragment;
        }
        public void SetCallBack(Action close)
        {
            Close = close;
        }
        private string VideoCachedPath => Arguments.GetString("videoCachedPath");
        private string Path => Arguments.GetString("path");

        /// <summary>
        /// A missing or empty id gives Guid.Empty; a malformed one makes Guid.Parse throw.
        /// </summary>
        private Guid FileId
        {
            get
            {
                var fileid = Arguments.GetString("fileid", null);

                if (string.IsNullOrEmpty(fileid))
                {
                    return Guid.Empty;
                }

                return Guid.Parse(fileid);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.SaveVideoFragment, container, false);

            view.Background = MainApplication.Instance.GetDrawable(Resource.Drawable.moduleTranslucentColor, 500, 500);

            titleLabel = view.FindViewById<EditText>(Resource.Id.titleLabel);
            titleLabel.SetBackgroundColor(Android.Graphics.Color.Transparent);

            descriptionLabel = view.FindViewById<EditText>(Resource.Id.descriptionLabel);
            descriptionLabel.SetBackgroundColor(Android.Graphics.Color.Transparent);

            saveButton = view.FindViewById<Button>(Resource.Id.saveButton);
            // Clearing the transformation method shows the button text as written instead of in
            // the default all-caps style.
            saveButton.TransformationMethod = null;

            return view;
        }

        public void SaveClick(object sender, EventArgs e)
        {
            var user = TeachingService.Instance.User;
            var portalUserId = user.PortalUserId;
            var student = TeachingService.Instance.Student;
            // A title left empty or still equal to "Enter Title" is rejected: the field turns red
            // and nothing is saved, moved or uploaded.
            if (!string.IsNullOrEmpty(titleLabel.Text) && titleLabel.Text != "Enter Title")
            {
                unitOfWork.VideoRepository.SaveVideo(FileId, titleLabel.Text, descriptionLabel.Text, student.StudentCaseId, portalUserId, student.TimeZoneOffset);
                MoveFile();
                // Close runs before the upload starts, and SetCallBack must have been called
                // first, otherwise Close is null.
                Close();
            }
            else
            {
                titleLabel.SetBackgroundColor(Android.Graphics.Color.Red);
                return;
            }
            var saveVideoService = DependencySingleton.Instance.Container.Resolve<ISaveVideoService>();
            // The upload reads Path, where MoveFile has just put the file, so it has to come after
            // the move.
            UploadCaptureVideoInBackground(saveVideoService, portalUserId, student.StudentCaseId, Path, titleLabel.Text);
        }

        /// <summary>
        /// Because this is async void, callers cannot await it or see its failures, so any
        /// exception from the upload is logged and swallowed here. The work runs on the thread pool
        /// to keep the UI thread free, and the token source is disposed once the task finishes.
        /// </summary>
        public async void UploadCaptureVideoInBackground(ISaveVideoService saveVideoService, Guid portalUserId, Guid studentCaseId, string tempFile, string titleText)
        {
            var cancellationToken = new CancellationTokenSource();
            var token = cancellationToken.Token;

            try
            {
                await Task.Run(() => saveVideoService.UploadCapturedVideo(portalUserId, studentCaseId, tempFile, titleText), token);
            }
            catch (Exception e)
            {
                Log.Error(e, "Upload Captured Video In Background");
            }
            finally
            {
                cancellationToken.Dispose();
            }

        }

        public override void OnResume()
        {
            base.OnResume();
            saveButton.Click += SaveClick;
        }

        public override void OnPause()
        {
            base.OnPause();

            if (saveButton != null)
            {
                saveButton.Click -= SaveClick;
            }
        }

        private void MoveFile()
        {
            // Nothing moves when there is no cached file. File.Move throws IOException if a file
            // already exists at Path.
            if (File.Exists(VideoCachedPath))
            {
                File.Move(VideoCachedPath, Path);
            }
        }

        public override void OnDestroy()
        {
            saveButton.NullSafeDispose();
            descriptionLabel.NullSafeDispose();
            titleLabel.NullSafeDispose();
            saveButton = null;
            descriptionLabel = null;
            titleLabel = null;
            base.OnDestroy();
            Dispose();
        }
    }
}
