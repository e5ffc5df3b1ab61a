/*
 * Harmony postfix on UIPlayerNames that hands each name refresh to ClassDisplayReceiver. Harmony
 * binds __instance and index by name, so both parameter names must be kept.
 */
using HarmonyLib;
using UnityEngine;

namespace RollOfTheScoutClient;

/// <summary>
/// 头顶玩家名称替换的 Postfix：把每次刷新交给 <c>ClassDisplayReceiver</c> 处理，
/// 接收器不存在时直接跳过，异常只记录日志。
/// </summary>
public static class DisplayNamePatch
{
    public static void Postfix(UIPlayerNames __instance, int index)
    {
        var receiver = ClassDisplayReceiver.Instance;
        if (receiver == null) return;
        try
        {
            receiver.OnOverheadNameTick(__instance, index);
        }
        catch (System.Exception e)
        {
            Plugin.Log.LogError("[RollOfTheScoutClient] 头顶职业前缀·异常：" + e.Message);
        }
    }
}
