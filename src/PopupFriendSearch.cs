/*
 * Lets the player look up a friend by ID or open the follower list. Both actions close this popup
 * and open PopupFriendList, passing on this popup's own callback so the original caller still
 * receives the outcome.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class PopupFriendSearch : UIPopup
{
	#region PublicVariables
	[SerializeField]
	private InputField m_IdField;

	[SerializeField]
	private NumberManager m_MaxFriend;

	[SerializeField]
	private NumberManager m_NumFriend;

	[SerializeField]
	private EffectButton m_BtnFollower;
	#endregion

	#region PrivateVariables
	private string m_Id;
	#endregion

	#region UIPopup Logic Methods
	protected override void OnInitialized()
	{
		base.OnInitialized();
	}

	public override void Init(Dictionary<string, object> _Data, Action<object> _CallBackOnDone)
	{
		// Values are parsed from their ToString text, so any object whose text is an integer
		// works; a missing key or non-numeric text throws.
		m_MaxFriend.Value = int.Parse(_Data["max_friend"].ToString());
		m_NumFriend.Value = int.Parse(_Data["num_friend"].ToString());

		base.Init(_Data, _CallBackOnDone);
		m_Data["confirm"] = false;
	}

	public void OnSearch()
	{
		m_Id = m_IdField.text;
		// An empty field does nothing and the popup stays open.
		if (string.IsNullOrEmpty(m_Id))
		{
			return;
		}

		Dictionary<string, object> popupData = new Dictionary<string, object>();

		// The search sends type "0" with the entered ID; the follower button sends type "1" with
		// no ID.
		popupData["type"] = 0.ToString();
		popupData["id"] = m_IdField.text;

		Hide();
		UIManager.ShowPopup("PopupFriendList", popupData, m_CallBackOnDone);
	}

	public void OnBtnFollower()
	{
		Dictionary<string, object> popupData = new Dictionary<string, object>();

		popupData["type"] = 1.ToString();

		Hide();
		UIManager.ShowPopup("PopupFriendList", popupData, m_CallBackOnDone);
	}
	#endregion

	#region PrivateMethods

	#endregion
}
