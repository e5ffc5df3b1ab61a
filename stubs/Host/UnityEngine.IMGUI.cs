// Stand-in for Unity's immediate-mode GUI (UnityEngine.GUI and its styles): nothing is rendered;
// GUI.Label records what it is given in the current OnGUI pass, so the example can print it.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        /// <summary>Stand-in record: each label drawn in this frame's OnGUI pass, with its rect.</summary>
        public static readonly List<(Rect Rect, string Text)> Labels = new List<(Rect Rect, string Text)>();

        public static GUISkin skin { get; } = new GUISkin();

        public static Color color { get; set; } = Color.white;

        public static void DrawTexture(Rect position, Texture image)
        {
        }

        public static void Label(Rect position, string text, GUIStyle style) => Labels.Add((position, text));

        public static void Label(Rect position, GUIContent content, GUIStyle style) => Label(position, content.text, style);
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle();
    }

    public class GUIContent
    {
        public GUIContent(string text)
        {
            this.text = text;
        }

        public string text;
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public enum FontStyle
    {
        Normal,
        Bold
    }

    public enum TextAnchor
    {
        MiddleLeft
    }

    public class GUIStyle
    {
        public int fontSize = 13;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool wordWrap;
        public GUIStyleState normal = new GUIStyleState();

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
            normal.textColor = other.normal.textColor;
        }

        // A plain estimate: line count times the line height of the font size.
        public float CalcHeight(GUIContent content, float width) => content.text.Split('\n').Length * fontSize * 1.2f;
    }
}
