// Stand-in for the Unity engine API (UnityEngine.ScreenCapture), headless; see README.
namespace UnityEngine
{
    // Plain: there is no screen to capture; nothing is written.
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename, int superSize)
        {
        }
    }
}
