/*
 * Keeps the sign-in tokens of every user on the device in one secure-storage entry under the key
 * "Token", as indented JSON of a UserTokens object, and reads user details from JWT claims. Each
 * method reads that entry afresh and deserializes it. When it changes something, it serializes the
 * whole object back, so there is no cached copy and the last write wins. Most methods log and
 * swallow exceptions and return false, null or an empty string; RemoveToken and GetTotalUsers do
 * not catch. RefreshApiToken chains GetRefreshToken, the identity service and Save.
 */
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.Models;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public class AuthTokenService : IAuthTokenService
    {
        IIdentityService identityService;

        public AuthTokenService(IIdentityService identityService)
        {
            this.identityService = identityService;
        }

        /// <summary>
        /// Returns true when an error occurred, so false means success. An existing entry is
        /// deserialized and updated, which keeps other users' tokens; with no entry a new
        /// UserTokens is started. A failed write in SaveTokenToStorage is rethrown and also ends in
        /// true; only when reading or deserializing the entry fails is the entry overwritten
        /// with an empty string, which drops every stored user.
        /// </summary>
        public async Task<bool> Save(Guid userId, string accessToken, string refreshToken)
        {
            bool isError = false;
            bool entryRead = false;
            try
            {
                var tokenValues = await SecureStorage.GetAsync("Token");

                if (!string.IsNullOrEmpty(tokenValues))
                {
                    var userTokens = JsonConvert.DeserializeObject<UserTokens>(tokenValues);
                    entryRead = true;
                    await SaveTokenToStorage(userTokens, userId, accessToken, refreshToken);
                    return isError;
                }

                entryRead = true;
                var userToken = new UserTokens();
                await SaveTokenToStorage(userToken, userId, accessToken, refreshToken);

            }
            catch (Exception ex)
            {
                isError = true;
                if (!entryRead)
                    await SecureStorage.SetAsync("Token", "");
                Log.Error(ex, "Error saving token");
            }

            return isError;
        }

        /// <summary>
        /// Uses the logged-in user's refresh token to get a new token pair and saves it under the
        /// user id read from the new access token's sub claim. If that claim is missing or not a
        /// GUID, GetUserId returns null and .Value throws InvalidOperationException. The failure is
        /// only logged and the old tokens stay in place.
        /// </summary>
        public async Task RefreshApiToken()
        {
            try
            {
                string tokenValues = await this.GetRefreshToken();
                var refreshResponse = await identityService.GetRefreshTokenAsync(tokenValues);
                await Save(GetUserId(refreshResponse.AccessToken).Value, refreshResponse.AccessToken, refreshResponse.RefreshToken);

			}
            catch (Exception ex)
            {
                Log.Error(ex, "Error refreshing token");
            }
        }

        /// <summary>
        /// Reads the JWT without validating its signature or lifetime and joins the organization
        /// and login_id claims with a dot: organization org1 and login_id user7 give org1.user7. A
        /// missing claim, or a string that is not a readable JWT, yields an empty string.
        /// </summary>
        public string GetUserName(string token)
        {
            try
            {
                var jwtToken = new JwtSecurityTokenHandler().ReadToken(token) as JwtSecurityToken;
                var organizationNameClaim = jwtToken.Claims.FirstOrDefault(m => m.Type == "organization");
                var usernameClaim = jwtToken.Claims.FirstOrDefault(m => m.Type == "login_id");
                if (organizationNameClaim != null && usernameClaim != null)
                {
                    return organizationNameClaim.Value + "." + usernameClaim.Value;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error constructing username from token");
            }

            return string.Empty;
        }

        /// <summary>
        /// Same unvalidated read as GetUserName; returns null when the organization_id claim is
        /// absent or is not a GUID.
        /// </summary>
        public Guid? GetOrganizationId(string token)
        {
            try
            {
                var jwtToken = new JwtSecurityTokenHandler().ReadToken(token) as JwtSecurityToken;
                var organizationIdClaim = jwtToken.Claims.FirstOrDefault(m => m.Type == "organization_id");
                if (organizationIdClaim != null && Guid.TryParse(organizationIdClaim.Value, out Guid organizationId))
                {
                    return organizationId;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting organization id from token");
            }

            return null;
        }

        /// <summary>
        /// The user id is the sub claim parsed as a GUID; a sub that is not a GUID gives null,
        /// which callers such as RefreshApiToken must handle.
        /// </summary>
        public Guid? GetUserId(string token)
        {
            try
            {
                var jwtToken = new JwtSecurityTokenHandler().ReadToken(token) as JwtSecurityToken;
                var userIdClaim = jwtToken.Claims.FirstOrDefault(m => m.Type == "sub");
                if (userIdClaim != null && Guid.TryParse(userIdClaim.Value, out Guid userId))
                {
                    return userId;

                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting user id from token");
            }

            return null;
        }

        /// <summary>
        /// Mutates the passed UserTokens through SaveToken and replaces the whole entry with it;
        /// errors are logged and rethrown, so Save learns that this write failed.
        /// </summary>
        private async Task SaveTokenToStorage(UserTokens userToken, Guid userId, string accessToken, string refreshToken)
        {
            try
            {
                userToken.SaveToken(userId, accessToken, refreshToken);

                string userTokenJson = JsonConvert.SerializeObject(userToken, Newtonsoft.Json.Formatting.Indented);

                await SecureStorage.SetAsync("Token", userTokenJson);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error serializing tokens");
                throw;
            }
        }

        /// <summary>
        /// True only when GetLoggedInToken finds an entry; a missing entry or unreadable JSON ends
        /// in false, through either the null check or the catch.
        /// </summary>
        public async Task<bool> IsLoggedIn()
        {
            try
            {
                var tokenValues = await SecureStorage.GetAsync("Token");

                var userToken = JsonConvert.DeserializeObject<UserTokens>(tokenValues);

                if (userToken is not null)
                { return userToken.GetLoggedInToken() is not null;  }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting access token");
            }

            return false;
        }

        /// <summary>
        /// Checks whether any token is stored for the given user, whether or not that user is the
        /// logged-in one.
        /// </summary>
        public async Task<bool> IsTokenExist(Guid userId)
        {
            try
            {
                var tokenValues = await SecureStorage.GetAsync("Token");

                var userToken = JsonConvert.DeserializeObject<UserTokens>(tokenValues);

                if (userToken is not null)
                { return userToken.GetToken(userId) is not null; }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting access token");
            }

            return false;
        }

        /// <summary>
        /// Lists the user id of every stored token in stored order. A missing or empty entry is
        /// logged and gives an empty list, and so does any exception, such as one from a null
        /// Tokens list.
        /// </summary>
        public async Task<List<Guid>> GetAuthenticatedUserIds()
        {
            List<Guid> userIds = new  List<Guid>();
            try
            {
                var tokenValues = await SecureStorage.GetAsync("Token");

                if(tokenValues is null || tokenValues.Length == 0)
                {
                    Log.Error("Secure storage did not return any tokens while retrieving a list authenticated users for device");
                    return userIds;
                }

                var userSettings = JsonConvert.DeserializeObject<UserTokens>(tokenValues);

                if (userSettings is not null)
                {
                    foreach(var userToken in userSettings.Tokens)
                    {
                        userIds.Add(userToken.UserId);
                    }
                    return userIds;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting access token");
            }

            return userIds;
        }

        /// <summary>
        /// LastUpdateDate of the logged-in entry, or null when nobody is logged in or the entry
        /// cannot be read.
        /// </summary>
        public async Task<DateTime?> GetTokenLastUpdate()
        {
            try
            {
                var tokenValues = await SecureStorage.GetAsync("Token");

                var userToken = JsonConvert.DeserializeObject<UserTokens>(tokenValues);

                if (userToken is not null)
                { 
                    var loggedInToken = userToken.GetLoggedInToken();

                    if(loggedInToken is not null)
                    {
                        return loggedInToken.LastUpdateDate;
                    }

                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting access token");
            }

            return null;
        }

        /// <summary>
        /// Unlike GetToken, ignores which user is logged in and returns the access token of
        /// whatever entry GetFirstToken picks, or an empty string.
        /// </summary>
        public async Task<string> GetTokenWithoutLoggedIn()
        {
            try
            {
                var tokenValues = await SecureStorage.GetAsync("Token");

                var userToken = JsonConvert.DeserializeObject<UserTokens>(tokenValues);

                if (userToken is not null)
                { 
                    var tokenToReturn = userToken.GetFirstToken();

                    if(tokenToReturn is not null)
                    {
                        return tokenToReturn.AccessToken;
                    }

                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting access token");
            }

            return string.Empty;
        }

        /// <summary>
        /// Access token of the logged-in user; an empty string when no user is logged in or the
        /// entry cannot be read.
        /// </summary>
        public async Task<string> GetToken()
        {
            try
            {
                var tokenValues = await SecureStorage.GetAsync("Token");

                var userToken = JsonConvert.DeserializeObject<UserTokens>(tokenValues);

                if (userToken is not null)
                { 
                    var tokenToReturn = userToken.GetLoggedInToken();

                    if(tokenToReturn is not null)
                    { return tokenToReturn.AccessToken; }

                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting access token");
            }

            return string.Empty;
        }

        /// <summary>
        /// Removes every entry for the user, duplicates included, and rewrites the entry. There is
        /// no try block, so a missing entry or a failed write throws to the caller. Whenever it
        /// completes it returns true, even when no entry matched.
        /// </summary>
        public async Task<bool> RemoveToken(Guid userId)
        {
            var tokenValues = await SecureStorage.GetAsync("Token");

            var userTokens = JsonConvert.DeserializeObject<UserTokens>(tokenValues);
            var tokenToRemove = userTokens.Tokens.RemoveAll(x => x.UserId == userId);

            SecureStorage.Remove("Token");
            string userTokenJson = JsonConvert.SerializeObject(userTokens, Newtonsoft.Json.Formatting.Indented);
            await SecureStorage.SetAsync("Token", userTokenJson);

            return true;
        }

        /// <summary>
        /// Deletes the single shared entry, which removes every user's tokens at once; the per-case
        /// SAS entries kept by AzureTokenService use other keys and stay.
        /// </summary>
        public bool RemoveAllTokens()
        {
            SecureStorage.Remove("Token");
            return true;
        }

        /// <summary>
        /// Refresh token of the logged-in user, read the same way as GetToken; with none, the empty
        /// string reaches the identity service unchanged through RefreshApiToken.
        /// </summary>
        public async Task<string> GetRefreshToken()
        {
            try
            {
                var tokenValues = await SecureStorage.GetAsync("Token");

                var userToken = JsonConvert.DeserializeObject<UserTokens>(tokenValues);

                if (userToken is not null)
                {
                    var token = userToken.GetLoggedInToken();

                    if(token is not null)
                    { return token.RefreshToken; }

               }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting refresh token");
            }

            return string.Empty;
        }

        /// <summary>
        /// Calls Logout for the user on the deserialized object and writes it back; read, call and
        /// write errors are logged, not thrown.
        /// </summary>
        public async System.Threading.Tasks.Task Logout(Guid userId)
        {
            try
            {
                var tokenValues = await SecureStorage.GetAsync("Token");

                var userToken = JsonConvert.DeserializeObject<UserTokens>(tokenValues);

                if (userToken is not null)
                {
                    userToken.Logout(userId);

                    string userTokenJson = JsonConvert.SerializeObject(userToken, Newtonsoft.Json.Formatting.Indented);
                    await SecureStorage.SetAsync("Token", userTokenJson);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error logging out token");
            }
        }

        /// <summary>
        /// Switches the active user by calling ResetLoggedIn before SetUserAsLoggedIn and writing
        /// the result back in one SetAsync, so GetToken, GetRefreshToken and IsLoggedIn then see
        /// the selected user. Without a readable entry nothing changes.
        /// </summary>
        public async System.Threading.Tasks.Task SetSelectedUserAsLoggedIn(Guid userId)
        {
            try
            {
                var tokenValues = await SecureStorage.GetAsync("Token");

                var userToken = JsonConvert.DeserializeObject<UserTokens>(tokenValues);

                if (userToken is not null)
                {
                    userToken.ResetLoggedIn();
                    userToken.SetUserAsLoggedIn(userId);

                    string userTokenJson = JsonConvert.SerializeObject(userToken, Newtonsoft.Json.Formatting.Indented);
                    await SecureStorage.SetAsync("Token", userTokenJson);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error setting selected user as logged in");
            }
        }

        /// <summary>
        /// Counts stored token entries; a missing or empty entry gives 0, but malformed JSON or a
        /// null Tokens list throws to the caller because there is no try block.
        /// </summary>
        public async Task<int> GetTotalUsers()
        {
            var tokenValues = await SecureStorage.GetAsync("Token");

            if (string.IsNullOrEmpty(tokenValues))
            { return 0; }

            var userToken = JsonConvert.DeserializeObject<UserTokens>(tokenValues);

            return userToken.Tokens.Count;
        }

    }
}
