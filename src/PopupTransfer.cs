/*
 * Entry point for account transfer. The code button is enabled only when a user has been created,
 * and each button opens the next transfer popup and then hides this one.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupTransfer : UIPopup
{
	[SerializeField]
	private EffectButton btnCode;
	
	public override void Init(Dictionary<string, object> _Data, System.Action<object> _CallBackOnDone)
	{
		btnCode.enabled = CryptographicProtection.IsUserCreated();

		base.Init(_Data, _CallBackOnDone);
	}
	
	public void OnClick_ChangePhoneType()
	{
		UIManager.ShowPopup("PopupTransferCode");
		Hide();
	}
	
	public void OnClick_Transfer()
	{
		UIManager.ShowPopup("PopupTransferCodeInput");
		Hide();
	}
}
