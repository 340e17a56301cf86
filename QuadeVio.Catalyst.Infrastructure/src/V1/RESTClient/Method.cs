/*
 * HTTP verbs the REST client can use: GET, POST, PUT, DELETE, HEAD and OPTIONS.
 */
namespace QuadeVio.Catalyst.Infrastructure.V1.RESTClient
{
    public enum Method
    {
        GET,
        POST,
        PUT,
        DELETE,
        HEAD,
        OPTIONS
    }
}
