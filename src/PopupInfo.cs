/*
 * Shows the unread news badge and opens the event and news pages in web views, passing the crypted
 * user id to the URL builders. Opening the news page clears the unread count in the shared proxy,
 * so the badge stays hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// ポップアップ：お知らせ
/// </summary>
public class PopupInfo : UIPopup
{
  [SerializeField] Text m_NewsCount;

  void Start()
  {
	int num = StaticMonoBehaviour<UserDataManager>.instance.Proxy.NewsData.unread;

	m_NewsCount.text = num + string.Empty;
	// The badge is the text's parent object, and it is shown only when the unread count is not
	// zero.
	m_NewsCount.transform.parent.gameObject.SetActive(num == 0 ? false : true);
  }
	
	protected override void OnInitialized()
	{
	  base.OnInitialized();
	}



  /// <summary>
  /// イベントボタンを押した時のCallback
  /// </summary>
  public void OnEvent()
  {
	string crypt = StaticMonoBehaviour<UserDataManager>.instance.Proxy.UserInfoData.crypted_user_id;
	var dic = new Dictionary<string, object>();
	dic["title"] = "お知らせ";
	dic["url"] = GlobalSettings.EventGateway(crypt);
	UIManager.ShowPopup("PopupWebview", dic);
  }

  public void OnInfo()
  {
	string crypt = StaticMonoBehaviour<UserDataManager>.instance.Proxy.UserInfoData.crypted_user_id;
	var url = GlobalSettings.InfoGateWay(crypt);
	SceneDirector.instance.ShowFullScreenWebView(url);

	StaticMonoBehaviour<UserDataManager>.instance.Proxy.NewsData.unread = 0;
	m_NewsCount.text = 0 + string.Empty;
	m_NewsCount.transform.parent.gameObject.SetActive(false);
  }
}
