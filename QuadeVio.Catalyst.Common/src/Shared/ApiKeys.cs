/*
 * Constant values for the app's sign-in flow: client ids and secrets for each platform, the
 * redirect address, the requested scopes, and string keys named for the token, the code, the
 * refresh token and the environments. Being const, each value is copied into calling code at
 * compile time, so a change reaches other assemblies only when they are rebuilt.
 */
namespace QuadeVio.Catalyst.Shared
{
    /// <summary>
    /// Contains all the api keys that are needed by the app.
    /// </summary>
    public class ApiKeys
    {
        public const string IOSClientId = "YOUR_IOS_CLIENT_ID";

        public const string AndroidClientId = "YOUR_ANDROID_CLIENT_ID";

        public const string ClientSecretIOS = "YOUR_IOS_CLIENT_SECRET";

        public const string ClientSecretDroid = "YOUR_ANDROID_CLIENT_SECRET";

        public const string RedirectUrl = "catalyst-auth://localhost/";

        /// <summary>
        /// Space-separated scope list; openid and profile are standard OpenID Connect scopes, and
        /// offline_access asks for a refresh token.
        /// </summary>
        public const string Scope = "openid profile DeviceService offline_access";

        public const string LogoutUrl = "";

        public const string LogoutCallback = "";

        public const string Callback = "";

        public const string TokenKey = "Token";

        public const string CodeKey = "Code";

        public const string RefreshTokenKey = "RefreshToken";

        public const string Environment = "Environment";

        public const string EnvironmentQA = "Environment-QA";

        public const string EnvironmentStaging = "Environment-Staging";

        public const string EnvironmentProd = "Environment-Prod";

        // Beside Environment: when it holds an address, every server the app calls is that one.
        public const string ServerAddress = "ServerAddress";
    }
}
