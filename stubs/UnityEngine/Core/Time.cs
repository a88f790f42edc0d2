// Stand-in for Unity 4's UnityEngine.Time (engine not available here): frame clock advanced by the host, one fixed step per frame call.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time, s_FixedTime, s_Real, s_LevelLoadTime;
        internal static float s_DeltaTime, s_Unscaled, s_TimeScale = 1f, s_FixedDeltaTime = 0.02f;
        internal static int s_FrameCount;
        internal static bool s_InFixed;

        internal static void ResetStatics()
        {
            s_Time = s_FixedTime = s_Real = s_LevelLoadTime = 0;
            s_DeltaTime = s_Unscaled = 0f; s_TimeScale = 1f; s_FixedDeltaTime = 0.02f;
            s_FrameCount = 0; s_InFixed = false;
        }

        internal static void BeginFrame(float step)
        {
            s_FrameCount++;
            s_Unscaled = step;
            s_DeltaTime = step * s_TimeScale;
            s_Time += s_DeltaTime;
            s_Real += step;
        }

        // Inside FixedUpdate, as in Unity, time and deltaTime are the fixed step's.
        public static float time { get { return (float)(s_InFixed ? s_FixedTime : s_Time); } }
        public static float deltaTime { get { return s_InFixed ? s_FixedDeltaTime : s_DeltaTime; } }
        public static float fixedDeltaTime { get { return s_FixedDeltaTime; } set { s_FixedDeltaTime = value < 0.0001f ? 0.0001f : value; } }
        public static float realtimeSinceStartup { get { return (float)s_Real; } }
        public static float timeSinceLevelLoad { get { return (float)(s_Time - s_LevelLoadTime); } }
        public static int frameCount { get { return s_FrameCount; } }
        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value < 0f ? 0f : value; } }
    }
}
