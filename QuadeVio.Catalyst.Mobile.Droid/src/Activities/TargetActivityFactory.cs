/*
 * Returns the phone or the tablet target activity type, depending on whether the device info
 * reports a tablet.
 */
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using Console = System.Diagnostics.Debug;
namespace QuadeVio.Catalyst.Mobile.Droid.Activities
{
    public class TargetActivityFactory
    {
        public static System.Type Create () {
            if (!DeviceSingleton.Instance.DeviceInfo.IsTablet) {
                return typeof (TargetPhoneActivity);
            }
            return typeof (TargetTabletActivity);
        }


    }
}
