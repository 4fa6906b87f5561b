// Stand-in for the Unity engine API (UnityEngine.AndroidJavaClass), headless; see README.
namespace UnityEngine
{
    // Plain: there is no Java VM; static calls do nothing, and a static object field answers a
    // plain object (the same one on every read).
    public class AndroidJavaClass : AndroidJavaObject
    {
        private AndroidJavaObject staticObject;

        public AndroidJavaClass(string className) : base(className)
        {
        }

        public void CallStatic(string methodName, params object[] args)
        {
        }

        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                if (staticObject == null)
                {
                    staticObject = new AndroidJavaObject("java.lang.Object");
                }
                return (T)(object)staticObject;
            }
            return default(T);
        }
    }
}
