// Stand-in for the Facebook SDK (Facebook.Unity.AccessToken): the session of the signed-in stand-in user.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public class AccessToken
    {
        /// <summary>
        /// Takes no expiration time, unlike the SDK's token, so this one never lapses.
        /// </summary>
        public AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            Permissions = permissions;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }

        public string UserId { get; private set; }

        public IEnumerable<string> Permissions { get; private set; }

        public override string ToString()
        {
            return "AccessToken(user " + UserId + ")";
        }
    }
}
