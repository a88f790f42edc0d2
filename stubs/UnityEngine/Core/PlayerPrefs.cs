// Stand-in for Unity 4's UnityEngine.PlayerPrefs (engine not available here): keyed ints, floats and strings in memory (the host is told of each write: Host.PrefsWritten).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values = new Dictionary<string, object>();

        internal static void ResetStatics() { s_Values = new Dictionary<string, object>(); Host.PrefsWritten = null; }

        static void Set(string key, object value) { s_Values[key] = value; Written(key, value); }
        static void Written(string key, object value) { if (Host.PrefsWritten != null) Host.PrefsWritten(key, value); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return s_Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return s_Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static bool HasKey(string key) { return s_Values.ContainsKey(key); }
        public static void DeleteAll() { s_Values.Clear(); Written(null, null); }
    }

    public static partial class Host
    {
        /// <summary>Told of every PlayerPrefs write: (key, value); (key, null) for DeleteKey, (null, null) for DeleteAll.</summary>
        public static Action<string, object> PrefsWritten;
    }
}
