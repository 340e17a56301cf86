/*
 * Accepts an HTTP request message and a response message through two methods that do nothing with
 * them.
 */
using System.Net.Http;

namespace QuadeVio.Catalyst.Infrastructure.V1.RESTClient
{
    public class HttpEntry
    {
        public void Request(HttpRequestMessage request)
        {
        }

        public void Response(HttpResponseMessage response)
        {
        }
    }
}
