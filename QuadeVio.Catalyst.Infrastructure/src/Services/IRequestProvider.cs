/*
 * Declares the HTTP calls the app makes to its services. Generic GET, POST and PUT calls yield a
 * typed result, while other POST variants return the raw HttpResponseMessage or nothing. DELETE, a
 * byte-array download and a synchronous success check complete the set, and most members take an
 * optional token.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public interface IRequestProvider
    {
        Task<TResult> GetAsync<TResult>(string uri, string token = "");
        Task<byte[]> GetByteArrayAsync(string uri, string token = "");
        bool IsSuccessful(string uri, string token = "");
        Task<TResult> PostAsync<TResult>(string uri, object data, string token = "", string header = "");
        /// <summary>
        /// Authenticates with a client id and secret instead of a token, and sends its data as a
        /// string rather than an object.
        /// </summary>
        Task<TResult> PostAsync<TResult>(string uri, string data, string clientId, string clientSecret);
        Task<HttpResponseMessage> PostAsync(string uri, object data, string token = "");
        Task PostAsync(string uri, string token = "");
        /// <summary>
        /// Returns the whole response message, where the matching PostAsync above returns only a
        /// Task.
        /// </summary>
        Task<HttpResponseMessage> PostAsyncTResult(string uri, string token = "");
        Task<TResult> PutAsync<TResult>(string uri, TResult data, string token = "", string header = "");
        Task DeleteAsync(string uri, string token = "");
        Task PostAsync(string uri, Dictionary<string, string> clientHeaders, string token = "");
        Task<HttpResponseMessage> PostAsyncTResult(string uri, Dictionary<string, string> clientHeaders, string token = "");
    }
}
