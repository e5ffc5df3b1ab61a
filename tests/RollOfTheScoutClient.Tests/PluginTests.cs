/*
 * Checks loading and unloading of the plug-in the way the mod loader does it. It covers the config
 * file the plug-in writes, the name patch, and the receiver with its Photon callback registration.
 * It also covers backing up an outdated config and standing down when the main mod is in the game
 * folder.
 */
using System.IO;
using Example;
using HarmonyLib;
using Photon.Pun;
using UnityEngine;
using Xunit;

namespace RollOfTheScoutClient.Tests
{
    public class PluginTests : Session
    {
        [Fact]
        public void LoadsAsTheLoaderLoadsIt()
        {
            Game.LoadPlugin();

            string config = File.ReadAllText(ConfigPath);
            // Section and key names are written in their bilingual form.
            Assert.Contains("[General通用]", config);
            Assert.Contains("ClassDisplay-Key职业显示-按键 = Tab", config);
            // A companion .rev file is written next to the config.
            Assert.True(File.Exists(ConfigPath + ".rev"));
            Assert.NotNull(ClassDisplayReceiver.Instance);
            Assert.Contains("补丁成功：UIPlayerNames.UpdateName", Log.ToString());
            Assert.Contains(ClassDisplayReceiver.Instance, PhotonNetwork.CallbackTargets);
        }

        [Fact]
        public void StandsDownWhenTheMainModIsInstalled()
        {
            Directory.CreateDirectory(Path.Combine(Folder, "RollOfTheScout"));
            // An empty file with the main mod's name is enough to make the plug-in stand down.
            File.WriteAllText(Path.Combine(Folder, "RollOfTheScout", "com.zenredor.RollOfTheScout.dll"), "");

            Game.LoadPlugin();

            Assert.Contains("本附属模组不启用", Log.ToString());
            // Standing down leaves no config file, no receiver and no registered callbacks.
            Assert.False(File.Exists(ConfigPath));
            Assert.Null(ClassDisplayReceiver.Instance);
            Assert.Empty(PhotonNetwork.CallbackTargets);
        }

        [Fact]
        public void AnOutdatedConfigIsMovedAsideAndTheCurrentOneKeepsTheUsersValues()
        {
            // A config with the older Chinese-only section and key names counts as outdated.
            File.WriteAllText(ConfigPath, "[通用]\n职业显示-按键 = F1\n");

            // The first instance is destroyed so the second load starts without it.
            Object.Destroy(Game.LoadPlugin());
            string[] backups = Directory.GetFiles(Path.GetDirectoryName(ConfigPath), "*.cfg.old-*");
            Assert.Single(backups);
            Assert.Equal("[通用]\n职业显示-按键 = F1\n", File.ReadAllText(backups[0]));
            // The old F1 is not carried over; the rewritten file starts from the default Tab.
            Assert.Contains("ClassDisplay-Key职业显示-按键 = Tab", File.ReadAllText(ConfigPath));

            File.WriteAllText(ConfigPath, File.ReadAllText(ConfigPath).Replace("= Tab", "= F1"));
            Game.LoadPlugin();
            Assert.Equal("F1", ClientConfig.ClassListKey.Value);
            // A config already in the current form is read as it is, and no second backup is made.
            Assert.Single(Directory.GetFiles(Path.GetDirectoryName(ConfigPath), "*.cfg.old-*"));
        }

        [Fact]
        public void UnloadUnpatchesTheNamesAndLeavesTheCallbacks()
        {
            UIPlayerNames names = Start();
            ClientConfig.NamePrefix.Value = true;
            Game.Deliver(1, (byte)1, "3=10");
            Game.Deliver(1, (byte)2, "notice");
            Game.RunFrames(0.1f);
            Assert.StartsWith("<color=", names.playerNameText[2].text.text);

            // Destroying the manager object unloads the plug-in.
            Object.Destroy(Manager);
            Game.RunFrames(0.1f);

            // Unloading puts back the plain name, removes the postfix, unregisters the callbacks
            // and clears the notices.
            Assert.Equal("Bob", names.playerNameText[2].text.text);
            Assert.Empty(Harmony.GetPatchInfo(typeof(UIPlayerNames).GetMethod("UpdateName")).Postfixes);
            Assert.Empty(PhotonNetwork.CallbackTargets);
            Assert.Null(Game.Block("Toast"));
        }
    }
}
