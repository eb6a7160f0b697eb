/*
 * Parses the all array inside ranking_set_event into RankingFriend entries, reusing the friend
 * ranking row type for event rankings. The list goes to user data as RANKING_EVENT.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ApiData;
using MasterData;
using System;


public class RankingSetEventResponseParam : ResponseUnpack {

	public RankingSetEventResponseParam() : base() {}

	public override void Unpack (string json)
	{
		base.Unpack(json);

		Dictionary<string, object> _d = (Dictionary<string, object>)m_Data;
		IDictionary jsonRet = Utility.GetChildAsDict(_d, API_RESULT)				;
		IDictionary ele = Utility.GetChildAsDict(jsonRet, "ranking_set_event");
		IList ele_all = Utility.GetChildAsList(ele, "all");

		Type type = Utility.StringToType("ApiData.RankingFriend");
		Type list = Utility.CreateGenericType(typeof(List<>), type);
		List<RankingFriend> new_ranking_event = (List<RankingFriend>)MasterTableUtil.ParseFromObject(ele_all, list);

		// This uses its own slot, separate from the friend and highscore ranking slots.
		UserDataManager.instance.UpdateUserData(UserDataType.RANKING_EVENT, new_ranking_event);
	}

}
