/*
 * Saves a new user name and closes only after the update succeeds, first refreshing the header
 * and, in the Main scene, the friend list.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PopupNameEdit : UIPopup {
	
	[SerializeField] private InputField	m_NameField;

	#region Methods
	protected override void OnInitialized ()
	{
		base.OnInitialized ();
	}



	public void OnYes ()
	{
		string name =  m_NameField.text;
		// An empty field does nothing and leaves the popup open.
		if ( !string.IsNullOrEmpty(name) )
		{
			StartCoroutine ( WaitAndHide (name) );
		}
	}

	private IEnumerator WaitAndHide ( string name )
	{
		var packet = UserDataManager.instance.UpdateUserInfo(name);
		// Polls once a second until the request finishes; if it does not succeed, the popup stays
		// open.
		while ( packet.isBusy )
		{
			yield return new WaitForSeconds (1);
		}
		yield return new WaitForEndOfFrame ();

		if ( packet.isSucceeded )
		{
			UIManager.UpdateHeaderMenu ();
			if ( Application.loadedLevelName == "Main" )
			{
				int requestNumber = UserDataManager.instance.RequestListFriend();
				// Hide waits until UserDataManager no longer reports busy.
				while ( UserDataManager.instance.IsBusy )
				{
					yield return new WaitForSeconds (1);
				}
				if ( HTTP.PacketSuccession( requestNumber ) ){}
			}
			Hide ();
		}
	}

	public void OnNo ()
	{
		Hide ();
	}

	#endregion
}
