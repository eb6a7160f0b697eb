/*
 * Parses the use_exp_item object from the result block into a ResultUseExpItem. The object is kept
 * in a field and stored in user data under USE_EXP_ITEM.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ApiData;
using MasterData;
using System;

public class UseExpItemResponseParam : ResponseUnpack {
	
	private const string INFO_KEY = "use_exp_item";
	/// <summary>
	/// Replaced on each Unpack and passed as is to user data.
	/// </summary>
	private ResultUseExpItem m_ResultUseExpItem;
	
	
	public UseExpItemResponseParam() : base() {}
	
	public override void Unpack (string json)
	{
		base.Unpack(json);
		
		Dictionary<string, object> temp = (Dictionary<string, object>)m_Data;
		IDictionary jsonRet = Utility.GetChildAsDict(temp, API_RESULT);
		IDictionary info = Utility.GetChildAsDict(jsonRet, INFO_KEY);
		
		Type resultUseExpItemTask = Utility.StringToType("ApiData.ResultUseExpItem");
		
		m_ResultUseExpItem = (ApiData.ResultUseExpItem)MasterTableUtil.ParseFromObject (info, resultUseExpItemTask);
		
		UserDataManager.instance.UpdateUserData(UserDataType.USE_EXP_ITEM, m_ResultUseExpItem);
	}
	
}
