/*
 * Binds the client's three BepInEx settings (panel key, panel mode and overhead class-prefix
 * switch) and turns their raw text into values the rest of the client reads. Until Initialize runs
 * each property is null, and the readers fall back to Tab and mode 2. ParseKey and
 * ClassListModeKind cache their result alongside the raw string they parsed, so repeated calls
 * only reparse after the setting changes.
 */
using BepInEx.Configuration;
using UnityEngine;

namespace RollOfTheScoutClient;

public static class ClientConfig
{
    // 客机配置
    public static ConfigEntry<string> ClassListKey { get; private set; } = null!;
    public static ConfigEntry<string> ClassListMode { get; private set; } = null!;
    public static ConfigEntry<bool> NamePrefix { get; private set; } = null!;

    public static void Initialize(ConfigFile config)
    {
        // 先做语言探测；各条目经 BindL 以双语区名/键名/说明绑定。
        ConfigLocalization.DetectLanguage();

        ClassListKey = BindL(config,
            "通用", "职业显示-按键", "Tab",
            "按哪个键在【客机自己的屏幕】上显示「当前职业分配情况」（由主机广播而来）。\n" +
            "填写 Unity 的 KeyCode 名，例如 Tab、F1、LeftAlt、BackQuote、Mouse2。");
        ClassListMode = BindL(config,
            "通用", "职业显示-模式", "1",
            "职业分配面板的显示方式（1 / 2 / 3）：\n" +
            "1 = 按住该键时显示，松开立即隐藏；\n" +
            "2 = 按一下显示 5 秒后自动隐藏；\n" +
            "3 = 每按一次在「显示 / 隐藏」之间切换。\n" +
            "默认 1。旧版文字值仍兼容。");
        NamePrefix = BindL(config,
            "通用", "头顶职业前缀", false,
            "是否把「头顶玩家名称」改写成「【职业】昵称」，例如「张三」→「【先驱】张三」。\n" +
            "「【职业】」用该玩家进入游戏时的皮肤色着色；「昵称」维持原版颜色不变。\n" +
            "职业数据由主机广播而来；本开关只影响【本机屏幕】上看到的名字。\n" +
            "⚠ **默认关闭**：该功能每帧、每个玩家都会执行；若同时装有其它的头顶名称模组\n" +
            "（例如 AlwaysDisplayPlayerName），双方会每帧互相改写文本，导致明显掉帧。\n" +
            "默认 false（关闭）。");
        // Saving right after binding writes any newly bound entries, with their defaults and
        // descriptions, to the config file.
        config.Save();
    }

    /// <summary>
    /// The Chinese section and key serve as lookup keys into ConfigLocalization, and the stored
    /// names become bilingual, e.g. 'General通用' and 'ClassDisplay-Key职业显示-按键'.
    /// </summary>
    private static ConfigEntry<T> BindL<T>(ConfigFile config, string zhSection, string zhKey, T defaultValue, string zhDescription) =>
        config.Bind(
            ConfigLocalization.Section(zhSection),
            ConfigLocalization.Key(zhSection, zhKey),
            defaultValue,
            ConfigLocalization.Desc(zhSection, zhKey, zhDescription));

    private static KeyCode _cachedKey = KeyCode.Tab;
    private static string? _cachedKeyRaw;

    public static KeyCode ParseKey()
    {
        string? raw = ClassListKey?.Value;
        // Before Initialize, raw is null and matches the initial null cache, so Tab is returned
        // without parsing.
        if (string.Equals(raw, _cachedKeyRaw)) return _cachedKey;
        _cachedKeyRaw = raw;
        // Parsing is case-insensitive after trimming, so ' f1 ' gives F1. A failed parse is cached
        // too, so the Tab fallback stays until the text changes.
        _cachedKey = (!string.IsNullOrEmpty(raw) && System.Enum.TryParse<KeyCode>(raw.Trim(), true, out var k))
            ? k
            : KeyCode.Tab;   // 解析失败时回落到 Tab（与文档默认一致）
        return _cachedKey;
    }

    /// <summary>1 = 按住；2 = 按一下显示 5 秒；3 = 切换。</summary>
    public static int ClassListModeKind()
    {
        string? raw = ClassListMode?.Value;
        string text = raw ?? string.Empty;
        if (string.Equals(text, _cachedModeRaw)) return _cachedModeKind;
        _cachedModeRaw = text;
        string lower = text.ToLowerInvariant();
        // Checks run in order: '1', 按住 or hold gives 1; then '3', 切换 or toggle gives 3; everything
        // else, including '2', empty or unrecognised text, gives 2. Text matching both groups
        // resolves to 1.
        _cachedModeKind = text.Trim() == "1" || text.Contains("按住") || lower.Contains("hold")
            ? 1
            : text.Trim() == "3" || text.Contains("切换") || lower.Contains("toggle")
                ? 3
                : 2;
        return _cachedModeKind;
    }

    private static string? _cachedModeRaw;
    private static int _cachedModeKind;
}
