/*
 * Parses the user_news object from the result block into a single UserNews and stores it in user
 * data under NEWS.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ApiData;
using MasterData;
using System;

public class UserNewsResponseParam : ResponseUnpack {

	public UserNewsResponseParam() : base() {}

	public override void Unpack (string json)
	{
		base.Unpack(json);
		
		Dictionary<string, object> temp = (Dictionary<string, object>)m_Data;
		IDictionary jsonRet = Utility.GetChildAsDict(temp, API_RESULT);
		IDictionary news = Utility.GetChildAsDict(jsonRet, "user_news");
		
		Type userNews = Utility.StringToType("ApiData.UserNews");
		// The news section is parsed as one dictionary, not as a list.
		UserNews m_UserNews = (UserNews)MasterTableUtil.ParseFromObject(news, userNews);
		
		UserDataManager.instance.UpdateUserData(UserDataType.NEWS, m_UserNews);
	}

}
