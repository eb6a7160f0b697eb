/*
 * Parses the ranking_friend array from the response's api_return block into RankingFriend objects.
 * The list is stored in user data as RANKING_FRIEND.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ApiData;
using MasterData;
using System;


public class RankingFriendResponseParam : ResponseUnpack {

	/// <summary>
	/// This parser finds its outer block by this literal key rather than by the inherited
	/// API_RESULT constant.
	/// </summary>
	private const string TEMP_KEY = "api_return";
	private const string INFO_KEY = "ranking_friend";
	private List<RankingFriend> m_RankingFriend;

	public RankingFriendResponseParam() : base() {}

	public override void Unpack (string json)
	{
		base.Unpack(json);
		
		Dictionary<string, object> temp = (Dictionary<string, object>)m_Data;
		IDictionary jsonRet = Utility.GetChildAsDict(temp, TEMP_KEY);
		IList ranking = Utility.GetChildAsList(jsonRet, INFO_KEY);

		Type typeRankingFriend = Utility.StringToType("ApiData.RankingFriend");
		Type rankingList = Utility.CreateGenericType(typeof(List<>), typeRankingFriend);
		m_RankingFriend = (List<RankingFriend>)MasterTableUtil.ParseFromObject(ranking, rankingList);

		UserDataManager.instance.UpdateUserData(UserDataType.RANKING_FRIEND, m_RankingFriend);
		
	}

}
