// Stand-in for UnityEngine.Application, Screen, SystemInfo, Debug and their enums (RuntimePlatform,
// NetworkReachability, SystemLanguage). The player stands in for an Android phone on a network that reaches no outside host; the log goes to
// standard error, one line a message (an exception with its stack, a line a frame).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum SystemLanguage { English = 10, Unknown = 42 }

    public static class Application
    {
        static string madePath;

        /// <summary>The env var UNITY_PERSISTENT_DATA_PATH, else a folder in the temp dir.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "unity-stand-in-data");
                if (path != madePath) { Directory.CreateDirectory(path); madePath = path; }
                return path;
            }
        }
        public static string version { get { return "1.0"; } }
        public static string identifier { get { return "com.example.game"; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        // The phone is on a network (outside hosts still fail: there is none here); the setting
        // UNITY_OFFLINE=1 takes it off, as airplane mode would.
        public static NetworkReachability internetReachability
        {
            get { return Environment.GetEnvironmentVariable("UNITY_OFFLINE") == "1" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
        }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>The last URL passed to OpenURL (for tests).</summary>
        public static string StubLastOpenedUrl { get; private set; }

        public static void OpenURL(string url)
        {
            StubLastOpenedUrl = url;
            Debug.Log("Application.OpenURL " + url);
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            StubEngine.QuitRequested = true;
        }
    }

    public static class Screen
    {
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return false; } }

        static void Write(string level, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Error.WriteLine(level + text.Replace("\r", "").Replace("\n", " | "));
        }

        public static void Log(object message) { Write("", message); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogException(Exception exception) { LogException(exception, null); }
        public static void LogException(Exception exception, Object context)
        {
            Console.Error.WriteLine("Exception: " + exception);
        }
    }
}
