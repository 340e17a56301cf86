/*
 * Pairs an HTTP status code, fixed when the object is built, with an optional typed payload that
 * can be reassigned later.
 */
using System.Net;

namespace QuadeVio.Catalyst.Infrastructure.V1.Network
{
    public class APIResult<T>
    {
        public APIResult(HttpStatusCode statusCode)
        {
            StatusCode = statusCode;
        }

        public APIResult(HttpStatusCode statusCode, T data)
        {
            StatusCode = statusCode;
            Data = data;
        }

        public HttpStatusCode StatusCode { get; private set; }
        public T Data { get; set; }
    }
}
