/*
 * Shows a PDF file stored on the device one page at a time, drawing each page into a bitmap, with
 * previous/next buttons and a page-count label. OnCreate reads the file path and display name from
 * the intent extras and builds a non-cancelable progress dialog. OnResume hooks up the button
 * handlers, shows the dialog and starts a worker thread that opens the file and renders page 0;
 * the view updates are posted to the UI thread, and the last of them hides the dialog. OnPause
 * unhooks the handlers, stops the worker and closes the page, renderer and descriptor, so each
 * resume reopens the document at the first page.
 */
using System;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Pdf;
using Android.OS;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Autofac;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.IoC;
using QuadeVio.Catalyst.Mobile.Droid.AdapterHelpers;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Fragments.Phone;
using QuadeVio.Catalyst.Mobile.Droid.Model;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Debug = System.Diagnostics.Debug;
using File = Java.IO.File;

namespace QuadeVio.Catalyst.Mobile.Droid.Activities
{
    [Activity(Label = "PDFViewerActivity", Theme = "@style/LegacyTheme")]
    public class PDFViewerActivity : AppCompatActivity, View.IOnTouchListener
    {
        #region Public Properties

        /// <summary>
        /// Static, so the value is shared by every instance; each OnCreate overwrites it from the
        /// "filePath" extra, and GetDescriptor reads it.
        /// </summary>
        public static string PDFUrl { get; set; }
        public static string PDFName { get; set; }
        #endregion


        #region Private Fields

        public IAnalyticsService analyticsService;
        private const string PageNameAnalytics = "PDFViewerActivity";
        /// <summary>
        /// Bundle key under which OnSaveInstanceState stores the index of the shown page.
        /// </summary>
        private static string STATE_CURRENT_PAGE_INDEX = "current_page_index";
        private View view;
        private PdfRenderer pdfRenderer;
        private ParcelFileDescriptor mFileDescriptor;
        /// <summary>
        /// The one page the renderer has open; it must be closed before another page is opened or
        /// the renderer is closed.
        /// </summary>
        private PdfRenderer.Page currentPage;
        private ImageView imageView;
        private Button previousButton;
        private Button backButton;
        private Button nextButton;
        private TextView documentLabel;
        private TextView pagesLabel;
        /// <summary>
        /// Worker that runs OpenRenderer; it is kept here so OnPause can stop it before the
        /// renderer is closed.
        /// </summary>
        private Thread pdfThread;
        /// <summary>
        /// HidePdfDialog sets this to null, so once the first page has rendered or the file has
        /// failed to open, later resumes show no dialog.
        /// </summary>
        private AlertDialog progressDialog;
        #endregion


        #region Constructors

        public PDFViewerActivity() { }

