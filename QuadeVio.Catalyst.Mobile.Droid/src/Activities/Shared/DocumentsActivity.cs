/*
 * Base activity for the documents browser. Subclasses supply the background, the back behavior and
 * what happens when an item is chosen, and they must set view before calling Initialize. A
 * DocumentListFragment reports title changes, chosen documents and back-button visibility through
 * callbacks. ChangeFragment makes sure the document is stored locally and downloads it if it is
 * missing. It then shows images inside the app and hands other supported types to an external app
 * through a copy in the public Downloads folder. The navigateToDocument flag marks that an
 * external viewer was launched, so a phone reloads the list when it comes back.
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
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Fragments;
using QuadeVio.Catalyst.Mobile.Droid.Fragments.Documents;
using QuadeVio.Catalyst.RealmDomain;
using Java.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using Path = System.IO.Path;
using File = System.IO.File;


namespace QuadeVio.Catalyst.Mobile.Droid.Activities.Shared
{
    [Activity(Label = "DocumentsActivity")]
    public abstract class DocumentsActivity : TeachingActivity
    {
        protected TextView title;
        protected Button backButton;
        protected Button closeButton;
        protected View view;
        /// <summary>
        /// The document viewer fragment in use, or null when the list is showing.
        /// </summary>
        protected Fragment activeFragment;
        protected DocumentListFragment documentList;
        /// <summary>
        /// Set just before an external viewer is started and reset if the launch fails. OnResume
        /// uses it once on phones to rebuild the list.
        /// </summary>
        private bool navigateToDocument;
        private const string PageNameAnalytics = "DocumentsActivity";

        protected abstract Drawable GetResource();
        protected abstract void BackClick(object sender, EventArgs e);
        protected abstract void LoadFile(Document document);

        /// <summary>
        /// Requires view to be set already, and it ends by loading the document list.
        /// </summary>
        protected void Initialize()
        {
            view.Background = GetResource();
            title = view.FindViewById<TextView>(Resource.Id.titleLabel);
            closeButton = view.FindViewById<Button>(Resource.Id.clostButton);
            backButton = view.FindViewById<Button>(Resource.Id.backButton);
            backButton.Visibility = ViewStates.Gone;

            LoadDocumentList();
        }

        public DocumentsActivity()
        {
        }

        public DocumentsActivity(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

        }

        protected void ShowBackButton(bool visible)
        {
            if (backButton != null)
                backButton.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Any existing list fragment is destroyed before a new one is created and wired to the
        /// three callbacks. Every list load also checks storage permissions, so a refused request
        /// is asked again the next time the list loads.
        /// </summary>
        protected void LoadDocumentList()
        {
            if (documentList != null)
                DestroyFragment(documentList);

            documentList = DocumentListFragment.NewInstance();
            documentList.SetCallBack(SetTitle, LoadFile, ShowBackButton);
            LoadFragment(documentList, true, Resource.Id.fragmentContainer, false);
            CheckAppIOPermissions();
        }

        protected override void OnPause()
        {
            base.OnPause();
            if (backButton != null)
                backButton.Click -= BackClick;

            if (closeButton != null)
                closeButton.Click -= CloseClick;
        }

        protected override void OnResume()
        {
            base.OnResume();
            // These handlers are removed in OnPause, which keeps one subscription per resume.
            backButton.Click += BackClick;
            closeButton.Click += CloseClick;
            // Tablets skip the reload when coming back from an external viewer. Phones rebuild the
            // list, because opening a file there destroyed it.
            bool isTablet = DeviceSingleton.Instance.DeviceInfo.IsTablet;
            if (navigateToDocument && !isTablet)
            {
                navigateToDocument = false;
                LoadDocumentList();
            }
        }
        /// <summary>
        /// Folders show their name as the title, and a chosen file clears it.
        /// </summary>
        protected void SetTitle(string name, bool isFolder)
        {
            if (isFolder)
            {
                title.Text = name;
            }
            else
            {
                title.Text = "";
            }
        }

        protected void CloseClick(object sender, EventArgs e)
        {
            analyticsService.TrackAction(PageNameAnalytics, "CloseClick");
            Intent intent = new Intent();
            intent.SetFlags(ActivityFlags.ClearTop);
            // Tells the target activity which fragment to show, here "Default".
            intent.PutExtra("activefragment", "Default");
            intent.SetClass(this, TargetActivityFactory.Create());
            StartActivity(intent);
            Finish();
        }

        private string GetMimeType(string extension)
        {
            switch (extension.ToLower())
            {
                case ".docx":
                    return "application/vnd.openxmlformats-officedocument.wordprocessingml.document";

                case ".doc":
                    return "application/msword";

                case ".txt":
                    return "text/plain";

                case ".pdf":
                    return "application/pdf";

                case ".xlsx":
                    return "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";

                case ".xls":
                    return "application/vnd.ms-excel";

                case ".csv":
                    return "text/csv";

                case ".pptx":
                    return "application/vnd.openxmlformats-officedocument.presentationml.presentation";

                case ".ppt":
                    return "application/vnd.ms-powerpoint";

                default:
                    return "*/*";
            }
        }

        /// <summary>
        /// Opens a document in four steps: it makes sure a local copy exists, shows images in the
        /// app, rejects unsupported types, and opens the rest in another app.
        /// </summary>
        protected void ChangeFragment(Document document)
        {
            string extension = Path.GetExtension(document.Name);
            // The local copy is named by DocumentId plus the original extension, e.g. "Plan.pdf"
            // is stored as "<DocumentId>.pdf" under Paths.Documents.
            string documentPath = Path.Combine(Paths.Documents, $"{document.DocumentId}{extension}");
            var data = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads);
            var folderPath = data.AbsolutePath + "/";
            // The public copy keeps the display name with a "Catalyst_" prefix, e.g.
            // "Catalyst_Plan.pdf" in Downloads.
            var path = Path.Combine(folderPath, $"Catalyst_{document.Name}");
            var IsTablet = DeviceSingleton.Instance.DeviceInfo.IsTablet;


            // The event records fileExist and extension, plus isDownloaded when a download was
            // tried. It is sent for a failed download, an image, an unsupported type, or a
            // launched viewer.
            Dictionary<string, string> analytics = new Dictionary<string, string>();
            bool fileExist = File.Exists(documentPath);
            analytics.Add("fileExist", fileExist.ToString());
            analytics.Add("extension", extension);

            if (!fileExist)
            {
                try
                {
                    // The download runs synchronously. Success is judged only by whether the
                    // expected file exists afterward. An exception shows the same alert but is
                    // logged, not sent to analytics.
                    StudentSyncService.Instance.DownloadDocument(document.DocumentIdGuid);
                    bool isDownloaded = File.Exists(documentPath);
                    analytics.Add("isDownloaded", isDownloaded.ToString());
                    if (!isDownloaded)
                    {
                        analyticsService.TrackEvent(PageNameAnalytics, analytics);
                        ShowAlert("Download Error", "We cannot download your document at this time. Try again later.");
                        return;
                    }

                }
                catch (Exception ex)
                {
                    Serilog.Log.Error(ex, "We cannot download your document at this time. Try again later.");
                    ShowAlert("Download Error", "We cannot download your document at this time. Try again later.");
                    return;
                }
            }

            // Images are checked before the MIME table, so these extensions never reach
            // GetMimeType. They are displayed in fullContaier by DocumentWebFragment, which reads
            // the local path directly without a Downloads copy.
            string[] imageExtensions = { ".jpg", ".jpeg", ".png", ".tiff", ".bmp" };
            if (imageExtensions.Contains(extension, StringComparer.OrdinalIgnoreCase))
            {
                if (activeFragment != null)
                {
                    DestroyFragment(activeFragment);
                    activeFragment = null;
                }
                activeFragment = DocumentWebFragment.NewInstance(documentPath);
                LoadFragment(activeFragment, true, Resource.Id.fullContaier, false);
                analyticsService.TrackEvent(PageNameAnalytics, analytics);

                return;
            }

            string mimeType = GetMimeType(extension);

            if (mimeType == "*/*")
            {
                ShowAlert("Error", "Not a supported file type");
                analyticsService.TrackEvent(PageNameAnalytics, analytics);
                return;
            }

            try
            {
                // Copy file over to Downloads for app opening without permissions issues
                var documentBytes = File.ReadAllBytes(documentPath);
                // Overwrites any earlier copy with the same name in Downloads.
                File.WriteAllBytes(path, documentBytes);

                Java.IO.File _file = new Java.IO.File(path);
                _file.SetReadable(true);
                Intent intent = new Intent(Intent.ActionView);
                if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
                {
                    var uri = AndroidX.Core.Content.FileProvider.GetUriForFile(ApplicationContext, this.ApplicationContext.PackageName + ".provider", _file);
                    intent.SetDataAndType(uri, mimeType);
                    intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                }
                else
                {
                    var uri = Android.Net.Uri.FromFile(_file);
                    intent.SetDataAndType(uri, mimeType);
                }
                // NewTask is needed because the viewer belongs to another app's task.
                intent.AddFlags(ActivityFlags.ClearWhenTaskReset | ActivityFlags.NewTask);

                analyticsService.TrackEvent(PageNameAnalytics, analytics);

                // Set before StartActivity so that it is already true when this activity pauses.
                // Both catch blocks clear it again.
                navigateToDocument = true;
                StartActivity(intent);
            }
            catch (System.UnauthorizedAccessException ex)
            {

                analyticsService.TrackErrorByMethodName(ex, "StartActivity - File");

                var title = "Error: Permissions Conflict";
                var message = "Without your permission to access the files on this device we were unable to save the requested file. Please re-open this page and press 'allow' when prompted for permissions.";
                var logMessage = $"{title} {message}";

                Serilog.Log.Error(ex, logMessage);
                ShowAlert(title, message);

                navigateToDocument = false;

            }
            catch (Exception ex)
            {
                analyticsService.TrackErrorByMethodName(ex, "StartActivity - File");

                var errorMessage = "The app did not find a suitable app (i.e. Polaris) to open the selected file. Download a suitable app or Go to your Downloads folder to open this file.";

                Serilog.Log.Error(ex, errorMessage);
                ShowAlert("Error", errorMessage);

                navigateToDocument = false;
            }
        }

        protected void ShowAlert(string title, string message)
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(this)
                .SetMessage(message)
                .SetTitle(title)
                .SetPositiveButton("Ok", (send, arguments) => { });
            alert.Create();
            alert.Show();
        }

        protected override void OnDestroy()
        {
            // The background and widget references are released before base teardown so the
            // drawable and views can be collected.
            if (view != null)
                view.Background = null;

            title.NullSafeDispose();
            backButton.NullSafeDispose();
            closeButton.NullSafeDispose();
            view.NullSafeDispose();

            title = null;
            backButton = null;
            closeButton = null;
            view = null;

            base.OnDestroy();
            Dispose();
        }

        /// <summary>
        /// Below API 23 storage permissions are granted at install. From API 23 on, both
        /// permissions are requested if either is missing. The result is not handled in this class.
        /// </summary>
        private void CheckAppIOPermissions()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.M)
            {
                // We have permission, go ahead and use the external storage.
                return;
            }

            if (PackageManager.CheckPermission(Android.Manifest.Permission.ReadExternalStorage, PackageName) != (int)Android.Content.PM.Permission.Granted
               ||
               PackageManager.CheckPermission(Android.Manifest.Permission.WriteExternalStorage, PackageName) != (int)Android.Content.PM.Permission.Granted)
            {
                string[] permissions = new string[]
                {
                     Android.Manifest.Permission.ReadExternalStorage,
                     Android.Manifest.Permission.WriteExternalStorage
                };
                RequestPermissions(permissions, 1); // Don't care about the code
            }
        }
    }
}
