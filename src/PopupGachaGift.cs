/*
 * Shows a single reward from a gacha draw. Init reads the object id, kind and amount from the
 * data, with defaults of id 1, heart and amount 0, and writes the "GET" caption and the count. It
 * then puts the picture on one of three Images depending on the kind. Characters get a thumbnail
 * loaded through ResourceManager and their master-data name in the caption, owned items use
 * iconItem, and every other kind uses icon with a sprite from GetSprite.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PopupGachaGift : UIPopup
{
	#region EDITOR_SETTING_MEMBER
	//---------------------------------------
	// SerializeField
	// ここまで
	//---------------------------------------
	[SerializeField] private Image icon;
	[SerializeField] private Image iconItem;
	[SerializeField] private Image iconChar;
	[SerializeField] private Text txtCount;
	[SerializeField] private Text txtGetItem;
	/// <summary>
	/// Sprites for owned items, indexed by item id minus one.
	/// </summary>
	[SerializeField] private Sprite[] ItemIcons;

	/// <summary>
	/// Fixed sprites returned by GetSprite for the non-item kinds; ItemIcon_Coin also serves as the
	/// fallback for unlisted kinds.
	/// </summary>
	public Sprite ItemIcon_Coin;		// アイテム表示(コイン)
	public Sprite ItemIcon_Heart;		// アイテム表示(スタミナ)
	public Sprite ItemIcon_Diamond;	// アイテム表示(ダイヤ)
	public Sprite ItemIcon_Character;	// アイテム表示(キャラクター)

	#endregion

	#region PRIVATE_MEMBER
	//---------------------------------------
	// Enum
	// ここから
	//---------------------------------------



	//---------------------------------------
	// List
	// ここから
	//---------------------------------------

	//---------------------------------------
	// String 基本型
	// ここから
	//---------------------------------------
	//---------------------------------------
	// int, long, float, double 基本型
	// ここから
	//---------------------------------------

	//---------------------------------------
	// bool 基本型
	// ここから
	//---------------------------------------

	//---------------------------------------
	// Class型
	// ここから
	//---------------------------------------

	#endregion

	#region OVERRIDE_ABSTRACT_METHOD
	//---------------------------------------
	// 抽象メソッドのオーバーライド
	// ここから
	//---------------------------------------

	//---------------------------------------
	// Class型
	// ここから
	//---------------------------------------
	public override void Init(Dictionary<string, object> _Data, System.Action<object> _CallBackOnDone)
	{
		base.Init(_Data, _CallBackOnDone);

		int obj_id = Helper.GetFromDic<int>(_Data, "obj_id", 1);
		ItemIcon itemIcon = Helper.GetFromDic<ItemIcon>(_Data, "obj_kind", ItemIcon.KIND_HEART);
		// The caption starts from the generic name for the kind and id; the character branch below
		// replaces it with the master-data name.
		txtGetItem.text = PresentBoxList.ItemIconToName(itemIcon, obj_id) + "をGET！";
		txtCount.text = "x " + Helper.GetFromDic<int>(_Data, "obj_value", 0).ToString();

		if (itemIcon == ItemIcon.KIND_CHARACTER) {
			MasterData.CharacterMaster master = MasterDataManager.instance.GetCharaById(obj_id);
			// Friend-type characters use the front thumbnail, and the rest use the regular
			// character thumbnail.
			if (master.type == (int)eCharaType.TYPE_FRIEND) {
				ResourceManager.instance.SetupFrontThumbnailById(obj_id, false, iconChar);
			}
			else {
				ResourceManager.instance.SetupCharacterThumbnailById(obj_id, iconChar);
			}
			txtGetItem.text = master.name + "をGET！";
		} else if (itemIcon == ItemIcon.KIND_ITEM) {
			iconItem.sprite = GetSprite(itemIcon, obj_id);
		} else {
			icon.sprite = GetSprite(itemIcon, obj_id);
		}
	}

	//---------------------------------------
	// Class型
	// ここまで
	//---------------------------------------


	//---------------------------------------
	// 抽象メソッドのオーバーライド
	// ここまで
	//---------------------------------------
	#endregion

	#region PUBLIC_PUBLIC_METHOD
	//---------------------------------------
	// 汎用的に利用可能な public メソッド
	// ここから
	//---------------------------------------

	//---------------------------------------
	// UI
	// ここから
	//---------------------------------------
	public void OnClick_OK() {
		Hide();
	}
	//---------------------------------------
	// UI
	// ここまで
	//---------------------------------------

	//---------------------------------------
	// 汎用的に利用可能な public メソッド
	// ここまで
	//---------------------------------------
	#endregion

	private Sprite GetSprite(ItemIcon itemIcon, int obj_id) {
		switch (itemIcon) {
		case ItemIcon.KIND_COIN:
				return ItemIcon_Coin;
		case ItemIcon.KIND_HEART:
				return ItemIcon_Heart;
		case ItemIcon.KIND_DIAMOND:
				return ItemIcon_Diamond;
		case ItemIcon.KIND_CHARACTER:
				return ItemIcon_Character;
		case ItemIcon.KIND_ITEM:
			// Item id n maps to ItemIcons[n-1], so id 3 with five sprites gives element 2; an id
			// beyond the array length, or an unassigned array, yields null.
			if(ItemIcons != null && ItemIcons.Length >= obj_id)
				return ItemIcons[obj_id - 1];
			return null;
		default:
				// Kinds not listed fall back to the coin sprite.
				return ItemIcon_Coin;
		}
	}
}
