using System;
using System.IO;
using UnityEngine;

namespace Windin.Host
{
    /// <summary>
    /// The start: builds the game's scene, runs it at 60 frames a second and reads the player's input,
    /// one command a line (see Player).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".windin");
            SystemLanguage? language = null;
            int? seed = null;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data": data = args[++i]; break;
                    case "--language": language = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), args[++i], true); break;
                    case "--seed": seed = int.Parse(args[++i]); break;
                    default:
                        Console.Error.WriteLine("usage: Windin [--data DIR] [--language NAME] [--seed N]");
                        return 2;
                }
            }
            var player = new Player(data, language, seed);
            player.Run(Console.In);
            return 0;
        }
    }
}
