/*
 * Parses the user_message array into UserMessage objects but stores only their count in user data
 * under USER_MESSAGE.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ApiData;
using MasterData;
using System;


public class UserMessageResponseParam : ResponseUnpack {
	
	private const string DATA_KEY = "user_message";
	
	/// <summary>
	/// Holds the full list from the latest Unpack, while user data receives just its Count.
	/// </summary>
	private List<UserMessage> m_UserMessage;

	public UserMessageResponseParam() : base() {}

	public override void Unpack (string json)
	{
		base.Unpack(json);

		Dictionary<string, object> temp = (Dictionary<string, object>)m_Data;
		IDictionary jsonRet = Utility.GetChildAsDict(temp, API_RESULT);
		IList messageList = Utility.GetChildAsList (jsonRet, DATA_KEY);

		Type userMessage = Utility.StringToType("ApiData.UserMessage");
		Type list = Utility.CreateGenericType(typeof(List<>), userMessage);
		m_UserMessage = (List<UserMessage>)MasterTableUtil.ParseFromObject(messageList, list);
		
		Debug.Log("***** m_UserMessage count : " + m_UserMessage.Count);

		// For example, a reply with three messages stores the value 3.
		UserDataManager.instance.UpdateUserData(UserDataType.USER_MESSAGE, m_UserMessage.Count);
	}

}
