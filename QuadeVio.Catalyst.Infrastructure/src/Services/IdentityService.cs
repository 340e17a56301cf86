/*
 * Builds the OpenID Connect requests the app sends to the identity server: the authorize URL for
 * sign-in, the logout URL, and the token requests that exchange an authorization code or a refresh
 * token. The client id and secret depend on the platform, which the constructor fixes once from
 * the shared device info, so every request from one instance uses the same credentials. Token
 * requests are form-encoded strings posted through the request provider to the configured token
 * URL.
 */
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.Models;
using QuadeVio.Catalyst.Shared;
using MobilePlatform = QuadeVio.Catalyst.Enums.AppPlatform;
using Xamarin.Essentials;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public class IdentityService : IIdentityService
    {
        #region Fields
        private readonly IRequestProvider requestProvider;
        private string codeVerifier;
        private MobilePlatform platform;
        #endregion

        #region Constructor
        public IdentityService(IRequestProvider requestProvider)
        {
            this.requestProvider = requestProvider;
            SetPlatform();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Only an exact, case-sensitive match on Android selects Android; any other platform name,
        /// null included, is treated as iOS, so platform is always one of the two and one
        /// credential branch below always applies.
        /// </summary>
        private void SetPlatform()
        {
            if (Shared.GlobalSetting.Instance.DeviceInfo.PlatformName == "Android")
            {
                platform = MobilePlatform.Android;
            } else
            {
                platform = MobilePlatform.IOS; 
            }
        }

        /// <summary>
        /// Asks for code id_token, the hybrid flow, so the redirect carries both an authorization
        /// code and an ID token; the offline_access scope requests a refresh token, which
        /// RefreshApiToken later relies on.
        /// </summary>
        public string CreateAuthorizationRequest()
        {
            // Create URI to authorization endpoint
            AuthorizationRequest client = new AuthorizationRequest(Shared.GlobalSetting.Instance.AuthorizeUrl);

            string secret = null;
            string clientId = null;
            if (MobilePlatform.IOS == platform)
            {
                secret = "<ios-client-secret>";
                clientId = "<ios-client-id>";
            }
            if (MobilePlatform.Android == platform)
            {
                secret = "<android-client-secret>";
                clientId = "<android-client-id>";
            }

            // Dictionary with values for the authorize request
            var dictionary = new Dictionary<string, string>();
            dictionary.Add("client_id", clientId);
            dictionary.Add("response_type", "code id_token");
            dictionary.Add("scope", "openid profile DeviceService offline_access");
            dictionary.Add("redirect_uri", "catalyst-auth://localhost/");
            // Nonce and state are fresh GUIDs in N format, 32 hex digits without hyphens, so every
            // authorize request differs.
            dictionary.Add("nonce", Guid.NewGuid().ToString("N"));

            string state = Guid.NewGuid().ToString("N");
            dictionary.Add("state", state);
            
            return client.Create(dictionary); 
        }

        /// <summary>
        /// Returns an empty string for an empty token so the caller can skip logout; otherwise it
        /// appends the token as id_token_hint to the configured logout URL.
        /// </summary>
        public string CreateLogoutRequest(string token)
        {
            if(string.IsNullOrEmpty(token))
            {
                return string.Empty;
            }

            return $"{GlobalSetting.Instance.LogoutUrl}?id_token_hint={token}&post_logout_redirect_uri=P{""}";
        }

        /// <summary>
        /// Posts grant_type=refresh_token with the given token in the body; the client id and
        /// secret go to the request provider as separate arguments rather than in the body.
        /// </summary>
        public async System.Threading.Tasks.Task<UserToken> GetRefreshTokenAsync(string refreshToken)
        {
            string secret = null;
            string clientId = null;
            if (MobilePlatform.IOS == platform)
            {
                secret = "<ios-client-secret>";
                clientId = "<ios-client-id>";
            }
            if (MobilePlatform.Android == platform)
            {
                secret = "<android-client-secret>";
                clientId = "<android-client-id>";
            }

            string data = string.Format("grant_type=refresh_token&refresh_token={0}", refreshToken);

            return await requestProvider.PostAsync<UserToken>(Shared.GlobalSetting.Instance.TokenUrl, data, clientId, secret);
        }

        /// <summary>
        /// Exchanges the authorization code from the sign-in redirect for tokens; the redirect_uri
        /// sent here matches the one in the authorize request, as the OAuth code exchange requires.
        /// </summary>
        public async System.Threading.Tasks.Task<UserToken> GetTokenAsync(string code)
        {
            string secret = null;
            string clientId = null;
            if (MobilePlatform.IOS == platform)
            {
                secret = "<ios-client-secret>";
                clientId = "<ios-client-id>";
            }
            if (MobilePlatform.Android == platform)
            {
                secret = "<android-client-secret>";
                clientId = "<android-client-id>";
            }

            string data = string.Format("grant_type=authorization_code&code={0}&redirect_uri={1}&code_verifier={2}", code, "catalyst-auth://localhost/", codeVerifier);

            return await requestProvider.PostAsync<UserToken>(Shared.GlobalSetting.Instance.TokenUrl, data, clientId, secret);
        }
        #endregion
    }
}
