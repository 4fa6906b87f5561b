// Stand-in for the Unity engine API (UnityEngine.AnimatorStateInfo), headless; see README.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal int stateHash;
        internal float stateTime;

        public float normalizedTime
        {
            get { return stateTime; }
        }

        public float length
        {
            get { return 0f; }
        }

        public bool IsName(string name)
        {
            return Animator.StringToHash(name) == stateHash;
        }
    }
}
