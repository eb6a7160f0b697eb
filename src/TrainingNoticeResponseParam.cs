/*
 * Reads the training_notice flag from the result block and sets the proxy's TrainingNotice to it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MasterData;

public class TrainingNoticeResponseParam : ResponseUnpack {
		

	public TrainingNoticeResponseParam() : base() {}

	public override void Unpack (string json)
	{
		base.Unpack(json);
		
		Dictionary<string, object> temp = (Dictionary<string, object>)m_Data;
		
		IDictionary jsonRet = Utility.GetChildAsDict(temp, API_RESULT);
		// Direct cast: the value must be a JSON boolean, not a number or a string.
		bool relation = (bool)jsonRet ["training_notice"];

        StaticMonoBehaviour<UserDataManager>.instance.Proxy.TrainingNotice = relation;
	}


}
