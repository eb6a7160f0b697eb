/*
 * Shows a before-and-after summary of coin and diamond totals. Init passes the data to the base
 * widget and hides the widget when no data arrived; otherwise it fills the four text fields from
 * that data.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinResult : UIWidget {

	[SerializeField]
	private Text m_BeforeCoin;
    [SerializeField]
	private Text m_AfterCoin;

    [SerializeField]
	private Text m_BeforeDiamond;
	[SerializeField]
	private Text m_AfterDiamond;

	public override void Init(System.Collections.Generic.Dictionary<string, object> _Data, System.Action<object> _CallBackOnDone) {
		base.Init (_Data, _CallBackOnDone);

		if (m_Data == null) {
			Hide ();
			return;
		}

        SetupDiamondResult ();
	}

    void SetupDiamondResult() {
        // All four keys must be present and hold boxed ints, because the dictionary indexer throws
        // on a missing key and the (int) unbox throws on any other type.
        int beforeCoin = (int)m_Data ["Before"];
		int afterCoin = (int)m_Data ["After"];
		int beforeDiamond = (int)m_Data ["BeforeDia"];
		int afterDiamond = (int)m_Data ["AfterDia"];

		// "{0:n0}" adds group separators and drops decimals, so 12345 shows as "12,345" under a
		// culture that groups with commas.
		m_BeforeCoin.text = string.Format ("{0:n0}", beforeCoin);
		m_AfterCoin.text = string.Format ("{0:n0}", afterCoin);
		m_BeforeDiamond.text = string.Format ("{0:n0}", beforeDiamond);
		m_AfterDiamond.text = string.Format ("{0:n0}", afterDiamond);
    }
}
