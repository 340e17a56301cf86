/*
 * Holds one process-wide HttpClient that carries device-description headers and optional Basic
 * credentials, and uses it to look up and cache the API and portal host names for the current
 * user. The Client getter creates and configures the client on first use. Assigning a new client
 * disposes the old one before configuring the replacement. The Basic token is kept in a static
 * field, so ConfigureClient reapplies it after ReconfigureClient swaps the client. The host
 * lookups block on the shared client and keep the previously cached name when the fetch throws.
 */
using QuadeVio.Catalyst.Domain;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;

namespace QuadeVio.Catalyst.Infrastructure.V1.RESTClient
{
    public class HttpConfiguration
    {
        // should cache this for as long as possible
        public static HttpClient Client
        {
            // Reads after the first return the same configured instance, so default headers set on
            // it carry over to every later caller.
            get
            {
                if (_client == null)
                {
                    _client = ConfigureClient(new HttpClient());
                }

                return _client;
            }
            // The old client is disposed before the new value is configured, so anyone still
            // holding the old instance can no longer use it.
            set
            {
                if (_client != null)
                {
                    _client.Dispose();
                    _client = null;
                }

                _client = ConfigureClient(value);
            }
        }

        /// <summary>
        /// Base64 of "username:password" without the scheme, kept so that a freshly configured
        /// client gets the same credentials.
        /// </summary>
        private static string authHeader;
        private static HttpClient _client;
        /// <summary>
        /// Cached host names end with a slash. Null or empty means not yet resolved and triggers a
        /// fetch on the next call.
        /// </summary>
        private static string currentApiHostname;
        private static string currentPortalHostname;

        /// <summary>
        /// Asks the server's FetchEndpoint for the API host only when forced or when nothing is
        /// cached. It uses the given user, or the registered user when username is null, and
        /// appends "/", so a response body "abc" is cached as "abc/".
        /// </summary>
        public static string ResolveSyncHost(bool forceRecheck = false, string username = null)
        {
            var previousHostName = currentApiHostname;
            try
            {
                if(forceRecheck || string.IsNullOrEmpty(currentApiHostname))
                {
                    var user = username ?? AppSingleton.Repository.GetUserRegistration().Username;
                    // The task-state checks below run just after the request starts, so a failed
                    // fetch normally shows up as the exception thrown by Result, which the catch
                    // handles.
                    var apiUrlFetchTask = Client.GetStringAsync(new Uri($"{AppSingleton.ServerAddress}/FetchEndpoint?userId={Uri.EscapeDataString(user)}"));
                    if (apiUrlFetchTask != null 
                        && !apiUrlFetchTask.IsCanceled 
                        && !apiUrlFetchTask.IsFaulted)
                    {
                        currentApiHostname = $"{apiUrlFetchTask.Result}/";
                    }
                }
            }
            catch (Exception)
            {
                // Restores the cached name, so a failed recheck leaves the last good host in
                // place, or null if none was ever resolved.
                currentApiHostname = previousHostName;
            }            

            return currentApiHostname;
        }

        /// <summary>
        /// Same lookup as ResolveSyncHost, but against the portal endpoint and with its own cache.
        /// </summary>
        public static string ResolvePortalHost(bool forceRecheck = false, string username = null)
        {
            var previousHostName = currentPortalHostname;
            try
            {
                if(forceRecheck || string.IsNullOrEmpty(currentPortalHostname))
                {
                    var user = username ?? AppSingleton.Repository.GetUserRegistration().Username;
                    var apiUrlFetchTask = Client.GetStringAsync(new Uri($"{AppSingleton.ServerAddress}/FetchEndpoint/Portal?userId={Uri.EscapeDataString(user)}"));
                    if (apiUrlFetchTask != null 
                        && !apiUrlFetchTask.IsCanceled 
                        && !apiUrlFetchTask.IsFaulted)
                    {
                        currentPortalHostname = $"{apiUrlFetchTask.Result}/";
                    }
                }
            }
            catch (Exception)
            {
                currentPortalHostname = previousHostName;
            }
            

            return currentPortalHostname;
        }

        /// <summary>
        /// Copies DeviceInfo from AppSingleton into the client's default headers, reapplies the
        /// stored Basic token when one exists, and gives requests from this client a five-minute
        /// max-age Cache-Control.
        /// </summary>
        private static HttpClient ConfigureClient(HttpClient client)
        {
            DeviceInfo deviceInfo = AppSingleton.Instance.DeviceInfo;
            client.DefaultRequestHeaders.TryAddWithoutValidation("Version", deviceInfo.CatalystVersion.ToString());
            client.DefaultRequestHeaders.TryAddWithoutValidation("IOSVersion", deviceInfo.OSVersion);
            client.DefaultRequestHeaders.TryAddWithoutValidation("IOSModel", deviceInfo.Model);
            client.DefaultRequestHeaders.TryAddWithoutValidation("Name", deviceInfo.Name);
            client.DefaultRequestHeaders.TryAddWithoutValidation("Manufacturer", deviceInfo.Manufacturer);
            client.DefaultRequestHeaders.TryAddWithoutValidation("Platform", deviceInfo.PlatformName);
            client.DefaultRequestHeaders.TryAddWithoutValidation("SdkVersion", deviceInfo.SDKVersion.ToString());
            client.DefaultRequestHeaders.TryAddWithoutValidation("CanMakeCalls", deviceInfo.CanMakeCalls.ToString());
            client.DefaultRequestHeaders.TryAddWithoutValidation("AllocatedHeap", deviceInfo.AllocatedHeap.ToString());
            client.DefaultRequestHeaders.TryAddWithoutValidation("AvailableHeap", deviceInfo.AvailableHeap.ToString());
            client.DefaultRequestHeaders.TryAddWithoutValidation("FreeHeap", deviceInfo.FreeHeap.ToString());
            client.DefaultRequestHeaders.TryAddWithoutValidation("Density", deviceInfo.Density.ToString());
            client.DefaultRequestHeaders.TryAddWithoutValidation("DensityDpi", deviceInfo.DensityDpi);
            client.DefaultRequestHeaders.TryAddWithoutValidation("WidthPixels", deviceInfo.WidthPixels.ToString());
            client.DefaultRequestHeaders.TryAddWithoutValidation("HeightPixels", deviceInfo.HeightPixels.ToString());
            client.DefaultRequestHeaders.TryAddWithoutValidation("NavBarHeightPixels", deviceInfo.NavBarHeightPixels.ToString());
            client.DefaultRequestHeaders.TryAddWithoutValidation("StatusBarHeightPixels", deviceInfo.StatusBarHeightPixels.ToString());

            if (!string.IsNullOrEmpty(authHeader))
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("basic", authHeader);
            }

            client.DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue
            {
                MaxAge = TimeSpan.FromMinutes(5)
            };

            return client;
        }

        /// <summary>
        /// Goes through the setter, which disposes the old client and re-adds the device headers
        /// and stored credentials to the new one.
        /// </summary>
        public static void ReconfigureClient()
        {
            Client = new HttpClient();
        }

        /// <summary>
        /// Stores the token before touching Client, so a client created by this getter call or by a
        /// later reconfigure already carries it. It is then set on the current client as well.
        /// </summary>
        public static void UpdateAuthorization(string username, string password)
        {
            authHeader = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{username}:{password}"));

            Client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("basic", authHeader);
        }
    }
}
