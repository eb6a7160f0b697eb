/*
 * Reads the user id, crypted user id and miladex user id from user_init and passes them to
 * CryptographicProtection.CreateUser.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ApiData;
using MasterData;


public class UserInitResponseParam : ResponseUnpack {

	private const string USER_ID_KEY = "user_id";
	private const string CRYPT_ID_KEY = "crypted_user_id";
    private const string MILADEX_ID_KEY = "miladex_user_id";

	public UserInitResponseParam () : base () {}

	public override void Unpack (string json) {
		base.Unpack (json);
		
		// Returns without doing anything when the unpacked data is not a dictionary.
		if(!IsDict()){
			return;
		}
		
		Dictionary<string, object> temp = (Dictionary<string, object>)m_Data;
		IDictionary jsonRet = Utility.GetChildAsDict(temp, API_RESULT);
		IDictionary user = Utility.GetChildAsDict(jsonRet, "user_init");

		long userId = Utility.CastChildWith<long>(user, USER_ID_KEY);
		string cryptUserId = Utility.CastChildWith<string>(user, CRYPT_ID_KEY);
        string miladexUserId = Utility.CastChildWith<string>(user, MILADEX_ID_KEY);
		
		// A zero or negative id skips account creation. A positive id such as 42 is passed on as
		// the decimal string "42".
		if(userId <= 0) {
			return;
		}

        CryptographicProtection.CreateUser(userId.ToString(), cryptUserId, miladexUserId);
	}
}
