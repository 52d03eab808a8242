// The start: plays Unity's part. It builds the scenes and reads commands, one a line.
using System;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string scene = "MainMenu";
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--platform" && i + 1 < args.Length)
                {
                    Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), args[++i], true);
                }
                else
                {
                    scene = args[i];
                }
            }

            bool quit = false;
            Application.quitting += () => quit = true;
            Game.Start(scene);

            string line;
            while (!quit && (line = Console.ReadLine()) != null)
            {
                Console.Write(Game.Execute(line));
            }
        }
    }
}
