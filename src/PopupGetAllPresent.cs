/*
 * Shows the result of receiving every present at once. Init pairs each server receive result with
 * the present entry of the same ID and folds them into ItemData rows, where equal rewards add up.
 * It then shows any character notices one popup after another, while the rows are drawn from
 * copies of a hidden template. Both "itemDatas" and "pReceives" must be in the data, since a null
 * list makes the foreach throw. Failed receives are kept as rows but are never drawn.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class PopupGetAllPresent : UIPopup
{
	#region EDITOR_SETTING_MEMBER
	//---------------------------------------
	// SerializeField
	// ここまで
	//---------------------------------------
	[SerializeField] GameObject itemPrefab;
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

		// The template itself is hidden; CreateItem draws each row from a copy of it.
		itemPrefab.gameObject.SetActive(false);
		List<PresentBoxListItemData> itemDatas = Helper.GetFromDic<List<PresentBoxListItemData>>(_Data, "itemDatas", null);
		List<ApiData.PresentReceive> pReceives = Helper.GetFromDic<List<ApiData.PresentReceive>>(_Data, "pReceives", null);
		List<ItemData> uiDatas = new List<ItemData>();
		var charaMessages = new List<string>();
		// Nested scan: each receive result is matched against every present entry by ID, so a
		// receive with no matching entry adds nothing.
		foreach (var prer in pReceives) {
			foreach (var data in itemDatas) {
				if (data.ID == prer.id) {
					AddToUIData(data, prer, ref charaMessages, ref uiDatas);
				}
			}
		}
		if(uiDatas.Count == 0) {	//一括受け取りで「receive」が0件の場合は特に何もしない
			//通常は上記データに何かが入っているはず
			return;
		}

		// Notice popups are shown one at a time, and HeartLimitCheck runs after the last one
		// closes; the item rows below are built immediately, without waiting for the popups.
		ShowMessagePopup(charaMessages, () => {
			HeartLimitCheck(uiDatas);
		});
		
		//アイテム表示
		foreach (var idata in uiDatas) {
			CreateItem(idata);
		}
	}

	private void AddToUIData(PresentBoxListItemData data, ApiData.PresentReceive prer, ref List<string> charaMessages, ref List<ItemData> uiDatas)
	{
		// Non-character rewards merge into an existing successful row of the same kind (and the
		// same obj_id for items), so two coin presents of 100 and 50 give one row of 150. A failed
		// receive that matches such a row is dropped; otherwise it becomes its own row with
		// IsGetSuccess false.
		ItemIcon itemIcon = (ItemIcon)(data.PresentData.obj.obj_kind);
		if (itemIcon != ItemIcon.KIND_CHARACTER) {
			for (int i = 0; i < uiDatas.Count; i++) {
				if (IsSameItem(uiDatas[i], data.PresentData) && uiDatas[i].IsGetSuccess) {
					if (prer.result == false) {
						return;
					}
					uiDatas[i].Count += data.Count;
					return;
				}
			}
			ItemData ui = new ItemData();
			ui.ItemIcon = itemIcon;
			ui.Count = data.Count;
			ui.Sprite = data.ItemIcon;
			ui.IsGetSuccess = prer.result;
			ui.obj_id = data.PresentData.obj.obj_id;
			if (ui.ItemIcon == ItemIcon.KIND_ITEM) { //プレゼンが所持アイテムの場合はテキストにアイテム名をつける
				ui.Text = PresentBoxList.GetItemName(ui.obj_id) + " x ";
			}
			uiDatas.Add(ui);
		} else {
			// Character rewards need the chara block from the server; without it the present adds
			// nothing.
			if (prer.chara == null)
				return;

			MasterData.CharacterMaster master = MasterDataManager.instance.GetCharaById(prer.chara.chara_id);

			// Hearts take priority: a character converted to hearts gets the heart notice even if
			// it was already owned.
			if (prer.chara.heart > 0) {
				charaMessages.Add("プレゼントBOXから受け取った\n【" + master.name + "】\nはスキル上限のため" +
					"\nハート【" + prer.chara.heart + "個】に変換されました");
			}
			else if (prer.chara.exist == 1) {
				charaMessages.Add("プレゼントBOXから受け取った\n【" + master.name + "】\nは入手済みのため" +
					"\n自動合成されスキル経験値が増えました");
			}

			// Repeat characters with the same chara_id merge into one successful row, adding both
			// the count and the hearts.
			for (int i = 0; i < uiDatas.Count; i++) {
				if (IsSameChara(uiDatas[i], prer) && uiDatas[i].IsGetSuccess) {
					uiDatas[i].Count += data.Count;
					uiDatas[i].Heart += prer.chara.heart;
					return;
				}
			}

			ItemData ui = new ItemData();
			ui.Chara = prer.chara;
			ui.ItemIcon = itemIcon;
			ui.Count = data.Count;
			ui.IsGetSuccess = prer.result;
			ui.Text = master.name + " x ";
			uiDatas.Add(ui);
		}
	}

	private void CreateItem(ItemData data)
	{
		if (data.IsGetSuccess == false) {
			//全て受け取りにおいてキャラの場合は失敗しないが、一応
			return;
		}
		GameObject prefab = Helper.GetCopy(itemPrefab);
		Text txtCount = Helper.FindChild<Text>(prefab, "count");
		// Row text is the prefix followed by the count: the default prefix "x " gives "x 150", and
		// an item or character row gives its name, then " x ", then the count.
		txtCount.text = data.Text + data.Count.ToString();
		Image icon = Helper.FindChild<Image>(prefab, "icon");

		if (data.ItemIcon == ItemIcon.KIND_CHARACTER) {
			LoadIcom(data.Chara, icon);
		}
		else {
			icon.sprite = data.Sprite;
		}
	}

	/// <summary>
	/// キャラのアートを読み込みます
	/// </summary>
	private void LoadIcom(ApiData.Chara chara, Image icon)
	{
		// Clears the sprite first, so a row without character data ends up with no picture.
		icon.sprite = null;
		if (chara == null)
			return;
		MasterData.CharacterMaster master = MasterDataManager.instance.GetCharaById(chara.chara_id);
		if (master.type == (int)eCharaType.TYPE_FRIEND) {
			ResourceManager.instance.SetupFrontThumbnailById(chara.chara_id, false, icon);
		}
		else {
			ResourceManager.instance.SetupCharacterThumbnailById(chara.chara_id, icon);
		}
	}

	private bool IsSameChara(ItemData idata, ApiData.PresentReceive prer)
	{
		// Rows that hold no character, such as coin rows, never match.
		if (idata.Chara == null)
			return false;
		if (idata.Chara.chara_id == prer.chara.chara_id)
			return true;
		return false;
	}

	private void HeartLimitCheck(List<ItemData> uiDatas)
	{
	}
	
	//全て受け取るキャラのヘッダーをチェック
	//獲得経験値の少ないキャラから順に受け取らないと
	//同時に出現し、同時に合成へ参加するキャラを選別するのが難しい
	private void GetCharaCheck(List<ItemData> uiDatas, NoParameterDel onClose)
	{
		// Builds the owned and heart notices from finished rows, skipping non-characters and
		// characters with exist 0, and removes " x " from the row text to recover the name, so
		// "Name x " becomes "Name".
		List<string> messages = new List<string>();

		for (int i = 0; i < uiDatas.Count; i++) {
			if (uiDatas[i].ItemIcon != ItemIcon.KIND_CHARACTER) {
				continue;
			}

			ApiData.Chara chara = uiDatas[i].Chara;
			if (chara.exist == 0) {
				continue;
			}

			if (chara.heart > 0) {
				messages.Add("プレゼントBOXから受け取った\n【" + uiDatas[i].Text.Replace(" x ", string.Empty) + "】\nはスキル上限のため" +
					"\nハート【" + chara.heart + "個】に変換されました");
			}
			else {
				messages.Add("プレゼントBOXから受け取った\n【" + uiDatas[i].Text.Replace(" x ", string.Empty) + "】\nは入手済みのため" +
					"\n自動合成されスキル経験値が増えました");
			}
		}

		ShowMessagePopup(messages, onClose);
	}

	private void ShowMessagePopup(List<string> messages, NoParameterDel onAllClose)
	{
		// Recursive chain: shows messages[0] as an OK popup and removes it from the list, so the
		// caller's list empties as it goes. After that popup closes it waits 0.05 s before showing
		// the next; with two messages, the callback runs after the second popup closes. An empty
		// list calls the callback at once.
		if (messages.Count == 0) {
			onAllClose();
			return;
		}
		Dictionary<string, object> messageData = new Dictionary<string, object>();
		messageData["title"] = "プレゼント受取";
		messageData["message"] = messages[0];
		messageData["type"] = (int)TYPE.OK;
		messages.RemoveAt(0);

		UIBase popup = UIManager.ShowPopup("PopupCommon", messageData, (data) => {
			AutoTimer.instance.AddDelay(0.05f, () => {
				ShowMessagePopup(messages, onAllClose);
			});
		});
	}

	private bool IsSameItem(ItemData p1, ApiData.PresentData p2)
	{
		// Items compare by kind and obj_id, so different items stay separate; every other kind
		// compares by kind alone.
		if (p1.ItemIcon == ItemIcon.KIND_ITEM) {
			return p2.obj.obj_kind == (int)ItemIcon.KIND_ITEM && p1.obj_id == p2.obj.obj_id;
		} else {
			return (int)p1.ItemIcon == p2.obj.obj_kind;
		}
	}
	
	//---------------------------------------
	// 抽象メソッドのオーバーライド
	// ここまで
	//---------------------------------------
#endregion

	class ItemData
	{
		/// <summary>
		/// Row defaults: a count of 1, the prefix "x ", success assumed, and obj_id -1 until set.
		/// </summary>
		public int Heart = 0;
		public Sprite Sprite;
		public ItemIcon ItemIcon = 0;
		public ApiData.Chara Chara = null;
		public bool IsGetSuccess = true;
		public int Count = 1;
		public string Text = "x ";
		public int obj_id = -1;
	}
}
