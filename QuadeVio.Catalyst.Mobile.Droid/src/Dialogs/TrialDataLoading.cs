/*
 * Progress dialog that runs a caller's download on a background thread while a spinner shows, then
 * dismisses it on the UI thread and shows an error alert when the download returns false.
 */
using System;
using System.Threading;
using Android.App;
using Android.Content;

namespace QuadeVio.Catalyst.Mobile.Droid.Dialogs
{
    public class TrialDataLoading : ProgressDialog
    {
        Context context;
        Activity activity;

        public TrialDataLoading(Context context) : base(context)
        {
            this.context = context;
            // The context must be an Activity or this cast throws; the Activity is needed for
            // RunOnUiThread and the alert builder.
            activity = (Activity)context;
        }

        public void DataDownload(Func<bool> logic)
        {
            // The static Show creates and displays a separate indeterminate dialog, not this
            // instance.
            var progressDialog = Show(context, "Please wait...", "Fetching trial data", true);
            new Thread(() =>
            {
               var result = logic.Invoke();
               // Dismissing and the alert must run on the UI thread, since Android views can only
               // be touched there.
               activity.RunOnUiThread(() =>
               {
                    progressDialog.Dismiss();
                    if (!result)
                    {
                        DownloadError();
                    }
                });
            }).Start();
        }

        void DownloadError()
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(activity);
            builder.SetMessage("Unable to connect. Please check your internet connection!")
                   .SetTitle("Error")
                   .SetPositiveButton("Ok", (send, arguments) => { });
            builder.Create();
            builder.Show();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                context = null;
                activity = null;
            }
            base.Dispose(disposing);
        }
    }
}
