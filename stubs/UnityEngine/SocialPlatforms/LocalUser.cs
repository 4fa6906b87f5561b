// Stand-in for the Unity engine API (UnityEngine.SocialPlatforms.LocalUser), headless; see README.
using System;

namespace UnityEngine.SocialPlatforms
{
    // The local stand-in user of the local platform: signs in at once.
    public class LocalUser : ILocalUser
    {
        public string userName { get; set; } = "LocalUser";
        public string id { get; set; } = "local-user";
        public bool authenticated { get; set; }

        public void Authenticate(Action<bool> callback)
        {
            Social.Active.Authenticate(this, callback);
        }
    }
}
