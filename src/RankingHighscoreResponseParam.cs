/*
 * Reads the ranking_highscore block and parses both its all array and its my entry as
 * RankingFriend. They are stored as RANKING_HIGHSCORE and RANKING_HIGHSCORE_MY in user data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ApiData;
using MasterData;
using System;


public class RankingHighscoreResponseParam : ResponseUnpack {
	
	public RankingHighscoreResponseParam() : base() {}
	
	public override void Unpack (string json)
	{
		base.Unpack(json);

		Dictionary<string, object> temp = (Dictionary<string, object>)m_Data;
		IDictionary jsonRet = Utility.GetChildAsDict(temp, API_RESULT);
		IDictionary ranking = Utility.GetChildAsDict(jsonRet, "ranking_highscore");
		IList highscore_list = Utility.GetChildAsList(ranking, "all");
		// The player's own entry is fetched directly by key and parsed as a single object, unlike
		// the all array, which becomes a list.
		System.Object highscoreMy = ranking["my"];

		// Both types resolve to the same class, so the ranking rows and the player's own entry
		// share one shape.
		Type typeRankingHighscore = Utility.StringToType("ApiData.RankingFriend");
		Type typeHighscoreMy = Utility.StringToType("ApiData.RankingFriend");
		Type rankingList = Utility.CreateGenericType(typeof(List<>), typeRankingHighscore);
		List<RankingFriend> highscore = (List<RankingFriend>)MasterTableUtil.ParseFromObject(highscore_list, rankingList);
		RankingFriend my_highscore = (RankingFriend)MasterTableUtil.ParseFromObject(highscoreMy, typeHighscoreMy);
		UserDataManager.instance.UpdateUserData(UserDataType.RANKING_HIGHSCORE, highscore);
		UserDataManager.instance.UpdateUserData(UserDataType.RANKING_HIGHSCORE_MY, my_highscore);
	}
	
}
