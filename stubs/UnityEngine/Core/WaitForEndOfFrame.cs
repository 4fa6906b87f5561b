// Stand-in for the Unity engine API (UnityEngine.WaitForEndOfFrame), headless; see README.
namespace UnityEngine
{
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
