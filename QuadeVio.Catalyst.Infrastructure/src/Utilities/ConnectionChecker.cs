/*
 * Reports whether an HTTP GET succeeds within 15 seconds. The server address in secure storage
 * replaces the url argument whenever it is set.
 */
using System.Net.Http;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;

namespace QuadeVio.Catalyst.Infrastructure.Utilities
{
    public static class ConnectionChecker
    {
        //Determining internet connectivity per this: https://stackoverflow.com/questions/117210/detect-if-the-device-is-online
        public static bool CanConnectToUrl(string url)
        {
            // The url argument is used only when no ServerAddress value is stored. This call
            // blocks until secure storage answers.
            url = Xamarin.Essentials.SecureStorage.GetAsync(Shared.ApiKeys.ServerAddress).Result ?? url;
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.Timeout = new System.TimeSpan(0, 0, 0, 15);
                    var response = client.GetStringAsync(url).Result;
                }
                return true;
            }
            catch
            {
                // Any exception, whether a timeout, a DNS failure, an HTTP error status or a
                // storage error, is reported as no connection.
                return false;
            }
        }
    }
}
