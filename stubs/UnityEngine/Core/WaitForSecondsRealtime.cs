// Stand-in for the Unity engine API (UnityEngine.WaitForSecondsRealtime), headless; see README.
namespace UnityEngine
{
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float waitUntil = -1f;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (waitUntil < 0f)
                {
                    waitUntil = Time.realtimeSinceStartup + waitTime;
                }
                if (Time.realtimeSinceStartup < waitUntil)
                {
                    return true;
                }
                waitUntil = -1f;
                return false;
            }
        }
    }
}
