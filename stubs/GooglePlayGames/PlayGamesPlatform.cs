// Stand-in for Google Play Games (GooglePlayGames.PlayGamesPlatform): plain sign-in through the engine's local Social user.
using System;
using UnityEngine;

namespace GooglePlayGames
{
    /// <summary>
    /// Activate leaves Social.Active as the engine stand-in's local platform; Authenticate signs in
    /// its local user (Social.localUser), which succeeds.
    /// </summary>
    public class PlayGamesPlatform
    {
        private static readonly PlayGamesPlatform instance = new PlayGamesPlatform();

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get { return instance; }
        }

        public static PlayGamesPlatform Activate()
        {
            Debug.Log("PlayGamesPlatform (stand-in) activated");
            return instance;
        }

        public void Authenticate(Action<bool> callback, bool silent)
        {
            Social.localUser.Authenticate(callback);
        }
    }
}
