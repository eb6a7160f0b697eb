/*
 * Shows one friend's profile from the RankingFriend passed under "rankingId": name, encrypted ID,
 * score, the front character avatar with its level and, when set, the support character thumbnail
 * with its level. OnRelease asks for confirmation and, on OK, sets confirm to true and closes the
 * popup, with the friend's user_id stored under "id".
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class PopupFriendDetail : UIPopup
{
	#region PublicVariables
	[SerializeField]
	private Text m_NameFriend;

	[SerializeField]
	private Text m_Id;

	[SerializeField]
	private NumberManager m_Score;

	[SerializeField]
	private Image m_ImgSupport;

	[SerializeField]
	private GameObject m_ObjFront;

	[SerializeField]
	private GameObject m_StarFront;

	[SerializeField]
	private GameObject m_StarSupport;

	[SerializeField]
	private NumberManager m_LvFront;

	[SerializeField]
	private NumberManager m_LvSupport;
	#endregion

	#region PrivateVariables
	private ApiData.RankingFriend m_FriendInfo;
	#endregion

	#region UIPopup Logic Methods
	protected override void OnInitialized()
	{
		base.OnInitialized();
	}

	public override void Init(Dictionary<string, object> _Data, Action<object> _CallBackOnDone)
	{
		m_FriendInfo = (ApiData.RankingFriend)_Data["rankingId"];
		
		m_NameFriend.text = m_FriendInfo.name;
		m_Id.text = "ID:" + m_FriendInfo.crypted_user_id;
		m_Score.Value = m_FriendInfo.score;

		// The avatar loads in large size, evolved when front_evolution is positive; sibling index
		// 0 draws it beneath m_ObjFront's other children.
		GameObject front = StaticMonoBehaviour<CommonAvatarLoader>.instance.LoadByMasterId(m_FriendInfo.front_chara_id, AvatarType.COMMON, (m_FriendInfo.front_evolution > 0), AVATAR_SIZE.LARGE, true);
		front.transform.parent = m_ObjFront.transform;
		front.transform.localScale = Vector3.one;
		front.transform.localPosition = new Vector3(0, -100, 0);
		front.transform.SetSiblingIndex(0);

		m_StarFront.SetActive(true);
		m_LvFront.Value = m_FriendInfo.front_chara_lv;

		// The support thumbnail, star and level are set only when support_chara_id is positive;
		// otherwise they keep their prefab state.
		if (0 < m_FriendInfo.support_chara_id)
		{
			ResourceManager.instance.SetupCharacterThumbnailById(m_FriendInfo.support_chara_id, m_ImgSupport);
			m_ImgSupport.color = new Color(1,1,1,1);
			m_StarSupport.SetActive(true);
			m_LvSupport.Value = m_FriendInfo.support_chara_lv;
		}

		base.Init(_Data, _CallBackOnDone);
		// These defaults are written after base.Init, and confirm stays false unless OnRelease is
		// confirmed.
		m_Data["confirm"] = false;
		m_Data["id"] = m_FriendInfo.user_id;
	}

	public void OnRelease()
	{
		Dictionary<string, object> popupData = new Dictionary<string, object>();
		popupData["title"] = "フレンド削除";
		popupData["message"] = "フレンドを削除してもよろしいですか？";
		popupData["type"] = 1; // PopupCommon: 1 = OK and cancel
		UIManager.ShowPopup("PopupCommon", popupData, (data) =>
			{
				// Only a dictionary result whose confirm is true closes this popup; a cancel
				// leaves it open.
				if (data != null && ((Dictionary<string, object>)data).ContainsKey("confirm") && (bool)((Dictionary<string, object>)data)["confirm"])
				{
					m_Data["confirm"] = true;
					Hide();
				}
			});
	}


	#endregion

	#region PrivateMethods

	#endregion
}
