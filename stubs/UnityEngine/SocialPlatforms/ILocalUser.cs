// Stand-in for the Unity engine API (UnityEngine.SocialPlatforms.ILocalUser), headless; see README.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }

        void Authenticate(Action<bool> callback);
    }
}
