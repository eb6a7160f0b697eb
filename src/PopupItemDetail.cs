/*
 * Shows one power-up item for one character, lets the player pick how many to use, sends the use
 * request and then plays the result effect. Init reads the id, have, char and evo keys from the
 * data that PopupItemList.OnClickItem builds. It also loads master and user records and works out
 * how many items can be used before the level cap. The plus and minus buttons change m_NumItemUse
 * and call setParam to redraw the preview. OnClickOK starts ExecUseItem, which sends the request,
 * refetches the characters and spawns the effect prefab. Item type decides whether character
 * experience or skill experience is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using ApiData;
using MasterData;

public class PopupItemDetail : UIPopup {
	[ SerializeField ] private Image m_IconItem = null;
	[ SerializeField ] private Image m_IconChar = null;
	[ SerializeField ] private Image m_GageSkill = null;

	[ SerializeField ] private Text m_TextNameItem1 = null;
	[ SerializeField ] private Text m_TextInfoItem = null;
	[ SerializeField ] private Text m_TextNumItemBefore = null;
	[ SerializeField ] private Text m_TextNumItemAfter = null;
	[ SerializeField ] private Text m_TextNumItemUse1 = null;
	[ SerializeField ] private Text m_TextExpGet = null;
	[ SerializeField ] private Text m_TextNumItemUse2 = null;
	[ SerializeField ] private Text m_TextNameItem2 = null;
	[ SerializeField ] private Button m_BtnPlus = null;
	[ SerializeField ] private Button m_BtnMinus = null;
	[ SerializeField ] private EffectButton m_BtnOK = null;
	[ SerializeField ] private EffectButton m_BtnNO = null;
	[ SerializeField ] private EffectButton m_BtnClose = null;

	[ SerializeField ] private GameObject m_SetPartsLevelSkill = null;
	[ SerializeField ] private GameObject m_SetPartsLevelChar = null;

	private Image m_GageExp = null;
	private Text m_TextMaxLv = null;
	private NumberManager m_NumLvChar = null;

	/// <summary>
	/// Effect name handed to GachaResultEffectManager, chosen in ExecUseItem from the server
	/// result.
	/// </summary>
	private string m_StateEffect;

	private Sprite[] m_SpriteIconItem;

	private UserCharacter m_Uc;
	private CharacterMaster m_Cm;
	private SkillMaster m_Sm;
	private List<ItemMaster> m_ListItemMaster;
	private ItemMaster m_ItemMaster;
	private TYPE_ITEM_POWER_UP m_Type;

	private int m_IdItem = 0;
	private int m_NumItemHave = 0;
	private int m_TargetChar = 0;
	private int m_TargetCharEvo = 0;

	private int m_NumItemUse = 0;
	/// <summary>
	/// Upper bound for m_NumItemUse: the items held, or fewer if fewer items already reach the
	/// max-level experience.
	/// </summary>
	private int m_NumItemUsable = 0;

	private ExpFrontMaster m_NowLvData;
	private ExpFrontMaster m_MaxLvData;

	private ExpSkillMaster m_NowSkillData;
	private ExpSkillMaster m_MaxSkillData;

	private GameObject m_Obj;

	private ResultUseExpItem m_ResUseItem = null;

	/// <summary>
	/// Copied into m_Data["StatusChanged"] so the caller can tell whether a use went through.
	/// </summary>
	private bool isStatusChanged = false;

	/// <summary>
	/// Support frames indexed by character rarity, so rarity is expected to be 0 to 2.
	/// </summary>
	private Sprite[] m_SpriteElement = new Sprite[3];

	public override void Init( Dictionary<string, object> _Data, Action<object> _CallBackOnDone ) {
		base.Init(_Data, _CallBackOnDone);

		UIManager.ConnectionWait(true);
		// Writes false up front, so the key exists even when the popup closes without a use.
		m_Data["StatusChanged"] = isStatusChanged;

		m_IdItem = int.Parse(_Data["id"].ToString());
		m_NumItemHave = int.Parse(_Data["have"].ToString());
		m_TargetChar = int.Parse(_Data["char"].ToString());
		m_TargetCharEvo = int.Parse(_Data["evo"].ToString());

		Debug.Log("***** m_IdItem : " + m_IdItem);
		Debug.Log("***** m_NumItemHave : " + m_NumItemHave);
		Debug.Log("***** m_TargetChar : " + m_TargetChar);
		Debug.Log("***** m_TargetCharEvo : " + m_TargetCharEvo);

		m_Cm = MasterDataManager.instance.GetCharaById(m_TargetChar);
		m_Uc = UserDataManager.instance.GetUserCharacterByMasterId(m_TargetChar);
		m_Sm = MasterDataManager.instance.GetSkillById(m_Cm.skill_id);

		// The last master entry whose id matches becomes m_ItemMaster.
		m_ListItemMaster = MasterDataManager.instance.GetItemMaster();
		for(int i = 0; i < m_ListItemMaster.Count; i ++) {
			if(m_IdItem == m_ListItemMaster[i].id) {
				m_ItemMaster = m_ListItemMaster[i];
			}
		}

		m_Type = (TYPE_ITEM_POWER_UP)m_ItemMaster.type;

		m_TextNumItemBefore.text = m_NumItemHave.ToString();
		m_TextNameItem1.text = m_ItemMaster.name;
		m_TextNameItem2.text = m_ItemMaster.name + "を";
		m_TextInfoItem.text = m_ItemMaster.description;

		m_SpriteIconItem = Resources.LoadAll<Sprite>("Texture/IconItem");
		// Item icons are indexed by id minus one, so item id 3 uses sprite 2.
		m_IconItem.sprite = m_SpriteIconItem[m_ItemMaster.id - 1];

		// Type 1 characters get the front thumbnail, with the evolved look when evo is above zero.
		if(m_Cm.type == 1) {
			ResourceManager.instance.SetupFrontThumbnailById(m_TargetChar, (m_TargetCharEvo > 0), m_IconChar);
		}
		else {
			ResourceManager.instance.SetupCharacterThumbnailById(m_TargetChar, m_IconChar);
		}

		m_NumItemUse = 1;
		m_NumItemUsable = m_NumItemHave;
		int result;
		if(m_Type == TYPE_ITEM_POWER_UP.UP_EXP) {
			m_SetPartsLevelSkill.SetActive(false);

			m_GageExp = m_SetPartsLevelChar.transform.FindChild("setGage/gage").GetComponent<Image>();
			m_TextMaxLv = m_SetPartsLevelChar.transform.FindChild("maxLevel/value").GetComponent<Text>();
			m_NumLvChar = m_SetPartsLevelChar.transform.FindChild("setGage/Level_star/Star/math").GetComponent<NumberManager>();
			m_TextMaxLv.text = m_Cm.max_level.ToString();
			m_MaxLvData = MasterDataManager.instance.GetExpFrontByLevel(m_Cm.max_level);

			Debug.Log("now exp : " + m_Uc.exp + " / max exp : " + m_MaxLvData.exp);

			// Finds the smallest count that reaches max experience. Example: exp 100, max 500,
			// effect 150 gives 250, 400, then 550 at i = 2, so usable is 3. If the cap is never
			// reached, usable stays at the count held.
			for(int i = 0; i < m_NumItemHave; i ++) {
				result = m_Uc.exp + ((i + 1) * m_ItemMaster.effect_value_1);
				Debug.Log("check exp : " + result);
				if(m_MaxLvData.exp <= result) {
					m_NumItemUsable = (i + 1);
					break;
				}
			}

			Debug.Log("m_NumItemUsable : " + m_NumItemUsable);
		}
		else {
			m_SetPartsLevelChar.SetActive(false);

			m_GageExp = m_SetPartsLevelSkill.transform.FindChild("setGage/gage").GetComponent<Image>();
			m_TextMaxLv = m_SetPartsLevelSkill.transform.FindChild("maxLevel/value").GetComponent<Text>();
			m_NumLvChar = m_SetPartsLevelSkill.transform.FindChild("setGage/Level_star/Star/math").GetComponent<NumberManager>();
			m_TextMaxLv.text = m_Sm.max_level.ToString();
			m_MaxSkillData = MasterDataManager.instance.GetExpSkillByLevel(m_Sm.max_level);

			Debug.Log("now exp : " + m_Uc.skill_exp + " / max exp : " + m_MaxSkillData.exp);

			for(int i = 0; i < m_NumItemHave; i ++) {
				result = m_Uc.skill_exp + ((i + 1) * m_ItemMaster.effect_value_1);
				Debug.Log("check exp : " + result);
				if(m_MaxSkillData.exp <= result) {
					m_NumItemUsable = (i + 1);
					break;
				}
			}

			Debug.Log("m_NumItemUsable : " + m_NumItemUsable);
		}

		if(m_Cm.type == 1) {
		}
		else {
			// Only the first three SupportFrame sprites are kept. Type 1 characters skip this
			// because ExecUseItem gives them an avatar instead of a frame.
			Sprite[] spriteElement = Resources.LoadAll<Sprite>("Texture/SupportFrame");
			for(int i = 0; i < m_SpriteElement.Length; i ++) {
				Debug.Log(spriteElement[i].name);
				m_SpriteElement[i] = spriteElement[i];
			}
		}

		// The count starts at 1, so minus starts disabled and plus is enabled only when more than
		// one item is usable.
		m_BtnMinus.interactable = false;
		if(m_NumItemUsable > 1) {
			m_BtnPlus.interactable = true;
		}
		else {
			m_BtnPlus.interactable = false;
		}

		setParam();
	}

	protected override void OnInitialized() {
		if(m_Data == null) {
			UIManager.ConnectionWait(false);
			m_CallBackOnDone = null;
			Hide();
		}
	}

	public override void Hide() {
		UIManager.ConnectionWait(false);
		m_CallBackOnDone = null;
		base.Hide();
	}

	public void OnClickPlus() {
		Debug.Log("-------------------------------------------------- PopupItemDetail.OnClicAdd()");

		// Disables plus when the new count reaches the usable bound. Example: usable 3, use 2
		// gives 3 <= 3, so plus is disabled and the count becomes 3.
		if(m_NumItemUsable <= m_NumItemUse + 1) {
			m_BtnPlus.interactable = false;
		}

		m_NumItemUse ++;
		setParam();

		m_BtnMinus.interactable = true;
	}

	public void OnClickMinus() {
		Debug.Log("-------------------------------------------------- PopupItemDetail.OnClickDecrease()");

		// Disables minus once the count falls to 1. Example: use 2 gives 1 <= 1, so minus is
		// disabled and the count becomes 1.
		if(m_NumItemUse - 1 <= 1) {
			m_BtnMinus.interactable = false;
		}

		m_NumItemUse --;
		setParam();

		m_BtnPlus.interactable = true;
	}

	public void OnClickOK() {
		Debug.Log("-------------------------------------------------- PopupItemDetail.OnClicOK()");
		// Turns off all three buttons so the request cannot be sent twice or the popup closed
		// while it runs.
		m_BtnOK.enabled = false;
		m_BtnNO.enabled = false;
		m_BtnClose.enabled = false;

		// Hides the item list popup behind this one, found by its scene path.
		if(GameObject.Find("UIManager(Clone)/Root/Popup/PopupItemList") && GameObject.Find("UIManager(Clone)/Root/Popup/PopupItemList") != null) {
			GameObject.Find("UIManager(Clone)/Root/Popup/PopupItemList").GetComponent<PopupItemList>().Hide();
		}

		UIManager.ConnectionWait(true);

		StartCoroutine(ExecUseItem());
	}

	

	private IEnumerator ExecUseItem() {
		int packetNumber = UserDataManager.instance.RequestExecUseItem(m_IdItem, m_NumItemUse, m_TargetChar);
		while(UserDataManager.instance.IsBusy) yield return null;
		// On a failed packet the coroutine stops here and the popup stays open.
		if(!HTTP.PacketSuccession(packetNumber)) yield break;

		// ユーザーキャラクターリスト取得
		HTTPPacket packet = UserDataManager.instance.FetchUserCharacters(true);
		// Keeps retrying the character fetch, polling each second while it is busy. It gives up if
		// the packet is marked forced.
		while(!packet.isSucceeded) {
			while(packet.isBusy) yield return new WaitForSeconds(1f);
			yield return new WaitForEndOfFrame();
			if(packet.isForced) yield break;
			if(!packet.isSucceeded) packet = UserDataManager.instance.FetchUserCharacters(true);
		}

		isStatusChanged = true;
		UIManager.ConnectionWait(false);

		m_ResUseItem = UserDataManager.instance.Proxy.DataResultUseExpItem;
		// Reloads the user character so that skill_level reflects the use.
		m_Uc = UserDataManager.instance.GetUserCharacterByMasterId(m_TargetChar);

		int exp_pre = 0;
		int exp_new = 0;
		int lv = 0;
		int lv_up = 0;
		TypeExp type = TypeExp.SKILL;

		// Priority order: skill max, character max, skill experience gain, character experience
		// gain. If none matches, the zeros and the earlier m_StateEffect value are passed on.
		if(m_ResUseItem.skill_lvmax == 1) {
			m_StateEffect = "SkillLvUpMax";
			exp_pre = m_ResUseItem.skill_pre_exp;
			exp_new = m_ResUseItem.skill_exp;
			lv = m_Uc.skill_level;
			lv_up = m_ResUseItem.skill_lvup;
			type = TypeExp.SKILL;
		}
		else if(m_ResUseItem.lvmax == 1) {
			m_StateEffect = "CharaLvUpMax";
			exp_pre = m_ResUseItem.pre_exp;
			exp_new = m_ResUseItem.exp;
			lv = m_ResUseItem.lv;
			lv_up = m_ResUseItem.lvup;
			type = TypeExp.FRONT;
		}
		else if(m_ResUseItem.skill_pre_exp < m_ResUseItem.skill_exp) {
			m_StateEffect = "SkillLvUp";
			exp_pre = m_ResUseItem.skill_pre_exp;
			exp_new = m_ResUseItem.skill_exp;
			lv = m_Uc.skill_level;
			lv_up = m_ResUseItem.skill_lvup;
			type = TypeExp.SKILL;
		}
		else if(m_ResUseItem.pre_exp < m_ResUseItem.exp) {
			m_StateEffect = "CharaLvUp";
			exp_pre = m_ResUseItem.pre_exp;
			exp_new = m_ResUseItem.exp;
			lv = m_ResUseItem.lv;
			lv_up = m_ResUseItem.lvup;
			type = TypeExp.FRONT;
		}

		Debug.Log(m_StateEffect + " : exp_pre = " + exp_pre + " / exp_new = " + exp_new + " / lv = " + lv + " / lv_up = " + lv_up);

		// Local m_Obj hides the field of the same name; the prefab is put under Canvas at the
		// origin with unit scale.
		GameObject m_Obj = ResourceManager.LoadPrefab("Prefabs/UI/Gacha/GachaResult");
		m_Obj.transform.SetParent(GameObject.Find("Canvas").transform);
		m_Obj.transform.localPosition = Vector3.zero;
		m_Obj.transform.localScale = Vector3.one;

		UIManager.DrawShareMenu(false ,true,true);

		if(m_Cm.type == 1) {
			m_Obj.GetComponent<GachaResultEffectManager>().SetParam(m_TargetChar, null, m_StateEffect, 1, 
				CommonAvatarLoader.instance.LoadByMasterId(m_TargetChar, AvatarType.PLAYER, false, AVATAR_SIZE.LARGE, true),
				m_SpriteIconItem[m_ItemMaster.id - 1]);
		}
		else {
			ResourceManager.instance.SetupCharacterGcThumbnailById(m_TargetChar, m_Obj.transform.FindChild("Character/CharacterImg").GetComponent<Image>());
			// Frame sprite is picked by rarity from the three copied in Init.
			m_Obj.transform.FindChild("Character/CharacterImg/SupportFrame").GetComponent<Image>().sprite = m_SpriteElement[m_Cm.rarity];
			m_Obj.transform.FindChild("Character/Character_white").GetComponent<Image>().sprite = null;
			ResourceManager.instance.SetupCharacterGcThumbnailById(m_TargetChar, m_Obj.transform.FindChild("Character/Character_BL").GetComponent<Image>());
			m_Obj.GetComponent<GachaResultEffectManager>().SetParam(m_TargetChar, null, m_StateEffect, 1, 
				null,
				m_SpriteIconItem[m_ItemMaster.id - 1]);
		}

		// The gauge animates from the level before the use (lv minus lv_up) to lv, and from
		// exp_pre to exp_new.
		m_Obj.GetComponent<GachaResultEffectManager>().SetParamGage(type, lv - lv_up, lv, exp_pre, exp_new);

		// Clears the cached user item list in the proxy.
		UserDataManager.instance.Proxy.UserItem = null;
		m_Data["StatusChanged"] = isStatusChanged;

		// Calls base.Hide directly, bypassing this class's Hide override. So m_CallBackOnDone is
		// not cleared and the caller can still receive m_Data.
		base.Hide();
	}

	private void setParam() {
		m_TextNumItemUse1.text = m_TextNumItemUse2.text = m_NumItemUse.ToString();
		// Preview of items left after the use, and the experience gained as effect_value_1 times
		// the count.
		m_TextNumItemAfter.text = (m_NumItemHave - m_NumItemUse).ToString();

		m_TextExpGet.text = (m_ItemMaster.effect_value_1 * m_NumItemUse).ToString();

		if(m_Type == TYPE_ITEM_POWER_UP.UP_EXP) {
			// Looks up the level record for the total experience after the use, and the record for
			// the level after it.
			ExpFrontMaster newExpData = MasterDataManager.instance.GetExpFrontByExpForNow(m_Uc.exp + (m_ItemMaster.effect_value_1 * m_NumItemUse));
			ExpFrontMaster nextExpData = MasterDataManager.instance.GetExpFrontByLevel(newExpData.lv + 1);

			Debug.Log("*** draw newExpData.lv : " + newExpData.lv);
			Debug.Log("*** draw newExpData.exp : " + newExpData.exp);

			if(nextExpData != null) {
				Debug.Log("*** nextExpData.lv : " + nextExpData.lv);
				Debug.Log("*** nextExpData.exp : " + nextExpData.exp);
			}

			m_NumLvChar.Value = newExpData.lv;

			// now kyara level under MAX
			if(m_Uc.level < m_Cm.max_level) {
				// new level under MAX
				if(newExpData.lv < m_Cm.max_level) {
					// The gauge shows progress within the new level. Example: level starts at
					// 1000, next level at 1500, total 1200 gives 200 / 500 = 0.4.
					int need = nextExpData.exp - newExpData.exp;
					int have = (m_Uc.exp + (m_ItemMaster.effect_value_1 * m_NumItemUse)) - newExpData.exp;

					Debug.Log("have : " + have + " / need : " + need);

					m_GageExp.fillAmount = (float)have / (float)need;
				}
				// new level is MAX
				else {
					Debug.Log("max exp : " + m_MaxLvData.exp + " < get exp : " + (m_Uc.exp + (m_ItemMaster.effect_value_1 * m_NumItemUse)));

					// When the total passes max-level experience, the shown gain is clipped.
					// Example: max 5000, current 4800, gain 300 shows 200.
					if(m_MaxLvData.exp < m_Uc.exp + (m_ItemMaster.effect_value_1 * m_NumItemUse)) {
						Debug.Log("correct!!");
						m_TextExpGet.text = (m_MaxLvData.exp - m_Uc.exp).ToString();
						m_NumLvChar.Value = m_Cm.max_level;
					}

					m_GageExp.fillAmount = 1f;
				}
			}
			// now kyara level is MAX
			else {
				m_NumLvChar.Value = m_Cm.max_level;
				m_GageExp.fillAmount = 1f;
				// A character already at max level can't use experience items, so OK is disabled.
				m_BtnOK.enabled = false;
			}
		}
		else {
			// Same gauge logic as the character branch, but using skill experience and the skill's
			// max level.
			ExpSkillMaster newExpData = MasterDataManager.instance.GetExpSkillByExpForNow(m_Uc.skill_exp + (m_ItemMaster.effect_value_1 * m_NumItemUse));
			ExpSkillMaster nextExpData = MasterDataManager.instance.GetExpSkillByLevel(newExpData.lv + 1);

			Debug.Log("*** draw newExpSkill.lv : " + newExpData.lv);
			Debug.Log("*** draw newExpSkill.exp : " + newExpData.exp);

			if(nextExpData != null) {
				Debug.Log("*** nextExpSkill.lv : " + nextExpData.lv);
				Debug.Log("*** nextExpSkill.exp : " + nextExpData.exp);
			}

			m_NumLvChar.Value = newExpData.lv;

			// now kyara level under MAX
			if(m_Uc.skill_level < m_Sm.max_level) {
				// new level under MAX
				if(newExpData.lv < m_Sm.max_level) {
					int need = nextExpData.exp - newExpData.exp;
					int have = (m_Uc.skill_exp + (m_ItemMaster.effect_value_1 * m_NumItemUse)) - newExpData.exp;

					Debug.Log("have : " + have + " / need : " + need);

					m_GageExp.fillAmount = (float)have / (float)need;
				}
				// new level is MAX
				else {
					Debug.Log("max exp : " + m_MaxSkillData.exp + " < get exp : " + (m_Uc.skill_exp + (m_ItemMaster.effect_value_1 * m_NumItemUse)));

					if(m_MaxSkillData.exp < m_Uc.skill_exp + (m_ItemMaster.effect_value_1 * m_NumItemUse)) {
						Debug.Log("correct!!");
						m_TextExpGet.text = (m_MaxSkillData.exp - m_Uc.skill_exp).ToString();
						m_NumLvChar.Value = m_Sm.max_level;
					}

					m_GageExp.fillAmount = 1f;
				}
			}
			// now kyara level is MAX
			else {
				m_NumLvChar.Value = m_Sm.max_level;
				m_GageExp.fillAmount = 1f;
				// A skill already at max level can't use the item, so OK is disabled.
				m_BtnOK.enabled = false;
			}
		}

	}
}
