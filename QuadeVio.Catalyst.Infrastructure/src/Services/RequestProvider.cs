/*
 * Sends HTTP requests to a web API through clients made by IHttpClientFactory, one new client per
 * call. Each client has a JSON Accept header and, when a token is given, a Bearer authorization
 * header. The typed methods send a JSON or form body, pass the response to HandleResponse, which
 * throws on any non-success status, and then deserialize the body with the shared serializer
 * settings. The untyped Post and Delete methods skip that check and either return the raw response
 * or discard it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public class RequestProvider : IRequestProvider
    {
        /// <summary>
        /// Used only to read response bodies, with camelCase names, UTC dates, ignored nulls and
        /// enums as strings. Request bodies are serialized by JsonConvert without these settings.
        /// </summary>
        private JsonSerializerSettings serializerSettings;
        private IHttpClientFactory httpClientFactory;

        public RequestProvider(IHttpClientFactory httpClientFactory)
        {
            this.httpClientFactory = httpClientFactory;
            serializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                DateTimeZoneHandling = DateTimeZoneHandling.Utc,
                NullValueHandling = NullValueHandling.Ignore,
            };

            serializerSettings.Converters.Add(new StringEnumConverter());

        }


        public async Task<TResult> GetAsync<TResult>(string uri, string token = "")
        {
            var httpClient = CreateHttpClient(token);
            // Allows up to 300 seconds for this client. The send is then waited on synchronously,
            // which blocks the calling thread until the response arrives.
            httpClient.Timeout = TimeSpan.FromSeconds(300);

            var response = httpClient.GetAsync(uri).GetAwaiter().GetResult();
            await HandleResponse(response);
            var serialized = await response.Content.ReadAsStringAsync();
            return Task.Run<TResult>(() => JsonConvert.DeserializeObject<TResult>(serialized, serializerSettings)).GetAwaiter().GetResult();
        }

        /// <summary>The body of a GET as bytes (a picture), after the same status check.</summary>
        public async Task<byte[]> GetByteArrayAsync(string uri, string token = "")
        {
            var response = await CreateHttpClient(token).GetAsync(uri);
            await HandleResponse(response);
            return await response.Content.ReadAsByteArrayAsync();
        }

        /// <summary>
        /// Waits synchronously for a GET and reports its status. Any exception, such as a failed
        /// connection or a timeout, makes it return false.
        /// </summary>
        public bool IsSuccessful(string uri, string token = "")
        {
            try
            {
                var response = CreateHttpClient(token).GetAsync(uri).GetAwaiter();
                return response.GetResult().IsSuccessStatusCode;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Follows the same path as the generic PostAsync: a JSON body, a status check, then the
        /// response body deserialized into TResult.
        /// </summary>
        public async Task<TResult> PutAsync<TResult>(string uri, TResult data, string token = "", string header = "")
        {
            var httpClient = CreateHttpClient(token);

            if (!string.IsNullOrEmpty(header))
            {
                AddHeaderParameter(httpClient, header);
            }

            var content = new StringContent(JsonConvert.SerializeObject(data));
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            var response = await httpClient.PutAsync(uri, content);

            await HandleResponse(response);
            var serialized = await response.Content.ReadAsStringAsync();
            return await Task.Run(() => JsonConvert.DeserializeObject<TResult>(serialized, serializerSettings));
        }

        private void AddBasicAuthenticationHeader(HttpClient httpClient, string clientId, string clientSecret)
        {
            if (httpClient == null) return;
            // Does nothing unless clientId is non-empty and clientSecret is not blank.
            if (string.IsNullOrEmpty(clientId) || string.IsNullOrWhiteSpace(clientSecret))
                return;

            httpClient.DefaultRequestHeaders.Authorization
                = new BasicAuthenticationHeaderValue(clientId, clientSecret);
        }

        /// <summary>
        /// The parameter is used as a header name, and its value is a newly generated Guid that
        /// differs on every request.
        /// </summary>
        private void AddHeaderParameter(HttpClient httpClient, string parameter)
        {
            if (httpClient == null) return;
            if (string.IsNullOrEmpty(parameter))
                return;

            httpClient.DefaultRequestHeaders.Add(parameter, Guid.NewGuid().ToString());
        }

        private async Task HandleResponse(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                // The body is read before throwing so that the exception message carries the
                // server's response text. 401 and 403 become ServiceAuthenticationException, and
                // every other failure becomes a plain Exception.
                var content = await response.Content.ReadAsStringAsync();


                if (response.StatusCode == HttpStatusCode.Forbidden || response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new ServiceAuthenticationException(content);
                }

                throw new Exception(content);
            }
        }

        private HttpClient CreateHttpClient(string token = "")
        {
            // Each call gets its own client, so headers set on DefaultRequestHeaders apply only to
            // that call's request. An empty token sends no Authorization header.
            var httpClient = httpClientFactory.CreateClient();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            if (!string.IsNullOrEmpty(token))
            {
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            return httpClient;
        }

        public async Task<TResult> PostAsync<TResult>(string uri, object data, string token = "", string header = "")
        {
            var httpClient = CreateHttpClient(token);

            if (!string.IsNullOrEmpty(header))
            {
                AddHeaderParameter(httpClient, header);
            }

            var content = new StringContent(JsonConvert.SerializeObject(data));
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            var response = await httpClient.PostAsync(uri, content);

            await HandleResponse(response);
            var serialized = await response.Content.ReadAsStringAsync();
            return await Task.Run(() => JsonConvert.DeserializeObject<TResult>(serialized, serializerSettings));
        }

        /// <summary>
        /// Returns the raw response without HandleResponse, so a failure status reaches the caller
        /// instead of throwing.
        /// </summary>
        public async Task<HttpResponseMessage> PostAsync(string uri, object data, string token = "")
        {
            var httpClient = CreateHttpClient(token);
            var content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
            return await httpClient.PostAsync(uri, content);
        }

        public async Task PostAsync(string uri, System.Collections.Generic.Dictionary<string, string> clientHeaders, string token = "")
        {

            var httpClient = CreateHttpClient(token);

            foreach (var header in clientHeaders.Keys)
            {
                // TryAddWithoutValidation skips header format checks, and a header it cannot add
                // is silently left out.
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation(header, clientHeaders[header]);
            }


            // Posts with no body and discards the response, so a failure status is never reported.
            await httpClient.PostAsync(uri, null);

        }

        public async Task<HttpResponseMessage> PostAsyncTResult(string uri, System.Collections.Generic.Dictionary<string, string> clientHeaders, string token = "")
        {

            var httpClient = CreateHttpClient(token);

            foreach (var header in clientHeaders.Keys)
            {
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation(header, clientHeaders[header]);
            }


            // Sends the same request as the void overload, but returns the response for the caller
            // to inspect.
            return await httpClient.PostAsync(uri, null);

        }

        public async Task PostAsync(string uri, string token = "")
        {
            var httpClient = CreateHttpClient(token);
            await httpClient.PostAsync(uri, null);
        }

        public async Task<HttpResponseMessage> PostAsyncTResult(string uri, string token = "")
        {
            var httpClient = CreateHttpClient(token);
            return await httpClient.PostAsync(uri, null);
        }

        public async Task<TResult> PostAsync<TResult>(string uri, string data, string clientId, string clientSecret)
        {
            // Sends no bearer token. Basic authentication is added only when both client id and
            // secret are non-blank, and data must already be form-url-encoded text.
            var httpClient = CreateHttpClient();

            if (!string.IsNullOrWhiteSpace(clientId) && !string.IsNullOrWhiteSpace(clientSecret))
            {
                AddBasicAuthenticationHeader(httpClient, clientId, clientSecret);
            }

            var content = new StringContent(data);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            var response = await httpClient.PostAsync(uri, content);

            await HandleResponse(response);
            var serialized = await response.Content.ReadAsStringAsync();
            return await Task.Run(() => JsonConvert.DeserializeObject<TResult>(serialized, serializerSettings));
        }

        public async Task DeleteAsync(string uri, string token = "")
        {
            HttpClient httpClient = CreateHttpClient(token);
            // The response is discarded, so a failed delete status does not raise an exception.
            await httpClient.DeleteAsync(uri);
        }
    }
}
