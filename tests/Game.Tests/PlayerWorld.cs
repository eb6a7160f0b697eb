using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The game server stand-in with the game's hosts pointed at it, and devices (each its own data folder:
/// its own PlayerPrefs and App-Id) on which the game starts and makes a player through the title's
/// calls. The base of the test classes that play against the server.
/// </summary>
public abstract class PlayerWorld : IDisposable
{
	protected readonly GameServer.Server m_Server;

	protected PlayerWorld()
	{
		string data = AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(data, "data", "master"))) data = Path.GetDirectoryName(data);
		m_Server = new GameServer.Server(Path.Combine(data, "data"));
		int port = m_Server.Start();
		foreach (string host in new[] { "game-server.example", "game.example", "downloads.example" }) HostMap.Set(host, "127.0.0.1:" + port);
		Resources.SetFolder(Path.Combine(data, "data", "Resources"));
		Program.RegisterPrefabs();
	}

	/// <summary>The game's user data manager on this device.</summary>
	protected static UserDataManager m_Data { get { return UserDataManager.instance; } }

	public virtual void Dispose()
	{
		m_Server.Dispose();
		Engine.Reset();
	}

	/// <summary>The game on a new device, through the title's downloads: version, assets, master data. The
	/// scene table gets "Start" (no root), then the given scenes (name and root class), before the title loads.</summary>
	protected static void NewDevice(params (string name, Type root)[] scenes)
	{
		Application.SetDataRoot(Path.Combine(Path.GetTempPath(), "device-" + Guid.NewGuid().ToString("N")));
		SceneManager.RegisterSceneRoot("Start", null);
		foreach (var (name, root) in scenes) SceneManager.RegisterSceneRoot(name, root);
		Restart();
		Wait(ApiDataManager.instance.VersionCheck());
		var assets = ResourceManager.instance.PrepareAssetBundles();
		Run(() => assets.IsDone);
		ResourceManager.SaveAssetVersion();
		MasterDataManager.instance.MasterLoad();
		Run(() => MasterDataManager.instance.IsReady);
	}

	/// <summary>What the start program does: the game's start method, then the title scene.</summary>
	protected static void Restart()
	{
		Engine.Reset();
		typeof(EntryPoint).GetMethod("OnApplicationStart", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
		SceneManager.LoadScene("Start");
	}

	/// <summary>The title's first draw and new account on this device.</summary>
	protected GameServer.UserState NewPlayer()
	{
		HTTPPacket gacha = Wait(ApiDataManager.instance.FetchTutorialGachaResult());
		APIParamBuilder.MakeResponseParam<GashaFirstResponseParam>(API.GASHA_FIRST).Unpack((string)gacha.response);
		UserDataManager.instance.LoginUser();
		Run(() => UserDataManager.instance.Proxy.UserInfoData != null && !UserDataManager.instance.IsBusy);
		return m_Server.Users[m_Server.Users.Count - 1];
	}

	/// <summary>Another player, made on the server from another device.</summary>
	protected GameServer.UserState OtherPlayer(string name)
	{
		using (var http = new HttpClient())
		{
			var request = new HttpRequestMessage(HttpMethod.Post, "http://127.0.0.1:" + m_Server.Port + "/game/init/exec")
			{
				Content = new FormUrlEncodedContent(new Dictionary<string, string> { ["api_param"] = "{\"user_init\":{\"chara_id\":1,\"name\":\"" + name + "\"}}" }),
			};
			request.Headers.Add("App-Id", Guid.NewGuid().ToString("N"));
			http.Send(request).EnsureSuccessStatusCode();
		}
		return m_Server.Users.Last();
	}

	protected static void Run(Func<bool> done) { Assert.True(Engine.RunUntil(done, 60 * 60)); }

	/// <summary>Waits for the request and for the user data manager.</summary>
	protected static void Run(HTTPPacket packet) { Run(() => !packet.isBusy && !UserDataManager.instance.IsBusy); }

	protected static HTTPPacket Wait(HTTPPacket packet)
	{
		Run(() => !packet.isBusy);
		Engine.RunFrames(2);
		return packet;
	}

	/// <summary>Waits for both data managers and asserts that the request of that number succeeded.</summary>
	protected static void Succeeds(int packetNumber)
	{
		Run(() => !UserDataManager.instance.IsBusy && !ApiDataManager.instance.IsBusy);
		Assert.True(HTTP.PacketSuccession(packetNumber));
	}

	/// <summary>Whether the scene is there and its start is over (a scene's start sends its own requests;
	/// one sent meanwhile would race them for the managers' busy flags).</summary>
	protected static bool Started(SceneBase scene)
	{
		return scene != null && (SceneBase.SCENE_STATE)typeof(SceneBase).GetField("m_State", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(scene) == SceneBase.SCENE_STATE.READY;
	}

	protected static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

	/// <summary>The part a popup holds in the field of that name (the prefab stand-in's child).</summary>
	protected static T Part<T>(Component popup, string field) where T : Component { return popup.transform.Find(field).GetComponent<T>(); }

	/// <summary>The title of the PopupCommon on screen, once there is one.</summary>
	protected static string CommonTitle()
	{
		Run(() => Find<PopupCommon>() != null);
		return Part<UnityEngine.UI.Text>(Find<PopupCommon>(), "m_TitleLable").text;
	}
}
