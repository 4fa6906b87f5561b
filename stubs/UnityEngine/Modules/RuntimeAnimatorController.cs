// Stand-in for the Unity engine API (UnityEngine.RuntimeAnimatorController), headless; see README.
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }
}
