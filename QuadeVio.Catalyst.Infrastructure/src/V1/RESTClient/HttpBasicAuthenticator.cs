/*
 * Builds HTTP Basic credentials from a stored username and password. It either writes the full
 * Authorization header onto a web request or returns only the Base64 token for callers to attach
 * themselves.
 */
using System;
using System.Net;
using System.Text;

namespace QuadeVio.Catalyst.Infrastructure.V1.RESTClient
{
	public class HttpBasicAuthenticator : IAuthenticator
	{
	    private readonly string _username;
		private readonly string _password;

        public string Username => _username;

        public HttpBasicAuthenticator(string username, string password)
		{
			_password = password;
			_username = username;
		}

		public void Authenticate(HttpWebRequest request)
		{
            var encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _username, _password)));
            var authHeader = string.Format("Basic {0}", encoded);
			request.Headers["Authorization"] = authHeader;
		}

        /// <summary>
        /// Returns the token without the "Basic " prefix, so RestClient adds the scheme itself. For
        /// example, user "a" with password "b" encodes the text "a:b".
        /// </summary>
        public string AuthorizationBasic()
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", _username, _password)));
        }
    }
}
