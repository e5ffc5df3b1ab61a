/*
 * Turns the Chinese section names, keys and descriptions used by ClientConfig into bilingual
 * BepInEx labels by looking them up in the Sections and Entries tables. Section and Key prepend
 * the English name to the Chinese one, and Desc puts the English description on the line above the
 * Chinese. A lookup miss returns the Chinese text unchanged. DetectLanguage records its result in
 * UseEnglish separately; the three label builders do not read it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RollOfTheScoutClient;

/// <summary>
/// 客机模组自身的配置文件语言适配（BepInEx F5 列表）。
/// 配置区名与配置键由英文与中文拼接成双语显示，说明为英文在上、中文在下。
/// 统一经 Section() / Key() / Desc() 访问。
/// </summary>
internal static class ConfigLocalization
{
    internal static bool UseEnglish { get; private set; }

    /// <summary>
    /// 启动早期检测语言。
    /// CURRENT_LANGUAGE 为简体/繁体中文时判定为中文，为其它非 0 值时判定为非中文；
    /// 仍是枚举值 0 时（可能尚未设置）改用 Unity systemLanguage 判断。
    /// </summary>
    internal static void DetectLanguage()
    {
        bool chinese;
        try
        {
            LocalizedText.Language enumLang = LocalizedText.CURRENT_LANGUAGE;
            if (enumLang == LocalizedText.Language.SimplifiedChinese ||
                enumLang == LocalizedText.Language.TraditionalChinese)
            {
                chinese = true;
            }
            else if (enumLang != LocalizedText.Language.English) // 0 = 「未设置 → 读系统」哨兵
            {
                chinese = false;
            }
            else
            {
                // When the game reports English, the code cannot tell a real choice from an unset
                // value, so it defers to the OS; an English game on a Chinese system is therefore
                // treated as Chinese.
                chinese = IsSystemChinese();
            }
        }
        catch
        {
            // Any exception while reading the game's language setting also falls back to the
            // system language, so the exception does not escape DetectLanguage.
            chinese = IsSystemChinese();
        }
        UseEnglish = !chinese;
    }

    private static bool IsSystemChinese()
    {
        SystemLanguage sys = Application.systemLanguage;
        return sys == SystemLanguage.ChineseSimplified || sys == SystemLanguage.ChineseTraditional;
    }

    // ---------------- New bilingual layout ----------------

    /// <summary>
    /// Build the bilingual section title, e.g. Section("通用") == "General通用".
    /// Edit the per-language halves directly in the Sections dictionary below.
    /// </summary>
    internal static string Section(string zhSection)
    {
        // All three checks must pass before names are combined. An unknown section, an empty
        // English name, or one equal to the Chinese name returns the Chinese name alone, avoiding
        // a doubled label.
        if (Sections.TryGetValue(zhSection, out string? enName) && !string.IsNullOrEmpty(enName)
            && !string.Equals(enName, zhSection, StringComparison.Ordinal))
        {
            return enName + zhSection;
        }
        return zhSection;
    }

    /// <summary>
    /// Build the bilingual config key. The English camel-case words are split evenly over the
    /// '-' parts of the Chinese key, e.g. Key("通用", "职业显示-按键") == "ClassDisplay-Key职业显示-按键".
    /// Edit the per-language halves directly in the Entries dictionary below.
    /// </summary>
    internal static string Key(string zhSection, string zhKey)
    {
        if (!Entries.TryGetValue(Index(zhSection, zhKey), out var entry) || string.IsNullOrEmpty(entry.En))
        {
            return zhKey;
        }
        // If the English name equals the Chinese key ignoring case, prefixing would only duplicate
        // it, so the key is returned as is.
        if (string.Equals(entry.En, zhKey, StringComparison.OrdinalIgnoreCase))
        {
            return zhKey;
        }
        return BuildBilingualKey(zhKey, entry.En) + zhKey;
    }

    /// <summary>
    /// Spreads the English camel-case words over as many segments as the Chinese key has '-' parts.
    /// For '职业显示-按键' with 'classDisplayKey': two parts and words class, Display, Key give chunk =
    /// ceil(3/2) = 2, producing 'ClassDisplay-Key'. A key without '-', like 头顶职业前缀, is just
    /// capitalised: 'OverheadClassPrefix'.
    /// </summary>
    private static string BuildBilingualKey(string zhKey, string enKey)
    {
        int zhParts = zhKey.Split('-').Length;
        List<string> enWords = SplitCamelWords(enKey);
        if (zhParts <= 1 || enWords.Count <= 1)
        {
            return Capitalize(enKey);
        }
        var parts = new List<string>(zhParts);
        int chunk = (int)Math.Ceiling(enWords.Count / (float)zhParts);
        // The loop stops when the words run out. With three Chinese parts and two words, chunk is
        // 1 and only two English segments appear.
        for (int idx = 0, seg = 0; seg < zhParts && idx < enWords.Count; seg++)
        {
            int count = Math.Min(chunk, enWords.Count - idx);
            parts.Add(Capitalize(string.Concat(enWords.GetRange(idx, count))));
            idx += count;
        }
        return string.Join("-", parts.ToArray());
    }

    /// <summary>
    /// Upper-cases only the first character and leaves the rest unchanged.
    /// </summary>
    private static string Capitalize(string s) => string.IsNullOrEmpty(s) ? s : char.ToUpperInvariant(s[0]) + s.Substring(1);

    /// <summary>
    /// A new word starts at a lower-or-digit to upper change, at the first digit after a non-digit,
    /// and at the last capital of an acronym followed by a lowercase letter. Examples:
    /// 'classDisplayMode' gives class, Display, Mode; 'HTMLParser' gives HTML, Parser; 'key2Mode'
    /// gives key, 2, Mode.
    /// </summary>
    private static List<string> SplitCamelWords(string s)
    {
        var words = new List<string>();
        if (string.IsNullOrEmpty(s)) return words;
        int wordStart = 0;
        for (int i = 1; i < s.Length; i++)
        {
            char cur = s[i];
            char prev = s[i - 1];
            bool boundary =
                char.IsUpper(cur) && (char.IsLower(prev) || char.IsDigit(prev)) ||
                char.IsDigit(cur) && !char.IsDigit(prev) ||
                (char.IsUpper(cur) && char.IsUpper(prev) && i + 1 < s.Length && char.IsLower(s[i + 1]));
            if (boundary)
            {
                words.Add(s.Substring(wordStart, i - wordStart));
                wordStart = i;
            }
        }
        // The final word is added after the loop because no boundary follows it; a one-word input
        // yields a single-element list.
        words.Add(s.Substring(wordStart));
        return words;
    }

    /// <summary>
    /// Uses the same lookup as Key; a missing or empty English description leaves the Chinese text
    /// alone.
    /// </summary>
    internal static string Desc(string zhSection, string zhKey, string zhDescription)
    {
        if (!Entries.TryGetValue(Index(zhSection, zhKey), out var entry) || string.IsNullOrEmpty(entry.Desc))
        {
            return zhDescription;
        }
        return entry.Desc + "\n" + zhDescription;
    }

    /// <summary>
    /// Entries is keyed by literal strings like '通用|职业显示-按键', so this format must match those keys
    /// exactly.
    /// </summary>
    private static string Index(string zhSection, string zhKey) => zhSection + "|" + zhKey;

    // ---------------------------------------------------------------
    // Content catalogue: bilingual = English on top, Chinese below.
    // Edit Sections / Entries to add a new "中文-English" translation:
    //   Sections["leftZh"] = "leftEn";
    //   Entries[Index("group", "zhKey")] = (enKey, enDescription);
    // ---------------------------------------------------------------
    private static readonly Dictionary<string, string> Sections = new Dictionary<string, string>
    {
        ["通用"] = "General",
    };

    /// <summary>
    /// En feeds Key and Desc feeds Desc; leaving either empty disables only that half.
    /// </summary>
    private static readonly Dictionary<string, (string En, string Desc)> Entries = new Dictionary<string, (string, string)>
    {
        ["通用|职业显示-按键"] =
            ("classDisplayKey", "Key that shows the current class assignment (broadcast by the host) on the client's own screen. Enter a Unity KeyCode name, e.g. Tab, F1, LeftAlt, BackQuote, Mouse2."),
        ["通用|职业显示-模式"] =
            ("classDisplayMode", "Display mode of the class panel (values 1 / 2 / 3): 1 = show while the key is held and hide immediately on release; 2 = show for 5 seconds after a single press, then auto-hide; 3 = each press toggles between show and hide. Default 1. Legacy text values are still accepted."),
        ["通用|头顶职业前缀"] =
            ("overheadClassPrefix", "Whether to rewrite the overhead player name as '[Class] Nickname', e.g. Alice -> [Explorer] Alice. '[Class]' is colored with that player's skin color; the nickname keeps its vanilla color. Class data comes from the host's broadcast; this switch only affects names seen on the local screen. Warning: this runs per frame and per player; if another overhead-name mod is installed (e.g. AlwaysDisplayPlayerName), both rewrite the text every frame and cause noticeable frame drops. Default false (off)."),
    };

}
