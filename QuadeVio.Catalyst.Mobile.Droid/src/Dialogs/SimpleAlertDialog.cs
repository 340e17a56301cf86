/*
 * Shows a one-button alert with a given title and message on the app's current foreground
 * activity, and does nothing when no application instance or active activity exists. ShowDialog
 * checks that state, then builds and shows the dialog on that activity's UI thread through
 * DialogBuilder.
 */
using System;

using Android.App;
using Android.Content;

using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;

using Application = Android.App.Application;

namespace QuadeVio.Catalyst.Mobile.droid.Dialogs
{
    internal class SimpleAlertDialog : IDialog
    {
        public void ShowDialog(string title, string message)
        {
            if (MainApplication.Instance != null
                && MainApplication.Instance.ActiveActivity != null)
            {
                try
                {
                    // Building and showing run on the activity's UI thread, so ShowDialog may be
                    // called from background threads.
                    MainApplication.Instance.ActiveActivity.RunOnUiThread(() => {
                        try
                        {
                            var existDialog = DialogBuilder(title, message);

                            existDialog.Show();
                        }
                        catch (Exception ex)
                        {
                        }
                    });
                }
                catch (Exception ex)
                {
                }
            }
        }

        private AlertDialog DialogBuilder(string title, string message)
        {
            // ActiveActivity is read again here, so this relies on the null check in ShowDialog.
            var dialog = new AlertDialog.Builder(MainApplication.Instance.ActiveActivity)
                .Create();

            dialog.SetMessage(message);
            dialog.SetTitle(title);
            // The handler is empty; tapping Ok just dismisses the alert.
            dialog.SetButton("Ok", (send, arguments) => { });

            return dialog;
        }
    }
}
