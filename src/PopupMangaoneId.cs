/*
 * Shows the user's mangaone_user_id from UserDataManager's proxy, and OnCopy copies that same
 * stored string to the clipboard.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// マンガワンID表示ポップアップ.
/// </summary>
public class PopupMangaoneId : UIPopup
{
	[SerializeField]
	private UnityEngine.UI.Text m_MangoneIDLabel;

	private string m_MangaoneID;

	public override void Init(Dictionary<string, object> _Data, Action<object> _CallBackOnDone)
	{
		base.Init(_Data, _CallBackOnDone);

		m_MangaoneID = UserDataManager.instance.Proxy.UserInfoData.mangaone_user_id;
		m_MangoneIDLabel.text = m_MangaoneID;

	}

	public void OnCopy()
	{
		Clipboard.Copy(m_MangaoneID);
	}
}
