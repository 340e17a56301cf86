using System;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public interface IAuthTokenService
    {
        /// <summary>
        /// Checks to see if the user is logged in
        /// </summary>
        /// <returns><c>true</c>, if user was logged in, <c>false</c> otherwise.</returns>
        System.Threading.Tasks.Task<bool> IsLoggedIn();

        /// <summary>
        /// Save the Securedtoken with the users id for the local database
        /// </summary>
        /// <returns><c>true</c>, if the token was saved, <c>false</c> otherwise.</returns>
        /// <param name="userId">User identifier.</param>
        /// <param name="accessToken">Secured token.</param>
        /// <param name="refreshToken">Refresh token.</param>
        System.Threading.Tasks.Task<bool> Save(Guid userId, string accessToken, string refreshToken);

        System.Threading.Tasks.Task<Int32> GetTotalUsers();

        /// <summary>
        /// Gets the secured token from the local database 
        /// </summary>
        /// <returns>The secured token.</returns>
        System.Threading.Tasks.Task<string> GetToken();

        System.Threading.Tasks.Task<string> GetTokenWithoutLoggedIn();

        /// <summary>
        /// Removes the secured token from the local database
        /// </summary>
        /// <returns><c>true</c>, if a token was removed, <c>false</c> otherwise.</returns>
        /// <param name="userId">User identifier.</param>
        System.Threading.Tasks.Task<bool> RemoveToken(Guid userId);
        bool RemoveAllTokens();
        /// <summary>
        /// Determines if a user's token is in the local database
        /// </summary>
        /// <returns><c>true</c> if user's token exists; otherwise, <c>false</c>.</returns>
        /// <param name="userId">User identifier.</param>
        System.Threading.Tasks.Task<bool> IsTokenExist(Guid userId);

        /// <summary>
        /// Gets the refresh token from the local database
        /// </summary>
        /// <returns>The refresh token.</returns>
        System.Threading.Tasks.Task<string> GetRefreshToken();

        /// <summary>
        /// Logouts the specified user identifier.
        /// </summary>
        /// <returns>The logout.</returns>
        /// <param name="userId">User identifier.</param>
        System.Threading.Tasks.Task Logout(Guid userId);

        string GetUserName(string token);

        System.Threading.Tasks.Task<DateTime?> GetTokenLastUpdate();

        Guid? GetOrganizationId(string token);

        Guid? GetUserId(string token);

        System.Threading.Tasks.Task SetSelectedUserAsLoggedIn(Guid userID);

        System.Threading.Tasks.Task RefreshApiToken();

        System.Threading.Tasks.Task<System.Collections.Generic.List<Guid>> GetAuthenticatedUserIds();

    }
}
