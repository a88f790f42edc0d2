// Stand-in for Unity 4's UnityEngine.Debug (engine not available here): log lines go to the host's log.

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Host.Log(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { Host.Log("Warning: " + message); }
        public static void LogError(object message) { Host.Log("Error: " + message); }
    }
}
