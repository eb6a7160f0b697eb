/*
 * Handles the transfer execution reply. On error_code 10000 it parses transfer_do_ver2 into a
 * TransferDo; otherwise it builds an empty one. Either way the result is published as TRANSFER_DO.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ApiData;
using MasterData;
using System;

public class TransferDoResponseParam : ResponseUnpack {
	
	private const string INFO_KEY = "transfer_do_ver2";
	
	
	public TransferDoResponseParam() : base() {}
	
	public override void Unpack (string json)
	{
		base.Unpack(json);
		
		Dictionary<string, object> request = (Dictionary<string, object>)m_Data;
		
		// Read straight from the top level with a direct cast, so error_code must be present and
		// numeric.
		long error_code = (long)request["error_code"];

		if(error_code != 10000){
			ApiData.TransferDo transferDo = new ApiData.TransferDo();
			// A null user_id is what readers of TRANSFER_DO receive on any non-10000 code. Code
			// 27010 additionally sets IsSamePhone.
			transferDo.user_id = null;
			if(error_code == 27010){
				transferDo.IsSamePhone = true;
			}
			
			StaticMonoBehaviour<ApiDataManager>.instance.UpdateApiData( ApiDataEnum.TRANSFER_DO, transferDo );

			return;
		}
		
		Dictionary<string, object> temp = (Dictionary<string, object>)m_Data;
		IDictionary jsonRet = Utility.GetChildAsDict(temp, API_RESULT);
		IDictionary user = Utility.GetChildAsDict(jsonRet, INFO_KEY);
		
		
		Type taskTransferDo = Utility.StringToType("ApiData.TransferDo");
		ApiData.TransferDo td = 
			(ApiData.TransferDo)MasterTableUtil.ParseFromObject (user, taskTransferDo);

		StaticMonoBehaviour<ApiDataManager>.instance.UpdateApiData( ApiDataEnum.TRANSFER_DO, td );
	}
	
}
