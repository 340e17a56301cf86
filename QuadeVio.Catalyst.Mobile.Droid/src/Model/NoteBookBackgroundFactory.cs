/*
 * Returns the notebook background drawable, choosing the phone or tablet resource from the device
 * singleton's IsTablet flag. Both branches pass the same 1280 by 800 size to GetDrawable.
 */
using Android.Graphics.Drawables;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using Resource = QuadeVio.Catalyst.Mobile.Droid.Resource;

namespace QuadeVio.Catalyst.Mobile.Droid.Model
{
    public static class NoteBookBackgroundFactory
    {
        public static Drawable Get()
        {
            if (!DeviceSingleton.Instance.DeviceInfo.IsTablet)
            {
                return MainApplication.Instance.GetDrawable(Resource.Drawable.hemingway_phone, 1280, 800);
            }
            else
            {
                return MainApplication.Instance.GetDrawable(Resource.Drawable.hemingway_tablet, 1280, 800);
            }
            
        }
    }
}
