using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using StandIn;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The start: does what Unity does for the scripts. It points them at the server stand-in,
    /// builds the scene they expect, runs frames at a fixed rate and takes commands on standard
    /// input, one a line (see Commands). Logs go to standard error.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Settings settings = Settings.Parse(args);
            GameServer.Server server = null;
            if (settings.WithServer)
            {
                server = new GameServer.Server(new GameServer.ServerOptions());
                server.Start();
            }
            settings.Apply();
            Scenes.Settings = settings;
            Engine.SceneBuilder = Scenes.Build;
            Engine.LoadScene(settings.Scene);

            BlockingCollection<string> input = new BlockingCollection<string>();
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null) input.Add(line);
                input.Add("quit");
            }) { IsBackground = true };
            reader.Start();

            Commands commands = new Commands(settings, Console.Out);
            bool running = true;
            Application.quitting += () => running = false;
            while (running)
            {
                while (running && input.TryTake(out string line))
                {
                    running = commands.Run(line);
                    Console.Out.Flush();
                }
                if (running) commands.Frame();
            }
            server?.Dispose();
            // The player's process ends with the game, its threads (the battle's path zone worker) too.
            Environment.Exit(0);
            return 0;
        }
    }

    /// <summary>Where the scripts find the servers, the player's data folder and the frame rate.</summary>
    public class Settings
    {
        public string Api = "http://127.0.0.1:8082";
        public string GameHost = "127.0.0.1";
        public int ChatPort = 8087;
        public int MatchmakingPort = 9087;
        public string Profile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-client", "default");
        public int Scene;
        public int Fps = 60;
        public bool WithServer;

        public static Settings Parse(string[] args)
        {
            Settings s = new Settings();
            for (int i = 0; i < args.Length; i++)
            {
                string next = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--server": s.WithServer = true; continue;
                    case "--api": s.Api = next; break;
                    case "--game-host": s.GameHost = next; break;
                    case "--chat-port": s.ChatPort = int.Parse(next); break;
                    case "--matchmaking-port": s.MatchmakingPort = int.Parse(next); break;
                    case "--profile": s.Profile = Path.GetFullPath(next); break;
                    case "--scene": s.Scene = int.Parse(next); break;
                    case "--fps": s.Fps = int.Parse(next); break;
                    default: throw new ArgumentException("unknown option " + args[i]);
                }
                i++;
            }
            return s;
        }

        /// <summary>The scripts' own settings: Configuration's URLs and host, the editor API variable, the data folder.</summary>
        public void Apply()
        {
            Environment.SetEnvironmentVariable("PELMELIX_API_EDITOR", Api);
            Configuration.ArenaAPIServerURL = Api;
            Configuration.AssetsServerURL = Api;
            Configuration.GameServerHost = GameHost;
            Directory.CreateDirectory(Profile);
            Application.persistentDataPath = Profile;
        }
    }
}
