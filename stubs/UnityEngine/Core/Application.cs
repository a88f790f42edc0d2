// Stand-in for Unity 4's UnityEngine.Application (engine not available here): level loading through the host's scene builders, quit/URL records.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
        WindowsEditor = 7, IPhonePlayer = 8, XBOX360 = 10, PS3 = 9, Android = 11, LinuxPlayer = 13
    }

    public static class Application
    {
        internal static int s_LoadedLevel = -1;
        internal static string s_LoadedLevelName = "";
        internal static bool s_Quit;
        internal static List<string> s_URLs = new List<string>();

        internal static void ResetStatics()
        {
            s_LoadedLevel = -1; s_LoadedLevelName = ""; s_Quit = false; s_URLs = new List<string>();
            targetFrameRate = -1; runInBackground = false;
        }

        // The level is loaded at the end of the current frame (Host.Frame); unknown names are logged there.
        public static void LoadLevel(string name) { Host.s_PendingLevel = name; }
        public static void LoadLevel(int index)
        {
            string name = Host.SceneName(index);
            if (name == null) Debug.LogError("Level '" + index + "' (-1) couldn't be loaded because it has not been added to the build settings.");
            else Host.s_PendingLevel = name;
        }
        public static int loadedLevel { get { return s_LoadedLevel; } }
        public static string loadedLevelName { get { return s_LoadedLevelName; } }
        public static int levelCount { get { return Host.SceneCount; } }
        public static bool isLoadingLevel { get { return Host.s_PendingLevel != null; } }

        public static void Quit() { s_Quit = true; Host.Log("Application.Quit"); }
        public static void OpenURL(string url) { s_URLs.Add(url); Host.Log("Application.OpenURL " + url); }

        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isWebPlayer { get { return false; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
        public static string srcValue { get { return ""; } }
        public static string absoluteURL { get { return ""; } }
        public static string dataPath { get { return System.AppDomain.CurrentDomain.BaseDirectory; } }
        public static string persistentDataPath { get { return System.AppDomain.CurrentDomain.BaseDirectory; } }
        public static string unityVersion { get { return "4.6.9f1"; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
    }
}
