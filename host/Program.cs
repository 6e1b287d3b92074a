// The start: does the engine's part and no more. Points the engine stand-in at the game's Resources and a data
// folder, registers the scenes' builders (Scenes.cs), loads the first scene, runs frames and reads typed commands.
using System;
using System.IO;
using UnityEngine;

namespace PooksHost
{
    public static class Program
    {
        public const float FrameTime = 1f / 30f;

        public static int Main(string[] args)
        {
            string root = FindRoot();
            string data = args.Length > 0 ? args[0] : Path.Combine(root, "data");
            // The matchmaker's folder, where the games on this machine list their battles (else the engine's default).
            string matches = Environment.GetEnvironmentVariable("POOKS_MATCHES");
            if (!string.IsNullOrEmpty(matches)) EngineHost.MatchmakerFolder = matches;
#if RENRENOR_DEBUG
            // The development build (-c Development): the scenes get the game's development tools.
            Scenes.Development = true;
#endif
            Scenes.LobbyUrl = Environment.GetEnvironmentVariable("POOKS_LOBBY");
            Start(root, data, Environment.GetEnvironmentVariable("POOKS_SERVER"));
            Console.WriteLine("Pooks is running. Commands: tap <object path>, swipe left|right|up|down, key <KeyCode>, wait <seconds>, show, quit");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string reply = Commands.Run(line);
                if (reply == null) break;
                if (reply.Length > 0) Console.WriteLine(reply);
                if (EngineHost.QuitRequested) { Console.WriteLine("the game has quit"); break; }
            }
            return 0;
        }

        // Sets the engine up and loads the first scene (the Android build's, which opens the menu scene); a server address
        // (e.g. http://127.0.0.1:8787/serverlist/) points the game's server list at the game server stand-in, else the
        // game runs offline.
        public static void Start(string root, string dataFolder, string serverListUrl)
        {
            Directory.CreateDirectory(dataFolder);
            EngineHost.ResourcesFolder = Path.Combine(root, "Resources");
            EngineHost.DataFolder = dataFolder;
            EngineHost.Platform = RuntimePlatform.Android;
            Scenes.ServerListUrl = serverListUrl;
            Scenes.Register();
            EngineHost.LoadScene(Scenes.Bootstrap);
            EngineHost.RunFrames(30, FrameTime);
        }

        public static string FindRoot()
        {
            string dir = AppContext.BaseDirectory;
            while (dir != null && !File.Exists(Path.Combine(dir, "Pooks.sln"))) dir = Path.GetDirectoryName(dir);
            return dir ?? Directory.GetCurrentDirectory();
        }
    }
}
