/*
 * Turns the transfer_account_edit object of the result block into a TransferResult. It is sent to
 * ApiDataManager as TRANSFER_RESULT, a slot shared with the create and password-edit responses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ApiData;
using MasterData;
using System;

public class TransferAccountEditResponseParam : ResponseUnpack {
	
	private const string INFO_KEY = "transfer_account_edit";
	
	/// <summary>
	/// Holds the TransferResult from the most recent Unpack.
	/// </summary>
	ApiData.TransferResult tr;
	
	public TransferAccountEditResponseParam() : base() {}
	
	public override void Unpack (string json)
	{
		base.Unpack(json);
		
		Dictionary<string, object> temp = (Dictionary<string, object>)m_Data;
		IDictionary jsonRet = Utility.GetChildAsDict(temp, API_RESULT);
		IDictionary newUser = Utility.GetChildAsDict(jsonRet, INFO_KEY);
		
		Type resultUseExpItemTask = Utility.StringToType("ApiData.TransferResult");
		
		tr = (ApiData.TransferResult)MasterTableUtil.ParseFromObject (newUser, resultUseExpItemTask);
		
		StaticMonoBehaviour<ApiDataManager>.instance.UpdateApiData( ApiDataEnum.TRANSFER_RESULT, tr );
	}
	
}
