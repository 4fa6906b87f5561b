// Stand-in for the game's server: login and player data endpoints.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
    /// <summary>
    /// login (POST LoginRequest {LoginToken, access_token}) answers SocialNetworkFacebook.LoginResponse
    /// {Id, FacebookId, Name, LoginToken, IsNewConnection}; an empty access_token answers
    /// "invalid_access_token". The login token is derived from the access token, so it stays the same
    /// across restarts; any non-empty token the server doesn't know yet is taken as a new player.
    /// playerdata GET answers StringResponse {data: the player data JSON} or "no_data";
    /// playerdata/ POST PlayerDataUpdateRequest {json} stores it (empty json resets) and answers BoolResponse.
    /// </summary>
    public static class AccountEndpoints
    {
        private static readonly Dictionary<string, Account> byToken = new Dictionary<string, Account>();
        private static int nextId = 1;

        public static ServerReply Login(ServerRequest request)
        {
            string accessToken = request.GetString("access_token");
            if (string.IsNullOrEmpty(accessToken))
            {
                return ServerReply.Fail("invalid_access_token", "the access token is missing");
            }

            string loginToken = TokenFor(accessToken);
            bool isNew = !byToken.ContainsKey(loginToken);
            Account account = Find(loginToken);
            account.AccessToken = accessToken;

            return ServerReply.Ok(new
            {
                Id = account.Id,
                FacebookId = account.FacebookId,
                Name = account.Name,
                LoginToken = account.LoginToken,
                IsNewConnection = isNew
            });
        }

        public static ServerReply PlayerData(ServerRequest request)
        {
            Account account = Find(request.Token);
            if (account == null)
            {
                return ServerReply.Fail("invalid_access_token", "no login token");
            }

            if (request.Method == "GET")
            {
                if (string.IsNullOrEmpty(account.PlayerDataJson))
                {
                    return ServerReply.Fail("no_data", "no player data stored for this player");
                }

                return ServerReply.Data(account.PlayerDataJson);
            }

            account.PlayerDataJson = request.GetString("json") ?? string.Empty;
            return ServerReply.Data(true);
        }

        /// <summary>The player of a login token, created when first seen; null for an empty token.</summary>
        public static Account Find(string loginToken)
        {
            if (string.IsNullOrEmpty(loginToken))
            {
                return null;
            }

            Account account;
            if (!byToken.TryGetValue(loginToken, out account))
            {
                account = new Account();
                account.Id = nextId++;
                account.LoginToken = loginToken;
                account.Name = "Player " + account.Id;
                byToken[loginToken] = account;
            }

            return account;
        }

        private static string TokenFor(string accessToken)
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(accessToken));
            return "LT_" + Convert.ToHexString(hash).Substring(0, 24).ToLowerInvariant();
        }
    }
}
