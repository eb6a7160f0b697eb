using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Present box and missions against the game server stand-in. The lists stop where
/// their rows need the scene's row template, so the tests make the calls of the rows' handlers:
/// the scene's receive methods, the list's buttons and the popups they open.
/// </summary>
public class PresentTests : PlayerWorld
{
	readonly GameServer.UserState m_User;

	public PresentTests()
	{
		// A new player as the title makes one: version, assets and master data, the first draw, the account.
		NewDevice(("PresentBoxList", typeof(PresentBoxListScene)), ("MissionList", typeof(MissionListScene)));
		m_User = NewPlayer();
	}

	/// <summary>Waits for the request, the user data manager and two frames more (PlayerWorld's Wait waits for the request alone).</summary>
	static new HTTPPacket Wait(HTTPPacket packet) { Run(packet); Engine.RunFrames(2); return packet; }

	static T Api<T>(ApiDataEnum key) { return (T)ApiDataManager.instance.GetApiData(key); }

	static string Text(Component c, string name) { return c.transform.Find(name).GetComponent<Text>().text; }

	void Give(List<GameServer.Present> box, int id, ItemIcon kind, int objId, int value)
	{
		box.Add(new GameServer.Present { Id = id, Kind = 1, ObjKind = (int)kind, ObjId = objId, ObjValue = value, Title = "運営より", Comment = "いつもありがとう",
			FromDate = DateTime.Now, ToDate = DateTime.Now.AddDays(7), InsertDate = DateTime.Now });
	}

	/// <summary>Opens the present box scene and waits for its list request.</summary>
	PresentBoxListScene OpenBox()
	{
		SceneDirector.instance.NextScene(Scenes.PRESENTBOXLIST);
		Run(() => Find<PresentBoxList>() != null && !m_Data.IsBusy);
		Engine.RunFrames(2);
		return Find<PresentBoxListScene>();
	}

	int NewCharacter() { return new[] { 1, 2, 3, 4 }.First(id => m_User.Characters.All(c => c.MasterId != id)); }

	[Fact]
	public void PresentBoxListsReceivesOneAndAllAndShowsTheReceivedList()
	{
		int chara = NewCharacter(), coins = m_User.Coin, diamonds = m_User.FreeDiamond;
		Give(m_User.Presents, 1, ItemIcon.KIND_COIN, 0, 300);
		Give(m_User.Presents, 2, ItemIcon.KIND_HEART, 0, 3);
		Give(m_User.Presents, 3, ItemIcon.KIND_DIAMOND, 0, 5);
		Give(m_User.Presents, 4, ItemIcon.KIND_CHARACTER, chara, 1);
		Give(m_User.Presents, 5, ItemIcon.KIND_ITEM, 1, 2);
		PresentBoxListScene scene = OpenBox();
		var list = Api<List<ApiData.PresentData>>(ApiDataEnum.PRESENT_LIST);
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, list.Select(p => p.id).OrderBy(id => id));

		// One row's button: the heart check, the scene's receive, then the popup.
		var coin = new PresentBoxListItemData { PresentData = list.Find(p => p.id == 1) };
		Assert.False(PresentBoxList.IsOverHeartLimit(coin));
		bool? ok = null;
		scene.GetOneNotGetPresent(coin, (success, result) => ok = success);
		Run(() => ok != null && m_Data.Proxy.UserInfoData.coin == coins + 300);
		Assert.True(ok);
		Assert.True(coin.IsGot);
		Assert.Equal(coins + 300, m_User.Coin);
		UIManager.ShowPopup("PopupGetPresent", new Dictionary<string, object> { ["itemIcon"] = ItemIcon.KIND_COIN, ["count"] = coin.Count });
		Assert.Equal("報酬『コイン』GET !", Text(Find<PopupGetPresent>(), "txtTypeComment"));

		Find<PresentBoxList>().OnClick_GetAll();
		Run(() => list.All(p => p.status == (int)PrssentReceiveStatus.RECEIVED));
		Assert.Equal(3, m_User.ExtHeart);
		Assert.Equal(diamonds + 5, m_User.FreeDiamond);
		Assert.Equal(2, m_User.Items[1]);
		Assert.Contains(m_User.Characters, c => c.MasterId == chara);
		Assert.Empty(m_User.Presents);

