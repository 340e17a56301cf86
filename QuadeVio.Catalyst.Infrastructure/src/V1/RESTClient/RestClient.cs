/*
 * Sends a RestRequest to the resolved API host under a v3/ path and turns the reply into a
 * RestResponse<T> deserialized from JSON. Each Execute builds and disposes its own HttpClient with
 * gzip and deflate decompression. It applies headers queued through AddHeader plus Basic
 * credentials from the Authenticator, and encodes POST bodies as form data or JSON. Errors while
 * sending or reading are caught and recorded on the response and in LastException rather than
 * thrown. Queued headers are cleared at the end of each Execute, so they must be added again
 * before every call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;

namespace QuadeVio.Catalyst.Infrastructure.V1.RESTClient
{
    public class RestClient : IRestClient
    {
        private readonly string brokerAddress;
        /// <summary>
        /// Headers for the next request only; ResetHeaders replaces this with an empty dictionary
        /// after each Execute.
        /// </summary>
        private Dictionary<string, string> clientHeaders = new Dictionary<string, string>();

        /// <summary>
        /// Strips a single trailing slash, so "host/" becomes "host" while "host//" becomes
        /// "host/". A null URL throws here.
        /// </summary>
        public RestClient(string brokerUrl)
        {
            if (brokerUrl.EndsWith("/"))
            {
                brokerAddress = brokerUrl.Substring(0, brokerUrl.Length - 1);
            }
            else
            {
                brokerAddress = brokerUrl;
            }
        }

        public IAuthenticator Authenticator { get; set; }

        public Exception LastException { get; private set; }

        /// <summary>
        /// The sync host already ends in a slash, so "h/" becomes "h/v3/". If no host was ever
        /// resolved it is null, and the result is just "v3/".
        /// </summary>
        public string FetchUrl()
        {
            var baseUri = HttpConfiguration.ResolveSyncHost();
            return $"{baseUri}v3/";
        }

        public string FetchPortalUrl()
        {
            return HttpConfiguration.ResolvePortalHost();
        }

        /// <summary>
        /// Blocks on SendAsync and on the content read. Check ResponseStatus and ErrorException on
        /// the result rather than expecting send or parse failures to be thrown.
        /// </summary>
        public RestResponse<T> Execute<T>(RestRequest request)
        {
            var url = FetchUrl();
            LastException = null;

            var restResponse = new RestResponse<T>();

            var handler = new HttpClientHandler
            {
                AutomaticDecompression = DecompressionMethods.Deflate | DecompressionMethods.GZip
            };

            // Ten-minute timeout: the TimeSpan arguments are days, hours, minutes and seconds.
            var client = new HttpClient(handler) { Timeout = new TimeSpan(0, 0, 10, 0) };
            client.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));
            client.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("deflate"));

            // The return value of TryAddWithoutValidation is ignored, so a header that can't be
            // added is dropped silently.
            foreach (var header in clientHeaders.Keys)
            {
                client.DefaultRequestHeaders.TryAddWithoutValidation(header, clientHeaders[header]);
            }

            if (Authenticator != null)
            {
                // AuthorizationBasic returns only the Base64 token, so the scheme is supplied
                // here.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Authenticator.AuthorizationBasic());
            }

            // The same settings parse both success bodies and the error arrays read in the catch
            // block.
            var jsonResolver = new JsonSerializerSettings
            {
                Converters = new[] { new Shared.TimeSpanConverter() },
                MissingMemberHandling = MissingMemberHandling.Ignore,
            };

            HttpResponseMessage httpResponse = null;
            // Leading slashes are trimmed so the resource stays relative and is appended to the
            // v3/ base rather than replacing its path. For example, "/items" becomes "items",
            // giving "h/v3/items".
            var httpRequest = new HttpRequestMessage(request.Method, request.Resource.TrimStart('/'));

            try
            {
                // Without a resolved host the address is relative, and that fails here like any unreachable server.
                client.BaseAddress = new Uri(url);
                Platform.Console.Write($"Requesting: {client.BaseAddress}{httpRequest.RequestUri}");

                // Only POST gets a body, and IsJsonPost chooses JSON over form encoding. Other
                // methods send no body here.
                if (request.Method == HttpMethod.Post && !request.IsJsonPost)
                {
                    SetPostData(httpRequest, request);
                }

                if (request.Method == HttpMethod.Post && request.IsJsonPost)
                {
                    SetJsonPostData(httpRequest, request);
                }

                httpResponse = client.SendAsync(httpRequest).Result;

                using (var reader = new StreamReader(httpResponse.Content.ReadAsStreamAsync().Result))
                {
                    var contents = reader.ReadToEnd();
                    Platform.Console.WriteLine($"Got response: {contents}");

                    // The body is parsed whatever the status code, so a non-success reply still
                    // ends Completed. If the error body isn't valid JSON for T, the deserializer
                    // throws into the catch.
                    restResponse.StatusCode = httpResponse.StatusCode;
                    restResponse.Data = JsonConvert.DeserializeObject<T>(contents, jsonResolver);
                    restResponse.ResponseStatus = ResponseStatus.Completed;
                }
            }
            catch (Exception ex)
            {
                // Result wraps failures in AggregateException. CheckIfWebException looks at the
                // exception and its direct inner exception only, and a WebException found there
                // gets the richer handling below.
                var webException = CheckIfWebException(ex);
                if (webException is WebException)
                {
                    var webex = webException as WebException;
                    restResponse.ResponseStatus = ResponseStatus.Error;
                    restResponse.ErrorMessage = webex.Message;
                    restResponse.ErrorException = webex;

                    try
                    {
                        // Tries to read the error body as a JSON string array into Errors. Any
                        // failure here, such as a null Response, is swallowed, so the original
                        // error is still reported.
                        using (var responseStream = webex.Response.GetResponseStream())
                        {
                            using (var reader = new StreamReader(responseStream))
                            {
                                var text = reader.ReadToEnd();
                                if (!string.IsNullOrEmpty(text))
                                {
                                    restResponse.Errors = JsonConvert.DeserializeObject<string[]>(text, jsonResolver);
                                }
                            }
                        }
                    }
                    catch
                    {
                    }

                    // The status code is taken from the web response when there is one; otherwise
                    // this block leaves it unset.
                    var httpResponseInternal = (HttpWebResponse)webex.Response;
                    if (httpResponseInternal != null)
                        restResponse.StatusCode = httpResponseInternal.StatusCode;

                    LastException = webex;
                }
                else
                {
                    restResponse.ResponseStatus = ResponseStatus.Error;
                    restResponse.ErrorMessage = ex.Message;
                    restResponse.ErrorException = ex;
                    LastException = ex;
                }

                Platform.Console.WriteLine($"{ex}");
            }
            finally
            {
                // Null-conditional because the send may have thrown before any response existed.
                httpResponse?.Dispose();
                httpRequest.Dispose();
                client.Dispose();
            }

            // Runs after a caught failure too, so queued headers never leak into the next call.
            ResetHeaders();

            return restResponse;
        }

        /// <summary>
        /// A repeated name overwrites the earlier value; the header applies to the next Execute
        /// only.
        /// </summary>
        public void AddHeader(string name, string value)
        {
            if (clientHeaders == null)
            {
                clientHeaders = new Dictionary<string, string>();
            }

            if (clientHeaders.ContainsKey(name))
            {
                clientHeaders[name] = value;
            }
            else
            {
                clientHeaders.Add(name, value);
            }
        }

        /// <summary>
        /// Returns the exception itself or its direct inner exception when either is a
        /// WebException. Deeper nesting is not searched, and anything else comes back unchanged.
        /// </summary>
        private Exception CheckIfWebException(Exception exception)
        {
            if (exception is WebException)
            {
                return exception as WebException;
            }

            if (exception.InnerException is WebException)
            {
                return exception.InnerException as WebException;
            }

            return exception;
        }

        /// <summary>
        /// Serializes with default Json.NET settings, without the TimeSpan converter used for
        /// responses, and sends the UTF-8 bytes as application/json.
        /// </summary>
        private static void SetJsonPostData(HttpRequestMessage httpRequest, RestRequest request)
        {
            var contents = JsonConvert.SerializeObject(request.Data);
            var encoding = new UTF8Encoding();
            var bytes = encoding.GetBytes(contents);
            httpRequest.Content = new ByteArrayContent(bytes);
            httpRequest.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
        }

        private void SetPostData(HttpRequestMessage httpRequest, RestRequest request)
        {
            httpRequest.Content = new ByteArrayContent(GetPostData(request.Parameters));
            httpRequest.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
        }

        private void SetPostData(HttpWebRequest httpRequest, RestRequest request)
        {
            var postBytes = GetPostData(request.Parameters);
            httpRequest.ContentType = "application/x-www-form-urlencoded";
            var stream = httpRequest.GetRequestStreams();
            stream.Write(postBytes, 0, postBytes.Length);
            stream.Dispose();
        }

        /// <summary>
        /// The form text is whatever each Parameter's ToString yields, joined by "&amp;" with no
        /// escaping here. For example, "a=1" and "b=2" give "a=1&amp;b=2", and an empty list gives
        /// an empty body.
        /// </summary>
        private byte[] GetPostData(IEnumerable<Parameter> parameters)
        {
            var requestContents = string.Join("&", parameters.Select(x => x.ToString()).ToArray());
            var encoding = new UTF8Encoding();
            return encoding.GetBytes(requestContents);
        }

        private void ResetHeaders()
        {
            clientHeaders = new Dictionary<string, string>();
        }
    }
}
