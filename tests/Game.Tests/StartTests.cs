using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Start against the game server stand-in: a new device from the title's play handler
/// through the tutorial to the home scene; then the rules it rests on: the reply states, the retry
/// after an error and the user kept across a restart.
/// </summary>
public class StartTests : PlayerWorld
{
	readonly List<string> m_Requests = new List<string>();

	public StartTests()
	{
		m_Server.Log += line => { lock (m_Requests) m_Requests.Add(line); };
		Application.SetDataRoot(Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N")));
		Program.RegisterScenes();
		Restart();
	}

	/// <summary>Waits for one on screen (PlayerWorld's Find does not wait).</summary>
	static new T Find<T>() where T : UnityEngine.Object
	{
		Run(() => UnityEngine.Object.FindObjectOfType<T>() != null);
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	static bool In(Scenes scene) { return SceneDirector.instance.NowScene == scene; }

	[Fact]
	public void ANewDeviceAgreesMakesItsAccountThroughTheTutorialAndReachesHome()
	{
		// The title is up, then the player taps play and agrees.
		StartScreen start = Find<StartScreen>();
		Engine.RunFrames(2);
		start.OnPlayButton();
		Find<PopupAgreement>().OnAgree();

		// FetchAndStart → TutorialRoutine: version, bundles, master data, then the tutorial's first draw.
		Run(() => In(Scenes.GACHA_EFFECT));
		Assert.True(CryptographicProtection.IsAgreementOk());
		Assert.True(MasterDataManager.instance.IsReady);
		TutorialHandler tutorial = UserDataManager.instance.TutorialSystem;

		// The handlers of the next screens, in order: GachaEffect's tutorial login and tap,
		// GachaResult's "proceed", the puzzle's end and the result's return; Main's own start
		// chain runs the tutorial, whose help pages the player pages through.
		// GachaEffect's tutorial login waits on IsBusy alone: it is over once user_info is back.
		UserDataManager.instance.LoginUser();
		Run(() => !UserDataManager.instance.IsBusy);
		Assert.NotNull(UserDataManager.instance.Proxy.UserInfoData);
		GameServer.UserState user = Assert.Single(m_Server.Users);
		Find<GachaEffect>().OnBtnClickNextScene();
		Run(() => In(Scenes.GACHA_RESULT));
		tutorial.StepUp().Execute();
		Run(() => In(Scenes.PUZZLEGAME));
		tutorial.StepUp().Execute();
		SceneDirector.instance.NextScene(Scenes.RESULT);
		Run(() => In(Scenes.RESULT) && user.TutorialStep == (int)TutorialHandler.TUTORIAL_STEP.MAIN);
		SceneDirector.instance.NextScene(Scenes.MAIN);
		Run(() => In(Scenes.MAIN));
		PopupTutorial pages = Find<PopupTutorial>();
		for (int i = 1; i < 7; i++) pages.OnClick_Next();
		pages.OnClick_OK();
		Run(() => user.TutorialStep == (int)TutorialHandler.TUTORIAL_STEP.FINISH && !UserDataManager.instance.IsBusy);

		Assert.True(In(Scenes.MAIN) && tutorial.IsTutorialDone);
		Assert.Equal(CryptographicProtection.EncryptAppId(), user.Uuid);
		Assert.Equal(user.CryptedUserId, CryptographicProtection.GetCryptId());
		string[] calls = m_Requests.Where(r => r.StartsWith("/game/")).Select(r => r.Substring(r.IndexOf('[')).Split(' ')[0]).ToArray();
		Assert.Equal(new[] { "[version_check]", "[gasha_first]", "[user_init]", "[user_info]", "[user_info]", "[character_list,character_set]",
			"[puzzle_start]", "[user_tutorial]", "[user_news,login_bonus,mission_reward,mission_info,present_list]",
			"[battle_info,event_info_v2,user_message,advent_info_list]", "[user_tutorial]" }, calls);
	}

	static RESPONSE_STATE State(string reply) { return new ResponseHandler(new HTTPPacket { response = reply }).Validate(); }

	[Fact]
	public void RepliesAreSortedIntoSuccessMaintenanceInvalidUuidVersionUpdateAndBrokenJson()
	{
		// Success: on the title a new bundle version is taken as it comes; once saved, a plain success.
		HTTPPacket ok = Wait(ApiDataManager.instance.VersionCheck());
		string reply = (string)ok.response;
		Assert.True(ok.isSucceeded);
		Assert.Equal(RESPONSE_STATE.ASSET_BUNDLE_UPDATE, State(reply));
		ResourceManager.SaveAssetVersion();
		Assert.Equal(RESPONSE_STATE.NORMAL, State(reply));
		Assert.Equal(RESPONSE_STATE.VERSION_UPDATE, State(reply.Replace("\"is_enable_version\":true", "\"is_enable_version\":false")));
		Assert.Equal(RESPONSE_STATE.INVALID_JSON, State(reply.Substring(0, reply.Length - 1)));

		// An account moved to another device: back to the title, and the device forgets its user.
		GameServer.UserState user = NewPlayer();
		Assert.Single(m_Server.Users);
		user.Uuid = null;
		HTTPPacket moved = Wait(UserDataManager.instance.FetchUserInfo());
		Assert.True(moved.isForced);
		Assert.Equal(RESPONSE_STATE.FORCE_TO_TITLE, State((string)moved.response));
		StartScreen title = Find<StartScreen>();
		Find<PopupCommon>().OnOK();
		Run(() => title == null);
		Assert.False(CryptographicProtection.IsUserCreated());

		// Maintenance: the request stops, the end time is kept and the play button shows it.
		m_Server.MaintenanceEnd = "15:00";
		Assert.True(Wait(ApiDataManager.instance.VersionCheck()).isForced);
		Assert.True(ApiDataManager.instance.MaintainenceMode);
		Assert.Equal("15:00", ApiDataManager.instance.MaintainenceTime);
		Run(() => UIManager.CountPopup() == 0);
		Find<StartScreen>().OnPlayButton();
		PopupCommon popup = Find<PopupCommon>();
		Assert.Equal("メンテナンス中です", Part<UnityEngine.UI.Text>(popup, "m_TitleLable").text);
	}

	[Fact]
	public void ARequestTheServerFailsIsSentAgainWhenThePlayerConfirmsTheRetry()
	{
		m_Server.FailNext = 1;
		HTTPPacket packet = ApiDataManager.instance.VersionCheck();
		Find<PopupCommon>().OnOK();
		Wait(packet);

		Assert.True(packet.isSucceeded);
		Assert.Equal(2, packet.requestCount);
		Assert.Equal(2, m_Requests.Count(r => r.StartsWith("/game/")));
	}

	[Fact]
	public void TheUserIsKeptAcrossARestartAndLogsInWithUserInfo()
	{
		GameServer.UserState user = NewPlayer();
		Assert.Single(m_Server.Users);

		Restart();
		Assert.True(CryptographicProtection.IsUserCreated());
		lock (m_Requests) m_Requests.Clear();
		UserDataManager.instance.LoginUser();
		Run(() => UserDataManager.instance.Proxy.UserInfoData != null && !UserDataManager.instance.IsBusy);

		Assert.Equal(user.UserId.ToString(), UserDataManager.instance.Proxy.UserInfoData.user_id);
		Assert.Contains("[user_info]", Assert.Single(m_Requests));
		Assert.Single(m_Server.Users);
	}
}
