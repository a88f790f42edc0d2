// Stand-in for Unity 4's UnityEngine.Screen, Resolution, QualitySettings, SystemInfo and Cursor (engine not available here): plain display state.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen
    {
        static int s_Width, s_Height;
        static bool s_FullScreen;

        internal static void ResetStatics()
        {
            s_Width = 1280; s_Height = 720; s_FullScreen = false;
            showCursor = true; lockCursor = false;
        }
        static Resolution Res(int w, int h) { return new Resolution { width = w, height = h, refreshRate = 60 }; }

        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }
        public static bool fullScreen { get { return s_FullScreen; } set { s_FullScreen = value; } }
        public static bool showCursor { get; set; } = true;
        public static bool lockCursor { get; set; }
        public static Resolution currentResolution { get { return Res(s_Width, s_Height); } }
        public static Resolution[] resolutions
        {
            // A fixed list here, unlike Unity, which lists the modes the monitor supports.
            get { return new[] { Res(800, 600), Res(1024, 768), Res(1280, 720), Res(1280, 1024), Res(1366, 768), Res(1600, 900), Res(1920, 1080) }; }
        }
        public static void SetResolution(int width, int height, bool fullscreen) { s_Width = width; s_Height = height; s_FullScreen = fullscreen; }
    }

    public static class QualitySettings
    {
        static int s_Level;
        internal static void ResetStatics() { s_Level = 5; vSyncCount = 1; }
        public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
        public static int GetQualityLevel() { return s_Level; }
        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
        /// <summary>
        /// applyExpensiveChanges is ignored here; in Unity it decides whether expensive changes
        /// such as anti-aliasing are applied.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_Level = index < 0 ? 0 : index > 5 ? 5 : index; }
        public static int vSyncCount { get; set; } = 1;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Fixed values here, unlike Unity, which reads them from the graphics hardware.
        /// </summary>
        public static int supportedRenderTargetCount { get { return 4; } }
        public static int graphicsPixelFillrate { get { return -1; } }
    }

    public enum CursorMode { Auto = 0, ForceSoftware = 1 }

    public static class Cursor
    {
        internal static Texture2D s_Texture;
        internal static Vector2 s_Hotspot;
        internal static void ResetStatics() { s_Texture = null; s_Hotspot = Vector2.zero; }
        // Remembers the cursor image (Host can read Cursor.s_Texture); nothing is shown.
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { s_Texture = texture; s_Hotspot = hotspot; }
    }
}
