// Stand-in for TextMeshPro (TMPro) and uGUI (UnityEngine.UI): font assets that know the characters
// they cover, and text and image components that keep what is set on them. Nothing is rendered.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;

        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
    }
}

namespace TMPro
{
    public class TMP_FontAsset : Object
    {
        private readonly HashSet<char> _characters;

        /// <summary>Stand-in for a loaded font asset: its name and the characters it covers.</summary>
        public TMP_FontAsset(string name, IEnumerable<char> characters)
        {
            this.name = name;
            _characters = new HashSet<char>(characters);
        }

        public Material material;

        public bool HasCharacter(char character, bool searchFallbacks, bool tryAddCharacter) => _characters.Contains(character);
    }

    public static class TMP_Settings
    {
        public static TMP_FontAsset defaultFontAsset { get; set; }
    }

    public enum TextAlignmentOptions
    {
        TopLeft
    }

    public enum TextWrappingModes
    {
        Normal
    }

    public enum TextOverflowModes
    {
        Overflow
    }

    public enum FontStyles
    {
        Normal,
        Bold
    }

    public class TextMeshProUGUI : Graphic
    {
        public TMP_FontAsset font;
        public Material fontSharedMaterial;
        public TextAlignmentOptions alignment;
        public TextWrappingModes textWrappingMode;
        public TextOverflowModes overflowMode;
        public FontStyles fontStyle;
        public float fontSize = 36f;
        public bool richText = true;
        public string text;

        public void ForceMeshUpdate()
        {
        }

        // A plain estimate: line count times the line height of the font size.
        public float preferredHeight => string.IsNullOrEmpty(text) ? 0f : text.Split('\n').Length * fontSize * 1.2f;
    }
}
