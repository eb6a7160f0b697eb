using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Party and characters against the game server stand-in. The party screen's lists stop
/// where their rows need the row template's own class, so the tests make the calls of their
/// handlers in order: SortModule, PartyEditModule and PartyBox's save for the party;
/// the item list, the use request and the character refetch for the power-up.
/// </summary>
public class PartyTests : PlayerWorld
{
	readonly GameServer.UserState m_User;

	public PartyTests()
	{
		// A new player as the title makes one, then the characters and the party.
		NewDevice(("Main", null), ("PartySelect", typeof(PartySelectScreen)));
		m_User = NewPlayer();

		// The user holds every front character and both supports of the master data.
		foreach (int id in new[] { 1, 2, 3, 4, 5001, 5002 })
			if (!m_User.Characters.Exists(c => c.MasterId == id))
				m_User.Characters.Add(new GameServer.UserCharacterState { Id = 100 + id, MasterId = id, Type = id > 5000 ? 2 : 1 });
		Run(m_Data.FetchUserCharacters());
	}

	static int[] Party(ApiData.UserCharacterSet p) { return new[] { p.front_chara_id, p.support_chara_id, p.bottom_chara_id, p.top_chara_id }; }

	/// <summary>What the sort popup hands back to SortModule: key i is off when its value is "0".</summary>
	static void Filter(SortModule sort, string field, params string[] values)
	{
		var filter = values.Select((v, i) => (v, i)).ToDictionary(x => x.i.ToString(), x => x.v);
		typeof(SortModule).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(sort, filter);
	}

	/// <summary>Taps save with a party that cannot be saved and returns the message shown.</summary>
	static string Refusal(PartyBox box)
	{
		box.OnClickSave();
		var popup = UnityEngine.Object.FindObjectOfType<PopupCommon>();
		string message = popup.transform.Find("m_MessageLabel").GetComponent<UnityEngine.UI.Text>().text;
		popup.Hide();
		Engine.RunFrames(2);
		return message;
	}

	[Fact]
	public void PartyChosenFromTheSortedListIsSavedAndComesBackFromTheServer()
	{
		SceneDirector.instance.NextScene(Scenes.PARTYSELECT);
		Run(() => UnityEngine.Object.FindObjectOfType<PartySelectScreen>() != null);
		var screen = UnityEngine.Object.FindObjectOfType<PartySelectScreen>();
		Engine.RunFrames(2);
		int front = m_User.FrontCharaId;
		List<ApiData.UserCharacter> fronts = null, supports = null;
		var sort = new SortModule();
		sort.Sort(CharacterType.FRONT, list => fronts = list);
		sort.Sort(CharacterType.SUB, list => supports = list);
		Assert.Equal(new[] { 1, 2, 3, 4 }, fronts.Select(c => c.master_id).OrderBy(i => i));
		var others = fronts.Where(c => c.master_id != front).ToList();

		var edit = new PartyEditModule();
		int edits = 0;
		edit.EditParty(2, others[0], () => edits++);
		edit.EditParty(3, others[1], () => edits++);
		edit.EditParty(1, supports.Find(c => c.master_id == 5002), () => edits++);
		// A character already in the party trades places with the one in the chosen slot.
		edit.EditParty(0, others[0], () => edits++);
		Assert.Equal(4, edits);

		var box = ResourceManager.LoadPrefab("Prefabs/UI/Widget/PartyBox").GetComponent<PartyBox>();
		box.parentClass = screen;
		box.Init(null);
		box.OnClickSave();
		Run(() => m_User.TopCharaId == others[1].master_id);
		Engine.RunFrames(120);
		int[] saved = { others[0].master_id, 5002, front, others[1].master_id };
		Assert.Equal(saved, new[] { m_User.FrontCharaId, m_User.SupportCharaId, m_User.BottomCharaId, m_User.TopCharaId });

		// An edit left unsaved is dropped when the screen closes; the saved party is kept.
		edit.EditParty(1, supports.Find(c => c.master_id == 5001), null);
		SceneDirector.instance.NextScene(Scenes.MAIN);
		Run(() => screen == null);
		Assert.Equal(saved, Party(m_Data.Proxy.UserPartyChara));
		Run(m_Data.FetchUserCharacterSet());
		Assert.Equal(saved, Party(m_Data.Proxy.UserPartyChara));
	}

