/*
 * Adds a colored 【class】 prefix to the player name labels drawn by two other plugins,
 * BetterPlayerDistance and SenseOfDirection. It finds their types through reflection and patches
 * them with Harmony. Initialize must run first, supplying an actor-number-to-class-name lookup and
 * a logger. Tick then retries each plugin's patching at most once per second until that plugin is
 * found absent, patched, or failed. The patches share helpers that cache characters per actor and
 * colors per Photon view ID. They build the prefix and strip any earlier one, so names are
 * rewritten without prefixes stacking.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using BepInEx;
using HarmonyLib;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace PeakOverheadCompat
{
    public static class ThirdPartyOverheadNameCompat
    {
        private const string BpdDll = "BetterPlayerDistance.dll";
        private const string SodDll = "SenseOfDirection.dll";

        /// <summary>
        /// Lookup supplied by Initialize; while it is null, Active is false and every patch leaves
        /// names untouched.
        /// </summary>
        private static Func<int, string> _classNameByActor;
        private static Action<string> _warn;
        private static bool _initialized;
        /// <summary>
        /// Game-time gate so Tick does its file and reflection work at most once per second.
        /// </summary>
        private static float _nextTry;
        /// <summary>
        /// A flag becomes true once its plugin is absent, patched, or threw while patching; a false
        /// result from Apply keeps it retrying.
        /// </summary>
        private static bool _bpdDone, _sodDone;
        /// <summary>
        /// _loggedApplied makes the success message appear once, and only when both plugins were
        /// actually patched.
        /// </summary>
        private static bool _bpdApplied, _sodApplied, _loggedApplied;

        // BetterPlayerDistance 反射缓存（PlayerLabel 实例字段）
        private static FieldInfo _bpdCharacterField;
        private static FieldInfo _bpdDisplayNameField;
        private static FieldInfo _bpdLastContentField;

        // SenseOfDirection 反射缓存
        private static FieldInfo _sodEntriesField;
        private static FieldInfo _sodEntryLabelField;
        private static PropertyInfo _sodInstanceProp;
        private static FieldInfo _sodInstanceField;

        /// <param name="classNameByActor">ExitGames actor -> 现役日记职业名（无则 null）。</param>
        /// <param name="warn">日志输出。</param>
        public static void Initialize(Func<int, string> classNameByActor, Action<string> warn)
        {
            // Tick returns early until this has set _initialized, so nothing is patched before the
            // lookup exists.
            _classNameByActor = classNameByActor;
            _warn = warn;
            _initialized = true;
        }

        /// <summary>每帧调用；两个兼容补丁都挂好后本方法不再做任何反射</summary>
        public static void Tick(Harmony harmony)
        {
            if (!_initialized || harmony == null) return;
            if (_bpdDone && _sodDone) return;
            if (Time.time < _nextTry) return;
            _nextTry = Time.time + 1f;

            // If the DLL file is not under the plugin folder, the plugin is marked done without
            // any reflection; otherwise ApplyBpd's result decides, and false leaves it for the
            // next tick.
            if (!_bpdDone) _bpdDone = !Installed(BpdDll) || ApplyBpd(harmony);
            if (!_sodDone) _sodDone = !Installed(SodDll) || ApplySod(harmony);

            // If either plugin is absent or failed, its Applied flag stays false and this message
            // is never logged.
            if (_bpdApplied && _sodApplied && !_loggedApplied)
            {
                _loggedApplied = true;
                Warn("[兼容] 已挂载第三方头顶id显示模组兼容补丁（BetterPlayerDistance / Sense of Direction）。");
            }
        }

        /// <summary>
        /// Searches the BepInEx plugin folder recursively for the file name; a missing folder or
        /// any IO exception counts as not installed.
        /// </summary>
        private static bool Installed(string dllFileName)
        {
            try
            {
                string pluginPath = Paths.PluginPath;
                if (string.IsNullOrEmpty(pluginPath) || !System.IO.Directory.Exists(pluginPath))
                    return false;
                return System.IO.Directory.GetFiles(pluginPath, dllFileName, System.IO.SearchOption.AllDirectories).Length > 0;
            }
            catch { return false; }
        }

        private static void Warn(string msg)
        {
            // Exceptions from the supplied logger are swallowed so logging cannot break patching
            // or the patches.
            try { _warn?.Invoke(msg); } catch { }
        }

        /// <summary>
        /// Matches on the simple type name only and returns the first hit; if GetTypes throws, the
        /// result is null.
        /// </summary>
        private static Type FindType(string assemblyName, string simpleName)
        {
            try
            {
                Assembly asm = FindAssembly(assemblyName);
                if (asm != null)
                    foreach (Type t in asm.GetTypes())
                        if (t != null && t.Name == simpleName) return t;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Only assemblies already loaded into the domain are seen, so a plugin that loads later
        /// makes Apply return false until a later tick.
        /// </summary>
        private static Assembly FindAssembly(string simpleName)
        {
            try
            {
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                    if (a != null && a.GetName().Name == simpleName) return a;
            }
            catch { }
            return null;
        }

        private static bool ApplyBpd(Harmony harmony)
        {
            try
            {
                Type tracking = FindType("BetterPlayerDistance", "Tracking");
                Type playerLabel = FindType("BetterPlayerDistance", "PlayerLabel");
                // Types not yet available: report not done so Tick tries again in a second.
                if (tracking == null || playerLabel == null) return false;

                MethodInfo extractMethod = tracking.GetMethod("ExtractDisplayName",
                    BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic);
                MethodInfo updateState = playerLabel.GetMethod("UpdateState",
                    BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                // These fields are cached for BpdLabelPatch, which reads and writes them on each
                // label instance.
                _bpdCharacterField = playerLabel.GetField("_character", BindingFlags.Instance | BindingFlags.NonPublic);
                _bpdDisplayNameField = playerLabel.GetField("_displayName", BindingFlags.Instance | BindingFlags.NonPublic);
                _bpdLastContentField = playerLabel.GetField("_lastContent", BindingFlags.Instance | BindingFlags.NonPublic);

                // All five members are required; if any is missing, the method returns false and
                // is retried every second.
                if (extractMethod == null || updateState == null || _bpdCharacterField == null
                    || _bpdDisplayNameField == null || _bpdLastContentField == null) return false;

                // ExtractDisplayName's returned name gets the prefix, and each PlayerLabel's
                // stored display name is rewritten after UpdateState.
                harmony.Patch(extractMethod,
                    postfix: new HarmonyMethod(typeof(BpdExtractNamePatch).GetMethod(nameof(BpdExtractNamePatch.Postfix))));
                harmony.Patch(updateState,
                    postfix: new HarmonyMethod(typeof(BpdLabelPatch).GetMethod(nameof(BpdLabelPatch.Postfix))));
                _bpdApplied = true;
                return true;
            }
            catch (Exception e)
            {
                Warn("[兼容] BetterPlayerDistance 补丁失败：" + e.Message);
                // Returning true on an exception stops further attempts, while _bpdApplied stays
                // false.
                return true;
            }
        }

        private static bool ApplySod(Harmony harmony)
        {
            try
            {
                Type controller = FindType("SenseOfDirection", "PlayerLabelController");
                Type playerLabel = FindType("SenseOfDirection", "PlayerLabel");
                if (controller == null || playerLabel == null) return false;

                _sodEntriesField = controller.GetField("_entries", BindingFlags.Instance | BindingFlags.NonPublic);
                // The singleton is read through an "Instance" property when one exists; the
                // "_instance" field is looked up only as the alternative.
                _sodInstanceProp = controller.GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);
                _sodInstanceField = _sodInstanceProp == null
                    ? controller.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                    : null;
                // Entry is a non-public nested type of the controller; its Label field links a
                // dictionary entry to a PlayerLabel.
                Type entryType = controller.GetNestedType("Entry", BindingFlags.NonPublic);
                _sodEntryLabelField = entryType?.GetField("Label", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

                MethodInfo refresh = null;
                // Takes the first Refresh overload whose first parameter is a string, because the
                // prefix rewrites that string argument by reference.
                foreach (MethodInfo m in playerLabel.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                {
                    if (m.Name != "Refresh") continue;
                    var ps = m.GetParameters();
                    if (ps.Length >= 1 && ps[0].ParameterType == typeof(string)) { refresh = m; break; }
                }

                // Missing members mean false and a retry; there is no partial patch.
                if (refresh == null || _sodEntriesField == null || (_sodInstanceProp == null && _sodInstanceField == null) || _sodEntryLabelField == null) return false;

                harmony.Patch(refresh, prefix: new HarmonyMethod(typeof(SodRefreshPatch).GetMethod(nameof(SodRefreshPatch.Prefix))));
                _sodApplied = true;
                return true;
            }
            catch (Exception e)
            {
                Warn("[兼容] Sense of Direction 补丁失败：" + e.Message);
                // As with BetterPlayerDistance, a thrown exception ends retries without setting
                // _sodApplied.
                return true;
            }
        }

        // ===== 共用逻辑 =====

        internal static bool Active { get { return _initialized && _classNameByActor != null; } }

        /// <summary>
        /// Exceptions from the supplied lookup become null, which callers treat the same as having
        /// no class.
        /// </summary>
        internal static string ClassNameOf(int actor)
        {
            if (_classNameByActor == null) return null;
            try { return _classNameByActor(actor); } catch { return null; }
        }

        /// <summary>
        /// _colorByViewId holds the last color read per Photon view ID, and _colorRereadAt is when
        /// that entry expires. _colorRetryAt holds per-actor backoff after a failed read.
        /// </summary>
        private static readonly Dictionary<int, string> _colorByViewId = new Dictionary<int, string>();
        private static readonly Dictionary<int, Character> _characterByActor = new Dictionary<int, Character>();
        private static readonly Dictionary<int, float> _colorRetryAt = new Dictionary<int, float>();
        private static readonly Dictionary<int, float> _colorRereadAt = new Dictionary<int, float>();
        private const string ColorFallback = "FFFFFF";
        private const float ColorRetrySeconds = 0.5f;

        /// <summary>
        /// Returns the cached character while it is non-null; otherwise scans
        /// Character.AllCharacters for the one whose Photon owner has this actor number. A miss
        /// returns null and caches nothing.
        /// </summary>
        internal static Character CharacterOf(int actor)
        {
            Character cached;
            if (_characterByActor.TryGetValue(actor, out cached) && cached != null)
                return cached;

            List<Character> all = Character.AllCharacters;
            if (all != null)
            {
                for (int i = 0; i < all.Count; i++)
                {
                    Character c = all[i];
                    if (c == null || c.photonView == null || c.photonView.Owner == null) continue;
                    if (c.photonView.Owner.ActorNumber == actor)
                    {
                        _characterByActor[actor] = c;
                        return c;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Example: a read succeeding at Time.time 10.0 is served from cache until 10.5 and re-read
        /// after that. A failed read at 10.0 makes calls until 10.5 return FFFFFF without trying
        /// again.
        /// </summary>
        internal static string ColorHexOf(int actor)
        {
            Character ch = CharacterOf(actor);
            int viewId = (ch != null && ch.photonView != null) ? ch.photonView.ViewID : 0;
            // A view ID of 0 means no character or view was found, so the color cache is skipped.
            if (viewId != 0)
            {
                string cached;
                float rereadAt;
                // 缓存色只用到下次重读（0.5 s），玩家改色或新房间复用 view ID 时随之刷新
                if (_colorByViewId.TryGetValue(viewId, out cached) && _colorRereadAt.TryGetValue(viewId, out rereadAt) && Time.time < rereadAt) return cached;
            }

            float retryAt;
            if (_colorRetryAt.TryGetValue(actor, out retryAt) && Time.time < retryAt)
                return ColorFallback;

            string hex;
            if (TryReadColorOf(ch, out hex))
            {
                // Without a view ID the color is returned but not cached, so it is read again on
                // the next call.
                if (viewId != 0)
                {
                    _colorByViewId[viewId] = hex;
                    _colorRereadAt[viewId] = Time.time + ColorRetrySeconds;
                }
                return hex;
            }

            _colorRetryAt[actor] = Time.time + ColorRetrySeconds;
            return ColorFallback;
        }

        private static bool TryReadColorOf(Character ch, out string hex)
        {
            hex = ColorFallback;
            try
            {
                if (ch == null || ch.refs == null || ch.refs.customization == null)
                    return false;
                // ToHtmlStringRGB yields six hex digits with no '#' and no alpha, which is why
                // BuildPrefix adds "#".
                hex = ColorUtility.ToHtmlStringRGB(ch.refs.customization.PlayerColor);
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// 【职业】 前缀；未开现役日记 / 未知角色时返回 null。
        /// </summary>
        internal static string BuildPrefix(int actor)
        {
            // Example: class "X" with a red player color gives "<color=#FF0000>【X】</color>".
            if (!Active) return null;
            string name = ClassNameOf(actor);
            if (string.IsNullOrEmpty(name)) return null;
            return "<color=#" + ColorHexOf(actor) + ">【" + name + "】</color>";
        }

        /// <summary>
        /// 去掉开头的「&lt;color=#…&gt;【职业】&lt;/color&gt;」前缀；文本不是这种前缀形态时原样返回。
        /// </summary>
        internal static string Strip(string text)
        {
            // Removes text only when it starts with "<color=#", contains "</color>", and has its
            // first '】' before that tag. Everything up to and including the first "</color>" is
            // then dropped, e.g. "<color=#FF0000>【X】</color>Bob" becomes "Bob".
            if (string.IsNullOrEmpty(text)) return text;
            if (!text.StartsWith("<color=#", StringComparison.Ordinal)) return text;
            int closeTag = text.IndexOf("</color>", StringComparison.Ordinal);
            if (closeTag < 0) return text;
            int bracket = text.IndexOf('】');
            if (bracket < 0 || bracket > closeTag) return text;
            return text.Substring(closeTag + "</color>".Length);
        }

        internal static string Rebuild(string text, int actor)
        {
            // Stripping first makes the call repeatable: an already prefixed name gets its prefix
            // replaced, not doubled, and loses it when no class is known.
            string body = Strip(text);
            string prefix = BuildPrefix(actor);
            return prefix == null ? body : prefix + body;
        }

        internal static bool TryActorFromObjName(string objName, out int actor)
        {
            actor = 0;
            // The number is taken after the last ':' and only if that colon follows the first '['.
            // Example: "Character [Bob : 3]" gives " 3]", trimmed to "3", giving 3.
            if (string.IsNullOrEmpty(objName)) return false;
            int ob = objName.IndexOf('[');
            int colon = objName.LastIndexOf(':');
            if (ob == -1 || colon == -1 || colon <= ob) return false;
            return int.TryParse(objName.Substring(colon + 1).Trim().TrimEnd(']').Trim(), out actor);
        }

        // ===== Better Player Distance =====

        internal static class BpdExtractNamePatch
        {
            /// <summary>
            /// Harmony binds objName and __result by name to the patched method's argument and
            /// return value. The result changes only when a class is known; otherwise it is left as
            /// returned, including any prefix.
            /// </summary>
            public static void Postfix(string objName, ref string __result)
            {
                try
                {
                    if (!Active || string.IsNullOrEmpty(__result)) return;
                    int actor;
                    if (!TryActorFromObjName(objName, out actor)) return;
                    if (string.IsNullOrEmpty(ClassNameOf(actor))) return;
                    __result = Rebuild(__result, actor);
                }
                catch { }
            }
        }

        internal static class BpdLabelPatch
        {
            // ConditionalWeakTable：标签卸载时条目随实例回收（勿用 object->object Dictionary）
            private sealed class LabelState { public string Original; public string Desired; }
            /// <summary>
            /// Original is the prefix-free name captured the first time a label is seen; Desired is
            /// the last value written, used to skip redundant writes.
            /// </summary>
            private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<object, LabelState> States
                = new System.Runtime.CompilerServices.ConditionalWeakTable<object, LabelState>();

            /// <summary>
            /// Runs after every UpdateState of a label and works only through the reflected fields
            /// cached by ApplyBpd.
            /// </summary>
            public static void Postfix(object __instance)
            {
                try
                {
                    if (__instance == null) return;
                    if (_bpdDisplayNameField == null || _bpdCharacterField == null || _bpdLastContentField == null) return;

                    Character ch = _bpdCharacterField.GetValue(__instance) as Character;
                    if (ch == null || ch.photonView == null || ch.photonView.Owner == null) return;
                    int actor = ch.photonView.Owner.ActorNumber;

                    // The first sighting of a label creates an empty state, so Original is still
                    // null below.
                    LabelState st = States.GetOrCreateValue(__instance);

                    // 记录纯名字基准：第一次取当前浮空文字并剥掉可能残留的前缀；
                    if (st.Original == null)
                        st.Original = Strip(_bpdDisplayNameField.GetValue(__instance) as string);

                    // A null or empty name passes through unchanged; otherwise the prefix is
                    // rebuilt on each call, so color or class changes show up.
                    string desired = string.IsNullOrEmpty(st.Original) ? st.Original : Rebuild(st.Original, actor);
                    // When the value is unchanged, nothing is written, so _lastContent keeps its
                    // value and the label is not forced to refresh.
                    if (st.Desired == desired) return;
                    st.Desired = desired;

                    _bpdDisplayNameField.SetValue(__instance, desired);
                    // 只有本次真写了文字时才清空 _lastContent，让标签按新文字重新刷新
                    _bpdLastContentField.SetValue(__instance, null);
                }
                catch { }
            }
        }

        // ===== Sense of Direction =====

        internal static class SodRefreshPatch
        {
            /// <summary>
            /// 在 Refresh 写入之前，给即将显示的 name 加上职业前缀。
            /// </summary>
            public static void Prefix(object __instance, ref string name)
            {
                // Finds which character owns this label by scanning the controller singleton's
                // _entries dictionary. Entry values are compared by reference, and the dictionary
                // key is the character.
                try
                {
                    if (__instance == null || string.IsNullOrEmpty(name)) return;
                    if (!Active) return;
                    if (_sodEntriesField == null || _sodEntryLabelField == null) return;
                    if (_sodInstanceProp == null && _sodInstanceField == null) return;

                    // The singleton comes from whichever accessor ApplySod found, the property or
                    // the static field.
                    object instance = _sodInstanceProp != null ? _sodInstanceProp.GetValue(null) : _sodInstanceField.GetValue(null);
                    if (instance == null) return;

                    IDictionary entries = _sodEntriesField.GetValue(instance) as IDictionary;
                    if (entries == null) return;

                    foreach (DictionaryEntry de in entries)
                    {
                        // Reference comparison: only the entry whose Label is this exact label
                        // instance matches.
                        if (_sodEntryLabelField.GetValue(de.Value) != __instance) continue;

                        Character ch = de.Key as Character;
                        // A matching label without a usable character or owner leaves the name
                        // unchanged and stops the search.
                        if ((object)ch == null) return;
                        if (ch.photonView == null || ch.photonView.Owner == null) return;
                        // Rebuild strips any earlier prefix, so a name passed in already prefixed
                        // is not prefixed twice.
                        name = Rebuild(name, ch.photonView.Owner.ActorNumber);
                        return;
                    }
                }
                catch { }
            }
        }
    }
}
