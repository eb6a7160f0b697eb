/*
 * Reads the tutorial step from user_tutorial as a string and stores it as an int in the proxy's
 * TutorialSetp.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ApiData;
using MasterData;


public class UserTutorialResponseParam : ResponseUnpack {


	public UserTutorialResponseParam() : base() {}

	public override void Unpack (string json)
	{
		base.Unpack(json);
		
		Dictionary<string, object> temp = (Dictionary<string, object>)m_Data;
		IDictionary jsonRet = Utility.GetChildAsDict(temp, API_RESULT);
		IDictionary info = Utility.GetChildAsDict(jsonRet, "user_tutorial");

		string step = Utility.CastChildWith<string>(info, "step");

		// A null or empty step leaves TutorialSetp unchanged. A step of "5" becomes 5, and a
		// non-numeric string makes int.Parse throw.
		if(string.IsNullOrEmpty(step)){
			return;
		}

		UserDataManager.instance.Proxy.TutorialSetp = int.Parse(step);
	}

}