        /// <summary>
        /// Constructor the Xamarin runtime uses to wrap an existing Java instance.
        /// </summary>
        public PDFViewerActivity(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        #endregion


        protected override void OnCreate ( Bundle savedInstanceState )
        {
            base.OnCreate (savedInstanceState);

            analyticsService = DependencySingleton.Instance.Container.Resolve<IAnalyticsService>();

            RequestedOrientation = ScreenOrientation.SensorPortrait;
            RequestWindowFeature (MainApplication.Instance.TitleFeature);
            view = LayoutInflater.Inflate(Resource.Layout.activity_pdf_viewer_phone, null);
            view.SetOnTouchListener(this);
            SetContentView(view);

            imageView = view.FindViewById<ImageView>(Resource.Id.image);
            previousButton = view.FindViewById<Button>(Resource.Id.previous);
            nextButton = view.FindViewById<Button>(Resource.Id.next);
            backButton = view.FindViewById<Button>(Resource.Id.backButton);
            documentLabel = view.FindViewById<TextView>(Resource.Id.documentLabel);
            pagesLabel = view.FindViewById<TextView>(Resource.Id.pagesLabel);

            // With no transformation method, the button text is shown exactly as set and not in
            // the theme's all-caps form.
            nextButton.TransformationMethod = null;
            previousButton.TransformationMethod = null;
            backButton.TransformationMethod = null;

            PDFUrl = Intent.GetStringExtra("filePath");
            PDFName = Intent.GetStringExtra("name");

            documentLabel.Text = PDFName;
            
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            // The user cannot dismiss the dialog while the file is being opened; only
            // HidePdfDialog closes it.
            builder.SetCancelable(false);
            builder.SetView(Resource.Layout.progress_dialog);
            progressDialog = builder.Create();
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Before the first page has rendered there is no page, so no index is saved.
            if (currentPage != null)
            {
                outState.PutInt(STATE_CURRENT_PAGE_INDEX, currentPage.Index);
                currentPage = null;
            }
        }

        /// <summary>
        /// Called on the worker thread for page 0 and on the UI thread for button clicks. Rendering
        /// happens on the calling thread and the view updates are posted with RunOnUiThread. An
        /// index past the end returns with nothing changed; for example, with PageCount 3, index 3
        /// returns. A negative index is not checked here, so callers depend on UpdateUI disabling
        /// Previous on page 0.
        /// </summary>
        private void ShowPage(int index)
        {
            if (pdfRenderer.PageCount <= index)
            {
                return;
            }
            // Close the current page before opening another one.
            if (null != currentPage)
            {
                currentPage.Close();
            }

            // Use `openPage` to open a specific page in PDF.
            currentPage = pdfRenderer.OpenPage(index);

            // Important: the destination bitmap must be ARGB (not RGB).
            Bitmap bitmap = Bitmap.CreateBitmap(currentPage.Width, currentPage.Height, Bitmap.Config.Argb8888);

            // Here, we render the page onto the Bitmap.
            // To render a portion of the page, use the second and third parameter. Pass nulls to get the default result.
            // Pass either RENDER_MODE_FOR_DISPLAY or RENDER_MODE_FOR_PRINT for the last parameter.
            currentPage.Render(bitmap, null, null, PdfRenderMode.ForDisplay);

            // We are ready to show the Bitmap to user.
            RunOnUiThread(() =>
            {
                imageView?.SetImageBitmap(bitmap);
            });

            RunOnUiThread(() =>
            {
                // UpdateUI reads currentPage, which was set above, to decide which buttons are
                // enabled.
                UpdateUI();
            });


            RunOnUiThread(() =>
            {
                // Converts the zero-based index to the one-based number shown to the user; for
                // example, index 0 of a 5-page file shows "Pages: 1 / 5".
                UpdatePagesLabel(index + 1, pdfRenderer.PageCount);
            });

            RunOnUiThread(() =>
            {
                HidePdfDialog();
            });
        }

        /// <summary>
        /// Because the field is set to null, calling this again only records the analytics action.
        /// </summary>
        private void HidePdfDialog()
        {
            analyticsService.TrackAction(PageNameAnalytics, "HidePdfDialog");
            if (progressDialog != null)
            {
                progressDialog.Dismiss();
                progressDialog = null;
            }
        }

        private void UpdatePagesLabel(int currentPage, int totalPages)
        {
            analyticsService.TrackAction(PageNameAnalytics, "UpdatePagesLabel");
            pagesLabel.Text = "Pages: " + currentPage.ToString() + " / " + totalPages.ToString();
        }

        private int GetPageCount()
        {
            return pdfRenderer.PageCount;
        }

        /// <summary>
        /// Runs on pdfThread. If the file cannot be opened, the dialog is hidden and nothing is
        /// rendered, so the image stays empty.
        /// </summary>
        public void OpenRenderer()
        {
            mFileDescriptor = GetDescriptor();
            if (mFileDescriptor == null)
            {
                RunOnUiThread(HidePdfDialog);
                return;
            }
            pdfRenderer = new PdfRenderer(mFileDescriptor);
            ShowPage(0);
        }

        /// <summary>
        /// Opens PDFUrl read-only. When the file is not found, the exception is caught and null is
        /// returned, which OpenRenderer checks for.
        /// </summary>
        private ParcelFileDescriptor GetDescriptor()
        {
            File file = new File(PDFUrl);
            ParcelFileDescriptor descriptor = null;
            try
            {
                descriptor = ParcelFileDescriptor.Open(file, ParcelFileMode.ReadOnly);
            }
            catch (Java.IO.FileNotFoundException e)
            {
            }
            return descriptor;
        }

        /// <summary>
        /// Closes in dependency order: the open page first, then the renderer that owns it, then
        /// the file descriptor it reads from.
        /// </summary>
        public void CloseRenderer()
        {
            analyticsService.TrackAction(PageNameAnalytics, "CloseRenderer");
            if (null != currentPage)
            {
                currentPage.Close();
                currentPage = null;
            }
            pdfRenderer?.Close();
            mFileDescriptor?.Close();
        }

        /// <summary>
        /// For example, index 0 of 3 pages disables Previous and enables Next; a one-page file
        /// disables both buttons.
        /// </summary>
        private void UpdateUI()
        {
            int index = currentPage.Index;
            int pageCount = pdfRenderer.PageCount;

            previousButton.Enabled = index != 0;
            nextButton.Enabled = (index + 1) < pageCount;


            // Gives each button a different background drawable when it is disabled.
            var nextBackId = nextButton.Enabled ? Resource.Drawable.TimelapseBtn : Resource.Drawable.TimelapseBtnDisabled;
            var previousBackId = previousButton.Enabled ? Resource.Drawable.TimelapseBtn : Resource.Drawable.TimelapseBtnDisabled;
            nextButton.SetBackgroundResource(nextBackId);
            previousButton.SetBackgroundResource(previousBackId);
        }

        private void BackClick(object sender, EventArgs e)
        {
            analyticsService.TrackAction(PageNameAnalytics, "BackClick");
            var intent = new Intent();
            // ClearTop removes any activities above the target if it is already in the task; this
            // viewer is then finished.
            intent.SetClass(this, DocumentFactory.Create());
            intent.SetFlags(ActivityFlags.ClearTop);
            this.StartActivity(intent);
            Finish();
        }

        private void PreviousClick(object sender, EventArgs e)
        {
            analyticsService.TrackAction(PageNameAnalytics, "PreviousClick");
            // Depends on UpdateUI having disabled Previous on the first page, so the index never
            // goes below 0.
            ShowPage(currentPage.Index - 1);
        }

        private void NextClick(object sender, EventArgs e)
        {
            analyticsService.TrackAction(PageNameAnalytics, "NextClick");
            ShowPage(currentPage.Index + 1);
        }

        /// <summary>
        /// The handlers are removed first so that clicks cannot reach ShowPage once the renderer is
        /// closed. The worker is aborted and joined before CloseRenderer so it is not using the
        /// renderer at that moment. Errors while closing are swallowed.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            if (previousButton != null)
            {
                previousButton.Click -= PreviousClick;
            }

            if (nextButton != null)
            {
                nextButton.Click -= NextClick;
            }

            if (backButton != null)
            {
                backButton.Click -= BackClick;
            }

            if (pdfThread != null)
            {
                pdfThread.Abort();
                pdfThread.Join();
                pdfThread = null;
            }

            try
            {
                CloseRenderer();
            }
            catch (Exception ex)
            {
               
            }
        }



