// Stand-in for the Facebook SDK (Facebook.Unity.FB): plain sign-in of a local stand-in user, Graph calls answered from that user.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>
    /// Init always succeeds; a login signs in the local stand-in user (id from the environment
    /// variable FB_STANDIN_USER_ID, else "local-user"; name "Local User"; access token
    /// "standin-fb-token-" + id). Callbacks run at once. Graph calls answer that user's fields
    /// (id, first_name, last_name, name) for "/me" or the user's id, an empty "data" list for
    /// friends, and a blank texture for "/{id}/picture"; any other id answers an error.
    /// </summary>
    public static class FB
    {
        private const string FirstName = "Local";

        private const string LastName = "User";

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        private static string UserId
        {
            get
            {
                string id = Environment.GetEnvironmentVariable("FB_STANDIN_USER_ID");
                return string.IsNullOrEmpty(id) ? "local-user" : id;
            }
        }

        /// <summary>
        /// Sets IsInitialized and calls back at once without contacting Facebook, and it ignores
        /// onHideUnity and authResponse.
        /// </summary>
        public static void Init(Action onInitComplete, Action<bool> onHideUnity, string authResponse)
        {
            IsInitialized = true;
            Debug.Log("FB (stand-in) initialized");
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        /// <summary>
        /// Only writes to the log, whereas the SDK's ActivateApp reports an app activation event to
        /// Facebook.
        /// </summary>
        public static void ActivateApp()
        {
            Debug.Log("FB (stand-in) ActivateApp");
        }

        /// <summary>
        /// No dialog is shown: the user is signed in at once with every requested permission
        /// granted, whereas the SDK lets the person decline.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
        {
            string userId = UserId;
            List<string> granted = new List<string>();
            if (permissions != null)
            {
                granted.AddRange(permissions);
            }
            AccessToken.CurrentAccessToken = new AccessToken("standin-fb-token-" + userId, userId, granted);
            Debug.Log("FB (stand-in) signed in user " + userId);

            Dictionary<string, object> result = new Dictionary<string, object>();
            result["user_id"] = userId;
            result["access_token"] = AccessToken.CurrentAccessToken.TokenString;
            if (callback != null)
            {
                callback(new FacebookResult(result, null));
            }
        }

        public static void API(string query, HttpMethod method, Action<IGraphResult> callback)
        {
            FacebookResult result = Answer(query);
            if (callback != null)
            {
                callback(result);
            }
        }

        private static FacebookResult Answer(string query)
        {
            if (!IsLoggedIn)
            {
                return new FacebookResult(null, "Not logged in");
            }

            string path = query ?? string.Empty;
            string parameters = string.Empty;
            int questionMark = path.IndexOf('?');
            if (questionMark >= 0)
            {
                parameters = path.Substring(questionMark + 1);
                path = path.Substring(0, questionMark);
            }
            string[] segments = path.Trim('/').Split('/');
            string userId = UserId;
            if (segments[0] != "me" && segments[0] != userId)
            {
                return new FacebookResult(null, "Unknown user " + segments[0]);
            }

            if (segments.Length == 1)
            {
                return new FacebookResult(UserFields(parameters), null);
            }
            // Always an empty list, so no friends are ever returned.
            if (segments.Length == 2 && (segments[1] == "friends" || segments[1] == "invitable_friends"))
            {
                Dictionary<string, object> friends = new Dictionary<string, object>();
                friends["data"] = new List<object>();
                return new FacebookResult(friends, null);
            }
            if (segments.Length == 2 && segments[1] == "picture")
            {
                FacebookResult picture = new FacebookResult(new Dictionary<string, object>(), null);
                picture.Texture = new Texture2D(1, 1);
                return picture;
            }
            return new FacebookResult(null, "Unsupported request " + query);
        }

        /// <summary>
        /// The requested fields (fields=id,first_name,...) that the stand-in user has.
        /// </summary>
        private static Dictionary<string, object> UserFields(string parameters)
        {
            Dictionary<string, object> fields = new Dictionary<string, object>();
            foreach (string parameter in parameters.Split('&'))
            {
                if (!parameter.StartsWith("fields="))
                {
                    continue;
                }
                foreach (string field in parameter.Substring("fields=".Length).Split(','))
                {
                    switch (field)
                    {
                        case "id":
                            fields["id"] = UserId;
                            break;
                        case "first_name":
                            fields["first_name"] = FirstName;
                            break;
                        case "last_name":
                            fields["last_name"] = LastName;
                            break;
                        case "name":
                            fields["name"] = FirstName + " " + LastName;
                            break;
                    }
                }
            }
            if (fields.Count == 0)
            {
                fields["id"] = UserId;
            }
            return fields;
        }
    }
}
