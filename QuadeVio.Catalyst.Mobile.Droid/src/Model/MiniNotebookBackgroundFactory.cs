/*
 * Returns the small notebook background, choosing the phone or the tablet drawable from the
 * device's tablet flag and passing that drawable's width and height to the application's drawable
 * loader.
 */
using Android.Graphics.Drawables;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using Resource = QuadeVio.Catalyst.Mobile.Droid.Resource;

namespace QuadeVio.Catalyst.Mobile.Droid.Model
{
    public static class MiniNotebookBackgroundFactory
    {
        public static Drawable Get()
        {
            if (!DeviceSingleton.Instance.DeviceInfo.IsTablet)
            {
                return MainApplication.Instance.GetDrawable(Resource.Drawable.notebook_me_place_phone_mini, 250, 318);
            }
            else
            {
                return MainApplication.Instance.GetDrawable(Resource.Drawable.notebook_me_place_tablet_mini, 608, 744);
            }
        }
    }
}
