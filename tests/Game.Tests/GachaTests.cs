using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Gacha against the game server stand-in. The gacha list builds itself, but its banner
/// tap reads UIManager's popup root by a path (UIManager(Clone)/Root/Popup) that the prefab
/// stand-in does not hold, and the effect stops at its manager's serialized arrays; so the tests
/// make the calls of their handlers in order: the list request, the draw popup and
/// Gacha.ExecGacha, the result screen's refetches, and the history request.
/// </summary>
public class GachaTests : PlayerWorld
{
	const int PREMIUM_ONE = 201, PREMIUM_TEN = 202;

	readonly GameServer.UserState m_User;

	public GachaTests()
	{
		// A new player as the title makes one: version, assets and master data, the first draw, the
		// account; then the gacha scene.
		NewDevice(("Gacha", typeof(Gacha)), ("GachaEffect", typeof(GachaEffect)), ("GachaResult", typeof(GachaResultHandler)));
		m_User = NewPlayer();
		SceneDirector.instance.NextScene(Scenes.GACHA);
		// Its start builds the list, then shows the first visit's two help pages, which the player
		// pages through and closes.
		Run(() => Find<PopupTutorial>() != null);
		Find<PopupTutorial>().OnClick_Next();
		Find<PopupTutorial>().OnClick_OK();
		Run(() => UIManager.CountPopup() == 0);
	}

	public override void Dispose()
	{
		// Gacha listens to Lean Touch's static swipe event until it is destroyed.
		if (Gacha.instance != null) UnityEngine.Object.Destroy(Gacha.instance.gameObject);
		Engine.RunFrame();
		base.Dispose();
	}

	/// <summary>What Gacha.OnClickBanner hands PopupGacha for the diamond gacha (group 20): its one
	/// and ten draws paid with diamonds fill the "…2" slots; every other slot is -1.</summary>
	Dictionary<string, object> DiamondGachaPopupData()
	{
		var list = m_Data.Proxy.ListGacha.Where(g => g.group_id == 20).ToList();
		var data = new Dictionary<string, object> { ["title"] = list[0].name, ["limit"] = 0, ["num_do"] = 0 };
		foreach (string key in ("have_coin have_diamond_bought have_event_point id_one need_one num_one_step num_one_step_max one_appeal"
			+ " id_ten need_ten num_ten_step num_ten_step_max ten_appeal num_one2_step num_ten2_step").Split(' '))
			data[key] = -1;
		data["have_diamond"] = m_Data.Proxy.UserInfoData.diamond + m_Data.Proxy.UserInfoData.free_diamond;
		foreach (ApiData.GachaList g in list)
		{
			string slot = g.num == 1 ? "one2" : "ten2";
			data["id_" + slot] = g.id;
			data["need_" + slot] = g.payment_num;
			data["num_" + slot + "_step_max"] = g.max_step;
			data[slot + "_appeal"] = g.appeal_id;
		}
		return data;
	}

	static bool Enabled(PopupGacha popup, string button)
	{
		return ((EffectButton)typeof(PopupGacha).GetField(button, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(popup)).enabled;
	}

	[Fact]
	public void ADrawFromTheListSpendsDiamondsAndItsCharacterComesBackInTheListAndTheHistory()
	{
		Run(m_Data.RequestListGacha());
		ApiData.GachaList one = m_Data.Proxy.ListGacha.Single(g => g.id == PREMIUM_ONE);
		Assert.Equal(1002, one.payment_id);
		Run(m_Data.FetchUserCharacters(false));
		int owned = m_Data.Proxy.UserCharacters.Count;
		int diamonds = m_Data.Proxy.UserInfoData.free_diamond;

		// The player confirms the single draw; the popup hands its id to Gacha, which draws and goes
		// on to the effect.
		var popup = (PopupGacha)UIManager.ShowPopup("PopupGacha", DiamondGachaPopupData(), d => Gacha.instance.ExecGacha((Dictionary<string, object>)d));
		Assert.True(Enabled(popup, "m_BtnOne2"));
		popup.OnNO();
		Run(() => SceneDirector.instance.IsSameScene(Scenes.GACHA_EFFECT));
		ApiData.GachaResult drawn = Assert.Single(m_Data.Proxy.ListGachaResult);
		Assert.NotNull(MasterDataManager.instance.GetCharaById(drawn.chara_id));

		// The effect's skip leads to the result screen, which refetches the user and the characters.
		UnityEngine.Object.FindObjectOfType<GachaEffect>().OnBtnClickNextScene();
		Run(() => SceneDirector.instance.IsSameScene(Scenes.GACHA_RESULT));
		Run(m_Data.FetchUserInfo());
		Run(m_Data.FetchUserCharacters(false));
		Assert.Equal(diamonds - one.payment_num, m_Data.Proxy.UserInfoData.free_diamond);
		Assert.NotNull(m_Data.GetUserCharacterByMasterId(drawn.chara_id));
		Assert.Equal(owned + (drawn.exist == 0 ? 1 : 0), m_Data.Proxy.UserCharacters.Count);

		int history = m_Data.RequestListHistoryGacha();
		Run(() => !m_Data.IsBusy);
		Assert.True(HTTP.PacketSuccession(history));
		ApiData.GachaHistory entry = Assert.Single(m_Data.Proxy.ListGachaHistory);
		Assert.Equal(PREMIUM_ONE, entry.gasha_id);
		Assert.Equal(new[] { drawn.chara_id }, entry.item.Select(i => i.obj_id));
		Assert.Equal((int)ItemIcon.KIND_CHARACTER, entry.item[0].obj_kind);
	}

	[Fact]
	public void ADrawTheUserCannotPayIsOfferedDisabledAndWhenSentIsRefusedAndTheScreenStays()
	{
		m_User.FreeDiamond = 45;
		Run(m_Data.FetchUserInfo());
		Run(m_Data.RequestListGacha());
		int owned = m_User.Characters.Count;
		List<ApiData.GachaResult> last = m_Data.Proxy.ListGachaResult;

		// 45 diamonds pay the single draw (5) but not the ten (50).
		var popup = (PopupGacha)UIManager.ShowPopup("PopupGacha", DiamondGachaPopupData(), null);
		Assert.True(Enabled(popup, "m_BtnOne2"));
		Assert.False(Enabled(popup, "m_BtnTen2"));
		popup.OnOK();
		Run(() => UIManager.CountPopup() == 0);

		// Sent anyway, the ten draw is refused: the error is shown, and once it is closed the player
		// is still on the gacha list with nothing spent or drawn.
		Gacha.instance.ExecGacha(new Dictionary<string, object> { ["exec"] = PREMIUM_TEN });
		Run(() => UnityEngine.Object.FindObjectOfType<PopupCommon>() != null);
		PopupCommon error = UnityEngine.Object.FindObjectOfType<PopupCommon>();
		Assert.StartsWith("通信エラー:", error.transform.Find("m_TitleLable").GetComponent<UnityEngine.UI.Text>().text);
		error.Hide();
		Run(() => !m_Data.IsBusy && UIManager.CountPopup() == 0);
		Engine.RunFrames(300);

		Assert.True(SceneDirector.instance.IsSameScene(Scenes.GACHA));
		Assert.Same(last, m_Data.Proxy.ListGachaResult);
		Assert.Equal(45, m_User.FreeDiamond);
		Assert.Equal(owned, m_User.Characters.Count);
	}
}
