// Stand-in for the Unity engine API (UnityEngine.AndroidJavaObject), headless; see README.
namespace UnityEngine
{
    // Plain: there is no Java VM; calls do nothing.
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args)
        {
        }

        public void Call(string methodName, params object[] args)
        {
        }
    }
}
