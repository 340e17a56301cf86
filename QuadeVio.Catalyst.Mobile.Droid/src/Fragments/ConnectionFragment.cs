/*
 * Displays an offline banner with the number of unsynced items, updated live from AppSingleton's
 * DirtyCountChanged event while the fragment is resumed.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments
{
    public class ConnectionFragment : Fragment
    {
        private TextView connectionLabel;

        public ConnectionFragment() { }

        public ConnectionFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public static ConnectionFragment NewInstance()
        {
            var fragment = new ConnectionFragment();

            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.ConnectionFragment, container, false);

            connectionLabel = view.FindViewById<TextView>(Resource.Id.connectionLabel);

            return view;
        }

        public override void OnPause()
        {
            base.OnPause();
            // Unsubscribing on pause stops the singleton from holding and calling into a fragment
            // that is no longer in the foreground.
            AppSingleton.Instance.DirtyCountChanged -= Instance_DirtyCountChanged;
        }

        public override void OnResume()
        {
            base.OnResume();
            AppSingleton.Instance.DirtyCountChanged += Instance_DirtyCountChanged;
        }

        private void Instance_DirtyCountChanged(object sender, int currentCount)
        {
            // The event can be raised off the UI thread, so the label update is posted to the UI
            // thread.
            Activity.RunOnUiThread(() =>
            {
                SetDirtyCount(currentCount);
            });
        }

        /// <summary>
        /// Can also be called directly. It does nothing before OnCreateView or after OnDestroy
        /// clears the label. A count of 3 shows "Unable to Connect: Working Offline (3 un-synced
        /// items!)".
        /// </summary>
        public void SetDirtyCount(int currentCount)
        {
            if (connectionLabel != null)
            {
                connectionLabel.Text = "Unable to Connect: Working Offline (" + currentCount.ToString() + " un-synced items!)";
            }
        }
        public override void OnDestroy()
        {
            connectionLabel.NullSafeDispose();
            connectionLabel = null;
            base.OnDestroy();
            Dispose();
        }
    }
}
