/*
 * Asks the player to spend diamonds to extend puzzle time, using the cost from
 * PuzzleDataManager.continueInfo. It shows the combined paid and free diamond total before and
 * after the cost. OnExtension then requests the continue, reports an already cleared puzzle, or
 * opens the diamond shop. The outcome is stored as a bool under result in m_Data, which Hide
 * always fills.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PopupTimeExtension : UIPopup {

	[SerializeField]
	private Text m_ExplanationLabel;

	[SerializeField]
	private Text m_BeforeConsume;		// 現在の所持ダイヤ

	[SerializeField]
	private Text m_AfterConsume;		// 消費後の所持ダイヤ

	int cost;
	float extension;

	int totalDiamond;		// 消費ダイヤの分岐に必要

	bool m_SelectExtension = false;
	
	/// <summary>
	/// Stays set while a request is running, and is cleared on request failure or after the shop
	/// closes.
	/// </summary>
	private bool m_IsContinue;			// 2重サーバーリクエスト防止


	public override void Init (Dictionary<string, object> _Data, System.Action<object> _CallBackOnDone)
	{
		base.Init (_Data, _CallBackOnDone);

		// 結果を入れる場所を確保
		m_Data = new Dictionary<string, object> ();

		// ContinueInfo取得
		var continueInfo = PuzzleDataManager.continueInfo;

		// Without continue info the popup hides at once, and Hide sets result to false.
		if (continueInfo == null) {
			Hide ();
			return;
		}
		cost = continueInfo.diamond;

		UpdateTotalDiamond ();

		// UI表示
		SetupUI ();

	}

	private void UpdateTotalDiamond()
	{
		var user = UserDataManager.instance.Proxy.UserInfoData;

		// Paid and free diamonds are pooled for the affordability check.
		totalDiamond = user.diamond + user.free_diamond;
	}

	private void SetupUI()
	{
		// 説明テキストに特殊ダイヤ費用を表示
		string text = m_ExplanationLabel.text;

		// The label's own text serves as the format string, with {0} replaced by the cost.
		m_ExplanationLabel.text = string.Format (text, cost);

		// 消費前ダイヤ所持数の表示
		m_BeforeConsume.text = totalDiamond.ToString ();

		// 消費後ダイヤ所持数の表示
		// 負債はないので＋の値のときだけ表示
		if (totalDiamond - cost >= 0) {
			// With a total of 10 and a cost of 3 this shows 7; with a total of 2 it shows the
			// not-enough text.
			m_AfterConsume.text = (totalDiamond - cost).ToString ();
		} else {
			m_AfterConsume.text = "たりません";
		}
	}

	public void OnExtension()
	{
		Debug.Log ("-------------------------------------------------- PopupTimeExtension.OnExtension()");

		// 2重リクエスト防止
		if (m_IsContinue)
		{
			Debug.Log ("*** return!!");
			return;
		}
		Debug.Log ("*** exec!!");

		m_IsContinue = true;

		// If the clear condition is already met, the continue is refused with result false and no
		// continue request is sent. m_IsContinue stays set, so further taps are ignored.
		if (PuzzleManager.instance.AdventProcessor.IsSucceed) {
			// 擬似的に成功パケット受信を再現しコンティニューを拒否する
			Helper.ShowPopupText ("SUCCESS！", "コンティニュー直前に\nクリア条件を満たしました\nリザルト画面に進みます\n（ダイヤは消費されません）", delegate
			{
				m_Data["result"] = false;
				Hide ();
			});
		}
		// 消費後の判定、消費ダイヤ≦プレイヤー所持ダイヤだった場合だけ通す
		else if (totalDiamond - cost >= 0)
		{
			// コンティニュー購入で通信確認
			PuzzleDataManager.Continue (
				(() =>
				{
					// The success callback reports true, while the failure callback only reopens
					// the button for another try.
					m_Data["result"] = true;
					Hide();
				}),
				(() =>
				{
					m_IsContinue = false;
				})
				);
		}
		else
		{
			// ダイヤ不足時は購入メニューを開く
			UIManager.OpenMenuBuyDiamond(OnDiamondBuy);
		}
	}

	private void OnDiamondBuy(object data)
	{
		// Reopens the button and recomputes the totals after the shop closes, whether or not
		// anything was bought.
		m_IsContinue = false;

		// 購入後の表示を更新する
		UpdateTotalDiamond ();
		SetupUI ();
	}

	public override void Hide()
	{
		// Any close without an outcome reports false.
		if (!m_Data.ContainsKey("result"))
		{
			m_Data["result"] = false;
		}
		base.Hide();
	}

}