		Find<PresentBoxList>().OnClick_ShowChangeDataType();
		Run(() => Api<List<ApiData.PresentData>>(ApiDataEnum.PRESENT_RECEIVED_LIST) != null && !m_Data.IsBusy);
		var received = Api<List<ApiData.PresentData>>(ApiDataEnum.PRESENT_RECEIVED_LIST);
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, received.Select(p => p.id).OrderBy(id => id));
		Assert.All(received, p => Assert.Equal(1, p.status));
	}

	[Fact]
	public void BothPresentListsAreAskedForByOffsetAndLimit()
	{
		for (int id = 1; id <= 4; id++) Give(m_User.Presents, id, ItemIcon.KIND_COIN, 0, 10);
		for (int id = 13; id >= 11; id--) Give(m_User.ReceivedPresents, id, ItemIcon.KIND_COIN, 0, 10);
		Succeeds(m_Data.RequestPresentDataList(1, 2, false));
		Assert.Equal(new[] { 2, 3 }, Api<List<ApiData.PresentData>>(ApiDataEnum.PRESENT_LIST).Select(p => p.id));
		Succeeds(m_Data.RequestPresentDataList(2, 5, true));
		Assert.Equal(new[] { 11 }, Api<List<ApiData.PresentData>>(ApiDataEnum.PRESENT_RECEIVED_LIST).Select(p => p.id));
	}

	[Fact]
	public void RefusedPresentsShowTheNoticeAndStayInTheBoxAndHeartsPastTheLimitAreNotAskedFor()
	{
		m_User.MaxCharacter = m_User.Characters.Count;
		Give(m_User.Presents, 1, ItemIcon.KIND_CHARACTER, NewCharacter(), 1);
		Give(m_User.Presents, 2, ItemIcon.KIND_COIN, 0, 100);
		PresentBoxListScene scene = OpenBox();
		var list = Api<List<ApiData.PresentData>>(ApiDataEnum.PRESENT_LIST);
		var item = new PresentBoxListItemData { PresentData = list.Find(p => p.id == 1) };
		bool called = false;
		scene.GetOneNotGetPresent(item, (success, result) => called = true);
		Run(() => Find<PopupCommon>() != null && !m_Data.IsBusy);
		Assert.Equal("所持数をオーバーするため\n受け取ることができません", Text(Find<PopupCommon>(), "m_MessageLabel"));
		Assert.False(called);
		Assert.False(item.IsGot);

		// Receiving all takes what it can; the refused one stays waiting.
		Find<PresentBoxList>().OnClick_GetAll();
		Run(() => list.Find(p => p.id == 2).status == (int)PrssentReceiveStatus.RECEIVED);
		Assert.Equal((int)PrssentReceiveStatus.HOLD, item.PresentData.status);
		Assert.Equal(1, Assert.Single(m_User.Presents).Id);

		// The row's own check: stored and current hearts with the present's may make 104 at most.
		m_User.Heart = 50;
		m_User.ExtHeart = 50;
		Wait(m_Data.FetchUserInfo());
		Assert.True(PresentBoxList.IsOverHeartLimit(5));
		Assert.False(PresentBoxList.IsOverHeartLimit(4));
	}

	[Fact]
	public void AReceiveTheServerFailsIsReportedAsFailedOnceTheRetryIsDeclined()
	{
		Give(m_User.Presents, 1, ItemIcon.KIND_COIN, 0, 100);
		PresentBoxListScene scene = OpenBox();
		var item = new PresentBoxListItemData { PresentData = Api<List<ApiData.PresentData>>(ApiDataEnum.PRESENT_LIST)[0] };
		m_Server.FailNext = 1;
		bool? ok = null;
		scene.GetOneNotGetPresent(item, (success, result) => ok = success);
		Run(() => Find<PopupCommon>() != null);
		Find<PopupCommon>().OnNO();
		Run(() => ok != null);
		Assert.False(ok);
		Assert.False(m_Data.IsBusy);
		Assert.False(item.IsGot);
	}

	[Fact]
	public void MissionsAreListedAndAClearedMissionsRewardIsReportedOnce()
	{
		SceneDirector.instance.NextScene(Scenes.MISSIONLIST);
		Run(() => Find<MissionList>() != null && !m_Data.IsBusy);
		Engine.RunFrames(2);
		var open = Api<List<ApiData.MissionInfo>>(ApiDataEnum.MISSION_INFO);
		Assert.Equal(3, open.Count);

		m_User.Level = 2;
		Succeeds(m_Data.FetchNews());
		var rewards = Api<List<ApiData.MissionReward>>(ApiDataEnum.MISSION_REWARD);
		ApiData.MissionReward reward = Assert.Single(rewards);
		Assert.Contains(Api<List<ApiData.PresentData>>(ApiDataEnum.PRESENT_LIST), p => p.id == reward.present.id);
		bool closed = false;
		PopupMissionClear.Show(rewards, Find<MissionListScene>(), () => closed = true);
		PopupMissionClear popup = Find<PopupMissionClear>();
		Assert.Equal(open.Find(m => m.id == reward.mission.id).text, Text(popup, "txtMission"));
		Assert.Equal("x " + reward.mission.obj_value, Text(popup, "txtCount"));
		popup.OnClick_OK();
		Run(() => closed);

		Succeeds(m_Data.FetchNews());
		Assert.Empty(Api<List<ApiData.MissionReward>>(ApiDataEnum.MISSION_REWARD));
		Find<MissionList>().OnClick_ShowChangeDataType();
		Run(() => Api<List<ApiData.MissionInfo>>(ApiDataEnum.MISSION_INFO).Count == 1 && !m_Data.IsBusy);
		Assert.Equal(reward.mission.id, Api<List<ApiData.MissionInfo>>(ApiDataEnum.MISSION_INFO)[0].id);
	}
}
