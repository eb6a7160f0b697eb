/*
 * Shows the detail popup for one received present. Init fills the caption, comment, count and time
 * from the data with defaults and plays the present sound. For hearts it also plays a second sound
 * one second later through a coroutine. For characters it swaps the passed icon for a thumbnail.
 * When the server chara block reports a heart conversion or an already-owned character, it opens a
 * common notice popup after a short delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class PopupGetPresent : UIPopup
{
	#region EDITOR_SETTING_MEMBER
	//---------------------------------------
	// SerializeField
	// ここまで
	//---------------------------------------
	[SerializeField] Text txtCount;
	[SerializeField] Text txtComment;
	[SerializeField] Text txtTypeComment;
	[SerializeField] Image icon;
	[SerializeField] Text txtTime;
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

		var itemIcon = Helper.GetFromDic<ItemIcon>(_Data, "itemIcon", ItemIcon.KIND_HEART);
		// itemID defaults to 1 and itemIcon to heart when they are absent from the data.
		var itemName = PresentBoxList.ItemIconToName(itemIcon, Helper.GetFromDic<int>(_Data, "itemID", 1));
		icon.sprite = Helper.GetFromDic<Sprite>(_Data, "icon", null);
		if (itemIcon == ItemIcon.KIND_CHARACTER) {
			// charaName falls back to the generic item name, and the icon taken from the data is
			// replaced by the thumbnail LoadIcom loads for charaID.
			txtTypeComment.text = Helper.GetFromDic(_Data, "charaName", itemName) + "\nGET !";
			int charaID = Helper.GetFromDic(_Data, "charaID", -1);
			LoadIcom(charaID, icon);
		} else {
			txtTypeComment.text = "報酬『" + itemName + "』GET !";
		}
		txtComment.text = Helper.GetFromDic(_Data, "comment", "no comment ...").ToString();
		txtCount.text = "x " + Helper.GetFromDic(_Data, "count", 0).ToString();
		txtTime.text = Helper.GetFromDic(_Data, "time", string.Empty);
		//プレゼントBOXポップアップSE設定
		AudioManager.PlayEffect(AudioConstants.SE(SE.PRESENT_POPUP), 1, 128);
		// Hearts only: Play_HEART_RECOVER plays the heart sound one second after the present sound
		// above.
		if (itemIcon == ItemIcon.KIND_HEART) {
			StartCoroutine(Play_HEART_RECOVER());
		}

		ShowGetCharaMessage(Helper.GetFromDic<ApiData.Chara>(_Data, "chara", null), Helper.GetFromDic(_Data, "charaName", string.Empty));
	}

	private void ShowGetCharaMessage(ApiData.Chara chara, string charaName)
	{
		if (chara == null)
			return;
		string message = string.Empty;
		// Hearts take priority over the owned case; when neither applies, no notice is shown.
		if (chara.heart > 0) {
			message = "プレゼントBOXから受け取った\n【" + charaName + "】\nはスキル上限のため" +
				"\nハート【" + chara.heart + "個】に変換されました";
		}
		else if (chara.exist == 1) {
			message = "プレゼントBOXから受け取った\n【" + charaName + "】\nは入手済みのため" +
				"\n自動合成されスキル経験値が増えました";
		}

		if(message != string.Empty) {
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict["title"] = "プレゼント受取";
			dict["message"] = message;
			dict["type"] = (int)TYPE.OK;
			// The notice opens 0.05 s later rather than immediately, with no close callback.
			AutoTimer.instance.AddDelay(0.05f, () => {
				UIManager.ShowPopup("PopupCommon", dict, null);
			});
		}
	}
	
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
	public void OnClick_Back()
	{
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

	/// <summary>
	/// アイテム獲得時のSE再生
	/// </summary>
	private IEnumerator Play_HEART_RECOVER() {

		yield return new WaitForSeconds(1.0f);
		//ハートSE
		AudioManager.PlayEffect(AudioConstants.SE(SE.HEART_RECOVER), 1, 128);
	}

	private void LoadIcom(int charaID, Image icon)
    {
		MasterData.CharacterMaster master = MasterDataManager.instance.GetCharaById(charaID);
		// Friend-type characters use the front thumbnail, and the rest use the regular character
		// thumbnail.
		if (master.type == (int)eCharaType.TYPE_FRIEND) {
			ResourceManager.instance.SetupFrontThumbnailById(charaID, false, icon);
		}
		else {
			ResourceManager.instance.SetupCharacterThumbnailById(charaID, icon);
		}
    }
}
