/*
 * Shows the diamond totals from before and after a purchase, passed in by PopupDiamondBuy under
 * "Before" and "After". With no data it hides; otherwise both are unboxed as int.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ダイヤの購入結果ポップアップクラス.
/// </summary>
public class PopupDiamondResult : UIPopup
{
	[SerializeField] private Text m_BeforeDiamond;
	[SerializeField] private Text m_AfterDiamond;

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="_Data">Data.</param>
	/// <param name="_CallBackOnDone">Call back on done.</param>
	public override void Init(Dictionary<string, object> _Data, System.Action<object> _CallBackOnDone)
	{
		base.Init(_Data, _CallBackOnDone);
		if(m_Data == null) { Hide(); return; }

		SetupDiamondResult();
	}

	/// <summary>
	/// ダイヤ情報の更新
	/// </summary>
	private void SetupDiamondResult() {
		var before = (int)m_Data["Before"];
		var after = (int)m_Data["After"];

		// "{0:n0}" adds group separators and no decimals, so 12345 becomes "12,345" in English
		// cultures.
		m_BeforeDiamond.text = string.Format("{0:n0}", before);
		m_AfterDiamond.text = string.Format("{0:n0}", after);
	}
}
