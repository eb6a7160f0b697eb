/*
 * A tabbed popup that switches between offer lists. SwitchList shows one list, marks its tab with
 * sprite 0 and the others with sprite 1, and has OfferListHandler set up the chosen list. While
 * m_Lock is set, both tab switching and hiding are ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class PopupTrainingOfferList : UIPopup
{
	[SerializeField]
	private GameObject[] m_Lists;
	
	[SerializeField]
	private OfferListHandler m_Handler;
	
	[SerializeField]
	private EffectButton[] m_Buttons;
	
	[SerializeField]
	private Sprite[] m_ButtonSprites;
	
	private bool m_Lock = false;
	
	public override void Init(Dictionary<string, object> _Data,System.Action<object> _CallBackOnDone)
	{
		base.Init(_Data, _CallBackOnDone);
		m_Handler.ParentPopup = this;
		SwitchList(0);
	}
	
	public void SwitchList(int listIndex)
	{
		if (m_Lock)
		{
			return;
		}

		for (int i = 0; i < m_Lists.Length; ++i)
		{
			// m_Buttons needs at least as many entries as m_Lists, and m_ButtonSprites at least
			// two.
			m_Lists[i].SetActive(i == listIndex);
			
			int buttonSpriteNumber = ((i == listIndex) ? 0 : 1);
				
			m_Buttons[i].GetComponent<Image>().sprite = m_ButtonSprites[buttonSpriteNumber];
		}

		//最大数に達していたらハンドラに通知します
		if (UserDataManager.instance.Proxy.MasterAndRookieList.Count == 6)
		{
			// The handler is told only when MasterAndRookieList holds exactly six entries.
			m_Handler.DoneMaxMasterAndRookie();
		}

		// The tab index maps straight onto TRAINING_OFFER_LIST.
		m_Handler.Setup((TRAINING_OFFER_LIST)listIndex);

	}
	
	public void SwitchLock(bool flag)
	{
		m_Lock = flag;
	}
	
	public override void Hide()
	{
		if (m_Lock)
		{
			return;
		}
		
		base.Hide();
	}
	
}
