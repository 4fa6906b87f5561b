// Stand-in for the Unity engine API (UnityEngine.AvatarIKGoal), headless; see README.
namespace UnityEngine
{
    public enum AvatarIKGoal
    {
        LeftFoot = 0,
        RightFoot = 1,
        LeftHand = 2,
        RightHand = 3
    }
}
