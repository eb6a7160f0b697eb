/*
 * Shows the player's free and paid diamond counts and opens the contact page in the external
 * browser.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupTransaction : UIPopup
{
	[SerializeField]
	private Text m_FreeDia;

	[SerializeField]
	private Text m_Dia;

	// 所持ダイヤを更新
	protected override void OnInitialized()
	{
		base.OnInitialized();

		var data = UserDataManager.instance.Proxy.UserInfoData;
		// The n0 format adds group separators and no decimals, so 12345 shows as 12,345個.
		m_FreeDia.text = string.Format("{0:n0}個", data.free_diamond);
		m_Dia.text = string.Format("{0:n0}個", data.diamond);
	}

	public void OnContact()
	{
		string cryptId = CryptographicProtection.GetZentalixId();

		string url = GlobalSettings.ContactPage(cryptId);

		Application.OpenURL(url);
	}
}
