// Stand-in for Unity 4's UnityEngine.Input (engine not available here): keys, buttons, axes and mouse read from state the host sets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
        internal static HashSet<string> s_Buttons = new HashSet<string>(), s_ButtonDown = new HashSet<string>(), s_ButtonUp = new HashSet<string>();
        internal static Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        internal static Vector3 s_MousePosition, s_PrevMouse;
        static Dictionary<string, KeyCode> s_Names;

        internal static void ResetStatics()
        {
            s_Held = new HashSet<KeyCode>(); s_Down = new HashSet<KeyCode>(); s_Up = new HashSet<KeyCode>();
            s_Buttons = new HashSet<string>(); s_ButtonDown = new HashSet<string>(); s_ButtonUp = new HashSet<string>();
            s_Axes = new Dictionary<string, float>();
            s_MousePosition = s_PrevMouse = Vector3.zero;
        }

        internal static void EndFrame() { s_Down.Clear(); s_Up.Clear(); s_ButtonDown.Clear(); s_ButtonUp.Clear(); s_PrevMouse = s_MousePosition; }

        internal static void SetKey(KeyCode k, bool down)
        {
            if (down && s_Held.Add(k)) s_Down.Add(k);
            else if (!down && s_Held.Remove(k)) s_Up.Add(k);
        }
        internal static void SetButton(string name, bool down)
        {
            if (down && s_Buttons.Add(name)) s_ButtonDown.Add(name);
            else if (!down && s_Buttons.Remove(name)) s_ButtonUp.Add(name);
        }

        // ---- keys
        static bool Test(HashSet<KeyCode> set, KeyCode k)
        {
            if (set.Contains(k)) return true;
            if (k >= KeyCode.JoystickButton0 && k <= KeyCode.JoystickButton19)   // "any joystick"
                for (int j = 0; j < 8; j++) if (set.Contains(KeyCode.Joystick1Button0 + j * 20 + (k - KeyCode.JoystickButton0))) return true;
            return false;
        }
        public static bool GetKey(KeyCode key) { return Test(s_Held, key); }
        public static bool GetKeyDown(KeyCode key) { return Test(s_Down, key); }
        public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }

        // ---- mouse
        public static Vector3 mousePosition { get { return s_MousePosition; } }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }

        // ---- virtual buttons and axes: what the host set; Unity's default mouse axes follow the pointer when not set.
        public static bool GetButton(string buttonName) { return s_Buttons.Contains(buttonName); }
        /// <summary>
        /// An unknown button name gives false here, unlike Unity, which throws an ArgumentException
        /// for a button that is not set up in the Input Manager.
        /// </summary>
        public static bool GetButtonDown(string buttonName) { return s_ButtonDown.Contains(buttonName); }

        /// <summary>
        /// An axis name the host never set, other than the two mouse axes, gives 0 here, unlike
        /// Unity, which throws an ArgumentException for an axis that is not set up in the Input
        /// Manager.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            if (s_Axes.TryGetValue(axisName, out float v)) return v;
            switch (axisName)
            {
                case "Mouse X": return (s_MousePosition.x - s_PrevMouse.x) * 0.1f;
                case "Mouse Y": return (s_MousePosition.y - s_PrevMouse.y) * 0.1f;
                default: return 0f;
            }
        }
        /// <summary>
        /// Returns the same value as GetAxis here, unlike Unity, where GetAxisRaw skips the
        /// smoothing that GetAxis applies to keyboard and joystick axes.
        /// </summary>
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

        // ---- Unity's key names ("a", "space", "left shift", "joystick 1 button 0", "mouse 0", "[1]", "f1", ...)
        internal static KeyCode KeyFromName(string name)
        {
            if (s_Names == null) s_Names = BuildNames();
            if (name != null && s_Names.TryGetValue(name.ToLowerInvariant(), out KeyCode k)) return k;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        static Dictionary<string, KeyCode> BuildNames()
        {
            var d = new Dictionary<string, KeyCode>();
            for (int i = 0; i < 26; i++) d[((char)('a' + i)).ToString()] = KeyCode.A + i;
            for (int i = 0; i < 10; i++) { d[i.ToString()] = KeyCode.Alpha0 + i; d["[" + i + "]"] = KeyCode.Keypad0 + i; }
            for (int i = 1; i <= 15; i++) d["f" + i] = KeyCode.F1 + (i - 1);
            for (int i = 0; i < 7; i++) d["mouse " + i] = KeyCode.Mouse0 + i;
            for (int b = 0; b < 20; b++)
            {
                d["joystick button " + b] = KeyCode.JoystickButton0 + b;
                for (int j = 1; j <= 8; j++) d["joystick " + j + " button " + b] = KeyCode.Joystick1Button0 + (j - 1) * 20 + b;
            }
            string[] names = { "backspace", "tab", "clear", "return", "pause", "escape", "space", "delete", "up", "down", "right", "left",
                "insert", "home", "end", "page up", "page down", "numlock", "caps lock", "scroll lock", "right shift", "left shift",
                "right ctrl", "left ctrl", "right alt", "left alt", "right cmd", "left cmd", "left super", "right super", "alt gr",
                "help", "print", "sys req", "break", "menu", "[.]", "[/]", "[*]", "[-]", "[+]", "enter", "equals" };
            KeyCode[] codes = { KeyCode.Backspace, KeyCode.Tab, KeyCode.Clear, KeyCode.Return, KeyCode.Pause, KeyCode.Escape, KeyCode.Space,
                KeyCode.Delete, KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.LeftArrow, KeyCode.Insert, KeyCode.Home,
                KeyCode.End, KeyCode.PageUp, KeyCode.PageDown, KeyCode.Numlock, KeyCode.CapsLock, KeyCode.ScrollLock, KeyCode.RightShift,
                KeyCode.LeftShift, KeyCode.RightControl, KeyCode.LeftControl, KeyCode.RightAlt, KeyCode.LeftAlt, KeyCode.RightCommand,
                KeyCode.LeftCommand, KeyCode.LeftWindows, KeyCode.RightWindows, KeyCode.AltGr, KeyCode.Help, KeyCode.Print, KeyCode.SysReq,
                KeyCode.Break, KeyCode.Menu, KeyCode.KeypadPeriod, KeyCode.KeypadDivide, KeyCode.KeypadMultiply, KeyCode.KeypadMinus,
                KeyCode.KeypadPlus, KeyCode.KeypadEnter, KeyCode.KeypadEquals };
            for (int i = 0; i < names.Length; i++) d[names[i]] = codes[i];
            return d;
        }
    }
}
