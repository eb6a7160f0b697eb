// The start: plays the engine's part and no more. It starts the game server stand-in, points the
// game's fixed hosts at it, calls the game's [RuntimeInitializeOnLoadMethod] methods, loads the
// first scene and runs frames, printing what a player log would: scenes, popups, requests and
// exceptions. Usage: Player [seconds] (default 30); it stops earlier when the game quits.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
	// The scene names SceneDirector loads, in build order (the order of the Scenes enum), and the
	// class that roots each.
	static readonly (string name, string root)[] SceneTable =
	{
		("Splash", "SplashHandler"),
		("Start", "StartScreen"),
		("Main", "Main"),
		("PuzzleGame", "PuzzleManager"),
		("Result", "ResultHandler"),
		("Gacha", "Gacha"),
		("GachaEffect", "GachaEffect"),
		("GachaResult", "GachaResultHandler"),
		("PresentBoxList", "PresentBoxListScene"),
		("MissionList", "MissionListScene"),
		("Event", "EventScreen"),
		("Ranking", "RankingScene"),
		("PartySelect", "PartySelectScreen"),
		("Friend", "Friend"),
		("Training", "Training"),
	};

	static readonly string[] Hosts = { "game-server.example", "game.example", "downloads.example" };

	static int Main(string[] args)
	{
		double seconds = args.Length > 0 ? double.Parse(args[0]) : 30;
		string root = AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(root, "data", "master"))) root = Path.GetDirectoryName(root);

		using (var server = new GameServer.Server(Path.Combine(root, "data")))
		{
			server.Log += line => Console.WriteLine("[request] " + line);
			int port = server.Start();
			foreach (string host in Hosts) HostMap.Set(host, "127.0.0.1:" + port);
			Application.SetDataRoot(Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N")));

			foreach (var scene in SceneTable) SceneManager.RegisterSceneRoot(scene.name, typeof(EntryPoint).Assembly.GetType(scene.root));
			Engine.OnSceneLoaded = name => Console.WriteLine("[scene] " + name);
			Engine.OnException = e => Console.WriteLine("[exception] " + e);

			foreach (MethodInfo method in typeof(EntryPoint).Assembly.GetTypes()
				.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				.Where(m => m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() != null))
				method.Invoke(null, null);
			SceneManager.LoadScene(SceneTable[0].name);

			var shown = new HashSet<UIPopup>();
			var clock = Stopwatch.StartNew();
			while (!Engine.QuitRequested && clock.Elapsed.TotalSeconds < seconds)
			{
				Engine.RunFrame();
				foreach (UIPopup popup in UnityEngine.Object.FindObjectsOfType(typeof(UIPopup)))
					if (popup.gameObject.activeInHierarchy && shown.Add(popup))
						Console.WriteLine("[popup] " + popup.name);
				Thread.Sleep(15);
			}
		}
		return 0;
	}
}
