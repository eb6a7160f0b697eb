/*
 * Shows a purchase-complete message whose title and body come from the "title" and "message"
 * entries of the payload. The popup closes itself when it has no data, or when OK is pressed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupBuyComplete : UIPopup
{
	//--------------------------------------------------
	// SerializeField.
	//--------------------------------------------------
	[SerializeField] private Text	m_lblTitle;
	[SerializeField] private Text	m_lblBody;

	//----------------------------

	public override void Init(Dictionary<string, object> _Data, Action<object> _CallBackOnDone)
	{
		// The base call runs first, and the two keys are then read directly, so both must be
		// present as strings.
		base.Init(_Data, _CallBackOnDone);
		m_lblTitle.text = (string)(_Data["title"]);
		m_lblBody.text = (string)(_Data["message"]);
	}

	protected override void OnInitialized()
	{
		if (m_Data == null)
		{
			Hide();
		}
	}

	public void OnOK()
	{
		Hide();
	}
}
