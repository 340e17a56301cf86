/*
 * Clears every cookie in the app's shared WebView cookie store through the platform CookieManager
 * singleton.
 */
using Android.Webkit;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;

namespace QuadeVio.Catalyst.Mobile.Droid.InterfaceImplementor
{
    public class CookieService : ICookieService
    {
        public void ClearCookies()
        {
            var cookieManager = CookieManager.Instance;
            cookieManager.RemoveAllCookie();
        }
    }
}
