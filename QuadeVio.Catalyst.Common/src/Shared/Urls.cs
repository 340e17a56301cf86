/*
 * Holds the base addresses for each environment, key strings for each environment and platform,
 * and the relative paths used to build endpoint settings.
 */
namespace QuadeVio.Catalyst.Shared
{
    public class Urls
    {
        /// <summary>
        /// Base values are the API hosts and Server values are separate hosts, with one of each for
        /// QA, staging and production.
        /// </summary>
        public const string BaseQA = "https://api-qa.service.example";

        public const string BaseStaging = "https://api-staging.service.example";

        public const string BaseProd = "https://api.service.example";

        public const string ServerQA = "https://qa.service.example";

        public const string ServerStaging = "https://staging.service.example";

        public const string ServerProd = "https://secure.service.example";

        /// <summary>
        /// Keys depend on both environment and mobile platform, which gives six constants. They are
        /// plain string values, not addresses.
        /// </summary>
        public const string AppCenterQAAndroid = "YOUR_APPCENTER_QA_ANDROID_SECRET";
        public const string AppCenterQAiOS = "YOUR_APPCENTER_QA_IOS_SECRET";

        public const string AppCenterStagingAndroid = "YOUR_APPCENTER_STAGING_ANDROID_SECRET";
        public const string AppCenterStagingiOS = "YOUR_APPCENTER_STAGING_IOS_SECRET";

        public const string AppCenterProdAndroid = "YOUR_APPCENTER_PROD_ANDROID_SECRET";
        public const string AppCenterProdiOS = "YOUR_APPCENTER_PROD_IOS_SECRET";

        /// <summary>
        /// The paths below begin with a slash, so they are relative to a host. HealthCheck sits
        /// under the EndPoint path.
        /// </summary>
        public const string EndPoint = "/deviceservice";

        public const string UserInfo = "/connect/userinfo";

        public const string Authorization = "/connect/authorize";

        public const string Token = "/connect/token";

        public const string Logout = "";

        public const string HealthCheck = "/deviceservice/healthcheck";
    }
}
