/*
 * Asks whether to send a score to a tournament, then walks a small step machine driven by the Yes
 * button. CONFIRM or RETRY sends the score through RMCManager, and the returned status chooses
 * RETRY, FINISH_SEND or FINISH_FAILED, each with new text and button labels. In either finish
 * step, Yes opens the partner app, and No closes the popup after writing a "confirm" flag into the
 * data dictionary.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupSendScoreForElreLin : UIPopup {
	#region SerializeField
	[SerializeField]
	private Text m_TextArea = null;

	[SerializeField]
	private Text m_TxtBtnYes = null;

	[SerializeField]
	private Text m_TxtBtnNo = null;
	#endregion

	#region Private member
	private int m_Step;
	private int m_Score;
	#endregion

	#region Public Method
	public override void Init(System.Collections.Generic.Dictionary<string , object> _Data , System.Action<object> _CallBackOnDone)
	{
		base.Init(_Data, _CallBackOnDone);

		m_Step = (int)STEP_SEND_SCORE.CONFIRM;

		m_TextArea.text = (string)_Data["message"];
		// Convert.ToInt32 accepts any convertible boxed number or numeric string under "score".
		m_Score = System.Convert.ToInt32(_Data["score"]);

		m_TxtBtnYes.text = "はい";
		m_TxtBtnNo.text = "いいえ";
	}
	
	protected override void OnInitialized()
	{
		if(m_Data == null)
		{
			Hide();
			return ;
		}
	}

	public void OnNO( ) {
		// No writes true under "confirm", and Yes writes false before its step logic runs.
		m_Data["confirm"] = true;
		Hide();
	}

	public void OnYES()	{
		m_Data["confirm"] = false;
		switch (m_Step) {
		case (int)STEP_SEND_SCORE.CONFIRM:
		case (int)STEP_SEND_SCORE.RETRY:
			UIManager.ConnectionWait(true);
			// The send returns its status at once: 90 moves to RETRY, 10 means sent, and every
			// other value is a failure.
			int status = RMCManager.getInstance().rmc_app_score("https://rmc.tournament.example/proto", "<RMC_APP_ID>", "" + m_Score);
			Debug.Log("***** MCManager.rmc_app_score() --- ret : " + status);
			Debug.Log("***** MCManager.rmc_get_message() : " + RMCManager.getInstance().rmc_get_message());
			if (status == 90) {
				m_TextArea.text = "送信に失敗しました\nリトライしますか？";
				m_Step = (int)STEP_SEND_SCORE.RETRY;
			}
			else if (status == 10) {
				m_TextArea.text = "アプリゲーム大会に\nスコアを送信しました！\nパートナーアプリで\nランキングをチェック！";
				m_TxtBtnYes.text = "ランキングチェック";
				m_TxtBtnNo.text = "OK";
				m_Step = (int)STEP_SEND_SCORE.FINISH_SEND;
			}
			else {
				m_TextArea.text = "アプリゲーム大会に\nスコアを送信できませんでした\n大会ルールはパートナーアプリで\nご確認ください";
				m_TxtBtnYes.text = "パートナーアプリへ";
				m_TxtBtnNo.text = "OK";
				m_Step = (int)STEP_SEND_SCORE.FINISH_FAILED;
			}
			UIManager.ConnectionWait(false);
			break;
		// Both finish steps open the same partner URL and leave the popup open.
		case (int)STEP_SEND_SCORE.FINISH_SEND:
			Application.OpenURL("partnerbrowser://partner_rmc");
			break;
		case (int)STEP_SEND_SCORE.FINISH_FAILED:
			Application.OpenURL("partnerbrowser://partner_rmc");
			break;
		}
	}
	#endregion

	#region Enum
	/// <summary>
	/// Step of send score.
	/// </summary>
	private enum STEP_SEND_SCORE
	{
		CONFIRM,//大会アプリにスコアを送信しますか？
		FINISH_SEND,//アプリ大会にスコアを送信しました
		FINISH_FAILED,//アプリ大会にスコアを送信できませんでした
		RETRY,//再送かどうか
	}
	#endregion
}
