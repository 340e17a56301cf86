/*
 * Holds the app-wide endpoint addresses, the test-mode flag and the device details in one lazily
 * created instance. Bootstrap sets all of them. UpdateBoostrapUrls later replaces only the five
 * addresses and leaves IsTestMode and DeviceInfo as they were.
 */
namespace QuadeVio.Catalyst.Shared
{
    public class GlobalSetting
    {
        private static GlobalSetting instance;

        public static GlobalSetting Instance => instance ?? (instance = new GlobalSetting());

        public string ApiEndPointUrl { get; set; }
        public string UserInfoUrl { get; set; }
        public string TokenUrl { get; set; }
        public string AuthorizeUrl { get; set; }
        public string LogoutUrl { get; set; }

        public bool IsTestMode { get; set; }
        public DeviceInfoModel DeviceInfo { get; set; }

        /// <summary>
        /// The parameter order differs from the property order: authorizeUrl comes before tokenUrl,
        /// so callers must pass them in that order. The same holds for UpdateBoostrapUrls.
        /// </summary>
        public void Bootstrap(string apiEndPointUrl, string userInfoUrl, string authorizeUrl, string tokenUrl, string logoutUrl, bool isTestMode, DeviceInfoModel deviceInfo)
        {
            ApiEndPointUrl = apiEndPointUrl;
            UserInfoUrl = userInfoUrl;
            TokenUrl = tokenUrl;
            AuthorizeUrl = authorizeUrl;
            LogoutUrl = logoutUrl;

            IsTestMode = isTestMode;
            DeviceInfo = deviceInfo;
        }

        public void UpdateBoostrapUrls(string apiEndPointUrl, string userInfoUrl, string authorizeUrl, string tokenUrl, string logoutUrl)
        {
            ApiEndPointUrl = apiEndPointUrl;
            UserInfoUrl = userInfoUrl;
            TokenUrl = tokenUrl;
            AuthorizeUrl = authorizeUrl;
            LogoutUrl = logoutUrl;
        }
    }
}
