/*
 * Parses the training_relation_list array into TrainingRelationList objects. The list is kept in a
 * field and published to user data as TRAINING_RELATION_LIST.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MasterData;
using System;
using ApiData;

public class TrainingRelationListResponseParam : ResponseUnpack {


	/// <summary>
	/// Holds the list from the latest Unpack call, which is also passed to user data.
	/// </summary>
	private List<TrainingRelationList> m_TrainingRelationList;
	
	
	
	public TrainingRelationListResponseParam() : base() {}

	public override void Unpack (string json)
	{
		base.Unpack(json);
		
		Dictionary<string, object> temp = (Dictionary<string, object>)m_Data;
		
		
		IDictionary jsonRet = Utility.GetChildAsDict(temp, API_RESULT);
		IList relationlist = Utility.GetChildAsList(jsonRet, "training_relation_list");

		// The training request list uses the same row type but stores its result under a different
		// key.
		Type type = Utility.StringToType("ApiData.TrainingRelationList");
		Type list = Utility.CreateGenericType(typeof(List<>), type);
		m_TrainingRelationList = (List<TrainingRelationList>)MasterTableUtil.ParseFromObject(relationlist, list);
		
		
		UserDataManager.instance.UpdateUserData(UserDataType.TRAINING_RELATION_LIST, m_TrainingRelationList);
	}

	
	
}
