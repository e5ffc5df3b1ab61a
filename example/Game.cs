using System;
using System.IO;
using System.Linq;
using BepInEx;
using ExitGames.Client.Photon;
using PeakNativeUi;
using Photon.Pun;
using Photon.Realtime;
using RollOfTheScoutClient;
using TMPro;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// What the loader and the game do around the plug-in, for the start command and the tests: the
    /// game folder, the plug-in on a new GameObject, the room with its characters and nameplates, the
    /// host's frames, frames of game time, and what is on the screen.
    /// </summary>
    public static class Game
    {
        /// <summary>The header that the host's mod puts on each of its frames.</summary>
        public const string HostModId = "com.zenredor.RollOfTheScout";
        public const byte EventCode = 197;

        private static readonly Color[] PlayerColors = { new Color(1f, 0.8f, 0f), new Color(1f, 0f, 0f), new Color(0.2f, 0.6f, 1f) };

        /// <summary>The loader: the plugin folder, and the config folder below it.</summary>
        public static void SetFolders(string pluginFolder)
        {
            Paths.PluginPath = pluginFolder;
            Paths.ConfigPath = Path.Combine(pluginFolder, "config");
            Directory.CreateDirectory(Paths.ConfigPath);
        }

        /// <summary>The loader: the plug-in on a new GameObject.</summary>
        public static GameObject LoadPlugin()
        {
            var manager = new GameObject("BepInEx_Manager");
            manager.AddComponent<Plugin>();
            return manager;
        }

        /// <summary>The game: its font asset, covering Latin and CJK, with a thin-looking name.</summary>
        public static TMP_FontAsset LoadFont() =>
            new TMP_FontAsset("NotoSansCJK-Regular SDF", Enumerable.Range(' ', 95).Concat(Enumerable.Range(0x3000, 0x7000)).Select(c => (char)c));

        /// <summary>
        /// The game: Host (actor 1, master), Alice (2) and Bob (3) in the room, a character and a
        /// nameplate for each, in the gameplay scene; localActor is this client's player.
        /// </summary>
        public static UIPlayerNames JoinRoom(int localActor)
        {
            var room = new Room { MasterClientId = 1 };
            foreach (Player player in new[] { new Player(1, "Host"), new Player(2, "Alice"), new Player(3, "Bob") })
            {
                room.Players[player.ActorNumber] = player;
            }
            PhotonNetwork.CurrentRoom = room;
            PhotonNetwork.LocalPlayer = room.GetPlayer(localActor);
            var names = new GameObject("UIPlayerNames").AddComponent<UIPlayerNames>();
            names.playerNameText = room.Players.Values.Select(AddCharacter).ToArray();
            GameHandler.IsInGameplayScene = true;
            return names;
        }

        private static PlayerName AddCharacter(Player player)
        {
            var body = new GameObject("Character [" + player.NickName + " : " + player.ActorNumber + "]");
            PhotonView view = body.AddComponent<PhotonView>();
            view.ViewID = player.ActorNumber * 1000 + 1;
            view.Owner = player;
            Character character = body.AddComponent<Character>();
            character.refs.customization.PlayerColor = PlayerColors[player.ActorNumber - 1];
            CharacterInteractible interactible = body.AddComponent<CharacterInteractible>();
            interactible.character = character;
            var plate = new GameObject("PlayerName " + player.NickName);
            PlayerName name = plate.AddComponent<PlayerName>();
            name.text = plate.AddComponent<TextMeshProUGUI>();
            name.characterInteractable = interactible;
            return name;
        }

        /// <summary>The two third-party name mods: their dlls in the plugin folder, a label of each for every character.</summary>
        public static void InstallNameMods()
        {
            foreach (string dll in new[] { "BetterPlayerDistance.dll", "SenseOfDirection.dll" })
            {
                string installed = Path.Combine(Paths.PluginPath, dll);
                if (!File.Exists(installed))
                {
                    File.Copy(Path.Combine(AppContext.BaseDirectory, dll), installed);
                }
            }
            new GameObject("SenseOfDirection").AddComponent<SenseOfDirection.PlayerLabelController>();
            foreach (Character character in Character.AllCharacters)
            {
                character.gameObject.AddComponent<BetterPlayerDistance.PlayerLabel>();
            }
        }

        /// <summary>The network: one frame of the host's mod, [ModId, kind, payload], from sender.</summary>
        public static void Deliver(int sender, object kind, string payload, string modId = HostModId) =>
            PhotonNetwork.ReceiveEvent(new EventData { Code = EventCode, Sender = sender, CustomData = new object[] { modId, kind, payload } });

        /// <summary>The engine: frames of game time, 60 a second.</summary>
        public static void RunFrames(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds * 60f); i++)
            {
                EngineLoop.RunFrame(1f / 60f);
            }
        }

        /// <summary>The text of the overlay's block (ClassPanel, ClassIntro, Toast) while it shows, else null.</summary>
        public static string Block(string name) =>
            Resources.FindObjectsOfTypeAll<TextMeshProUGUI>().FirstOrDefault(t => t.gameObject.activeInHierarchy && t.transform.parent?.gameObject.name == name)?.text;

        /// <summary>What the screen shows: the overlay's blocks, or what OnGUI drew, then the names.</summary>
        public static void PrintScreen(TextWriter output)
        {
            if (NativeOverlay.Ready)
            {
                output.WriteLine("== overlay, font " + NativeFont.Resolve().name + " ==");
                foreach (string block in new[] { "ClassPanel", "ClassIntro", "Toast" })
                {
                    output.WriteLine("[" + block + "]" + Environment.NewLine + (Block(block) ?? "(hidden)"));
                }
            }
            else
            {
                output.WriteLine("== OnGUI (overlay not ready) ==");
                foreach ((Rect rect, string text) in GUI.Labels)
                {
                    output.WriteLine("(" + rect.x + ", " + rect.y + ") " + text);
                }
            }
            output.WriteLine("== nameplates ==");
            foreach (PlayerName plate in Resources.FindObjectsOfTypeAll<UIPlayerNames>().SelectMany(n => n.playerNameText))
            {
                output.WriteLine(plate.text.text);
            }
            output.WriteLine("== name mods' labels (BetterPlayerDistance | Sense of Direction) ==");
            foreach (Character character in Character.AllCharacters)
            {
                output.WriteLine(character.GetComponent<BetterPlayerDistance.PlayerLabel>()?.Text + " | " + character.GetComponent<SenseOfDirection.PlayerLabel>()?.Text);
            }
        }
    }
}
