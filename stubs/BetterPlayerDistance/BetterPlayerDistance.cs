// Stand-in for the third-party name mod BetterPlayerDistance (BetterPlayerDistance.dll): a label over
// each character showing its player's name. Own code, written from the compat layer's callers.
using System.Runtime.CompilerServices;
using UnityEngine;

namespace BetterPlayerDistance
{
    public static class Tracking
    {
        /// <summary>The nickname in a character object's name: "Character [Bob : 3]" gives "Bob".</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ExtractDisplayName(string objName)
        {
            int open = objName.IndexOf('[');
            int colon = objName.LastIndexOf(':');
            return open < 0 || colon < open ? objName : objName.Substring(open + 1, colon - open - 1).Trim();
        }
    }

    /// <summary>The label over one character, on the character's GameObject; it redraws when its name changes.</summary>
    public class PlayerLabel : MonoBehaviour
    {
        private Character _character;
        private string _displayName;
        private string _lastContent;

        /// <summary>What the label shows.</summary>
        public string Text { get; private set; }

        private void Awake()
        {
            _character = GetComponent<Character>();
            _displayName = Tracking.ExtractDisplayName(gameObject.name);
        }

        private void Update()
        {
            if (_character != null)
            {
                UpdateState();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateState()
        {
            if (_lastContent == null || _lastContent != _displayName)
            {
                Text = _displayName;
                _lastContent = Text;
            }
        }
    }
}
