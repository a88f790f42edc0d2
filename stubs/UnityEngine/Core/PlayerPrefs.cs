// Stand-in for Unity 4's UnityEngine.PlayerPrefs (engine not available here): keyed ints, floats and strings in memory, in a file only when the host names one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values = new Dictionary<string, object>();
        internal static string s_File;

        internal static void ResetStatics() { s_Values = new Dictionary<string, object>(); s_File = null; Host.PrefsWritten = null; }

        // Names the file (or null): existing prefs in it are loaded over the ones in memory.
        internal static void SetFile(string path)
        {
            s_File = path;
            if (path == null || !File.Exists(path)) return;
            Dictionary<string, string[]> saved;
            try { saved = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(path)); }
            catch (JsonException) { Debug.LogWarning("PlayerPrefs file " + path + " is not readable; starting empty"); return; }
            if (saved == null) return;
            foreach (var kv in saved)
            {
                string type = kv.Value[0], v = kv.Value[1];
                s_Values[kv.Key] = type == "i" ? int.Parse(v, CultureInfo.InvariantCulture)
                    : type == "f" ? (object)float.Parse(v, CultureInfo.InvariantCulture) : v;
            }
        }

        static void Write()
        {
            if (s_File == null) return;
            var d = new Dictionary<string, string[]>();
            foreach (var kv in s_Values)
                d[kv.Key] = kv.Value is int i ? new[] { "i", i.ToString(CultureInfo.InvariantCulture) }
                    : kv.Value is float f ? new[] { "f", f.ToString("R", CultureInfo.InvariantCulture) } : new[] { "s", (string)kv.Value };
            File.WriteAllText(s_File, JsonSerializer.Serialize(d));
        }

        static void Set(string key, object value) { s_Values[key] = value; Write(); Written(key, value); }
        static void Written(string key, object value) { if (Host.PrefsWritten != null) Host.PrefsWritten(key, value); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return s_Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return s_Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return s_Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return s_Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (s_Values.Remove(key)) { Write(); Written(key, null); } }
        public static void DeleteAll() { s_Values.Clear(); Write(); Written(null, null); }
        public static void Save() { Write(); }
    }

    public static partial class Host
    {
        /// <summary>Told of every PlayerPrefs write: (key, value); (key, null) for DeleteKey, (null, null) for DeleteAll.</summary>
        public static Action<string, object> PrefsWritten;
    }
}
