/*
 * Parses the training_request_list array using the TrainingRelationList row type. The list is
 * stored in user data as TRAINING_REQUEST_LIST.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MasterData;
using System;
using ApiData;

public class TrainingRequestListResponseParam: ResponseUnpack {
	
		
	public TrainingRequestListResponseParam() : base() {}
	
	public override void Unpack (string json)
	{
		base.Unpack(json);
		
		Dictionary<string, object> temp = (Dictionary<string, object>)m_Data;
		
		IDictionary jsonRet = Utility.GetChildAsDict(temp, API_RESULT);
		IList relationlist = Utility.GetChildAsList(jsonRet, "training_request_list");

		// Request rows share the relation list's shape, so this parser differs from the relation
		// one only in its JSON key and storage slot.
		Type type = Utility.StringToType("ApiData.TrainingRelationList");
		Type list = Utility.CreateGenericType(typeof(List<>), type);
		List<TrainingRelationList> relation = (List<TrainingRelationList>)MasterTableUtil.ParseFromObject(relationlist, list);

		UserDataManager.instance.UpdateUserData(UserDataType.TRAINING_REQUEST_LIST, relation);
	}
	
	
}
