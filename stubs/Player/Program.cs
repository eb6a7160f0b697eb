// The start: plays the engine's part and no more. It starts the game server stand-in, points the
// game's fixed hosts at it, calls the game's [RuntimeInitializeOnLoadMethod] methods, loads the
// first scene and runs frames, printing what a player log would: scenes, popups, requests and
// exceptions. Usage: Player [seconds] (default 30, in game time); it stops earlier when the game quits.
// A player's taps come as lines on standard input, read between frames and echoed as "[input] ...":
//   press Class.Method [args]   calls that public method on the newest active object of that class
//                               (a handler that the scene wires to a button)
//   tap Name                    clicks the Button or EffectButton of the newest active object so named
//   wait Seconds                holds the lines after it for that many seconds of frames
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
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

	// The prefabs that the code opens by a name that is not their root class's name, and that class.
	static readonly (string name, string root)[] PrefabTable =
	{
		("PopupBingo", "PopupBingoReward"),
		("PopupCoinExchange_Confirmation", "PopupCoinExchangeConfirm"),
		("PopupFriendList", "PopupFriendSearchResult"),
		("PopupFriendSearch_Confirmation", "PopupFriendSearchedConfirm"),
		("PopupGacha1", "PopupGacha"),
		("PopupGacha2", "PopupGacha"),
		("PopupHeartsExchange_Confirmation", "PopupHeartExchangeConfirm"),
		("PopupSound", "SoundSettingWidget"),
	};

	static readonly string[] Hosts = { "game-server.example", "game.example", "downloads.example" };

	static Type GameType(string name) => typeof(EntryPoint).Assembly.GetType(name);

	public static void RegisterScenes()
	{
		foreach (var scene in SceneTable) SceneManager.RegisterSceneRoot(scene.name, GameType(scene.root));
	}

	public static void RegisterPrefabs()
	{
		foreach (var prefab in PrefabTable) Resources.RegisterPrefabRoot(prefab.name, GameType(prefab.root));
	}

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
			Resources.SetFolder(Path.Combine(root, "data", "Resources"));

			RegisterScenes();
			RegisterPrefabs();
			Engine.OnSceneLoaded = name => Console.WriteLine("[scene] " + name);
			Engine.OnException = e => Console.WriteLine("[exception] " + e);

			foreach (MethodInfo method in typeof(EntryPoint).Assembly.GetTypes()
				.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				.Where(m => m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() != null))
				method.Invoke(null, null);
			SceneManager.LoadScene(SceneTable[0].name);

			var lines = new BlockingCollection<string>();
			new Thread(() => { string line; while ((line = Console.ReadLine()) != null) lines.Add(line); }) { IsBackground = true }.Start();
			float heldUntil = 0f;

			var shown = new HashSet<UIPopup>();
			while (!Engine.QuitRequested && Time.time < seconds)
			{
				while (Time.time >= heldUntil && lines.TryTake(out string line))
				{
					Console.WriteLine("[input] " + line);
					string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
					if (words.Length == 0) continue;
					if (words[0] == "wait" && words.Length == 2 && float.TryParse(words[1], out float wait)) heldUntil = Time.time + wait;
					else if (words[0] == "press" && words.Length >= 2) Press(words[1], words.Skip(2).ToArray());
					else if (words[0] == "tap" && words.Length == 2) Tap(words[1]);
					else Console.WriteLine("[input] not understood: " + line);
				}
				Engine.RunFrame();
				foreach (UIPopup popup in UnityEngine.Object.FindObjectsOfType(typeof(UIPopup)))
					if (popup.gameObject.activeInHierarchy && shown.Add(popup))
						Console.WriteLine("[popup] " + popup.name);
				Thread.Sleep(15);
			}
		}
		return 0;
	}

	// The tap on a button that the scene wires to a public handler: the handler on the newest active
	// object of that class, with the words converted to its parameters.
	static void Press(string target, string[] args)
	{
		int dot = target.LastIndexOf('.');
		Type type = dot > 0 ? GameType(target.Substring(0, dot)) : null;
		if (type == null || !typeof(Component).IsAssignableFrom(type)) { Console.WriteLine("[input] no class " + (dot > 0 ? target.Substring(0, dot) : target)); return; }
		var receiver = UnityEngine.Object.FindObjectsOfType(type).OrderBy(o => o.GetInstanceID()).LastOrDefault();
		if (receiver == null) { Console.WriteLine("[input] no active " + type.Name); return; }
		string name = target.Substring(dot + 1);
		var methods = type.GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name == name && !m.IsGenericMethodDefinition).ToArray();
		if (methods.Length == 0) { Console.WriteLine("[input] no public method " + target); return; }
		foreach (MethodInfo method in methods.Where(m => m.GetParameters().Length == args.Length))
		{
			object[] values = Convert(method.GetParameters(), args);
			if (values == null) continue;
			try { method.Invoke(receiver, values); }
			catch (TargetInvocationException e) { Console.WriteLine("[exception] " + e.InnerException); }
			return;
		}
		Console.WriteLine("[input] bad arguments for " + target);
	}

	static object[] Convert(ParameterInfo[] parameters, string[] args)
	{
		var values = new object[args.Length];
		for (int i = 0; i < args.Length; i++)
		{
			Type type = parameters[i].ParameterType;
			try
			{
				if (type.IsEnum) values[i] = Enum.Parse(type, args[i]);
				else values[i] = System.Convert.ChangeType(args[i], type, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (Exception e) when (e is FormatException || e is InvalidCastException || e is ArgumentException || e is OverflowException) { return null; }
		}
		return values;
	}

	// The click of a button that the code wires itself: a Button's onClick, or the click an
	// EffectButton fires when a press on it ends inside it.
	static void Tap(string name)
	{
		var target = UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.UI.Button)).Concat(UnityEngine.Object.FindObjectsOfType(typeof(EffectButton)))
			.Cast<Component>().Where(c => c.name == name).OrderBy(c => c.gameObject.GetInstanceID()).ThenBy(c => c is EffectButton).LastOrDefault();
		if (target == null) { Console.WriteLine("[input] no active button " + name); return; }
		try
		{
			if (target is EffectButton) typeof(EffectButton).GetMethod("ExecuteClickEvent", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);
			else if (((UnityEngine.UI.Button)target).interactable) ((UnityEngine.UI.Button)target).onClick.Invoke();
		}
		catch (TargetInvocationException e) { Console.WriteLine("[exception] " + e.InnerException); }
	}
}
