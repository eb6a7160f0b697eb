/*
 * Pause popup whose buttons all close through the overridden Hide, which turns off m_BlackSheet
 * first. OnYES also stores flag true in the shared data.
 */
using UnityEngine;

public class PopupPause : UIPopup
{
	#region Members
	[SerializeField] private EffectButton	m_RetireButton;
	[SerializeField] private GameObject		m_BlackSheet;
	#endregion
	
	#region Methods
	protected override void OnInitialized ()
	{
		bool isEnable = UserDataManager.instance.TutorialSystem.IsTutorialDone;	// チュートリアルが終わっていなければ押せない
		m_RetireButton.enabled = isEnable;
	}



	public void OnOK ()
	{
		Hide ();
	}



	public void OnYES ()
	{
		m_Data["flag"] = true;		// フラグを立てリタイアしたことを明示する
		Hide ();
	}



	public void OnNO()
	{
		Hide();
	}

	public override void Hide ()
	{
		// Runs before base.Hide, so the sheet is turned off on every close path.
		m_BlackSheet.SetActive(false);
		base.Hide ();
	}

	#endregion
}
