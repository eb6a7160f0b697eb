/*
 * Parses the transfer_info object from the result block into a TransferInfo and publishes it
 * through ApiDataManager under TRANSFER_CODE.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ApiData;
using MasterData;
using System;

public class TransferInfoResponseParam : ResponseUnpack {
	
	private const string INFO_KEY = "transfer_info";
	
	public TransferInfoResponseParam() : base() {}
	
	public override void Unpack (string json)
	{
		base.Unpack(json);
		
		Dictionary<string, object> temp = (Dictionary<string, object>)m_Data;
		IDictionary jsonRet = Utility.GetChildAsDict(temp, API_RESULT);
		IDictionary transfer = Utility.GetChildAsDict(jsonRet, INFO_KEY);
		
		Type taskTransferInfo = Utility.StringToType("ApiData.TransferInfo");
		ApiData.TransferInfo ti = 
			(ApiData.TransferInfo)MasterTableUtil.ParseFromObject (transfer, taskTransferInfo);
		
		// Uses the TRANSFER_CODE slot, separate from the TRANSFER_RESULT slot that the create and
		// edit responses fill.
		StaticMonoBehaviour<ApiDataManager>.instance.UpdateApiData( ApiDataEnum.TRANSFER_CODE, ti );
		
	}
	
}
