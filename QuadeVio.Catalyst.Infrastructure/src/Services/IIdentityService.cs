/*
 * Builds the authorization request string and a logout request string from a token, and
 * asynchronously obtains a UserToken either from a code or from a refresh token.
 */
using QuadeVio.Catalyst.Models;
using System.Threading.Tasks;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public interface IIdentityService
    {
        /// <summary>
        /// Creates the authorization request.
        /// </summary>
        /// <returns>The authorization request.</returns>
        string CreateAuthorizationRequest();
        string CreateLogoutRequest(string token);
        Task<UserToken> GetTokenAsync(string code);
        Task<UserToken> GetRefreshTokenAsync(string refreshToken);
    }
}
