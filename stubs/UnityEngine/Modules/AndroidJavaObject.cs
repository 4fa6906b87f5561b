// Stand-in for the Unity engine API (UnityEngine.AndroidJavaObject), headless; see README.
namespace UnityEngine
{
    // Plain: there is no Java VM; a call does nothing but log its method and arguments.
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args)
        {
        }

        public void Call(string methodName, params object[] args)
        {
            Debug.Log("AndroidJavaObject.Call " + methodName + "(" + string.Join(", ", args) + ")");
        }
    }
}
