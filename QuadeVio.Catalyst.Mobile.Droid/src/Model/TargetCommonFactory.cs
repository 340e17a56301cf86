/*
 * Returns the small "my targets" drawable, choosing the phone resource at 350 by 102 or the tablet
 * resource at 605 by 176 from the device singleton's IsTablet flag.
 */
using Android.Graphics.Drawables;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;

namespace QuadeVio.Catalyst.Mobile.Droid.Model
{
    public static class TargetCommonFactory
    {
        public static Drawable Get()
        {
            if (!DeviceSingleton.Instance.DeviceInfo.IsTablet)
            {
                return MainApplication.Instance.GetDrawable(Resource.Drawable.my_targets_mini_phone, 350, 102);
            }

            return MainApplication.Instance.GetDrawable(Resource.Drawable.my_targets_mini_tablet, 605, 176);
        }
    }
}
