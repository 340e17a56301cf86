using System;
using System.Collections.Generic;
using System.Linq;

namespace QuadeVio.Catalyst.Models
{
    /// <summary>
    /// The tokens of every user signed in on the device. AuthTokenService stores this object as
    /// JSON in secure storage under "Token". At most one entry is marked as logged in.
    /// </summary>
    public class UserTokens
    {
        public List<UserTokenEntry> Tokens { get; set; } = new List<UserTokenEntry>();

        /// <summary>The first stored entry, whoever is logged in; null when there is none.</summary>
        public UserTokenEntry GetFirstToken()
        {
            return Tokens?.FirstOrDefault();
        }

        /// <summary>The entry of the logged-in user; null when nobody is logged in.</summary>
        public UserTokenEntry GetLoggedInToken()
        {
            return Tokens?.FirstOrDefault(x => x.IsLoggedIn);
        }

        /// <summary>The entry of the given user; null when the user has no stored tokens.</summary>
        public UserTokenEntry GetToken(Guid userId)
        {
            return Tokens?.FirstOrDefault(x => x.UserId == userId);
        }

        /// <summary>
        /// Adds the user's entry, or updates it, and stamps LastUpdateDate with local time
        /// (SyncTokenRefreshService compares it with DateTime.Now). The user becomes the only
        /// logged-in user: the first sign-in runs a sync that checks IsLoggedIn right after
        /// saving, and a token refresh saves the user who is already logged in.
        /// </summary>
        public void SaveToken(Guid userId, string accessToken, string refreshToken)
        {
            if (Tokens == null)
                Tokens = new List<UserTokenEntry>();

            UserTokenEntry token = GetToken(userId);
            if (token == null)
            {
                token = new UserTokenEntry { UserId = userId };
                Tokens.Add(token);
            }

            token.AccessToken = accessToken;
            token.RefreshToken = refreshToken;
            token.LastUpdateDate = DateTime.Now;

            SetUserAsLoggedIn(userId);
        }

        /// <summary>Marks the given user as logged in and every other user as logged out.</summary>
        public void SetUserAsLoggedIn(Guid userId)
        {
            if (Tokens == null)
                return;

            foreach (UserTokenEntry token in Tokens)
                token.IsLoggedIn = token.UserId == userId;
        }

        /// <summary>
        /// Marks the user as logged out. The entry and its tokens stay; removing them is
        /// AuthTokenService.RemoveToken's job.
        /// </summary>
        public void Logout(Guid userId)
        {
            if (Tokens == null)
                return;

            foreach (UserTokenEntry token in Tokens.Where(x => x.UserId == userId))
                token.IsLoggedIn = false;
        }

        /// <summary>Marks every user as logged out.</summary>
        public void ResetLoggedIn()
        {
            if (Tokens == null)
                return;

            foreach (UserTokenEntry token in Tokens)
                token.IsLoggedIn = false;
        }
    }

    public class UserTokenEntry
    {
        public Guid UserId { get; set; }
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public DateTime? LastUpdateDate { get; set; }
        public bool IsLoggedIn { get; set; }
    }
}
