// Stand-in for the Unity engine API (UnityEngine.WaitForFixedUpdate), headless; see README.
namespace UnityEngine
{
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }
}
