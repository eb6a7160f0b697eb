/*
 * A shared message popup with a title, a body, and one of four button layouts chosen by an integer
 * "type" in the payload. The answer is written back into the payload as "confirm": true for OK and
 * Yes, false for No. Callers such as the coin exchange read that key in their done callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupCommon : UIPopup
{
    enum Type
    {
        ALERT,
        CONFIRM,
        CRITICAL,
        CONFIRM_NOCLOSE
    }
	/// <summary>
	/// Stays ALERT, the enum's zero value, when the payload gives no type.
	/// </summary>
	private Type m_Type;

	//--------------------------------------------------
	// SerializeField.
	//--------------------------------------------------
	[SerializeField] private Text	m_TitleLable;
	[SerializeField] private Text	m_MessageLabel;
	[SerializeField] private GameObject m_Alert;
	[SerializeField] private GameObject m_Confirm;
	[SerializeField] private GameObject m_Critical;
	[SerializeField] private GameObject m_CloseBtn;
	[SerializeField] private Text m_TextYes;
	[SerializeField] private Text m_TextNo;


	//--------------------------------------------------
	// Method.
	//--------------------------------------------------
	public override void Init(Dictionary<string, object> _Data, Action<object> _CallBackOnDone)
	{
		if (_Data == null)
		{
			return;
		}
		// "title" and "message" must be present as strings, and a null payload returns before
		// base.Init.
		string title = (string)(_Data["title"]);
		m_TitleLable.text = title;

		string message = (string)(_Data["message"]);
		m_MessageLabel.text = message;

		if (_Data.ContainsKey("type")) {
			// The value must be a boxed int, since unboxing straight to the enum type is not done
			// here.
			m_Type = (Type)(int)(_Data["type"]);
		}
		// The close button is hidden only for the CRITICAL and CONFIRM_NOCLOSE layouts. The other
		// two layouts leave it as set in the scene.
		SetupPopupType ();

		if (_Data.ContainsKey("txtYes")) {
			string txtYes = (string)(_Data ["txtYes"]);
			m_TextNo.text = txtYes;
		}
		if (_Data.ContainsKey("txtNo")) {
			string txtNo = (string)(_Data ["txtNo"]);
			m_TextYes.text = txtNo;
		}

		// The base call comes last, after the labels and layout are set.
		base.Init(_Data, _CallBackOnDone);
	}

	void SetupPopupType ()
	{
		switch (m_Type) {
		case Type.ALERT:
			m_Alert.SetActive (true);
			m_Confirm.SetActive (false);
			m_Critical.SetActive (false);
			break;

		case Type.CONFIRM:
			m_Alert.SetActive (false);
			m_Confirm.SetActive (true);
			m_Critical.SetActive (false);
			break;

		case Type.CRITICAL:
			m_Alert.SetActive (false);
			m_Confirm.SetActive (false);
			m_CloseBtn.SetActive (false);
			m_Critical.SetActive (true);
			break;
		case Type.CONFIRM_NOCLOSE:
			m_Alert.SetActive (false);
			m_Confirm.SetActive (true);
			m_Critical.SetActive (false);
			m_CloseBtn.SetActive (false);
			break;
		}
	}

	public void OnOK()
	{
		// Stored into the payload before hiding, where the caller's callback looks for it.
		m_Data["confirm"] = true;
		Hide();
	}

	public void OnYES()
	{
		m_Data["confirm"] = true;
		Hide();
	}
	public void OnNO()
	{
		m_Data["confirm"] = false;
		Hide ();
	}
}
