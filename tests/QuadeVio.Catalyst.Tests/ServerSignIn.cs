/*
 * Performs an authorization-code sign-in over plain HTTP against AppFixture.Server and stores the
 * result through IAuthTokenService, so tests can act as a logged-in user without the login screen.
 * The code comes from the authorize redirect's Location header, and the token response's JSON
 * supplies both tokens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using QuadeVio.Catalyst.Infrastructure.Services;

namespace QuadeVio.Catalyst.Tests
{
    public static class ServerSignIn
    {
        /// <summary>Signs in at the server stand-in (its sign-in form, then the code for tokens) and keeps the user's tokens as the login page does; returns the access token.</summary>
        public static string SignIn(IAuthTokenService tokens, string login, Guid userId)
        {
            // Redirects are not followed, so the authorize response's Location header can be read
            // instead of being fetched.
            using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["username"] = login, ["password"] = "catalyst", ["redirect_uri"] = "app://done", ["state"] = "s" });
            var redirect = http.PostAsync(AppFixture.Server + "/connect/authorize", form).Result.Headers.Location.ToString();
            var code = redirect.Split('?')[1].Split('&').First(x => x.StartsWith("code=")).Substring(5);
            var body = http.PostAsync(AppFixture.Server + "/connect/token", new FormUrlEncodedContent(new Dictionary<string, string>
                { ["grant_type"] = "authorization_code", ["code"] = code, ["redirect_uri"] = "app://done" })).Result.Content.ReadAsStringAsync().Result;
            var json = JsonDocument.Parse(body).RootElement;
            // Clears every stored token first so only this user's pair remains, and that user is
            // then marked as logged in.
            tokens.RemoveAllTokens();
            tokens.Save(userId, json.GetProperty("access_token").GetString(), json.GetProperty("refresh_token").GetString()).Wait();
            tokens.SetSelectedUserAsLoggedIn(userId).Wait();
            return json.GetProperty("access_token").GetString();
        }
    }
}
