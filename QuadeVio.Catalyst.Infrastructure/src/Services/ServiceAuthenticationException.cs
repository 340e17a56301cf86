using System;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
    /// <summary>
    /// Raised by RequestProvider when the server answers 401 or 403; holds the server's text.
    /// </summary>
    public class ServiceAuthenticationException : Exception
    {
        public ServiceAuthenticationException(string content) : base(content)
        {
        }
    }
}
