/*
 * Contract that applies authentication to an HttpWebRequest, exposes the username and returns a
 * Basic authorization string.
 */
using System.Net;

namespace QuadeVio.Catalyst.Infrastructure.V1.RESTClient
{
    public interface IAuthenticator
    {
        string Username { get; }
        void Authenticate(HttpWebRequest request);
        string AuthorizationBasic();

    }
}
