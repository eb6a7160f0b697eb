using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The puzzle battle around the board: the start, the finish and the result of a battle, continue and pause.
/// Each test has its own server stand-in and a new account past the tutorial.
/// </summary>
public class BattleTests : PlayerWorld
{
	readonly UserDataManager m_User;

	public BattleTests()
	{
		// As the title does: version, asset bundles and master data, then the account past the tutorial.
		NewDevice(("PuzzleGame", typeof(PuzzleManager)));
		NewPlayer();
		m_User = UserDataManager.instance;
		m_User.FetchTutorial((int)TutorialHandler.TUTORIAL_STEP.FINISH);
		Run(() => !m_User.IsBusy);
		m_User.FetchUserCharacters();
		Run(() => !m_User.IsBusy);
	}

	/// <summary>What the start popup's OK runs, up to the battle scene.</summary>
	void StartBattle()
	{
		PuzzleDataManager.PuzzleStart((int)GameType.DEFAULT, 0, 0);
		Run(() => PuzzleManager.instance != null);
	}

	[Fact]
	public void BattleStartsWithThePartyAndItsResultShowsTheExperienceAndLevelUp()
	{
		StartBattle();
		var party = m_User.Proxy.PuzzleCharacter;
		Assert.Equal(m_User.Proxy.FrontChara, party.front.id);
		Assert.Equal(m_User.Proxy.SupportChara, party.support.id);
		Assert.NotEmpty(m_User.Proxy.Enemies);

		// A finished board of 550 pieces, sent as PuzzleManager.PuzzleResult sends it.
		var finish = APIParamBuilder.MakeRequestParam<PuzzleFinishRequestParam>(API.PUZZLE_FINISH);
		finish.piece = new List<int> { 100, 100, 100, 100, 100, 50 };
		finish.score = 4000;
		var request = MasterData.Utility.NewDictionary;
		request[API.PUZZLE_FINISH.ToString().ToLower()] = finish.Pack();
		m_User.CacheUserInfo();
		request[API.USER_INFO.ToString().ToLower()] = MasterData.Utility.NewDictionary;
		bool done = false;
		HTTP.Request(request, null, (ev, packet) =>
		{
			APIParamBuilder.MakeResponseParam<PuzzleFinishResponseParam>(API.PUZZLE_FINISH).Unpack((string)packet.response);
			APIParamBuilder.MakeResponseParam<UserInfoResponseParam>(API.USER_INFO).Unpack((string)packet.response);
			done = true;
		});
		Run(() => done);

		// The result: 55 experience (a level up to 2), the front from level 1 to 2.
		var after = m_User.Proxy.UserInfoData;
		Assert.Equal(55, after.exp - m_User.CachedUserInfo.exp);
		Assert.Equal(2, after.level);
		Assert.True(after.level > m_User.CachedUserInfo.level);
		ApiData.Front front = m_User.Proxy.PuzzleCharacter.front, cache = m_User.Proxy.CachedPuzzleChara.front;
		Assert.Equal(new[] { 1, 2, 1 }, new[] { cache.chara_lv, front.lv, front.lvUp });

		// The front gauge, as ResultHandler.PlayFrontGauge plays it: fills level 1, then 2 up to
		// 55 of the 20..60 span.
		var gauge = Gauge();
		gauge.SetData(TypeExp.FRONT, cache.chara_lv, front.lv, cache.chara_exp, front.exp, false);
		Run(() => !gauge.IsRunning);
		Assert.Equal(2, gauge.GetComponentInChildren<NumberManager>().Value);
		Assert.Equal(0.875f, gauge.GetComponentInChildren<Image>().fillAmount, 3);
	}

	static ExpGageManager Gauge()
	{
		var gauge = Object.Instantiate(Resources.Load<GameObject>("ExpGageManager")).GetComponent<ExpGageManager>();
		Engine.RunFrame();
		return gauge;
	}

	[Fact]
	public void GaugeWithoutGainStandsStillAndIsFullAtTheTopOrACappedLevel()
	{
		var gauge = Gauge();
		// No gain: the bar stands at 30 of the player's level-2 span 50..120 and nothing plays.
		gauge.SetData(TypeExp.USER, 2, 85);
		Engine.RunFrames(60);
		Assert.Equal(0.5f, gauge.GetComponentInChildren<Image>().fillAmount, 3);
		Assert.Equal(2, gauge.GetComponentInChildren<NumberManager>().Value);

		// Level 15 has no next row in the player table: the bar fills to full, no level is added.
		gauge.SetData(TypeExp.USER, 15, 15, 2520, 2600, false);
		Run(() => !gauge.IsRunning);
		Assert.Equal(1f, gauge.GetComponentInChildren<Image>().fillAmount, 3);
		Assert.Equal(15, gauge.GetComponentInChildren<NumberManager>().Value);

		// Experience past the level's span with no level up (a capped level): the bar fills and stops.
		gauge.SetData(TypeExp.USER, 2, 2, 85, 130, false);
		Run(() => !gauge.IsRunning);
		Assert.Equal(1f, gauge.GetComponentInChildren<Image>().fillAmount, 3);
		Assert.Equal(2, gauge.GetComponentInChildren<NumberManager>().Value);
	}

