// Stand-in for Unity 4's UnityEngine.Application (engine not available here): level loading through the host's scene builders, Quit is recorded, OpenURL is logged and opens nothing.

namespace UnityEngine
{
    public static class Application
    {
        internal static int s_LoadedLevel = -1;
        internal static string s_LoadedLevelName = "";
        internal static bool s_Quit;

        internal static void ResetStatics()
        {
            s_LoadedLevel = -1; s_LoadedLevelName = ""; s_Quit = false;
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

        public static void Quit() { s_Quit = true; Host.Log("Application.Quit"); }
        public static void OpenURL(string url) { Host.Log("Application.OpenURL " + url); }

        public static bool isWebPlayer { get { return false; } }
        public static string srcValue { get { return ""; } }
        public static string absoluteURL { get { return ""; } }
    }
}
