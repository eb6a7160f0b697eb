/*
 * Parses the training_reward array into TrainingReward objects and stores the list in user data as
 * TRAINING_REWARD. When the array is missing, it stores null instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MasterData;
using System;
using ApiData;

public class TrainingRewardResponseParam : ResponseUnpack {
	
	
	public TrainingRewardResponseParam() : base() {}
	
	public override void Unpack (string json)
	{
		base.Unpack(json);
		
		Dictionary<string, object> jsonData = (Dictionary<string, object>)m_Data;
		
		IDictionary jsonRet = Utility.GetChildAsDict(jsonData, API_RESULT);
		IList rewardList = Utility.GetChildAsList(jsonRet, "training_reward");

		Type type = Utility.StringToType("ApiData.TrainingReward");
		Type list = Utility.CreateGenericType(typeof(List<>), type);

		// A missing array is passed on as null rather than parsed, and the user data update still
		// happens.
		if(rewardList != null){
			List<TrainingReward> reward = (List<TrainingReward>)MasterTableUtil.ParseFromObject(rewardList, list);
			UserDataManager.instance.UpdateUserData(UserDataType.TRAINING_REWARD, reward);
		} else {
			UserDataManager.instance.UpdateUserData(UserDataType.TRAINING_REWARD, null);
		}
	}
	
	
}
