/*
 * Parses the transfer_password_edit object into a TransferResult and publishes it as
 * TRANSFER_RESULT, the same slot the account create and edit responses use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ApiData;
using MasterData;
using System;

public class TransferPasswordEditResponseParam : ResponseUnpack {
	
	private const string INFO_KEY = "transfer_password_edit";
	
	/// <summary>
	/// Holds the TransferResult from the most recent Unpack, kept on the instance.
	/// </summary>
	ApiData.TransferResult tr;
	
	public TransferPasswordEditResponseParam() : base() {}
	
	public override void Unpack (string json)
	{
		base.Unpack(json);
		
		Dictionary<string, object> temp = (Dictionary<string, object>)m_Data;
		IDictionary jsonRet = Utility.GetChildAsDict(temp, API_RESULT);
		IDictionary newPass = Utility.GetChildAsDict(jsonRet, INFO_KEY);

		Type resultUseExpItemTask = Utility.StringToType("ApiData.TransferResult");
		
		tr = (ApiData.TransferResult)MasterTableUtil.ParseFromObject (newPass, resultUseExpItemTask);
		
		StaticMonoBehaviour<ApiDataManager>.instance.UpdateApiData( ApiDataEnum.TRANSFER_RESULT, tr );
	}
	
}
