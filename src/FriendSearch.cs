/*
 * Provides the friend search request, which carries a user id string, and unpacks its reply. When
 * a friend exists, the reply becomes a FriendSearchResult stored in UserDataManager. Otherwise
 * null is stored, so stale results are cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MasterData;

public class FriendSearchRequestParam : RequestPack
{    
    public FriendSearchRequestParam()
    {
    }

    public string user_id
    {
        get; set;        
    }

    public void Dump()
    {
        Debug.Log(user_id);
    }
}

public class FriendSearchResponseParam : ResponseUnpack
{
    public FriendSearchResponseParam()
    {

    }


    ApiData.FriendSearchResult m_FriendSearchResult;


    /// <summary>
    /// base.Unpack parses the JSON into m_Data. The result is then read from
    /// api_return.friend_search.
    /// </summary>
    public override void Unpack(string json)
    {
        base.Unpack(json);
        
        Dictionary<string, object> dictData = (Dictionary<string, object>)this.m_Data;
        IDictionary dictReturn = MasterData.Utility.GetChildAsDict(dictData, "api_return");
        IDictionary dictFriendSearch = MasterData.Utility.GetChildAsDict(dictReturn, "friend_search");

        //is_existがtrueだったらフレンドあり、ない場合は[]が返ってくる
        if ( dictFriendSearch.Contains("is_exist") )
        {
            // Assumes is_exist holds a boolean; a value of another type would throw on the cast.
            if ( (bool)dictFriendSearch["is_exist"] )
            {
                IDictionary userInfo = MasterData.Utility.GetChildAsDict( dictFriendSearch, "user_info" );
                Type type = Utility.StringToType("ApiData.FriendSearchResult");
                // Builds the result by reflection from the user_info dictionary, using the type
                // looked up by name.
                m_FriendSearchResult = (ApiData.FriendSearchResult)MasterTableUtil.ParseFromObject(userInfo, type);
                StaticMonoBehaviour<UserDataManager>.instance.UpdateUserData(UserDataType.FRIEND_SEARCH_RESULT, m_FriendSearchResult);
            }
            else
            {
                StaticMonoBehaviour<UserDataManager>.instance.UpdateUserData(UserDataType.FRIEND_SEARCH_RESULT, null);
            }
        }
        else{            
            // A reply without is_exist, the empty array case, is treated the same as not found.
            StaticMonoBehaviour<UserDataManager>.instance.UpdateUserData(UserDataType.FRIEND_SEARCH_RESULT, null);
        }        
    }
}
