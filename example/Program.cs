using System;
using System.IO;
using RollOfTheScoutClient;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The start: dotnet run --project example -- [key] &lt; example/frames.txt
    /// Loads the plug-in as the loader does, joins the game's room as Alice, delivers the host's
    /// frames read from standard input (sender, kind, payload, tab-separated), holds the key for
    /// about a second of frames and prints the screen.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            Game.SetFolders(AppContext.BaseDirectory);
            Console.WriteLine("config: " + Path.Combine(BepInEx.Paths.ConfigPath, Plugin.Guid + ".cfg"));
            Game.LoadFont();
            Game.LoadPlugin();
            Game.JoinRoom(2);
            Game.InstallNameMods();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] parts = line.Split('\t', 3);
                // A kind that is no number goes on as text, as a broken frame would.
                if (parts.Length == 3 && int.TryParse(parts[0], out int sender))
                {
                    Game.Deliver(sender, byte.TryParse(parts[1], out byte kind) ? kind : parts[1], parts[2]);
                }
            }

            Input.SetKey(Enum.Parse<KeyCode>(args.Length > 0 ? args[0] : "Tab", true), true);
            Game.RunFrames(1f);
            Game.PrintScreen(Console.Out);
        }
    }
}
