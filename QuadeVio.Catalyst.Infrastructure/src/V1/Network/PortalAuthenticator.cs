/*
 * Logs a device in to a portal server and sends later requests using the cookies from that login.
 * GetPortalAuth posts the student id as JSON with a Basic Authorization header and returns the
 * filled CookieContainer. It returns null if the status is not successful. SendAuthedRequest then
 * sends any request with that container. Both methods block on the async send.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;

namespace QuadeVio.Catalyst.Infrastructure.V1.Network
{
    public class PortalAuthenticator
    {
        public static HttpResponseMessage SendAuthedRequest(HttpRequestMessage req, CookieContainer cookieJar)
        {
            using (var httpClientHandler = new HttpClientHandler { CookieContainer = cookieJar })
            using (var client = new HttpClient(httpClientHandler))
            {
                return client.SendAsync(req).Result;
            }
        }

        public static CookieContainer GetPortalAuth(Guid activeStudent, string server, string user, string pass)
        {
            var sUri = new Uri(server);
            var sanitizedServer = sUri.Scheme + "://" + sUri.Host + ":" + sUri.Port;

            // The Basic credential is the Base64 of the UTF-8 bytes of "user:pass".
            var authToken = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + pass));

            var cookieJar = new CookieContainer();
            using (var httpClientHandler = new HttpClientHandler { CookieContainer = cookieJar })
            using (var client = new HttpClient(httpClientHandler))
            {
                var req = new HttpRequestMessage
                {
                    RequestUri = new Uri(sanitizedServer + "/login/devicelogin/"),
                    Method = HttpMethod.Post,
                    Headers = {
                    { HttpRequestHeader.Authorization.ToString(), authToken }
                    },
                    Content = new StringContent(JsonConvert.SerializeObject(activeStudent))
                };
                var resp = client.SendAsync(req).Result;
                // Cookies set by the server's response are stored in cookieJar by the handler, so
                // the same container is returned on success.
                return resp.IsSuccessStatusCode ? cookieJar : null;
            }
        }
    }
}
