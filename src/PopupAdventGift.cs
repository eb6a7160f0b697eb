/*
 * Shows a popup for one received gift. Init decides from the "mode" entry where the gift's kind,
 * id and amount come from: in ADVENT mode they come from the user data proxy's advent gift, and in
 * EVENT mode from the passed data. It then fills the icon, count and caption. Character gifts
 * instead get a thumbnail and the character's name with no count. The OK button only hides the
 * popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class PopupAdventGift : UIPopup {


	[SerializeField]
	private Image icon;
	[SerializeField]
	private Image iconChar;
	[SerializeField]
	private Text txtCount;
	[SerializeField]
	private Text txtComment;

	public Sprite ItemIcon_Coin;
	public Sprite ItemIcon_Heart;
	public Sprite ItemIcon_Diamond;
	public Sprite ItemIcon_Character;
	[SerializeField]
	private Sprite[] ItemIcons;

	[SerializeField]
	private GameObject m_LogoSuccess;
	[SerializeField]
	private Text	m_Title;



	/// <summary>
	/// Values arrive as integers under "mode": 0 selects ADVENT and 1 selects EVENT.
	/// </summary>
	enum MODE_GIFT{
		ADVENT,
		EVENT,
	}
	private MODE_GIFT mode;

	int	obj_kind;
	int obj_id;
	int obj_value;

	public override void Init (Dictionary<string, object> _Data, Action<object> _CallBackOnDone) {
		base.Init (_Data, _CallBackOnDone);

		// Without a "mode" key the field keeps its default, ADVENT. Convert.ToInt32 accepts any
		// boxed numeric type or a numeric string.
		if( m_Data.ContainsKey("mode")){
			this.mode = (MODE_GIFT)Convert.ToInt32(m_Data["mode"]);
		}

		if( this.mode == MODE_GIFT.ADVENT){
			this.m_LogoSuccess.SetActive(true);
			this.m_Title.text = "討伐報酬";
			this.obj_kind = StaticMonoBehaviour<UserDataManager>.instance.Proxy.AdventGift.obj_kind;
			this.obj_id = StaticMonoBehaviour<UserDataManager>.instance.Proxy.AdventGift.obj_id;
			this.obj_value = StaticMonoBehaviour<UserDataManager>.instance.Proxy.AdventGift.obj_value;
		}else{
			this.m_LogoSuccess.SetActive(false);
			// EVENT mode requires "title" (a string), "obj_kind", "obj_id" and "obj_value" in the
			// data.
			this.m_Title.text = (string)m_Data["title"];
			this.obj_kind = Convert.ToInt32(m_Data["obj_kind"]);
			this.obj_id = Convert.ToInt32(m_Data["obj_id"]);
			this.obj_value = Convert.ToInt32(m_Data["obj_value"]);
		}

		// The count is written before the kind check, and the character branch clears it again.
		txtCount.text = "x "+obj_value;
		if( obj_kind != (int)ItemIcon.KIND_CHARACTER ){
			icon.sprite = GetSprite ((ItemIcon)obj_kind, obj_id);
			txtComment.text = "『"+PresentBoxList.ItemIconToName ((ItemIcon)obj_kind, obj_id)+"』GET !";
		} else {
			MasterData.CharacterMaster masterChara = StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById (obj_id);
			// Characters of type 1 use the front thumbnail. All others use the character
			// thumbnail. Both paths draw into iconChar, not icon.
			if (masterChara.type == 1) {
				StaticMonoBehaviour<ResourceManager>.instance.SetupFrontThumbnailById (obj_id, false, iconChar);
			} else {
				StaticMonoBehaviour<ResourceManager>.instance.SetupCharacterThumbnailById(obj_id, iconChar);
			}
			txtCount.text = string.Empty;
			txtComment.text = masterChara.name+"をGET！";
		}
	}


	public void OnClick_OK() {
		Hide();
	}

	private Sprite GetSprite(ItemIcon itemIcon, int obj_id){

		switch (itemIcon)
		{
			case ItemIcon.KIND_COIN:
				return ItemIcon_Coin;

			case ItemIcon.KIND_HEART:
				return ItemIcon_Heart;

			case ItemIcon.KIND_DIAMOND:
				return ItemIcon_Diamond;

			case ItemIcon.KIND_CHARACTER:
				return ItemIcon_Character;

			case ItemIcon.KIND_ITEM:
				// For items, obj_id is a 1-based index into ItemIcons, so obj_id 3 returns
				// ItemIcons[2]. The result is null when the array is missing or shorter than
				// obj_id.
				if(ItemIcons != null && ItemIcons.Length >= obj_id){
					return ItemIcons[obj_id-1];
				}else{
					return null;
				}
   			// Kinds not listed above fall back to the coin sprite.
   			default:
				return ItemIcon_Coin;
		}
	}

}
