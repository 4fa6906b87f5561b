// Stand-in for the Unity engine API (UnityEngine.Time), simulated and deterministic; see README.
namespace UnityEngine
{
    public static class Time
    {
        internal static float timeValue;
        internal static float unscaledTimeValue;
        internal static float deltaTimeValue;
        internal static float unscaledDeltaTimeValue;
        internal static float fixedTimeValue;
        internal static int frameCountValue;
        internal static bool inFixedStep;
        private static float timeScaleValue = 1f;

        internal static void Reset()
        {
            timeValue = 0f;
            unscaledTimeValue = 0f;
            deltaTimeValue = 0f;
            unscaledDeltaTimeValue = 0f;
            fixedTimeValue = 0f;
            frameCountValue = 0;
            inFixedStep = false;
            timeScaleValue = 1f;
            fixedDeltaTime = 0.02f;
        }

        public static float time
        {
            get { return inFixedStep ? fixedTimeValue : timeValue; }
        }

        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTime : deltaTimeValue; }
        }

        public static float unscaledTime
        {
            get { return unscaledTimeValue; }
        }

        public static float unscaledDeltaTime
        {
            get { return unscaledDeltaTimeValue; }
        }

        public static float realtimeSinceStartup
        {
            // Gives the simulated unscaledTime, not the wall-clock time since startup that Unity
            // reports.
            get { return unscaledTimeValue; }
        }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static int frameCount
        {
            get { return frameCountValue; }
        }

        public static float timeScale
        {
            get { return timeScaleValue; }
            set { timeScaleValue = value < 0f ? 0f : value; }
        }
    }
}
