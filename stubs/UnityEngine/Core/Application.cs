// Stand-in for the Unity engine API (UnityEngine.Application), headless; see README.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void Reset()
        {
            targetFrameRate = -1;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null)
            {
                try
                {
                    handler(condition, stackTrace, type);
                }
                catch (Exception)
                {
                    // Unity ignores a failing log handler as well.
                }
            }
        }

        public static string persistentDataPath
        {
            get
            {
                // The path comes from GAME_DATA_DIR or a folder in the user's home, and the folder
                // is created on each read, while Unity gives a fixed path for each app.
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
                }
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static string dataPath
        {
            get { return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar); }
        }

        public static RuntimePlatform platform
        {
            get { return Setting("GAME_PLATFORM", RuntimePlatform.Android); }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static string version
        {
            // This is a fixed value, while Unity returns the version set in the player settings.
            get { return "1.0"; }
        }

        public static string identifier
        {
            // This is a fixed value, while Unity returns the bundle identifier from the player
            // settings.
            get { return "com.example.game"; }
        }

        /// A network where the game's server is set (GAME_SERVER_URL), none where it is unset.
        public static NetworkReachability internetReachability
        {
            get
            {
                return string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL"))
                    ? NetworkReachability.NotReachable
                    : NetworkReachability.ReachableViaLocalAreaNetwork;
            }
        }

        public static SystemLanguage systemLanguage
        {
            get { return Setting("GAME_LANGUAGE", SystemLanguage.English); }
        }

        /// The value an environment setting names, or the fallback where it is unset or names none.
        static T Setting<T>(string variable, T fallback) where T : struct
        {
            string name = Environment.GetEnvironmentVariable(variable);
            T result;
            return !string.IsNullOrEmpty(name) && Enum.TryParse(name, true, out result) ? result : fallback;
        }

        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url)
        {
            // This only logs, while Unity opens the URL with the system's browser or handler.
            Debug.Log("OpenURL: " + url);
        }

        public static void Quit()
        {
            Engine.RequestQuit();
        }
    }
}
