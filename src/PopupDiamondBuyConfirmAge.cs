using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ダイヤ購入　年齢確認ポップアップクラス.
/// </summary>
public class PopupDiamondBuyConfirmAge : UIPopup
{
	[SerializeField] private GameObject m_BtnConfirm;
	[SerializeField] private GameObject m_BtnOK;
	[SerializeField] private Text m_lblBody;
		
	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="_Data">Data.</param>
	/// <param name="_CallBackOnDone">Call back on done.</param>
	public override void Init(Dictionary<string, object> _Data, System.Action<object> _CallBackOnDone)
	{
		base.Init(_Data, _CallBackOnDone);

		// The OK button starts hidden; this popup only uses OnYES and OnNO.
		m_BtnOK.SetActive (false);
	}

	/// <summary>
	/// Raises the おk event.
	/// 成年確認 はい
	/// </summary>
	public void OnYES(){
			
		// The age confirmation is recorded before the shop opens, and the empty data keeps
		// PopupDiamondBuy's null-data check from closing it.
		CryptographicProtection.CreateFinishConfirmAge ();
		UIManager.ShowPopup("PopupDiamondBuy", new Dictionary<string, object>(), null);
		Hide ();
	}


	/// <summary>
	/// Raises the いいえ event.
	/// </summary>
	public void OnNO(){
		Hide ();
	}
}