	[Fact]
	public void ContinueSpendsItsDiamondsOnceAndAddsItsTime()
	{
		StartBattle();
		var price = PuzzleDataManager.continueInfo;
		var info = m_User.Proxy.UserInfoData;
		int diamonds = info.diamond + info.free_diamond;

		// Shown as PuzzleManager.ContinueProcess shows it; the popup names the balance before and after.
		var results = new List<Dictionary<string, object>>();
		var popup = (PopupTimeExtension)UIManager.ShowPopup("PopupTimeExtension", new Dictionary<string, object>(), d => results.Add((Dictionary<string, object>)d));
		var texts = popup.GetComponentsInChildren<Text>().Select(t => t.text).ToList();
		Assert.Contains(diamonds.ToString(), texts);
		Assert.Contains((diamonds - price.diamond).ToString(), texts);

		// A second tap before the answer sends nothing more.
		popup.OnExtension();
		popup.OnExtension();
		Run(() => results.Count == 1);
		Assert.True((bool)results[0]["result"]);
		info = m_User.Proxy.UserInfoData;
		Assert.Equal(diamonds - price.diamond, info.diamond + info.free_diamond);
		Assert.Equal(1, PuzzleDataManager.ContinueTime);
		Assert.Equal(diamonds - price.diamond, m_Server.Users[0].Diamond + m_Server.Users[0].FreeDiamond);

		// Accepted, the time-up clock gets the continue's seconds (PuzzleManager.OnContinueResult).
		var clock = Object.Instantiate(Resources.Load<GameObject>("TimeProcess")).GetComponent<TimeProcess>();
		Engine.RunFrame();
		clock.Stop();
		Assert.True(clock.IsEnd());
		clock.TimeAddition(price.time);
		Assert.Equal(price.time, clock.TimeLeft);
	}

	[Fact]
	public void ContinueWithTooFewDiamondsOpensTheShopAndClosingReportsNoContinue()
	{
		StartBattle();
		var info = m_User.Proxy.UserInfoData;
		info.diamond = 0;
		info.free_diamond = PuzzleDataManager.continueInfo.diamond - 1;

		var results = new List<Dictionary<string, object>>();
		var popup = (PopupTimeExtension)UIManager.ShowPopup("PopupTimeExtension", new Dictionary<string, object>(), d => results.Add((Dictionary<string, object>)d));
		Assert.Contains("たりません", popup.GetComponentsInChildren<Text>().Select(t => t.text));
		int popups = UIManager.CountPopup();
		popup.OnExtension();
		Engine.RunFrames(30);
		Assert.Equal(popups + 1, UIManager.CountPopup());
		Assert.Equal(0, PuzzleDataManager.ContinueTime);
		Assert.Equal(0, m_Server.Users[0].Diamond);

		popup.Hide();
		Run(() => results.Count == 1);
		Assert.False((bool)results[0]["result"]);
	}

	[Fact]
	public void PauseHaltsTheClockAndOnlyRetireReportsTheFlag()
	{
		StartBattle();
		var clock = Object.Instantiate(Resources.Load<GameObject>("TimeProcess")).GetComponent<TimeProcess>();
		Engine.RunFrame();
		clock.TimerStart();

		// As PuzzleManager.OnPause: the clock halts, then the popup opens with the flag down.
		clock.Pause();
		var results = new List<Dictionary<string, object>>();
		Action<object> closed = d => results.Add((Dictionary<string, object>)d);
		var pause = (PopupPause)UIManager.ShowPopup("PopupPause", new Dictionary<string, object> { { "flag", false } }, closed);
		int left = clock.TimeLeft;
		Engine.RunFrames(300);
		Assert.Equal(left, clock.TimeLeft);

		pause.OnNO();
		Run(() => results.Count == 1);
		Assert.False((bool)results[0]["flag"]);
		clock.Resume();
		Engine.RunFrames(130);
		Assert.True(clock.TimeLeft < left);

		pause = (PopupPause)UIManager.ShowPopup("PopupPause", new Dictionary<string, object> { { "flag", false } }, closed);
		var sheet = pause.transform.Find("m_BlackSheet").gameObject;
		pause.OnYES();
		Run(() => results.Count == 2);
		Assert.True((bool)results[1]["flag"]);
		Assert.False(sheet.activeSelf);
	}
}
