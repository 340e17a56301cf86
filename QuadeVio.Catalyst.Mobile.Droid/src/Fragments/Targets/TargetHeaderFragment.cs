/*
 * Displays the static target header layout with no data or event handlers, and disposes its
 * managed peer when destroyed.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Fragment.App;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets
{
    public class TargetHeaderFragment : Fragment
    {
        public TargetHeaderFragment() { }
        public TargetHeaderFragment(System.IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public static TargetHeaderFragment NewInstance()
        {
            var fragment = new TargetHeaderFragment();
            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.cz_targetheader, container, false);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Dispose runs after base.OnDestroy so the Android teardown finishes before the
            // managed wrapper is released.
            Dispose();
        }
    }
}
