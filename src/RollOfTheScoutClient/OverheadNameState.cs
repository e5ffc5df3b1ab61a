/*
 * Component whose public fields hold the bookkeeping for rewriting one overhead name; it has no
 * logic of its own. ColorHex starts at FallbackColor, hex white, so a usable color exists before
 * ColorReady is set.
 */
using UnityEngine;

namespace RollOfTheScoutClient;

/// <summary>
/// 改写头顶玩家名称的状态：记录每条头顶名称的原始字符串、上次写入的职业名与颜色，并缓存玩家皮肤色。
/// </summary>
internal sealed class OverheadNameState : MonoBehaviour
{
    /// <summary>职业没注册 / 颜色取不到时的兜底色（与玩家无关）。</summary>
    public const string FallbackColor = "FFFFFF";

    public string OriginalName;     // 原版头顶名称（去掉已写入的前后缀）
    public string LastClassName;    // 上一次写入的职业名，用于判断是否需要重写
    public string LastColorHex;     // 上一次写入使用的职业色
    public string DesiredText;
    public int ColorViewId;
    public bool ColorReady;         // 玩家模型/皮肤已找到；未就绪时延后换色
    public float ColorRetryAt;      // 重试时间戳
    public string ColorHex = FallbackColor;
}  // class OverheadNameState
