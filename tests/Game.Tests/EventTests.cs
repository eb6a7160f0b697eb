using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// Events against the game server stand-in, whose one bingo event gathers points through
/// Server.AddEventPoint. The event screen runs its start (event info, points and next reward, my
/// rank and bingo info) and stops where it sets up its sheet change buttons (a serialized array that
/// the scene fills); the bingo reward popup sends its request and stops at its tabs. The ranking
/// popup and the sheet change buttons come past that stop, so the tests send those as they would.
/// </summary>
public class EventTests : PlayerWorld
{
	readonly GameServer.UserState m_User;

	public EventTests()
	{
		// A new player as the title makes one: version, assets and master data, the first draw, the
		// account and its characters.
		NewDevice(("Event", typeof(EventScreen)));
		m_User = NewPlayer();
		Run(m_Data.FetchUserCharacters());
	}

	static int Count<T>() { return UnityEngine.Object.FindObjectsOfType(typeof(T)).Length; }

	static object Api(ApiDataEnum key) { return ApiDataManager.instance.GetApiData(key); }

	ApiData.EventInfo Event { get { return ((List<ApiData.EventInfo>)Api(ApiDataEnum.EVENT_INFO))[0]; } }

	/// <summary>Another player with event points, made on the server from another device.</summary>
	void Rival(string name, int point) { m_Server.AddEventPoint(OtherPlayer(name), point); }

	/// <summary>The home's data (battles, events, strong enemies), then the event button and the event screen's start.</summary>
	EventScreen OpenEvent()
	{
		Succeeds(m_Data.RequestDataForMain());
		UIManager.OnButtonEvent();
		Run(() => Find<EventScreen>() != null && m_Data.Proxy.MyEventRanks != null && !m_Data.IsBusy && !ApiDataManager.instance.IsBusy);
		return Find<EventScreen>();
	}

	[Fact]
	public void TheEventScreenShowsPointsNextRewardRankAndBingoAndTheRankingListsPlayersByPoints()
	{
		Rival("ライバル", 500);
		m_Server.AddEventPoint(m_User, 300);
		OpenEvent();

		Assert.Equal(300, ((ApiData.EventPoint)Api(ApiDataEnum.EVENT_POINT)).event_point);
		var next = (ApiData.EventNextReward)Api(ApiDataEnum.EVENT_NEXT_REWARD);
		Assert.Equal((1000, 700), (next.next_point, next.rest_point));
		ApiData.MyEventRanks mine = Assert.Single(m_Data.Proxy.MyEventRanks);
		Assert.Equal((2, 300), (mine.my.rank, mine.my.score));
		Assert.Equal(Event.event_ranking_list[0].schedule_id, mine.info.schedule_id);
		ApiData.EventBingoInfo bingo = m_Data.Proxy.ListEventBingoInfo;
		Assert.Equal((11, 3), (bingo.play_sheet_id, bingo.bingo_info.Count(b => b.clear)));

		// The ranking button's popup (PopupEventRanking) asks for the first page, up to the first
		// cut-off of event_opt.
		Succeeds(m_Data.RequestEventRankingList(0, int.Parse(Event.event_opt.Split(':')[0]), Event.id, Event.event_ranking_list[0].schedule_id));
		Assert.Equal(new[] { "ライバル", m_User.Name }, m_Data.Proxy.EventRanking.Select(r => r.name));
	}

	[Fact]
	public void BingoRewardsMarkTheLinesDoneAFullSheetMovesOnAndASheetChangeSwitchesGroup()
	{
		m_Server.AddEventPoint(m_User, 900);
		EventScreen screen = OpenEvent();
		Assert.Equal(12, m_Data.Proxy.ListEventBingoInfo.play_sheet_id);

		m_Server.AddEventPoint(m_User, 300);
		screen.OnClickButton(8); // BINGOREWARD
		Run(() => m_Data.Proxy.ListEventBingoReward != null && !m_Data.IsBusy);
		var sheets = m_Data.Proxy.ListEventBingoReward.sheet_info;
		Assert.Equal(new[] { 11, 12, 21, 22 }, sheets.Select(s => s.sheet_id));
		// Line 0 is the complete reward; sheet 11 is full (all 8 lines), sheet 12 has one line.
		Assert.All(sheets[0].bingo_reward, r => Assert.True(r.clear));
		Assert.Equal(new[] { false, true, false }, sheets[1].bingo_reward.Take(3).Select(r => r.clear));

		// The sheet change button of group 20, as EventScreen.ExecChangeSheet sends it.
		Run(m_Data.RequestEventBingoChangeSheet(Event.id, 20));
		ApiData.EventBingoInfo bingo = m_Data.Proxy.ListEventBingoInfo;
		Assert.Equal((20, 21, 0), (bingo.play_group_id, bingo.play_sheet_id, bingo.bingo_info.Count(b => b.clear)));
	}

	[Fact]
	public void TheBattleListOffersTheEventAndItsStrongEnemyWhoseListShowsIt()
	{
		// Before the home has asked for the battles, the list closes itself.
		UIManager.ShowPopup("PopupBattleList");
		Run(() => UIManager.CountPopup() == 0);

		Succeeds(m_Data.RequestDataForMain());
		UIManager.ShowPopup("PopupBattleList");
		Run(() => Count<BattleWidget>() == 3);
		UIManager.ShowPopup("PopupStrongEnemyList");
		Assert.Equal(1, Count<StrongEnemyWidget>());
	}

	[Fact]
	public void AnEventWhosePlayHasEndedOffersTheNormalPuzzleAndListsNoStrongEnemy()
	{
		// Played for its seven days, still shown for one more.
		m_Server.EventStart = DateTime.Now.AddDays(-7).AddHours(-1);
		EventScreen screen = OpenEvent();
		UIManager.ShowPopup("PopupStrongEnemyList");
		Assert.Equal(0, Count<StrongEnemyWidget>());
		Find<PopupStrongEnemyList>().Hide();
		Run(() => UIManager.CountPopup() == 0);

		screen.OnPuzzle();
		Run(() => Find<PopupCommon>() != null);
		Assert.Equal("イベントは終了しました\n通常パズルをはじめます", Find<PopupCommon>().transform.Find("m_MessageLabel").GetComponent<UnityEngine.UI.Text>().text);
		Find<PopupCommon>().OnOK();
		Run(() => Find<PopupPuzzleStart>() != null);
		Assert.Null(Find<PopupPuzzleStartAllParty>());
	}
}
