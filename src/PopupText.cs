/*
 * Shows a title and message taken from the popup data, with placeholder text when either key is
 * absent; the back button hides it.
 */
using UnityEngine.UI;
using System.Collections.Generic;

public class PopupText : UIPopup {
	[UnityEngine.SerializeField]
	private Text text;
	[UnityEngine.SerializeField]
	private Text Title;


    
	public override void Init( Dictionary<string, object> _Data, System.Action<object> _CallBackOnDone )
	{
		base.Init( _Data, _CallBackOnDone );

		Title.text=Helper.GetFromDic(_Data,"title","no title ...");
		text.text=Helper.GetFromDic(_Data,"message","no message ...");
	}

	public void OnClick_Back()
	{
		this.Hide();
	}

}
