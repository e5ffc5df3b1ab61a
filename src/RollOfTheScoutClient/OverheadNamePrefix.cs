using System.Collections.Generic;
using Photon.Pun;
using TMPro;
using UnityEngine;

namespace RollOfTheScoutClient
{
    /// <summary>
    /// 头顶玩家名前显示其职业：【工匠】MyName。
    ///
    /// Displays the player's class on the overhead nameplate: 【Heavy】MyName.
    ///
    /// <para>
    /// The class prefix is only rebuilt when the vanilla name, the class or the player color changes, and the
    /// text is only written when it differs from the desired text. The player color is reread every 0.5s
    /// and at once for a new Character (ViewID); if it cannot be read, it falls back to white and is retried after 0.5s.
    /// </para>
    ///
    /// <para><b>• Rich text:</b>
    /// The colored prefix needs rich text, so <c>richText = true</c> is forced on the nameplate text before
    /// assigning it; otherwise the raw tags would be displayed.
    /// </para>
    /// </summary>
    public static class OverheadNamePrefix
    {
        // Per-nameplate state cache.
        private static readonly Dictionary<PlayerName, OverheadNameState> States =
            new Dictionary<PlayerName, OverheadNameState>();

        /// <summary>How often to reread the player's color (seconds).</summary>
        private const float ColorRetrySeconds = 0.5f;

        private static OverheadNameState GetState(PlayerName pn)
        {
            // Via the dictionary first, then fall back to GetComponent<> (adding the state component if missing).
            if (States.TryGetValue(pn, out var st) && st != null) return st;

            // A state component left on the nameplate by an earlier cache clear is reused, so
            // cached name, color and text survive the clear.
            st = pn.GetComponent<OverheadNameState>();
            if (st == null) st = pn.gameObject.AddComponent<OverheadNameState>();

            // Bound the number of cached entries to guard against a memory leak.
            if (States.Count > 128) States.Clear();
            // Clearing everything at 129 entries only drops lookups; the next call per nameplate
            // refills from GetComponent, so no state is lost.
            States[pn] = st;
            return st;
        }

        /// <summary>
        /// Prefixes the nameplate text of <paramref name="ch"/> with its class name, colored in the player's color.
        /// </summary>
        public static void Apply(PlayerName pn, Character ch, System.Func<Character, string> classNameLookup)
        {
            if (pn == null || ch == null) return;
            // Skip nameplates that are not active.
            if (!pn.gameObject.activeSelf) return;

            var st = GetState(pn);

            // When the vanilla name changes, rebuild from the new name.
            var orig = ch.characterName;
            // Resetting DesiredText forces the rebuild below even when class and color are
            // unchanged.
            if (!string.Equals(st.OriginalName, orig))
            {
                st.OriginalName = orig;
                st.DesiredText = null;
            }

            RefreshColor(st, ch);

            string cn = null;
            if (classNameLookup != null)
            {
                // A throwing lookup is treated like "no class", so the plain vanilla name is shown
                // instead of breaking the nameplate update.
                try { cn = classNameLookup(ch); } catch { cn = null; }
            }
            if (string.IsNullOrEmpty(cn)) cn = null;

            // Only rebuild when the name, the color or the class has changed (occasional work, no per-frame garbage).
            if (st.DesiredText == null
                || !string.Equals(st.LastClassName, cn)
                || !string.Equals(st.LastColorHex, st.ColorHex))
            {
                st.LastClassName = cn;
                st.LastColorHex = st.ColorHex;
                // With no class or an empty vanilla name the text is the bare name, e.g. class
                // "Heavy", color "FF0000", name "Bob" gives "<color=#FF0000>【Heavy】</color>Bob".
                st.DesiredText = (cn == null || string.IsNullOrEmpty(orig))
                    ? orig
                    : "<color=#" + st.ColorHex + ">【" + cn + "】</color>" + orig;
            }

            var tmp = pn.text;
            if (tmp == null) return;
            // Must be set before the text is written, otherwise the color tags would appear
            // literally.
            if (!tmp.richText) tmp.richText = true;
            // Writing only on a difference avoids reassigning the text, and the mesh rebuild that
            // can follow, every frame.
            if (st.DesiredText != null && tmp.text != st.DesiredText) tmp.text = st.DesiredText;
        }

        /// <summary>Color hex: rereads the customization color every 0.5s and when the player (ViewID) changes; when unavailable, falls back to white and retries after 0.5s.</summary>
        private static void RefreshColor(OverheadNameState st, Character ch)
        {
            var vid = ViewIdOf(ch);
            // A new ViewID means a recreated Character, whose color may differ, so the cached
            // color is dropped.
            if (st.ColorReady && st.ColorViewId == vid && Time.time < st.ColorRetryAt) return; // same Character: reread every 0.5s; re-read whenever it is recreated
            if (st.ColorViewId != vid)
            {
                st.ColorViewId = vid;
                st.ColorReady = false;
                // Zero lets the first read of a new player happen immediately rather than waiting
                // out an old retry delay.
                st.ColorRetryAt = 0f;
            }
            if (Time.time < st.ColorRetryAt) return; // throttle retries for players whose data is unavailable, to avoid rereading every frame
            try
            {
                st.ColorHex = ColorUtility.ToHtmlStringRGB(ch.refs.customization.PlayerColor);
                st.ColorReady = true;
                st.ColorRetryAt = Time.time + ColorRetrySeconds;
            }
            catch
            {
                // White keeps the prefix readable while the customization data is missing;
                // it is retried after 0.5s.
                st.ColorHex = "FFFFFF";
                st.ColorRetryAt = Time.time + ColorRetrySeconds;
            }
        }

        private static int ViewIdOf(Character ch)
        {
            // Zero stands for "no view"; all view-less characters share it, so switching between
            // them does not trigger a reread.
            return ch.photonView != null ? ch.photonView.ViewID : 0;
        }
    }
}
