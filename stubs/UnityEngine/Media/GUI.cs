// Stand-in for Unity 4's immediate-mode GUI, GUILayout and their styles, plus GUIElement/GUITexture/GUIText and Gizmos (engine not available here): each control writes a line to the frame's GUI record and answers from the host's queued clicks and values; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public class GUIContent
    {
        public string text = "";
        public Texture image;
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
    }

    public class GUISkin : Object
    {
    }

    public sealed class GUILayoutOption
    {
        public readonly string type;
        public readonly object value;
        internal GUILayoutOption(string type, object value) { this.type = type; this.value = value; }
    }

    public static class GUI
    {
        static GUISkin s_Skin, s_DefaultSkin;
        internal static List<string> s_Lines = new List<string>();
        internal static List<KeyValuePair<string, object>> s_Pending = new List<KeyValuePair<string, object>>();   // value null = a click
        static int s_SliderCount;
        static string s_LastLabel = "";
        internal static readonly object Click = new object();

        public static Color color = Color.white;
        public static Color backgroundColor = Color.white;
        public static bool enabled = true;
        public static GUISkin skin
        {
            get { if (s_Skin != null) return s_Skin; if (s_DefaultSkin == null) { s_DefaultSkin = new GUISkin(); s_DefaultSkin.name = "GameSkin"; } return s_DefaultSkin; }
            set { s_Skin = value; }
        }

        // ---- frame hooks (called by the frame loop around OnGUI) ----
        internal static void BeginFrame() { s_Lines = new List<string>(); s_SliderCount = 0; s_LastLabel = ""; }
        internal static void EndFrame()
        {
            Host.s_GUIRecord = s_Lines;
            s_Lines = new List<string>();
            s_Pending.Clear();   // clicks and values are for the frame after they were queued only
        }
        internal static void ResetStatics()
        {
            s_Lines = new List<string>(); s_Pending.Clear(); s_Skin = null; s_SliderCount = 0; s_LastLabel = "";
            color = backgroundColor = Color.white; enabled = true;
        }

        // ---- record and host answers ----
        static string Q(string s) { return "\"" + (s ?? "") + "\""; }
        static string F(float v) { return v.ToString(CultureInfo.InvariantCulture); }
        internal static void Record(string line)
        {
            if (color != Color.white) line += " color=" + color;
            if (!enabled) line += " disabled";
            s_Lines.Add(line);
        }
        static bool Same(string a, string b) { return string.Equals((a ?? "").Trim(), (b ?? "").Trim(), StringComparison.Ordinal); }
        static bool Take(Func<string, bool> match, out object value) { string key; return Take(match, out value, out key); }
        static bool Take(Func<string, bool> match, out object value, out string key)
        {
            value = null; key = null;
            if (!enabled) return false;
            for (int i = 0; i < s_Pending.Count; i++)
                if (match(s_Pending[i].Key)) { key = s_Pending[i].Key; value = s_Pending[i].Value; s_Pending.RemoveAt(i); return true; }
            return false;
        }

        static bool DoButton(string kind, string text)
        {
            object v;
            bool hit = Take(k => Same(k, text), out v) && (v == Click || Convert.ToBoolean(v, CultureInfo.InvariantCulture));
            Record(kind + " " + Q(text) + (hit ? " clicked" : ""));
            return hit;
        }
        internal static bool DoToggle(bool value, string text)
        {
            object v;
            bool result = value;
            if (Take(k => Same(k, text), out v)) result = v == Click ? !value : Convert.ToBoolean(v, CultureInfo.InvariantCulture);
            Record("Toggle " + Q(text) + " = " + result);
            return result;
        }
        internal static float DoSlider(string kind, float value, float left, float right)
        {
            string key = s_LastLabel, index = kind + "#" + (s_SliderCount++);
            object v;
            float result = value;
            if (Take(k => Same(k, index) || (k.Trim().Length > 0 && key.Trim().StartsWith(k.Trim(), StringComparison.Ordinal)), out v) && v != Click)
            {
                result = Convert.ToSingle(v, CultureInfo.InvariantCulture);
                result = left <= right ? Mathf.Clamp(result, left, right) : Mathf.Clamp(result, right, left);
            }
            Record(kind + " " + Q(key) + " " + index + " = " + F(result) + " (" + F(left) + ".." + F(right) + ")");
            return result;
        }
        internal static void DoLabel(string kind, GUIContent content)
        {
            string text = content != null ? content.text : "";
            s_LastLabel = text ?? "";
            string img = content != null && content.image != null ? " image=" + Q(content.image.name) : "";
            Record(kind + " " + Q(text) + img);
        }
        internal static bool DoButton(string kind, GUIContent content) { return DoButton(kind, content != null ? content.text : ""); }

        // ---- controls ----
        public static void Label(Rect position, string text) { DoLabel("Label", new GUIContent(text)); }
        public static void Box(Rect position, string text) { DoLabel("Box", new GUIContent(text)); }
        /// <summary>
        /// Unlike Unity, which answers a mouse release inside the rect, this ignores the rect and
        /// returns true only when a queued click, or a queued value that converts to true, has a
        /// key equal to the text once both are trimmed; the first match is removed, so two buttons
        /// with one label share one click.
        /// </summary>
        public static bool Button(Rect position, string text) { return DoButton("Button", text); }
        public static bool Toggle(Rect position, bool value, string text) { return DoToggle(value, text); }
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return DoSlider("HorizontalSlider", value, leftValue, rightValue); }

        /// <summary>
        /// Unity changes the selection on a click over a cell, but here a queued click whose key
        /// equals an item's text selects that item, and a queued value counts as item text when it
        /// is a string or else as an index.
        /// </summary>
        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount)
        {
            texts = texts ?? new string[0];
            string all = string.Join("|", texts);
            object v; string key;
            int result = selected;
            if (Take(k => Same(k, all) || texts.Any(t => Same(t, k)), out v, out key))
            {
                // a click names the item; a value is the item's index or text
                string want = v == Click ? key : v as string;
                if (want != null) { for (int i = 0; i < texts.Length; i++) if (Same(texts[i], want)) { result = i; break; } }
                else result = Convert.ToInt32(v, CultureInfo.InvariantCulture);
            }
            Record("SelectionGrid [" + string.Join(", ", texts.Select(Q)) + "] = " + result);
            return result;
        }

        // groups and scroll views only nest; nothing is laid out
        public static void BeginGroup(Rect position) { }
        public static void EndGroup() { }
        /// <summary>
        /// Returns scrollPosition unchanged, unlike Unity, where dragging or the mouse wheel moves
        /// it.
        /// </summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical) { return scrollPosition; }
        public static void EndScrollView() { }

        // queued by the host (Host.ClickGUI / SetGUIValue) for the next frame's controls
        internal static void QueueClick(string text) { s_Pending.Add(new KeyValuePair<string, object>(text, Click)); }
        internal static void QueueValue(string text, object value) { s_Pending.Add(new KeyValuePair<string, object>(text, value)); }
    }

    public static class GUILayout
    {
        /// <summary>
        /// Every GUILayout control in this stub ignores its options, so Width only builds the
        /// option, while Unity sizes the control with it.
        /// </summary>
        public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }

        public static void Label(string text, params GUILayoutOption[] options) { GUI.DoLabel("Label", new GUIContent(text)); }
        public static void Label(GUIContent content, params GUILayoutOption[] options) { GUI.DoLabel("Label", content); }
        public static void Box(string text, params GUILayoutOption[] options) { GUI.DoLabel("Box", new GUIContent(text)); }
        /// <summary>
        /// Unity returns true on every frame the button is held down, but here it acts as Button
        /// does: true once per queued click, so a held press needs a click queued for each frame.
        /// </summary>
        public static bool RepeatButton(string text, params GUILayoutOption[] options) { return GUI.DoButton("RepeatButton", new GUIContent(text)); }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.DoToggle(value, text); }
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return GUI.DoSlider("HorizontalSlider", value, leftValue, rightValue); }

        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
    }

    public class GUIElement : Behaviour { }

    public class GUITexture : GUIElement
    {
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Rect pixelInset;
    }

    public class GUIText : GUIElement
    {
        public string text = "";
    }

    /// <summary>Editor drawing aids: no-ops.</summary>
    public static class Gizmos
    {
        public static Color color = Color.white;
        public static void DrawIcon(Vector3 center, string name) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
