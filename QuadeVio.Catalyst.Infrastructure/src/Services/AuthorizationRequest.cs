/*
 * Builds an OAuth2 authorization URL by adding URL-encoded key/value pairs as a query string to an
 * endpoint parsed once in the constructor. An invalid endpoint string throws UriFormatException
 * there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public class AuthorizationRequest
    {
        private readonly Uri authorizationEndPoint;

        public AuthorizationRequest(string authorizationEndPoint)
        {
            this.authorizationEndPoint = new Uri(authorizationEndPoint);
        }

        public string Create(IDictionary<string, string> values)
        {
            // Create a query string with all the OAuth2 values, making sure that
            // they are properly escaped.
            string query = string.Join("&",
                values.Select(kvp => string.Format("{0}={1}",
                    WebUtility.UrlEncode(kvp.Key), WebUtility.UrlEncode(kvp.Value))).ToArray());

            // Example: {"client_id": "a b"} gives "<endpoint>?client_id=a+b". An empty dictionary
            // leaves a trailing "?".
            return string.Format("{0}?{1}", this.authorizationEndPoint.AbsoluteUri, query);
        }
    }
}
