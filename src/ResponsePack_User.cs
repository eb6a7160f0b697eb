/*
 * Converts the server's JSON replies for user-facing API calls (events, friends, gacha, items,
 * login bonus, news, missions, rankings, payments, presents and puzzle play) into typed ApiData
 * objects and hands them to shared data managers. Most classes take the same path: base.Unpack
 * fills m_Data from the JSON, the method walks to the api_return object and then to the child
 * named after the call, resolves the target type from its name, wraps it in List<T> when the child
 * is an array, converts it with MasterTableUtil.ParseFromObject, and passes the result to
 * ApiDataManager.UpdateApiData or UserDataManager.UpdateUserData under an enum key. The two puzzle
 * classes instead write straight into the user proxy held by UserDataManager, and into
 * PuzzleDataManager. The managers are the state these classes share, and several classes write to
 * the same key.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using ApiData;
using MasterData;
//## ***************
//## ***** Send "event_point" API & Unpack class 
public class EventPointResponseParam : ResponseUnpack
{
    /// <summary>
    /// Holds the event point record from the latest Unpack call; it is the same object reference
    /// that is handed to ApiDataManager.
    /// </summary>
    ApiData.EventPoint m_EventPoint;
    ApiData.EventNextReward m_EventNextReward;

    public EventPointResponseParam()
	{
	}
	
	/// <summary>
	/// The event_point child is a single JSON object, not an array, so its type is passed to
	/// ParseFromObject as is, with no List&lt;&gt; wrapping.
	/// </summary>
	public override void Unpack(string json)
	{
		// base.Unpack must run first because it fills m_Data, which the next line reads; without
		// it the cast would see stale or empty data.
		base.Unpack(json);
        // The cast requires the root of the response to be a JSON object; any other root shape
        // throws InvalidCastException here.
        Dictionary<string, object> api_data = (Dictionary<string, object>)m_Data;
        IDictionary api_return = MasterData.Utility.GetChildAsDict(api_data, "api_return");
        IDictionary event_point = MasterData.Utility.GetChildAsDict(api_return, "event_point");

        // The type name string and the cast on the next line must name the same class, or the cast
        // fails at runtime.
        System.Type api_event_point_type = Utility.StringToType("ApiData.EventPoint");
        m_EventPoint = (ApiData.EventPoint)MasterTableUtil.ParseFromObject(event_point, api_event_point_type);

        StaticMonoBehaviour<ApiDataManager>.instance.UpdateApiData(ApiDataEnum.EVENT_POINT, m_EventPoint);
	}
}
//## ***************
//## ***** Send "followers_list" API & Unpack class 
public class FollowersListResponseParam : ResponseUnpack
{
    /// <summary>
    /// Keeps the follower list from the latest Unpack call, the same list reference stored under
    /// FOLLOWER_AND_FRIEND_LIST.
    /// </summary>
    List<ApiData.FriendSearchResult> m_FollowerList;

    public FollowersListResponseParam()
    {
	}
	
	/// <summary>
	/// Makes two updates from one response: the total follower count first, then the parsed list of
	/// followers.
	/// </summary>
	public override void Unpack(string json)
	{
		base.Unpack(json);

        Dictionary<string, object> api_data = (Dictionary<string, object>)m_Data;
        IDictionary api_return = MasterData.Utility.GetChildAsDict(api_data, "api_return");
        IDictionary followers_list = MasterData.Utility.GetChildAsDict(api_return, "followers_list");
        Debug.Log("***** count : " + followers_list["count"]);
        // The count is passed as the raw parsed value with no cast, so the receiver gets whatever
        // numeric type the JSON parser produced.
        StaticMonoBehaviour<UserDataManager>.instance.UpdateUserData(UserDataType.FOLLOWER_COUNT, followers_list["count"]);
        IList follower = MasterData.Utility.GetChildAsList(followers_list, "friends");
        System.Type api_Friend_Search_Result_type = Utility.StringToType("ApiData.FriendSearchResult");
        // Builds List<FriendSearchResult> at runtime so that ParseFromObject turns every element
        // of the friends array into that type.
        Type list_type = MasterData.Utility.CreateGenericType(typeof(List<>), api_Friend_Search_Result_type);
        m_FollowerList = (List<ApiData.FriendSearchResult>)MasterTableUtil.ParseFromObject(follower, list_type);
        // Uses the same key that FriendListResponseParam writes, so followers and friends land in
        // one shared slot.
        StaticMonoBehaviour<UserDataManager>.instance.UpdateUserData(UserDataType.FOLLOWER_AND_FRIEND_LIST, m_FollowerList);
	}
}
//## ***************
//## ***** Send "friend_list" API & Unpack class 
public class FriendListResponseParam : ResponseUnpack
{
    /// <summary>
    /// Keeps the friend list from the latest Unpack call.
    /// </summary>
    List<ApiData.FriendSearchResult> m_FriendSearchResult;

    public FriendListResponseParam()
        : base()
    {
    }

    /// <summary>
    /// Reads api_return.friend_list.friends; unlike the follower and search responses, it sends no
    /// count to UserDataManager.
    /// </summary>
    public override void Unpack(string json)
    {
        base.Unpack(json);
        Dictionary<string, object> api_data = (Dictionary<string, object>)m_Data;
        IDictionary api_return = MasterData.Utility.GetChildAsDict(api_data, "api_return");
        IDictionary friends_list = MasterData.Utility.GetChildAsDict(api_return, "friend_list");
        IList friend = MasterData.Utility.GetChildAsList(friends_list, "friends");
        System.Type api_Friend_Search_Result_type = Utility.StringToType("ApiData.FriendSearchResult");
        Type list_type = MasterData.Utility.CreateGenericType(typeof(List<>), api_Friend_Search_Result_type);
        m_FriendSearchResult = (List<ApiData.FriendSearchResult>)MasterTableUtil.ParseFromObject(friend, list_type);
        // Dereferences the parsed list, so a null result from ParseFromObject throws here before
        // the update below runs.
        Debug.Log("FollowerAndFriendResponseParam count : " + m_FriendSearchResult.Count);
        // Shares FOLLOWER_AND_FRIEND_LIST with FollowersListResponseParam; both parse the same
        // element type, FriendSearchResult.
        StaticMonoBehaviour<UserDataManager>.instance.UpdateUserData(UserDataType.FOLLOWER_AND_FRIEND_LIST, m_FriendSearchResult);
    }

}
//## ***************
//## ***** Send "friend_search2" API & Unpack class 
public class FriendSearch2ResponseParam : ResponseUnpack
{
    /// <summary>
    /// Keeps the search results from the latest Unpack call.
    /// </summary>
    List<ApiData.FriendSearchResult> m_FriendSearchResult;

    public FriendSearch2ResponseParam()
    {
    }

    /// <summary>
    /// Same two-step shape as the follower response, a count and then a list, but both go to the
    /// FRIEND_SEARCH_RESULT keys.
    /// </summary>
    public override void Unpack(string json)
    {
        base.Unpack(json);
        Dictionary<string, object> api_data = (Dictionary<string, object>)m_Data;
        IDictionary api_return = MasterData.Utility.GetChildAsDict(api_data, "api_return");
        IDictionary friend_search2 = MasterData.Utility.GetChildAsDict(api_return, "friend_search2");
        Debug.Log("***** count : " + friend_search2["count"]);
        // Raw count object, passed without conversion, just as in the follower response.
        StaticMonoBehaviour<UserDataManager>.instance.UpdateUserData(UserDataType.FRIEND_SEARCH_RESULT_COUNT, friend_search2["count"]);
        IList search2 = MasterData.Utility.GetChildAsList(friend_search2, "friends");
        System.Type api_Friend_Search_Result_type = Utility.StringToType("ApiData.FriendSearchResult");
        Type list_type = MasterData.Utility.CreateGenericType(typeof(List<>), api_Friend_Search_Result_type);
        m_FriendSearchResult = (List<ApiData.FriendSearchResult>)MasterTableUtil.ParseFromObject(search2, list_type);
        StaticMonoBehaviour<UserDataManager>.instance.UpdateUserData(UserDataType.FRIEND_SEARCH_RESULT, m_FriendSearchResult);
    }
}
//## ***************
//## ***** Send "gasha_do" API & Unpack class 
public class GashaDoResponseParam : ResponseUnpack
{
    /// <summary>
    /// Holds the draw results from the latest Unpack call.
    /// </summary>
    List<ApiData.GachaResult> GachaResult;

    public GashaDoResponseParam()
	{
	}
	
	/// <summary>
	/// Here gasha_do is an array directly under api_return; GashaDoVer2ResponseParam reads an
	/// object with separate result and gift arrays instead.
	/// </summary>
	public override void Unpack(string json)
	{
		base.Unpack(json);
        Dictionary<string, object> api_data = (Dictionary<string, object>)m_Data;
        IDictionary api_return = MasterData.Utility.GetChildAsDict(api_data, "api_return");
        IList gasha_do = MasterData.Utility.GetChildAsList(api_return, "gasha_do");
        System.Type Gasha_Do_type = Utility.StringToType("ApiData.GachaResult");
        Type list_type = MasterData.Utility.CreateGenericType(typeof(List<>), Gasha_Do_type);
        GachaResult = (List<ApiData.GachaResult>)MasterTableUtil.ParseFromObject(gasha_do, list_type);
        // GASHA_RESULT is also written by the ver2 and first-draw parsers, so every draw path
        // delivers a List<GachaResult> under the same key.
        StaticMonoBehaviour<UserDataManager>.instance.UpdateUserData(UserDataType.GASHA_RESULT, GachaResult);
    }
}
/// <summary>
/// Unpacks the second draw format, where gasha_do_ver2 is an object holding a result array and a
/// gift array.
/// </summary>
public class GashaDoVer2ResponseParam : ResponseUnpack
{
    List<ApiData.GachaResult> GachaResult;
    List<ApiData.GachaGift> GachaGift;
    public GashaDoVer2ResponseParam()
    {
    }

    /// <summary>
    /// Pushes two keys in order: GASHA_RESULT first, then GASHA_GIFT. Both arrays are read from the
    /// same gasha_do_ver2 object.
    /// </summary>
    public override void Unpack(string json)
    {
        base.Unpack(json);
        Dictionary<string, object> api_data = (Dictionary<string, object>)m_Data;
        IDictionary api_return = MasterData.Utility.GetChildAsDict(api_data, "api_return");
        IDictionary gasha_do = MasterData.Utility.GetChildAsDict(api_return, "gasha_do_ver2");

        IList result = MasterData.Utility.GetChildAsList(gasha_do, "result");
        System.Type Gasha_Do_type = Utility.StringToType("ApiData.GachaResult");
        Type list_type = MasterData.Utility.CreateGenericType(typeof(List<>), Gasha_Do_type);
        GachaResult = (List<ApiData.GachaResult>)MasterTableUtil.ParseFromObject(result, list_type);
        StaticMonoBehaviour<UserDataManager>.instance.UpdateUserData(UserDataType.GASHA_RESULT, GachaResult);

        // The gift array uses its own element type, so a second generic list type is built for it.
        IList gift = MasterData.Utility.GetChildAsList(gasha_do, "gift");
        System.Type Gachagift_type = Utility.StringToType("ApiData.GachaGift");
        Type list_gift_type = MasterData.Utility.CreateGenericType(typeof(List<>), Gachagift_type);
        GachaGift = (List<ApiData.GachaGift>)MasterTableUtil.ParseFromObject(gift, list_gift_type);
        StaticMonoBehaviour<UserDataManager>.instance.UpdateUserData(UserDataType.GASHA_GIFT, GachaGift);
    }
}
//## ***************
//## ***** Send "gasha_first" API & Unpack class 
public class GashaFirstResponseParam : ResponseUnpack
{
    /// <summary>
    /// Unpacks a first draw whose reply is one result object instead of an array.
    /// </summary>
    public GashaFirstResponseParam()
    {
    }

    /// <summary>
    /// Wraps the single result in a one-element list so that GASHA_RESULT has the same
    /// List&lt;GachaResult&gt; shape as in the other draw responses; for example, one parsed result
    /// becomes a list with Count 1.
    /// </summary>
    public override void Unpack(string json)
    {
        base.Unpack(json);
        Dictionary<string, object> api_data = (Dictionary<string, object>)m_Data;
        IDictionary api_return = MasterData.Utility.GetChildAsDict(api_data, "api_return");
        IDictionary gasha_first = MasterData.Utility.GetChildAsDict(api_return, "gasha_first");
        List<ApiData.GachaResult> result = new List<ApiData.GachaResult>();
        System.Type Gasha_First_type = Utility.StringToType("ApiData.GachaResult");
        // gasha_first is parsed as a single GachaResult, with no List<> wrapping, because it is a
        // JSON object.
        ApiData.GachaResult gasha_first_result = (ApiData.GachaResult)MasterTableUtil.ParseFromObject(gasha_first, Gasha_First_type);
        result.Add(gasha_first_result);
        StaticMonoBehaviour<UserDataManager>.instance.UpdateUserData(UserDataType.GASHA_RESULT, result);
    }
}
//## ***************
//## ***** Send "gasha_history" API & Unpack class 
public class GashaHistoryVer2ResponseParam : ResponseUnpack
{
    /// <summary>
    /// Holds the draw history from the latest Unpack call.
    /// </summary>
    List<ApiData.GachaHistory> m_GachaHistory;

    public GashaHistoryVer2ResponseParam()
	{
	}
	
	/// <summary>
	/// The class reads the key gasha_history_ver2 from api_return, so a reply that only has the
	/// older history key would not be found here.
	/// </summary>
	public override void Unpack(string json)
	{
		base.Unpack(json);
        Dictionary<string, object> api_data = (Dictionary<string, object>)m_Data;
        IDictionary api_return = MasterData.Utility.GetChildAsDict(api_data, "api_return");
        IList gasha_history_ver2 = MasterData.Utility.GetChildAsList(api_return, "gasha_history_ver2");
        System.Type API_Gasha_History_type = Utility.StringToType("ApiData.GachaHistory");
        Type list_type = MasterData.Utility.CreateGenericType(typeof(List<>), API_Gasha_History_type);
        m_GachaHistory = (List<ApiData.GachaHistory>)MasterTableUtil.ParseFromObject(gasha_history_ver2, list_type);
        StaticMonoBehaviour<UserDataManager>.instance.UpdateUserData(UserDataType.GASHA_HISTORY, m_GachaHistory);
	}
}
//## ***************
//## ***** Send "gasha_list" API & Unpack class 
public class GashaListResponseParam : ResponseUnpack
{
    /// <summary>
    /// Holds the list of available draws from the latest Unpack call.
    /// </summary>
    List<ApiData.GachaList> m_GachaList;

    public GashaListResponseParam()
	{
	}
	
	/// <summary>
	/// Converts the gasha_list array into List&lt;GachaList&gt; and stores it under GASHA_LIST.
	/// </summary>
	public override void Unpack(string json)
	{
		base.Unpack(json);
        Dictionary<string, object> api_data = (Dictionary<string, object>)m_Data;
        IDictionary api_return = MasterData.Utility.GetChildAsDict(api_data, "api_return");
        IList gasha_list = MasterData.Utility.GetChildAsList(api_return, "gasha_list");
        System.Type API_Gasha_List_type = Utility.StringToType("ApiData.GachaList");
        Type list_type = MasterData.Utility.CreateGenericType(typeof(List<>), API_Gasha_List_type);
        m_GachaList = (List<ApiData.GachaList>)MasterTableUtil.ParseFromObject(gasha_list, list_type);
        StaticMonoBehaviour<UserDataManager>.instance.UpdateUserData(UserDataType.GASHA_LIST, m_GachaList);
	}
}
//## ***************
//## ***** Send "item_list" API & Unpack class 
public class ItemListResponseParam : ResponseUnpack
{
    /// <summary>
    /// Holds the item list from the latest Unpack call.
    /// </summary>
    List<ApiData.ItemList> m_ItemList;

    public ItemListResponseParam()
    {
	}
	
	/// <summary>
	/// Converts the item_list array into List&lt;ItemList&gt; and stores it under ITEM_LIST.
	/// </summary>
	public override void Unpack(string json)
	{
		base.Unpack(json);
        Dictionary<string, object> api_data = (Dictionary<string, object>)m_Data;
        IDictionary api_return = MasterData.Utility.GetChildAsDict(api_data, "api_return");
        IList item_list = MasterData.Utility.GetChildAsList(api_return, "item_list");
        System.Type Api_ItemList_type = Utility.StringToType("ApiData.ItemList");
        Type list_type = MasterData.Utility.CreateGenericType(typeof(List<>), Api_ItemList_type);
        m_ItemList = (List<ApiData.ItemList>)MasterTableUtil.ParseFromObject(item_list, list_type);
        StaticMonoBehaviour<UserDataManager>.instance.UpdateUserData(UserDataType.ITEM_LIST, m_ItemList);
	}
}
//## ***************
//## ***** Send "login_bonus" API & Unpack class 
public class LoginBonusResponseParam : ResponseUnpack
{
    /// <summary>
    /// Handles a login_bonus value that is either the boolean false or an array of bonus entries.
    /// </summary>
    public LoginBonusResponseParam()
    {
	}
	
	/// <summary>
	/// For example, "login_bonus": false stores null and returns at once, and "login_bonus": [
	/// {...}, {...} ] stores a two-element List&lt;LoginBonusData&gt;.
	/// </summary>
	public override void Unpack(string json)
	{
        base.Unpack(json);
        Dictionary<string, object> api_data = (Dictionary<string, object>)m_Data;
        IDictionary api_return = MasterData.Utility.GetChildAsDict(api_data, "api_return");
        System.Type API_LoginBonusData_type = Utility.StringToType("ApiData.LoginBonusData");
        // The is-bool test runs before the cast, so an array value skips this branch without an
        // InvalidCastException; only a literal false takes it.
        if (api_return["login_bonus"] is bool && !((bool)api_return["login_bonus"]))
        {
            StaticMonoBehaviour<ApiDataManager>.instance.UpdateApiData(ApiDataEnum.LOGIN_BONUS, null);

            return;
        }

        IList login_bonus_list = MasterData.Utility.GetChildAsList(api_return, "login_bonus");
        Type list_type = MasterData.Utility.CreateGenericType(typeof(List<>), API_LoginBonusData_type);
        // A null list from GetChildAsList also stores null under LOGIN_BONUS, so consumers see the
        // same value as for false.
        if (login_bonus_list != null)
        {
            List<ApiData.LoginBonusData> m_LoginBonus = (List<ApiData.LoginBonusData>)MasterTableUtil.ParseFromObject(login_bonus_list, list_type);
            StaticMonoBehaviour<ApiDataManager>.instance.UpdateApiData(ApiDataEnum.LOGIN_BONUS, m_LoginBonus);
        }
        else
        {
            StaticMonoBehaviour<ApiDataManager>.instance.UpdateApiData(ApiDataEnum.LOGIN_BONUS, null);
        }
    }
}
//## ***************
//## ***** Send "master_news" API & Unpack class 
public class MasterNewsResponseParam : ResponseUnpack
{
    /// <summary>
    /// Converts the master_news array into List&lt;News&gt; and stores it under the BANNER key of
    /// ApiDataManager.
    /// </summary>
    public MasterNewsResponseParam()
    {
    }

    public override void Unpack(string json)
    {
        base.Unpack(json);
        Dictionary<string, object> api_data = (Dictionary<string, object>)m_Data;
        IDictionary api_return = MasterData.Utility.GetChildAsDict(api_data, "api_return");
        IList news_list = MasterData.Utility.GetChildAsList(api_return, "master_news");
        // When no news list is found, the method returns without calling UpdateApiData, so this
        // response leaves BANNER unchanged.
        if (news_list == null)
        {
            return;
        }
        System.Type API_News_type = Utility.StringToType("ApiData.News");
        Type list_type = MasterData.Utility.CreateGenericType(typeof(List<>), API_News_type);
        if (news_list != null)
        {
            // The parsed list is passed inline, and the instance is not kept in any field.
            StaticMonoBehaviour<ApiDataManager>.instance.UpdateApiData(ApiDataEnum.BANNER,
                (List<ApiData.News>)MasterTableUtil.ParseFromObject(news_list, list_type));
        }
        else
        {// banner_data.jsonがない時
            StaticMonoBehaviour<ApiDataManager>.instance.UpdateApiData(ApiDataEnum.BANNER, new List<News>());
        }
    }
}
//## ***************
//## ***** Send "mission_info" API & Unpack class 
public class MissionInfoResponseParam : ResponseUnpack
{
	/// <summary>
	/// Converts the mission_info array into List&lt;MissionInfo&gt; and stores it under
	/// MISSION_INFO; the list is kept only in a local.
	/// </summary>
	public MissionInfoResponseParam()
	{
	}
	
	public override void Unpack(string json)
	{
		base.Unpack(json);
        Dictionary<string, object> api_data = (Dictionary<string, object>)m_Data;
        IDictionary api_return = MasterData.Utility.GetChildAsDict(api_data, "api_return");
        // The target type is resolved before the array is read, so the order of these two lines
        // does not matter.
        System.Type API_MissionInfo_type = Utility.StringToType("ApiData.MissionInfo");
        IList mission_info = MasterData.Utility.GetChildAsList(api_return, "mission_info");
        Type list_type = MasterData.Utility.CreateGenericType(typeof(List<>), API_MissionInfo_type);
        List<ApiData.MissionInfo> m_MissionInfo = (List<ApiData.MissionInfo>)MasterTableUtil.ParseFromObject(mission_info, list_type);
        StaticMonoBehaviour<ApiDataManager>.instance.UpdateApiData(ApiDataEnum.MISSION_INFO, m_MissionInfo);
	}
}
//## ***************
//## ***** Send "mission_reward" API & Unpack class 
public class MissionRewardResponseParam : ResponseUnpack
{
    /// <summary>
    /// Stores the reward list under MISSION_REWARD, or null when the array is not found.
    /// </summary>
    public MissionRewardResponseParam()
    {
	}
	
	public override void Unpack(string json)
	{
		base.Unpack(json);
        Dictionary<string, object> api_data = (Dictionary<string, object>)m_Data;
        IDictionary api_return = MasterData.Utility.GetChildAsDict(api_data, "api_return");
        System.Type API_MissionReward_type = Utility.StringToType("ApiData.MissionReward");
        IList mission_reward = MasterData.Utility.GetChildAsList(api_return, "mission_reward");
        Type list_type = MasterData.Utility.CreateGenericType(typeof(List<>), API_MissionReward_type);
        // The null check keeps ParseFromObject from being called without an array; the else branch
        // still writes null, so a missing array clears the value under this key.
        if (mission_reward != null)
        {
            List<ApiData.MissionReward> m_MissionReward = (List<ApiData.MissionReward>)MasterTableUtil.ParseFromObject(mission_reward, list_type);
            StaticMonoBehaviour<ApiDataManager>.instance.UpdateApiData(ApiDataEnum.MISSION_REWARD, m_MissionReward);
        }
        else
        {
            StaticMonoBehaviour<ApiDataManager>.instance.UpdateApiData(ApiDataEnum.MISSION_REWARD, null);
        }

	}
}
//## ***************
//## ***** Send "myrank_list_event" API & Unpack class 
public class MyrankListEventResponseParam : ResponseUnpack
{
    /// <summary>
    /// Converts the myrank_list_event array into List&lt;MyEventRanks&gt; and stores it under
    /// MY_EVENT_RANKS in UserDataManager, not ApiDataManager.
    /// </summary>
    public MyrankListEventResponseParam()
    {
    }
    
    public override void Unpack(string json)
    {
        base.Unpack(json);
        Dictionary<string, object> api_data = (Dictionary<string, object>)m_Data;
        IDictionary api_return = MasterData.Utility.GetChildAsDict(api_data, "api_return");
        // No null check here, so a missing array goes straight to ParseFromObject.
        IList myrank_event = MasterData.Utility.GetChildAsList(api_return, "myrank_list_event");

        System.Type API_MyEventRanks_type = Utility.StringToType("ApiData.MyEventRanks");
        Type list_type = MasterData.Utility.CreateGenericType(typeof(List<>), API_MyEventRanks_type);
        List<ApiData.MyEventRanks> m_MyEventRanks = (List<ApiData.MyEventRanks>)MasterTableUtil.ParseFromObject(myrank_event, list_type);
        StaticMonoBehaviour<UserDataManager>.instance.UpdateUserData(UserDataType.MY_EVENT_RANKS, m_MyEventRanks);

    }
}
//## ***************
//## ***** Send "payment_history" API & Unpack class 
public class PaymentHistoryResponseParam : ResponseUnpack
{
    /// <summary>
    /// Holds the payment history from the latest Unpack call.
    /// </summary>
    List<ApiData.PaymentHistory> m_PaymentHistory;

    public PaymentHistoryResponseParam()
    {
	}
	
	/// <summary>
	/// Converts the payment_history array into List&lt;PaymentHistory&gt; and stores it under
	/// PAYMENT_HISTORY.
	/// </summary>
	public override void Unpack(string json)
	{
		base.Unpack(json);
        Dictionary<string, object> api_data = (Dictionary<string, object>)m_Data;
        IDictionary api_return = MasterData.Utility.GetChildAsDict(api_data, "api_return");
        IList payment_history = MasterData.Utility.GetChildAsList(api_return, "payment_history");
        System.Type API_PaymentHistory_type = Utility.StringToType("ApiData.PaymentHistory");
        Type list_type = MasterData.Utility.CreateGenericType(typeof(List<>), API_PaymentHistory_type);
        m_PaymentHistory = (List<ApiData.PaymentHistory>)MasterTableUtil.ParseFromObject(payment_history, list_type);
        StaticMonoBehaviour<UserDataManager>.instance.UpdateUserData(UserDataType.PAYMENT_HISTORY, m_PaymentHistory);
	}
}
//## ***************
//## ***** Send "payment_list_coin" API & Unpack class 
public class PaymentListCoinResponseParam : ResponseUnpack
{
    /// <summary>
    /// Holds the coin payment list from the latest Unpack call.
    /// </summary>
    List<ApiData.PaymentListCoin> m_PaymentListCoin;

    public PaymentListCoinResponseParam()
    {
	}
	
	/// <summary>
	/// Same shape as the other payment lists: the payment_list_coin array becomes
	/// List&lt;PaymentListCoin&gt; under PAYMENT_LIST_COIN.
	/// </summary>
	public override void Unpack(string json)
	{
		base.Unpack(json);
        Dictionary<string, object> api_data = (Dictionary<string, object>)m_Data;
        IDictionary api_return = MasterData.Utility.GetChildAsDict(api_data, "api_return");
        IList payment_list_coin = MasterData.Utility.GetChildAsList(api_return, "payment_list_coin");
        System.Type API_PaymentListCoin_type = Utility.StringToType("ApiData.PaymentListCoin");
        Type list_type = MasterData.Utility.CreateGenericType(typeof(List<>), API_PaymentListCoin_type);
        m_PaymentListCoin = (List<ApiData.PaymentListCoin>)MasterTableUtil.ParseFromObject(payment_list_coin, list_type);
        StaticMonoBehaviour<UserDataManager>.instance.UpdateUserData(UserDataType.PAYMENT_LIST_COIN, m_PaymentListCoin);
	}
}
//## ***************
//## ***** Send "payment_list_diamond" API & Unpack class 
public class PaymentListDiamondResponseParam : ResponseUnpack
{
    /// <summary>
    /// Holds the diamond payment list from the latest Unpack call.
    /// </summary>
    List<ApiData.PaymentListDiamond> m_PaymentListDiamond;

    public PaymentListDiamondResponseParam()
	{
	}
	
	/// <summary>
	/// The payment_list_diamond array becomes List&lt;PaymentListDiamond&gt; under
	/// PAYMENT_LIST_DIAMOND.
	/// </summary>
	public override void Unpack(string json)
	{
		base.Unpack(json);
        Dictionary<string, object> api_data = (Dictionary<string, object>)m_Data;
        IDictionary api_return = MasterData.Utility.GetChildAsDict(api_data, "api_return");
        IList payment_list_diamond = MasterData.Utility.GetChildAsList(api_return, "payment_list_diamond");
        System.Type API_PaymentListDiamond_type = Utility.StringToType("ApiData.PaymentListDiamond");
        Type list_type = MasterData.Utility.CreateGenericType(typeof(List<>), API_PaymentListDiamond_type);
        m_PaymentListDiamond = (List<ApiData.PaymentListDiamond>)MasterTableUtil.ParseFromObject(payment_list_diamond, list_type);
        StaticMonoBehaviour<UserDataManager>.instance.UpdateUserData(UserDataType.PAYMENT_LIST_DIAMOND, m_PaymentListDiamond);
	}
}
//## ***************
//## ***** Send "payment_list_heart" API & Unpack class 
public class PaymentListHeartResponseParam : ResponseUnpack
{
    /// <summary>
    /// Holds the heart payment list from the latest Unpack call.
    /// </summary>
    List<ApiData.PaymentListHeart> m_PaymentListHeart;

    public PaymentListHeartResponseParam()
	{
	}
	
	/// <summary>
	/// The payment_list_heart array becomes List&lt;PaymentListHeart&gt; under PAYMENT_LIST_HEART.
	/// </summary>
	public override void Unpack(string json)
	{
		base.Unpack(json);
        Dictionary<string, object> api_data = (Dictionary<string, object>)m_Data;
        IDictionary api_return = MasterData.Utility.GetChildAsDict(api_data, "api_return");
        IList payment_list_heart = MasterData.Utility.GetChildAsList(api_return, "payment_list_heart");
        System.Type API_PaymentListHeart_type = Utility.StringToType("ApiData.PaymentListHeart");
        Type list_type = MasterData.Utility.CreateGenericType(typeof(List<>), API_PaymentListHeart_type);
        m_PaymentListHeart = (List<ApiData.PaymentListHeart>)MasterTableUtil.ParseFromObject(payment_list_heart, list_type);
        StaticMonoBehaviour<UserDataManager>.instance.UpdateUserData(UserDataType.PAYMENT_LIST_HEART, m_PaymentListHeart);
	}
}
//## ***************
//## ***** Send "present_list" API & Unpack class 
public class PresentListResponseParam : ResponseUnpack
{
	/// <summary>
	/// Converts the pending present_list array into List&lt;PresentData&gt; and stores it under
	/// PRESENT_LIST.
	/// </summary>
	public PresentListResponseParam()
	{
	}
	
	/// <summary>
	/// PresentReceivedListResponseParam parses the same element type, but reads a different key and
	/// writes PRESENT_RECEIVED_LIST.
	/// </summary>
	public override void Unpack(string json)
	{
		base.Unpack(json);
        Dictionary<string, object> api_data = (Dictionary<string, object>)m_Data;
        IDictionary api_return = MasterData.Utility.GetChildAsDict(api_data, "api_return");
        System.Type API_PresentData_type = Utility.StringToType("ApiData.PresentData");
        IList present_list = MasterData.Utility.GetChildAsList(api_return, "present_list");
        Type list_type = MasterData.Utility.CreateGenericType(typeof(List<>), API_PresentData_type);
        List<ApiData.PresentData> m_PresentData = (List<ApiData.PresentData>)MasterTableUtil.ParseFromObject(present_list, list_type);
        StaticMonoBehaviour<ApiDataManager>.instance.UpdateApiData(ApiDataEnum.PRESENT_LIST, m_PresentData);
	}
}
//## ***************
//## ***** Send "present_receive_all" API & Unpack class 
public class PresentReceiveAllResponseParam : ResponseUnpack
{
	/// <summary>
	/// Handles the receive-all reply, whose array sits under present_receive_all.
	/// </summary>
	public PresentReceiveAllResponseParam()
	{
	}
	
	public override void Unpack(string json)
	{
		base.Unpack(json);
        Dictionary<string, object> api_data = (Dictionary<string, object>)m_Data;
        IDictionary api_return = MasterData.Utility.GetChildAsDict(api_data, "api_return");
        System.Type API_PresentReceive_type = Utility.StringToType("ApiData.PresentReceive");
        IList present_receive_all = MasterData.Utility.GetChildAsList(api_return, "present_receive_all");
        Type list_type = MasterData.Utility.CreateGenericType(typeof(List<>), API_PresentReceive_type);
        List<ApiData.PresentReceive> m_PresentReceiveData = (List<ApiData.PresentReceive>)MasterTableUtil.ParseFromObject(present_receive_all, list_type);
        // Writes the same PRESENT_RECEIVE key as the single-receive response, so code reading that
        // key cannot tell which call produced the list.
        StaticMonoBehaviour<ApiDataManager>.instance.UpdateApiData(ApiDataEnum.PRESENT_RECEIVE, m_PresentReceiveData);
	}
}
//## ***************
//## ***** Send "present_receive" API & Unpack class 
public class PresentReceiveResponseParam : ResponseUnpack
{
	/// <summary>
	/// Handles the single-receive reply; its payload is still an array, so it is parsed as
	/// List&lt;PresentReceive&gt;.
	/// </summary>
	public PresentReceiveResponseParam()
	{
	}
	
	public override void Unpack(string json)
	{
		base.Unpack(json);
        Dictionary<string, object> api_data = (Dictionary<string, object>)m_Data;
        IDictionary api_return = MasterData.Utility.GetChildAsDict(api_data, "api_return");
        System.Type API_PresentReceive_type = Utility.StringToType("ApiData.PresentReceive");
        IList present_receive = MasterData.Utility.GetChildAsList(api_return, "present_receive");
        Type list_type = MasterData.Utility.CreateGenericType(typeof(List<>), API_PresentReceive_type);
        List<ApiData.PresentReceive> m_PresentReceiveData = (List<ApiData.PresentReceive>)MasterTableUtil.ParseFromObject(present_receive, list_type);
        StaticMonoBehaviour<ApiDataManager>.instance.UpdateApiData(ApiDataEnum.PRESENT_RECEIVE, m_PresentReceiveData);
	}
}
//## ***************
//## ***** Send "present_received_list" API & Unpack class 
public class PresentReceivedListResponseParam : ResponseUnpack
{
    /// <summary>
    /// Converts the present_received_list array, which has the same element type as the pending
    /// list, and stores it under PRESENT_RECEIVED_LIST.
    /// </summary>
    public PresentReceivedListResponseParam()
    {
    }

    public override void Unpack(string json)
    {
        base.Unpack(json);
        Dictionary<string, object> api_data = (Dictionary<string, object>)m_Data;
        IDictionary api_return = MasterData.Utility.GetChildAsDict(api_data, "api_return");
        System.Type API_PresentData_type = Utility.StringToType("ApiData.PresentData");
        IList present_list = MasterData.Utility.GetChildAsList(api_return, "present_received_list");
        Type list_type = MasterData.Utility.CreateGenericType(typeof(List<>), API_PresentData_type);
        List<ApiData.PresentData> m_PresentData = (List<ApiData.PresentData>)MasterTableUtil.ParseFromObject(present_list, list_type);
        StaticMonoBehaviour<ApiDataManager>.instance.UpdateApiData(ApiDataEnum.PRESENT_RECEIVED_LIST, m_PresentData);
    }
}
//## ***************************************
//## ***** [ゲーム画面関連API] Send "puzzle_continue" API & Unpack class 
public class PuzzleContinueResponseParam : ResponseUnpack
{
	/// <summary>
	/// Updates diamond balances and the continue count in place after a continue purchase, then
	/// tells UserDataManager that the user info changed.
	/// </summary>
	public PuzzleContinueResponseParam()
	{
	}
	
	/// <summary>
	/// No type is resolved by name here; each field is read and cast one by one.
	/// </summary>
	public override void Unpack(string json)
	{
		base.Unpack(json);
        // proxy is the UserInfo instance held by UserDataManager, so the field writes below change
        // it directly, and the update call at the end passes that same object back.
        ApiData.UserInfo proxy = StaticMonoBehaviour<UserDataManager>.instance.Proxy.UserInfoData;
        Dictionary<string, object> api_data = (Dictionary<string, object>)m_Data;
        IDictionary api_return = MasterData.Utility.GetChildAsDict(api_data, "api_return");
        IDictionary puzzle_continue = MasterData.Utility.GetChildAsDict(api_return, "puzzle_continue");

        // ダイヤ更新
        proxy.diamond = (int)MasterData.Utility.CastChildWith<Int64>(puzzle_continue, "diamond");
        // JSON integers are read as Int64 and narrowed to int with a plain cast; for example, 120
        // stays 120.
        proxy.free_diamond = (int)MasterData.Utility.CastChildWith<Int64>(puzzle_continue, "free_diamond");
        // コンティニュー回数更新
        PuzzleDataManager.ContinueTime = (int)MasterData.Utility.CastChildWith<Int64>(puzzle_continue, "continue_count");

        // Called after all fields are set, so one update carries both balances and the continue
        // count.
        StaticMonoBehaviour<UserDataManager>.instance.UpdateUserData(UserDataType.INFO, proxy);
    }
}
//## ***** Send "puzzle_finish" API & Unpack class 
public class PuzzleFinishResponseParam : ResponseUnpack
{
	/// <summary>
	/// Applies a puzzle finish reply to the shared user proxy: the character, the result data, and
	/// the optional advent gift, bingo and chest rewards.
	/// </summary>
	public PuzzleFinishResponseParam()
	{
	}
	
	/// <summary>
	/// Every proxy field this method writes ends up non-null: a missing advent_gift,
	/// bingo_clear_info or chest gets a fresh default object, so no data from a previous finish
	/// remains.
	/// </summary>
	public override void Unpack(string json)
	{
		base.Unpack(json);
        // This is the Proxy object itself, not a copy of its fields, so every assignment below
        // changes what the rest of the game reads.
        UserDataProxy proxy = StaticMonoBehaviour<UserDataManager>.instance.Proxy;
        Dictionary<string, object> api_data = (Dictionary<string, object>)m_Data;
        IDictionary api_return = MasterData.Utility.GetChildAsDict(api_data, "api_return");
        IDictionary puzzle_finish = MasterData.Utility.GetChildAsDict(api_return, "puzzle_finish");
        // chara is the user's character data, which is parsed separately from the result data
        // below.
        IDictionary chara = MasterData.Utility.GetChildAsDict(puzzle_finish, "chara");
     
        // chest is fetched without a Contains check; its absence is handled later by the null
        // test.
        IDictionary chest = MasterData.Utility.GetChildAsDict(puzzle_finish, "chest");

        System.Type API_PuzzleUserCharacter_type = Utility.StringToType("ApiData.PuzzleUserCharacter");
        System.Type API_PuzzleResultData_type = Utility.StringToType("ApiData.PuzzleResultData");
        System.Type API_PuzzleChestReward_type = Utility.StringToType("ApiData.PuzzleChestReward");


        // CachedPuzzleChara must be taken before the next line replaces PuzzleCharacter, so that
        // it holds the character from before this finish and before and after states can be
        // compared; swapping the two lines would cache the new character.
        proxy.CachedPuzzleChara = proxy.PuzzleCharacter.Clone<ApiData.PuzzleUserCharacter>();
        proxy.PuzzleCharacter = (ApiData.PuzzleUserCharacter)MasterTableUtil.ParseFromObject(chara, API_PuzzleUserCharacter_type);
        // ResultData is parsed from the whole puzzle_finish object, not a child, so it picks up
        // the top-level fields that PuzzleResultData declares.
        proxy.ResultData = (ApiData.PuzzleResultData)MasterTableUtil.ParseFromObject(puzzle_finish, API_PuzzleResultData_type);
        // Unlike chest, advent_gift and bingo_clear_info are tested with Contains before they are
        // read.
        if (puzzle_finish.Contains("advent_gift"))
        {
            IDictionary advent_gift = MasterData.Utility.GetChildAsDict(puzzle_finish, "advent_gift");
            System.Type API_PuzzleAdventGift_type = Utility.StringToType("ApiData.PuzzleAdventGift");
            proxy.AdventGift = (ApiData.PuzzleAdventGift)MasterTableUtil.ParseFromObject(advent_gift, API_PuzzleAdventGift_type);
        }
        else
        {
            // A default gift is assigned so that the log line below and any later reader never
            // dereference null.
            proxy.AdventGift = new ApiData.PuzzleAdventGift();
        }
        Debug.Log("*** advent_gift : obj_kind = " + proxy.AdventGift.obj_kind + " / obj_id = " + proxy.AdventGift.obj_id + " / obj_value = " + proxy.AdventGift.obj_value);

        // Same rule as advent_gift: parse when present, otherwise assign a default
        // PuzzleBingoClearInfo.
        if (puzzle_finish.Contains("bingo_clear_info"))
        {
            IDictionary bingo_clear_info = MasterData.Utility.GetChildAsDict(puzzle_finish, "bingo_clear_info");
            System.Type API_bingo_clear_info_type = Utility.StringToType("ApiData.PuzzleBingoClearInfo");
            proxy.BingoClearInfo = (ApiData.PuzzleBingoClearInfo)MasterTableUtil.ParseFromObject(bingo_clear_info, API_bingo_clear_info_type);
        }
        else
        {
            proxy.BingoClearInfo = new ApiData.PuzzleBingoClearInfo();
        }
        // Because chest was already fetched, this checks the returned value rather than whether
        // the key exists.
        if (chest != null)
        {
            proxy.PuzzleEventReward = (ApiData.PuzzleChestReward)MasterTableUtil.ParseFromObject(chest, API_PuzzleChestReward_type);
        }
        else
        {
            proxy.PuzzleEventReward = new ApiData.PuzzleChestReward();
        }
	}
}
