/*
 * Shows toasts for the shared toast interface, through the main activity on its UI thread when
 * that activity exists.
 */
using Android.App;
using Android.Widget;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;

namespace QuadeVio.Catalyst.Mobile.Droid.InterfaceImplementor
{
    /// <summary>Short messages for the Forms pages, shown as Android toasts on the UI thread.</summary>
    public class ToastMessage : IToastMessage
    {
        public void LongToast(string message) => Show(message, ToastLength.Long);

        public void ShortToast(string message) => Show(message, ToastLength.Short);

        static void Show(string message, ToastLength length)
        {
            var activity = Activities.MainActivity.Instance;
            if (activity == null)
            {
                // With no main activity, the toast uses the application context and is shown from
                // the calling thread.
                Toast.MakeText(Application.Context, message, length).Show();
                return;
            }
            activity.RunOnUiThread(() => Toast.MakeText(activity, message, length).Show());
        }
    }
}
