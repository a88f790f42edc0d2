// Stand-in for Unity 4's GUI input and display (engine not available here): the host's side of the immediate-mode GUI record, clicks and values.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Host
    {
        internal static List<string> s_GUIRecord = new List<string>();

        /// <summary>The GUI lines of the last completed frame, one per control in call order, e.g.
        /// <c>Button "Menu"</c>, <c>Button "Menu" clicked</c>, <c>Toggle "  AI only" = False</c>,
        /// <c>HorizontalSlider "enemy factor: 1" HorizontalSlider#0 = 1 (0..2)</c>, <c>SelectionGrid ["a", "b"] = 0</c>,
        /// <c>Label "text" image="tick"</c>; " color=RGBA(...)" is added when GUI.color is not white.</summary>
        public static List<string> GUIRecord { get { return s_GUIRecord; } }

        /// <summary>Queues one click for the next frame's GUI: the first Button/RepeatButton with that text returns true,
        /// a Toggle with that text flips, a SelectionGrid with an item of that text selects it. Unused clicks are dropped
        /// at the end of that frame. Texts are compared with surrounding spaces trimmed.</summary>
        public static void ClickGUI(string text) { GUI.QueueClick(text); }

        /// <summary>Queues a value for the next frame's control named by text: a Toggle (bool), a slider (float; named by
        /// the text of the Label/Box just before it, or a prefix of it, or "HorizontalSlider#n" = the n-th slider of the
        /// frame), a SelectionGrid (named by any item or all items joined by '|'; value = index or item text).</summary>
        public static void SetGUIValue(string text, object value) { GUI.QueueValue(text, value); }

        /// <summary>Resets media statics (GUI state and record, RenderSettings, AudioListener); for Host.Reset.</summary>
        internal static void ResetMedia()
        {
            GUI.ResetStatics();
            s_GUIRecord = new List<string>();
            RenderSettings.ResetStatics();
            AudioListener.ResetStatics();
        }
    }
}
