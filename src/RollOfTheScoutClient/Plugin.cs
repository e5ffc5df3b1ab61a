using System.Reflection;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using Photon.Pun;
using UnityEngine;

namespace RollOfTheScoutClient
{
    // Client-side addon for the Roll of the Classes (Scout edition) mod: displays on the client the class distribution broadcast by the host,
    // class effect tips, and the class name shown above a player's head.
    [BepInPlugin(Guid, "RollOfTheScoutClient", "1.0.0")]
    public class Plugin : BaseUnityPlugin
    {
        public const string Guid = "com.zenredor.RollOfTheScoutClient";

        // If the main mod com.zenredor.RollOfTheScout is also installed, this addon disables itself during loading
        // to avoid running twice alongside the main mod's own class display.
        private const string MainModAssemblyName = "com.zenredor.RollOfTheScout";

        internal static ManualLogSource Log;
        private Harmony _harmony;
        internal static Harmony HarmonyInstance;

        // ======== Bilingual config keys / comments fixed for this mod ========
        // BepInEx only writes missing entries, never updates already-written ones. Once an older version has
        // already generated the config at its default location, the content of the new version would be
        // hidden behind the old keys / Chinese comments. Whenever the key / comment structure changes, bump
        // this version string: the previous configuration file will be backed up as <file>.old-<timestamp>
        // on the next startup, and a fresh configuration containing the new keys / bilingual comments will
        // be generated.
        private const string ConfigRevision = "2026-10-25-bilingual3";

        private static void ResetOutdatedConfig(BepInEx.Configuration.ConfigFile config)
        {
            try
            {
                var path = config?.ConfigFilePath;
                if (string.IsNullOrEmpty(path)) return;
                // The sidecar file records which key layout the current config was generated with.
                var revPath = path + ".rev";

                if (!System.IO.File.Exists(path))
                {
                    // A fresh install gets the current revision stamp, so the file BepInEx
                    // generates next is not treated as outdated on the following start.
                    System.IO.File.WriteAllText(revPath, ConfigRevision);
                    return;
                }

                var current = System.IO.File.Exists(revPath) ? System.IO.File.ReadAllText(revPath).Trim() : null;
                // A missing sidecar reads as null and never matches, so an existing config without
                // a stamp is backed up.
                if (string.Equals(current, ConfigRevision, System.StringComparison.Ordinal)) return;

                var backup = path + ".old-" + System.DateTime.Now.ToString("yyyyMMdd-HHmmss");
                // The config must be moved before ClientConfig.Initialize runs, so BepInEx writes
                // a new file with the current keys and comments.
                System.IO.File.Move(path, backup);
                System.IO.File.WriteAllText(revPath, ConfigRevision);
                Log.LogWarning("[RollOfTheScoutClient] 配置文件结构已更新，旧配置已备份为 "
                    + System.IO.Path.GetFileName(backup) + "，并将重新生成包含固定中英双语键名 / 注释的默认配置。");
            }
            catch (System.Exception e)
            {
                // Any IO failure leaves the old config in place; startup continues instead of
                // aborting the plugin.
                Log.LogWarning("[RollOfTheScoutClient] 检查旧配置文件失败（已忽略）：" + e.Message);
            }
        }

        private void Awake()
        {
            Log = Logger;

            // If the main mod is also installed, disable this addon to avoid running twice alongside it (function overlap + wasted performance).
            if (MainModInstalled())
            {
                Log.LogInfo("[RollOfTheScoutClient] 检测到本机已安装主模组 com.zenredor.RollOfTheScout，本附属模组不启用（职业显示由主模组负责，避免重复冲突与性能浪费）。");
                // Returning early skips config, the receiver component, the patch and the compat
                // setup, so nothing of this addon runs.
                return;
            }

            // Has to run before Initialize, which binds entries and creates the file.
            ResetOutdatedConfig(Config);
            ClientConfig.Initialize(Config);

            // Run the receiver component
            gameObject.AddComponent<ClassDisplayReceiver>();

            // Patch: control whether the class name is shown above players' heads
            _harmony = new Harmony(Guid);
            HarmonyInstance = _harmony;
            // Lookup tolerates vanilla signature changes (e.g. when new parameters are added)
            var updNm = ResolveMethod(typeof(UIPlayerNames), "UpdateName", typeof(int));
            if (updNm == null)
            {
                Log.LogWarning("[RollOfTheScoutClient] 未找到 UIPlayerNames.UpdateName，头顶职业前缀将不可用（其余显示不受影响）。");
            }
            else
            {
                try
                {
                    // A failed patch only disables the overhead prefix; the receiver and other
                    // displays keep working.
                    _harmony.Patch(updNm, postfix: new HarmonyMethod(AccessTools.Method(typeof(DisplayNamePatch), nameof(DisplayNamePatch.Postfix))));
                    Log.LogInfo("[RollOfTheScoutClient] 补丁成功：UIPlayerNames.UpdateName (头顶职业前缀)");
                }
                catch (System.Exception e)
                {
                    Log.LogError("[RollOfTheScoutClient] 补丁失败：UIPlayerNames.UpdateName → " + e.Message);
                }
            }
            Log.LogInfo("[RollOfTheScoutClient] 已加载。用于显示主机广播过来的职业分配情况、职业效果提示，以及头顶职业前缀。");

            // Hand the class-name lookup and a warning logger to the shared overhead-name compatibility layer.
            PeakOverheadCompat.ThirdPartyOverheadNameCompat.Initialize(
                actor => ClientConfig.NamePrefix.Value && ClassDisplayReceiver.Instance != null
                    ? ClassDisplayReceiver.Instance.ClassNameOrEmptyOfActor(actor)
                    : string.Empty,
                msg => Log.LogWarning(msg));
        }

        private void OnDestroy()
        {
            if (_harmony != null)
            {
                // UnpatchSelf removes only patches registered under this Guid.
                _harmony.UnpatchSelf();
                _harmony = null;
            }
        }

        /// <summary>
        /// Determine whether the main mod com.zenredor.RollOfTheScout is installed.
        /// Determined first by whether a dll with that name exists under the BepInEx plugins folder, then
        /// falling back to whether the main mod's assembly has already been loaded.
        /// </summary>
        private static bool MainModInstalled()
        {
            try
            {
                var pluginPath = BepInEx.Paths.PluginPath;
                if (!string.IsNullOrEmpty(pluginPath) && System.IO.Directory.Exists(pluginPath))
                {
                    // Searching all subfolders catches the main mod even when it sits in its own
                    // plugin folder.
                    var hits = System.IO.Directory.GetFiles(pluginPath, MainModAssemblyName + ".dll", System.IO.SearchOption.AllDirectories);
                    if (hits.Length > 0) return true;
                }
            }
            catch { }
            try
            {
                foreach (var asm in System.AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (asm.GetName().Name == MainModAssemblyName) return true;
                }
            }
            catch { }
            return false;
        }

        // Lookup that tolerates signature changes: find the first overload of the given name whose first parameter type
        // matches firstParam. Falls back to the first overload with the same name when no exact match is found.
        private static MethodInfo ResolveMethod(System.Type type, string name, System.Type firstParam)
        {
            MethodInfo fallback = null;
            foreach (var m in type.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static))
            {
                if (m.Name != name) continue;
                // A null firstParam takes the first method with that name regardless of
                // parameters.
                if (firstParam == null) return m;
                var ps = m.GetParameters();
                if (ps.Length >= 1 && ps[0].ParameterType == firstParam) return m;
                if (fallback == null) fallback = m;
            }
            return fallback;
        }

    }
}
