// Stand-in for the Unity engine API (UnityEngine.YieldInstruction), headless; see README.
namespace UnityEngine
{
    public class YieldInstruction
    {
    }
}
