/*
 * Shows one mission reward per popup and chains rewards the same way the login bonus popups do.
 * Show builds a data dictionary from the head of a MissionReward list, plays the item-get sound
 * and opens the popup. Init reads that dictionary and uses defaults for missing keys. The callback
 * given to UIManager waits 0.2 seconds, drops the head, and then shows the next reward or calls
 * onClose once the list is empty.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// ミッションクリアポップアップクラス.
/// </summary>
public class PopupMissionClear : UIPopup
{
	/////////////
	// SerializeField

	/// <summary>
	/// ミッションテキスト
	/// </summary>
	[SerializeField]
	private Text txtMission;
	/// <summary>
	/// アイテムアイコンサムネイル
	/// </summary>
	[SerializeField]
	private Image icon;
	/// <summary>
	/// Receives character thumbnails only; icon receives the sprites for all other kinds.
	/// </summary>
	[SerializeField]
	private Image m_Icon_char;
	/// <summary>
	/// アイテムカウントテキスト
	/// </summary>
	[SerializeField]
	private Text txtCount;
	[SerializeField]
	private Text txtComment;
	/// <summary>
	/// タイトルテキスト
	/// </summary>
	[SerializeField]
	private Text txtTitle;

	/// <summary>
	/// 各アイテムのアイコン
	/// </summary>
	public Sprite ItemIcon_Coin;
	public Sprite ItemIcon_Heart;
	public Sprite ItemIcon_Diamond;
	public Sprite ItemIcon_Character;
	[SerializeField]
	private Sprite[] ItemIcons;

	/// <summary>
	/// Character master looked up in Init when the reward is a character.
	/// </summary>
	private MasterData.CharacterMaster m_Cm;
	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="_Data">craetor request data</param>
	public override void Init(Dictionary<string, object> _Data, Action<object> _CallBackOnDone)
	{
		base.Init(_Data, _CallBackOnDone);

		// The title changes only when the data carries title Training. A titleType of true picks
		// one text, and false or missing picks the other; for other data the prefab title stays.
		if (m_Data.ContainsKey("title") && (string)_Data["title"] == "Training")
		{
			if (m_Data.ContainsKey("titleType") && (bool)_Data["titleType"])
			{
				txtTitle.text = "師匠からの差し入れ";
			}
			else
			{
				txtTitle.text = "弟子からのお礼";
			}
		}

		// Missing keys fall back to KIND_HEART, obj_id 1, the text no text ... and a count of 0.
		ItemIcon itemIcon = Helper.GetFromDic<ItemIcon>(_Data,"itemIcon",ItemIcon.KIND_HEART);
		int objId = Helper.GetFromDic<int>(_Data,"obj_id",1);
		txtComment.text = "報酬『"+ PresentBoxList.ItemIconToName(itemIcon,objId) + "』GET !";

		Debug.Log("***** itemIcon : " + itemIcon);
		if (itemIcon != ItemIcon.KIND_CHARACTER)
		{
			icon.sprite = GetSprite(itemIcon,objId);
		}
		else
		{
			// For characters the reward line is rewritten with the master's name in place of
			// ItemIconToName's result.
			m_Cm = MasterDataManager.instance.GetCharaById(objId);

			if (m_Cm.type == 1)
			{
				ResourceManager.instance.SetupFrontThumbnailById (objId, false, m_Icon_char);
			}
			else
			{
				ResourceManager.instance.SetupCharacterThumbnailById (objId, m_Icon_char);
			}

			txtComment.text = "報酬『"+ m_Cm.name + "』GET !";
		}

		txtMission.text = Helper.GetFromDic<string>(_Data, "txtMission", "no text ...").ToString ();
		txtCount.text = "x " + Helper.GetFromDic<int>(_Data, "count", 0).ToString();
	}

	/////////////
	// SerializeField Methods

	/// <summary>
	/// 確認ボタン.
	/// </summary>
	public void OnClick_OK()
	{
		this.Hide();
	}

	/////////////
	// Private Methods

	private Sprite GetSprite(ItemIcon itemIcon,int obj_id)
	{
		switch (itemIcon)
		{
			case ItemIcon.KIND_COIN : return ItemIcon_Coin;
			case ItemIcon.KIND_HEART : return ItemIcon_Heart;
			case ItemIcon.KIND_DIAMOND : return ItemIcon_Diamond;
			case ItemIcon.KIND_CHARACTER : return ItemIcon_Character;
			// obj_id is 1-based here too, so obj_id 2 returns ItemIcons[1]; ids past the array
			// length give null.
			case ItemIcon.KIND_ITEM:
				//obj_idはItemMasterの値
				if (ItemIcons != null && ItemIcons.Length >= obj_id)
				{
					return ItemIcons[obj_id-1];
				}
				else
				{
					return null;
				}
			// Unknown kinds fall back to the coin sprite, whereas the login bonus popup returns
			// null.
			default : return ItemIcon_Coin;
		}
	}


	/////////////
	// Static Methods

	/// <summary>
	/// ミッションクリアのポップアップ
	/// </summary>
	public static void Show(List<ApiData.MissionReward> missionRewards, MonoBehaviour mono, NoParameterDel onClose)
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data["txtMission"] = missionRewards[0].mission.text;
		data["count"] = missionRewards[0].mission.obj_value;
		data["itemIcon"] = (ItemIcon)missionRewards[0].mission.obj_kind;
		data["obj_id"] = missionRewards[0].mission.obj_id;

		UIManager.ShowPopup ("PopupMissionClear", data, data2 =>
		{
			UIManager.OnCoverOnHeader();
			mono.StartCoroutine(ShowNextPopupMissionClear(missionRewards, mono,onClose));
		});

		// Plays once per reward, since Show runs again for each popup in the chain.
		AudioManager.PlayEffect(AudioConstants.SE(SE.ITEM_GET_JG), 1f, (int)PRIORITY.ON_SPECIALSOUND);
	}

	/// <summary>
	/// 次のポップアップを表示する前に間隔空けるためのコルーチン.
	/// </summary>
	private static System.Collections.IEnumerator ShowNextPopupMissionClear(List<ApiData.MissionReward> missionRewards, MonoBehaviour mono, NoParameterDel onClose)
	{
		yield return new WaitForSeconds(0.2f);
		// Removes from the caller's own list, so that list is empty when onClose runs.
		missionRewards.RemoveAt(0);
		if (missionRewards.Count > 0)
		{
			Show(missionRewards, mono, onClose);
		}
		else
		{
			if (onClose != null)
			{
				onClose();
			}
		}
	}
}
