/*
 * Parses the transfer_account_create object into a TransferResult and keeps it in a field. It is
 * published through ApiDataManager under TRANSFER_RESULT, the same slot the account-edit and
 * password-edit responses use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ApiData;
using MasterData;
using System;

public class TransferAccountCreateResponseParam : ResponseUnpack {
	
	private const string INFO_KEY = "transfer_account_create";
	
	/// <summary>
	/// Holds the result of the latest Unpack; nothing else in this class reads it.
	/// </summary>
	ApiData.TransferResult tr;
	
	public TransferAccountCreateResponseParam() : base() {}
	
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
