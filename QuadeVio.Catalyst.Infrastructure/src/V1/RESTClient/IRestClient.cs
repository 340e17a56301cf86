/*
 * Contract for a REST client: an authenticator and headers shape requests, Execute returns a typed
 * response, and LastException exposes an exception.
 */
using System;
using System.Net.Http;


namespace QuadeVio.Catalyst.Infrastructure.V1.RESTClient
{
    public interface IRestClient
    {
        IAuthenticator Authenticator {
            get;
            set;
        }

        void AddHeader(string name, string value);
        RestResponse<T> Execute<T>(RestRequest request);

        Exception LastException { get; }

        string FetchUrl();

    }
}
