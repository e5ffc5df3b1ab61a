// Stand-in for the third-party name mod Sense of Direction (SenseOfDirection.dll): a controller that
// keeps a label for each character and refreshes it with the character's name every frame. Own
// code, written from the compat layer's callers.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace SenseOfDirection
{
    public class PlayerLabelController : MonoBehaviour
    {
        private readonly Dictionary<Character, Entry> _entries = new Dictionary<Character, Entry>();

        public static PlayerLabelController Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        private void Update()
        {
            foreach (Character character in Character.AllCharacters)
            {
                if (!_entries.ContainsKey(character))
                {
                    _entries[character] = new Entry { Label = character.gameObject.AddComponent<PlayerLabel>() };
                }
            }
            foreach (KeyValuePair<Character, Entry> entry in _entries)
            {
                // A character that has left keeps its entry but is not drawn.
                if (entry.Key != null)
                {
                    entry.Value.Label.Refresh(entry.Key.characterName);
                }
            }
        }

        private class Entry
        {
            public PlayerLabel Label;
        }
    }

    /// <summary>The label over one character, on the character's GameObject.</summary>
    public class PlayerLabel : MonoBehaviour
    {
        /// <summary>What the label shows.</summary>
        public string Text { get; private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Refresh(string name)
        {
            Text = name;
        }
    }
}
