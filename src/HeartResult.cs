/*
 * Shows a before-and-after summary of heart and diamond totals. Init hands the data to the base
 * widget and hides the widget when there is none; otherwise it formats the four values into their
 * text fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeartResult : UIWidget {

    [SerializeField]
    private Text m_BeforeHeart;
    [SerializeField]
    private Text m_AfterHeart;

    [SerializeField]
    private Text m_BeforeDiamond;
    [SerializeField]
    private Text m_AfterDiamond;

    public override void Init(System.Collections.Generic.Dictionary<string, object> _Data, System.Action<object> _CallBackOnDone) {
        base.Init(_Data, _CallBackOnDone);

        if (m_Data == null) {
			Hide();
            return;
        }

        SetupDiamondResult();
    }

    void SetupDiamondResult() {
        // The keys are the same ones the coin summary uses, and each must hold a boxed int. A
        // missing key throws, and so does a value of another type such as a long.
        int beforeHeart = (int)m_Data["Before"];
        int afterHeart = (int)m_Data["After"];
        int beforeDiamond = (int)m_Data["BeforeDia"];
        int afterDiamond = (int)m_Data["AfterDia"];

        // Each count gets thousands separators and no decimals, so 1500 renders as "1,500" in a
        // comma-grouping culture.
        m_BeforeHeart.text = string.Format("{0:n0}", beforeHeart);
        m_AfterHeart.text = string.Format("{0:n0}", afterHeart);
        m_BeforeDiamond.text = string.Format("{0:n0}", beforeDiamond);
        m_AfterDiamond.text = string.Format("{0:n0}", afterDiamond);
    }
}
