/*
 * Parses the user_info object from the result block into a UserInfo. The object is kept in a field
 * and stored in user data under INFO.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ApiData;
using MasterData;
using System;


public class UserInfoResponseParam : ResponseUnpack {


	private const string INFO_KEY = "user_info";
	/// <summary>
	/// Replaced on every Unpack call.
	/// </summary>
	private ApiData.UserInfo m_Info;

	public UserInfoResponseParam() : base() {}

	public override void Unpack (string json)
	{
		base.Unpack(json);

		Dictionary<string, object> temp = (Dictionary<string, object>)m_Data;
		IDictionary jsonRet = Utility.GetChildAsDict(temp, API_RESULT);
		IDictionary info = Utility.GetChildAsDict(jsonRet, INFO_KEY);

		Type task = Utility.StringToType("ApiData.UserInfo");
		m_Info = (ApiData.UserInfo)MasterTableUtil.ParseFromObject(info, task);

		UserDataManager.instance.UpdateUserData(UserDataType.INFO, m_Info);
	}

}
