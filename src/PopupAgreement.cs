/*
 * Shows an agreement page in a webview and records the choice under "confirm" in the shared data
 * before closing. Agreeing stores true, while cancelling or closing any other way stores false.
 * The agree and cancel buttons are shown once initialization ends and again whenever the page
 * sends "scroll_end".
 */
using UnityEngine;
using System;

public class PopupAgreement : PopupWebview {

	const string SCROLL_END_COMMAND = "scroll_end";

	[SerializeField]
	private GameObject m_WebviewButtons;

	protected override void OnInitialized ()
	{
		m_InitCallback = new System.Action<string> (OnAgreementSeenCallback);

		base.OnInitialized ();

		OnScrollEnd ();
	}

	private void OnAgreementSeenCallback(string message)
	{
		if (message.Equals (SCROLL_END_COMMAND)) {
			OnScrollEnd ();
		}
	}

	private void OnScrollEnd()
	{
		m_WebviewButtons.SetActive (true);
	}

	public void OnAgree ()
	{
		m_Data ["confirm"] = true;
		// Calls base.Hide directly, because this class's Hide override would overwrite "confirm"
		// with false.
		base.Hide ();
	}

	public void OnCancel ()
	{
		m_Data ["confirm"] = false;
		base.Hide ();
	}

	public override void Hide()
	{
		m_Data ["confirm"] = false;
		base.Hide ();
	}
}
