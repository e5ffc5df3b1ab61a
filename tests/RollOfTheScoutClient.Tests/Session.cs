using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RollOfTheScoutClient.Tests
{
    /// <summary>
    /// Each test starts as a fresh game process would: no objects left, no key held, the plug-in's
    /// statics at their defaults, a new game folder, and the console (the loader's log) captured.
    /// </summary>
    public abstract class Session : IDisposable
    {
        private readonly TextWriter _console = Console.Out;
        protected readonly StringWriter Log = new StringWriter();
        protected readonly string Folder = Directory.CreateTempSubdirectory("rots").FullName;

        protected Session()
        {
            foreach (UnityEngine.Object o in Resources.FindObjectsOfTypeAll<UnityEngine.Object>())
            {
                UnityEngine.Object.Destroy(o);
            }
            foreach (KeyCode key in Enum.GetValues<KeyCode>())
            {
                Input.SetKey(key, false);
            }
            foreach (FieldInfo field in typeof(Plugin).Assembly.GetTypes().SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)))
            {
                if (!field.IsLiteral && !field.IsInitOnly && !field.DeclaringType.ContainsGenericParameters)
                {
                    field.SetValue(null, null);
                }
            }
            Console.SetOut(Log);
            Game.SetFolders(Folder);
        }

        protected string ConfigPath => Path.Combine(Folder, "config", Plugin.Guid + ".cfg");

        protected GameObject Manager;

        /// <summary>The start as the example makes it: the game's font (or none), the plug-in, the room.</summary>
        protected UIPlayerNames Start(int localActor = 2, bool font = true)
        {
            if (font)
            {
                Game.LoadFont();
            }
            Manager = Game.LoadPlugin();
            return Game.JoinRoom(localActor);
        }

        public void Dispose()
        {
            Console.SetOut(_console);
            Directory.Delete(Folder, true);
        }
    }
}
