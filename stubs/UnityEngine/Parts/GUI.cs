// Stand-in for the engine's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIContent, GUISkin; engine not available here):
// nothing is drawn: each GUI pass keeps the labels and buttons it drew, and a button (or toggle) answers true in the pass
// after the host pressed its label; a text area shows its text as a label, and the first one drawn (the one the keyboard
// types in) takes the text the host typed in the pass after.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIContent
    {
        public string text;
        public string tooltip;

        public GUIContent(string text) : this(text, string.Empty) { }
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
    }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
        public TextAnchor alignment;
        public float fixedWidth;

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            normal = new GUIStyleState { textColor = other.normal.textColor };
            fontSize = other.fontSize;
            alignment = other.alignment;
            fixedWidth = other.fixedWidth;
        }

        // No fonts here: each character counts half the font size wide, each line the font size high (13 when unset).
        public Vector2 CalcSize(GUIContent content)
        {
            float fSize = fontSize > 0 ? fontSize : 13;
            string[] vLines = (content.text ?? string.Empty).Split('\n');
            int iLongest = 0;
            foreach (string sLine in vLines) iLongest = Math.Max(iLongest, sLine.Length);
            return new Vector2(iLongest * fSize * 0.5f, vLines.Length * fSize);
        }
    }

    public sealed class GUISkin
    {
        public GUIStyle label = new GUIStyle();
        public GUIStyle verticalScrollbar = new GUIStyle();
        public GUIStyle verticalScrollbarThumb = new GUIStyle();
    }

    public sealed class GUILayoutOption
    {
        internal readonly string m_sKind;
        internal readonly object m_Value;
        internal GUILayoutOption(string sKind, object value) { m_sKind = sKind; m_Value = value; }
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        static readonly GUISkin s_Skin = new GUISkin();

        public static GUISkin skin { get { return s_Skin; } }
        public static Color contentColor { get; set; } = Color.white;
        public static int depth { get; set; }

        // What the last GUI pass drew, and the button label the host pressed for the next pass.
        internal static readonly List<string> s_Buttons = new List<string>();
        internal static readonly List<string> s_Labels = new List<string>();
        internal static string s_Pressed;
        // The text the host typed for the next pass, and the text areas the last pass drew.
        internal static string s_Typed;
        internal static int s_TextAreas;

        internal static void BeginPass()
        {
            s_Buttons.Clear();
            s_Labels.Clear();
            s_TextAreas = 0;
        }

        // A press or a typed text reaches one pass: the button drawn with its label, the first text area, in that pass.
        internal static void EndPass() { s_Pressed = null; s_Typed = null; }

        internal static string Typed(string text)
        {
            if (s_TextAreas++ == 0 && s_Typed != null) text += s_Typed;
            s_Typed = null;
            Drew(text);
            return text;
        }

        internal static bool Drawn(string text)
        {
            string label = (text ?? string.Empty).Replace("\n", " / ");
            s_Buttons.Add(label);
            if (s_Pressed != label) return false;
            s_Pressed = null;
            return true;
        }

        internal static void Drew(string text)
        {
            if (!string.IsNullOrEmpty(text)) s_Labels.Add(text.Replace("\n", " / "));
        }

        public static bool Button(Rect position, string text) { return Drawn(text); }
        public static void Label(Rect position, string text) { Drew(text); }
        public static void Label(Rect position, string text, GUIStyle style) { Drew(text); }
        public static void Label(Rect position, GUIContent content) { Drew(content.text); }
        public static void Box(Rect position, string text) { Drew(text); }
        public static string TextArea(Rect position, string text) { return Typed(text); }
        public static void DragWindow(Rect position) { }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }
        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption("ExpandWidth", expand); }

        // The window's contents run, as the engine runs them each GUI pass; the window stays where it was put.
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
        {
            func(id);
            return screenRect;
        }

        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Drawn(text); }
        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.Drawn(content.text); }
        public static bool Toggle(bool value, GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.Drawn(content.text) ? !value : value; }
        public static void Label(string text, params GUILayoutOption[] options) { GUI.Drew(text); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Drew(text); }
        public static void Box(string text, params GUILayoutOption[] options) { GUI.Drew(text); }
        public static string TextArea(string text, params GUILayoutOption[] options) { return GUI.Typed(text); }
        public static void Space(float pixels) { }
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
    }
}
