/*
 * Finds one TextMeshPro font asset that can draw both Latin capitals and CJK text, and caches it
 * for the overlay. Resolve collects candidates in a fixed order: the game swapper's main font, a
 * scan of every loaded font asset, then the fonts of PlayerName text components. It then picks one
 * by priority: a light-weight Latin+CJK font, then any Latin+CJK font, then the native candidate,
 * then TMP's default font. Only a non-null pick is kept, so a failed call is simply repeated
 * later. LooksThin, HasChar and HasCjk are the name and glyph probes behind each choice.
 */
using System;
using TMPro;
using UnityEngine;

namespace PeakNativeUi
{
    /// <summary>
    /// 叠加层文本用的字体解析（只认同时含 A–Z 与 CJK 的 TMP 资产，避免缺字显示方块）：
    /// 1) 游戏 FontFallbackSwapper 的主字体，或 Resources 里名字像 Daruma 的资产，作为原生候选；
    /// 2) Resources 里含 A–Z + CJK 的资产，字重轻盈的（Noto / Sans / Source Han 类）优先；
    /// 3) 都没有时从 PlayerName 的文本字体里找；
    /// 4) 最后退到 TMP 的默认字体资产（需含 CJK）。
    /// 解析结果缓存；返回 null 时不缓存，由调用方稍后再试。
    /// </summary>
    public static class NativeFont
    {
        /// <summary>
        /// Only a non-null value here short-circuits Resolve.
        /// </summary>
        private static TMP_FontAsset _resolved;

        /// <summary>解析"可用的 TMP 字体资产"。返回 null 表示还没兜到底，由调用方稍后再试。</summary>
        public static TMP_FontAsset Resolve()
        {
            // A null cache means no font was found yet, so every such call rescans all loaded
            // assets.
            if (_resolved != null)
            {
                return _resolved;
            }

            TMP_FontAsset chosenNative = null;   // 游戏主字体或名字像 Daruma 的资产
            TMP_FontAsset chosenLatin = null;    // 含 A–Z + CJK 的资产
            TMP_FontAsset chosenLatinThin = null; // 含 A–Z + CJK 且字重轻盈的资产（Noto Sans / Source Han 类）

            // ---------- 第一步：优先用游戏已经挂好 fallback 的主 TMP 字体 ----------
            try
            {
                // This candidate is not checked for glyphs here; the decision step checks it
                // before use.
                var swapper = FontFallbackSwapper.instance;
                if (swapper != null && swapper.mainBaseFont != null)
                {
                    chosenNative = swapper.mainBaseFont;
                }
            }
            catch { /* FontFallbackSwapper 可能取不到实例，忽略 */ }


            // ---------- 第二步：在 Resources 里找含 CJK 的资产 ----------
            try
            {
                // Scans every loaded TMP_FontAsset, whether or not a scene uses it, and skips any
                // asset without the CJK probe glyph.
                foreach (var asset in Resources.FindObjectsOfTypeAll<TMP_FontAsset>())
                {
                    if (asset == null || !HasCjk(asset))
                    {
                        continue;
                    }

                    // 没在 FontFallbackSwapper 里拿到主字体 → 把名字像 Daruma 的资产当 native。
                    if (chosenNative == null && asset.name != null
                        && asset.name.IndexOf("Daruma", System.StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        chosenNative = asset;
                    }

                    // 字重优先级：
                    //   1. 名字像 Noto / Sans / Source Han 等轻盈字重的资产；
                    //   2. 任意含 Latin 的资产。
                    if (chosenLatin == null && HasChar(asset, 'A'))
                    {
                        chosenLatin = asset;
                    }
                    // Each candidate slot keeps the first match in enumeration order, so later
                    // matches never replace it.
                    if (chosenLatinThin == null && HasChar(asset, 'A') && LooksThin(asset))
                    {
                        chosenLatinThin = asset;
                    }
                }
            }
            catch { }

            // ---------- 第三步：Resources 里没找到含 Latin 的资产时，从 PlayerName 的文本字体里找 ----------
            if (chosenLatinThin == null && chosenLatin == null)
            {
                // Runs only when the resource scan found no Latin+CJK font. It stops at the first
                // PlayerName whose font passes both probes.
                try
                {
                    foreach (var p in Resources.FindObjectsOfTypeAll<PlayerName>())
                    {
                        if (p == null || p.text == null || p.text.font == null)
                        {
                            continue;
                        }
                        if (HasCjk(p.text.font) && HasChar(p.text.font, 'A'))
                        {
                            chosenLatin = p.text.font;
                            if (chosenLatinThin == null && LooksThin(p.text.font))
                            {
                                chosenLatinThin = p.text.font;
                            }
                            break;
                        }
                    }
                }
                catch { }
            }

            // ---------- 决策：轻盈的 Latin 优先，其次任意 Latin，再其次原生候选 ----------
            if (chosenLatinThin != null)
            {
                return _resolved = chosenLatinThin;
            }

            if (chosenLatin != null)
            {
                return _resolved = chosenLatin;
            }

            // The swapper's font reached this point unchecked, so it must pass both probes to be
            // used.
            if (chosenNative != null && HasCjk(chosenNative) && HasChar(chosenNative, 'A'))
            {
                return _resolved = chosenNative;
            }

            // ---------- 第四步：TMP 默认字体资产兜底（需含 CJK）----------
            try
            {
                TMP_FontAsset defaultFont = TMP_Settings.defaultFontAsset;
                // This last fallback needs only the CJK probe, not the Latin one.
                if (defaultFont != null && HasCjk(defaultFont))
                {
                    return _resolved = defaultFont;
                }
            }
            catch { }

            // Storing null keeps the cache empty, so the next call starts the full search again.
            return _resolved = null;
        }

        private static bool LooksThin(TMP_FontAsset f)
        {
            if (f == null || string.IsNullOrEmpty(f.name))
            {
                return false;
            }
            string n = f.name;
            // The Daruma check comes first, so a name such as "DarumaSans" counts as not thin even
            // though it contains "Sans".
            if (n.IndexOf("Daruma", System.StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return false;
            }
            return n.IndexOf("Noto", System.StringComparison.OrdinalIgnoreCase) >= 0
                || n.IndexOf("Sans", System.StringComparison.OrdinalIgnoreCase) >= 0
                || n.IndexOf("SourceHan", System.StringComparison.OrdinalIgnoreCase) >= 0
                || n.IndexOf("Source Han", System.StringComparison.OrdinalIgnoreCase) >= 0
                || n.IndexOf("CJK", System.StringComparison.OrdinalIgnoreCase) >= 0
                || n.IndexOf("Chinese", System.StringComparison.OrdinalIgnoreCase) >= 0
                || n.IndexOf("Hei", System.StringComparison.OrdinalIgnoreCase) >= 0
                || n.IndexOf("Gothic", System.StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static bool HasChar(TMP_FontAsset font, char c)
        {
            try
            {
                // HasCharacter is called with searchFallbacks true and tryAddCharacter false, so
                // glyphs in the font's fallback chain count but no glyph is added dynamically.
                return font != null && font.HasCharacter(c, true, false);
            }
            catch
            {
                return false;
            }
        }

        private static bool HasCjk(TMP_FontAsset font)
        {
            try
            {
                // A single common CJK character stands in for CJK coverage as a whole; any
                // exception counts as no coverage.
                return font != null && font.HasCharacter('职', true, false);
            }
            catch
            {
                return false;
            }
        }
    }
}