	[Fact]
	public void SortDropsTheRaritiesAttributesAndCharactersSwitchedOff()
	{
		var sort = new SortModule();
		List<ApiData.UserCharacter> result = null;
		Filter(sort, "sortRare", "1", "1", "0");
		Filter(sort, "sortElement", "1", "0", "1", "1");
		Filter(sort, "sortCharacter", "1", "1", "1", "1", "0");
		sort.Sort(CharacterType.FRONT, list => result = list);
		// Master 3 has rarity 2, master 2 attribution 1 and master 4 control id 4.
		Assert.Equal(new[] { 1 }, result.Select(c => c.master_id));

		// Character key 0 stands for every character past the fifth (control id above 5).
		Filter(sort, "sortRare");
		Filter(sort, "sortElement");
		Filter(sort, "sortCharacter", "0");
		sort.Sort(CharacterType.FRONT, list => result = list);
		Assert.Equal(4, result.Count);
		sort.Sort(CharacterType.SUB, list => result = list);
		Assert.Empty(result);
	}

	[Fact]
	public void PartyMissingASlotTheUserCanFillIsNotSent()
	{
		int front = m_User.FrontCharaId;
		var others = m_Data.GetUserCharacterListByType(1).Where(c => c.master_id != front).ToList();
		var box = ResourceManager.LoadPrefab("Prefabs/UI/Widget/PartyBox").GetComponent<PartyBox>();
		var edit = new PartyEditModule();

		// Four front characters held: the bottom (2ND) and top (3RD) slots must be set.
		Assert.Contains("2ND", Refusal(box));
		// Moving the front character to the empty bottom slot leaves the front empty.
		edit.EditParty(2, m_Data.GetUserCharacterByMasterId(front), null);
		Assert.Contains("1ST", Refusal(box));
		edit.EditParty(0, others[0], null);
		Assert.Contains("3RD", Refusal(box));
		edit.EditParty(3, others[1], null);
		m_Data.Proxy.UserPartyChara.support_chara_id = 0;
		Assert.Contains("SUPPORT", Refusal(box));
		Assert.Equal(0, m_User.BottomCharaId);
	}

	[Fact]
	public void ExperienceItemRaisesTheLevelAsTheMasterTablesSay()
	{
		int chara = m_User.FrontCharaId;
		m_User.Items[1] = 3;
		int list = m_Data.RequestListUserItem();
		Run(() => !m_Data.IsBusy);
		Assert.True(HTTP.PacketSuccession(list));
		Assert.Equal(3, m_Data.Proxy.UserItem.Single(i => i.item_id == 1).num);

		int packet = m_Data.RequestExecUseItem(1, 2, chara);
		Run(() => !m_Data.IsBusy);
		Assert.True(HTTP.PacketSuccession(packet));
		Run(m_Data.FetchUserCharacters(true));

		// Item 1 gives 100 experience each; 200 reaches level 5 in ExpFrontTable.
		ApiData.ResultUseExpItem result = m_Data.Proxy.DataResultUseExpItem;
		Assert.Equal((0, 200, 5, 4, 0), (result.pre_exp, result.exp, result.lv, result.lvup, result.lvmax));
		ApiData.UserCharacter uc = m_Data.GetUserCharacterByMasterId(chara);
		Assert.Equal(200, uc.exp);
		Assert.Equal(MasterDataManager.instance.GetExpFrontByExpForNow(200).lv, uc.level);
		Assert.Equal(1, m_User.Items[1]);
	}

	[Fact]
	public void CostumeChangesOnlyAtTheMaxLevel()
	{
		int chara = 1;
		bool changed = false;
		// Below the max level the server refuses: its error popup closes and nothing follows.
		m_Data.StartCoroutine(PartyEditModule.ChangeCharacterAppeal(chara, () => changed = true));
		Run(() => UnityEngine.Object.FindObjectOfType<PopupCommon>() != null);
		var error = UnityEngine.Object.FindObjectOfType<PopupCommon>();
		Assert.Contains("90002", error.transform.Find("m_TitleLable").GetComponent<UnityEngine.UI.Text>().text);
		error.Hide();
		Engine.RunFrames(200);
		Assert.Null(UnityEngine.Object.FindObjectOfType<PopupCommon>());
		Assert.False(changed);
		Assert.Equal(0, m_Data.GetUserCharacterByMasterId(chara).evolution);

		// Master 1 has max level 10 (900 experience): two items of 500 stop there.
		m_User.Items[2] = 2;
		int packet = m_Data.RequestExecUseItem(2, 2, chara);
		Run(() => !m_Data.IsBusy);
		Assert.True(HTTP.PacketSuccession(packet));
		ApiData.ResultUseExpItem result = m_Data.Proxy.DataResultUseExpItem;
		Assert.Equal((900, 10, 1), (result.exp, result.lv, result.lvmax));

		m_Data.StartCoroutine(PartyEditModule.ChangeCharacterAppeal(chara, () => changed = true));
		Run(() => UnityEngine.Object.FindObjectOfType<PopupCommon>() != null);
		Assert.Equal(1, m_Data.GetUserCharacterByMasterId(chara).evolution);
		UnityEngine.Object.FindObjectOfType<PopupCommon>().Hide();
		Run(() => changed);
	}
}