        protected override void OnResume()
        {
            base.OnResume();

            // Subscribed here and unsubscribed in OnPause, so each pause/resume cycle leaves
            // exactly one subscription per handler.
            backButton.Click += BackClick;
            previousButton.Click += PreviousClick;
            nextButton.Click += NextClick;
            
            // When the activity is already finishing, it navigates back instead of loading the
            // document.
            if (!IsFinishing)
            {
                progressDialog?.Show();
                try
                {
                    // Opening the file and rendering the first page run off the UI thread, while
                    // the dialog stays visible.
                    pdfThread = new Thread(OpenRenderer);
                    pdfThread.Start();
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex);
                }
            }
            else
            {
                try
                {
                    BackClick(backButton, null);

                }
                catch 
                {
                    
                }
            }

        }


        /// <summary>
        /// Disposes the managed wrappers of the views and clears the references, then disposes this
        /// activity's own peer after base.OnDestroy.
        /// </summary>
        protected override void OnDestroy () {
            view.NullSafeDispose ();
            pagesLabel.NullSafeDispose();
            backButton.NullSafeDispose();
            documentLabel.NullSafeDispose();
            imageView.NullSafeDispose();
            previousButton.NullSafeDispose();
            nextButton.NullSafeDispose();

            imageView = null;
            backButton = null;
            pagesLabel = null;
            previousButton = null;
            documentLabel = null;
            nextButton = null;

            view = null;
            base.OnDestroy ();
            Dispose ();
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            // Any touch on the root view restarts the application timeout, and returning true
            // consumes the event.
            MainApplication.Instance.ResetTimeout();
            return true;
        }
    }
}
