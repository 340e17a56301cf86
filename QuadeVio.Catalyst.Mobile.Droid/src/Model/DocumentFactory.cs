/*
 * Picks which documents activity type to launch from the IsTablet flag on the device singleton's
 * info. Callers get a Type, so they must create the activity themselves, for example through an
 * intent.
 */
using System;
using Android.Content;
using AndroidX.Fragment.App;
using QuadeVio.Catalyst.Mobile.Droid.Activities;
using QuadeVio.Catalyst.Mobile.Droid.Activities.Phone;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;

namespace QuadeVio.Catalyst.Mobile.Droid.Model
{
    public static class DocumentFactory
    {
        public static Type Create()
        {
            if (!DeviceSingleton.Instance.DeviceInfo.IsTablet)
            {
                return typeof(DocumentsPhoneActivity);                
            }
            return typeof(DocumentsTabletActivity);
        }
    }
}
