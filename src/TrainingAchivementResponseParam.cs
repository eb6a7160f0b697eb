/*
 * Parses the training_achivement array from the result block into TrainingAchivement objects. The
 * list is stored in user data under TRAINING_ACHIVEMENT.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MasterData;
using System;
using ApiData;

public class TrainingAchivementResponseParam : ResponseUnpack {
		

	public TrainingAchivementResponseParam() : base() {}
	
	public override void Unpack (string json)
	{
		base.Unpack(json);
		
		Dictionary<string, object> temp = (Dictionary<string, object>)m_Data;

		IDictionary jsonRet = Utility.GetChildAsDict(temp, API_RESULT);
		IList relationlist = Utility.GetChildAsList(jsonRet, "training_achivement");

		// The element type is resolved by name at runtime and wrapped in List<> so the generic
		// parser can fill a typed list.
		Type type = Utility.StringToType("ApiData.TrainingAchivement");
		Type list = Utility.CreateGenericType(typeof(List<>), type);
		List<TrainingAchivement> relation = (List<TrainingAchivement>)MasterTableUtil.ParseFromObject(relationlist, list);

		UserDataManager.instance.UpdateUserData(UserDataType.TRAINING_ACHIVEMENT, relation);
	}
}
