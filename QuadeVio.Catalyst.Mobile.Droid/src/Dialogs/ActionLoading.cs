/*
 * Shows a spinner-style progress dialog while an optional action runs on a new background thread,
 * then dismisses it from the UI thread. Every RunActionAndShow overload ends in the string title
 * and message version, and Show and Dismiss can also be called on their own. The dialog on screen
 * is held in progressDialog, which Dismiss cancels and then clears.
 */
using System;
using System.Threading;
using Android.App;
using Android.Content;

namespace QuadeVio.Catalyst.Mobile.Droid.Dialogs
{
    public class ActionLoading : ProgressDialog
    {
        private Context context;
        private Activity activity;
        private ProgressDialog progressDialog;

        /// <summary>
        /// The context must be an Activity, or the cast throws; the activity is needed for
        /// RunOnUiThread.
        /// </summary>
        public ActionLoading(Context context) : base(context)
        {
            this.context = context;
            activity = (Activity)context;
        }

        public void RunActionAndShow(Action action, string title)
        {
            RunActionAndShow(action, null, title);
        }

        public void RunActionAndShow(Action action, Action done, string title)
        {
            // The message defaults to the literal "Please wait".
            RunActionAndShow(title, "Please wait", action, done);
        }

        public void RunActionAndShow(int titleStringId, int messageStringId, Action action = null, Action done = null)
        {
            RunActionAndShow(context.GetString(titleStringId), context.GetString(messageStringId), action, done);
        }

        /// <summary>
        /// Must be called on the UI thread, because the dialog is shown directly here. done runs on
        /// the worker thread after the dismiss is posted, and is skipped when action throws.
        /// </summary>
        public void RunActionAndShow(string title, string message, Action action = null, Action done = null)
        {
            progressDialog = Show(activity, title, message, true);
            new System.Threading.Thread(new ThreadStart(() =>
            {
                try
                {
                    if(action != null)
                    {
                        action();
                    }

                    activity.RunOnUiThread(() =>
                    {
                        progressDialog.Dismiss();
                    });

                    if (done != null)
                    {
                        done();
                    }
                }
                catch (Exception e)
                {
                    // A failure in action or done still dismisses the dialog; the exception is
                    // only written to the console and is not rethrown.
                    activity.RunOnUiThread(() =>
                    {
                        progressDialog.Dismiss();
                    });

                    Console.WriteLine(e);
                }

            })).Start();
        }

        public void Show(int titleId, int messageId)
        {
            Show(context.GetString(titleId), context.GetString(messageId));
        }

        public void Show(string title, string message)
        {
            // Unlike RunActionAndShow, this posts the show to the UI thread, so it can be called
            // from any thread.
            activity.RunOnUiThread(() =>
            {
                progressDialog = Show(activity, title, message, true);
            });
            
        }

        public override void Dismiss()
        {
            activity.RunOnUiThread(() =>
            {
                // Because of the null check, repeated calls do no harm: only the first one that
                // finds a dialog cancels and dismisses it.
                if (progressDialog != null)
                {
                    progressDialog.Cancel();
                    progressDialog.Dismiss();
                    progressDialog = null;
                    base.Dismiss();
                }
            });
        }

        public void RunActionAndShow(int titleStringId, int messageStringId)
        {
            RunActionAndShow(context.GetString(titleStringId), context.GetString(messageStringId));
        }

        public void RunActionAndShow(string title, string message)
        {
            RunActionAndShow(title, message, null, null);
        }

        protected override void Dispose(bool disposing)
        {
            // Only managed disposal clears the context and activity references, before the base
            // class releases its own resources.
            if (disposing)
            {
                context = null;
                activity = null;
            }
            base.Dispose(disposing);
        }
    }
}
