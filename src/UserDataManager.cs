/*
 * Keeps the player's game data in one dictionary keyed by UserDataType and wraps many game API
 * calls for the rest of the client. Most request methods set the shared busy flag and build a
 * dictionary whose keys are lowercased API enum names, each holding packed parameters or an empty
 * dictionary. They pass it to HTTP.Request with a handler of their own; when the event is
 * COMPLETE, that handler unpacks one response param per requested section from the same response
 * string, and then clears the flag. Login goes through LoginUser and the NecessityConnection
 * coroutine, which starts the login again until the packet succeeds or is forced. The getters near
 * the end cast entries of the dictionary to their list types, and Reset and the data-transfer
 * popup wipe that state.
 */
using UnityEngine;
using ApiData;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Singleton through StaticMonoBehaviour, reached elsewhere as
/// StaticMonoBehaviour&lt;UserDataManager&gt;.instance; UpdatePartyChracter reads its own proxy
/// through that same instance property.
/// </summary>
public class UserDataManager : StaticMonoBehaviour<UserDataManager>
{
    /// <summary>
    /// A single flag covers every request below. When two requests overlap, the first handler that
    /// runs clears it while the other is still in flight, so IsBusy reports only the most recent
    /// clear or set.
    /// </summary>
    private bool m_IsBusy = false;
    /// <summary>
    /// Reset replaces this handler, so code that keeps a TutorialSystem reference across a reset
    /// still holds the old handler and its old state.
    /// </summary>
    private TutorialHandler m_Tutorial;

    /// <summary>
    /// Values are untyped objects and are cast only when read: CHARACTER_LIST to
    /// List&lt;UserCharacter&gt;, INFO to UserInfo, NEWS to UserNews. A wrong type stored through
    /// UpdateUserData therefore fails with InvalidCastException at the getter, not at the write.
    /// </summary>
    private Dictionary<UserDataType, object> m_UserDataDict = new Dictionary<UserDataType, object>();
    /// <summary>
    /// Awake and Reset build this from m_UserDataDict, and SetProxy can swap it for any instance.
    /// </summary>
    public UserDataProxy Proxy { get; private set; }
    /// <summary>
    /// Holds the object that was under INFO when CacheUserInfo last ran. A later UpdateUserData for
    /// INFO changes the dictionary entry but not this property until CacheUserInfo is called again.
    /// </summary>
    public UserInfo CachedUserInfo { get; private set; }
    public bool IsBusy { get { return m_IsBusy; } }
    public TutorialHandler TutorialSystem { get { return m_Tutorial; } }

    /// <summary>
    /// The tutorial handler and proxy exist before base.Awake runs, and the base result is returned
    /// unchanged.
    /// </summary>
    protected override bool Awake()
    {
        m_Tutorial = new TutorialHandler();
        Proxy = new UserDataProxy(m_UserDataDict);
        return base.Awake();
    }

    /// <summary>
    /// The indexer adds a new key or overwrites an existing one, so a duplicate write keeps only
    /// the last value. Storing null is accepted; the casts in the getters then give null, and Find
    /// or LINQ on that null list throws NullReferenceException.
    /// </summary>
    public void UpdateUserData(UserDataType type, object data)
    {
        m_UserDataDict[type] = data;
    }

    public void CacheUserInfo()
    {
        // The indexer throws KeyNotFoundException if nothing was ever stored under INFO. If the
        // stored value is null, the cast succeeds and the cache becomes null.
        CachedUserInfo = (UserInfo)m_UserDataDict[UserDataType.INFO];
    }

    public void ClearCacheUserInfo()
    {
        CachedUserInfo = null;
    }

    public void LoginUser()
    {
        HTTPPacket packet;
        // Picks the call from local state: an existing user fetches USER_INFO, otherwise USER_INIT
        // creates one. A retry from NecessityConnection repeats this check, so once init has made
        // a user, the next attempt becomes a fetch.
        if (CryptographicProtection.IsUserCreated())
        {
            packet = FetchUserInfo();
        }
        else
        {
            packet = InitUser();
        }

        // The coroutine watches only this packet. The packet's own handler (OnUserInfoFetch or
        // OnInitDone) does the unpacking separately.
        StartCoroutine(NecessityConnection(packet));
    }
    IEnumerator NecessityConnection(HTTPPacket packet)
    {
        // Polls once per second, so a reply that lands just after a check is noticed up to a
        // second later.
        while (packet.isBusy)
        {
            yield return new WaitForSeconds(1.0f);
        }
        // Resumes once more at the end of the frame before the outcome flags are read.
        yield return new WaitForEndOfFrame();

        // A succeeded packet or a forced one ends the loop. Every other outcome falls through to
        // LoginUser, which sends a new request and starts a new coroutine. No retry count is kept,
        // so a failing request is resent after every round trip plus the polling delay.
        if (packet.isSucceeded)
        {
            yield break;
        }
        else if (packet.isForced)
        {
            yield break;
        }

        LoginUser();
    }

    public bool DeleteUseCacheAndGoToTitleScene()
    {
        // In these two scenes the method returns false and shows nothing, so the caller can tell
        // whether a popup opened.
        if (Application.loadedLevelName == "Splash" ||
            Application.loadedLevelName == "WWTest_Scene")
        {
            return false;
        }
        // The single {0} slot in this text is filled with the crypted user id by string.Format
        // below.
        string message = "他端末にデータを引き継ぎました\nお心あたりのない方は<color=purple>【ID:{0}】</color>を\nメモしてお問い合わせください";
        string cryptId = CryptographicProtection.GetCryptId();
        // When the local id is null or empty, the crypted_user_id from the stored TRANSFER_DO API
        // data is used instead. If that data is absent, cryptId keeps its empty value.
        if (string.IsNullOrEmpty(cryptId))
        {
            object json = StaticMonoBehaviour<ApiDataManager>.instance.GetApiData(ApiDataEnum.TRANSFER_DO);
            if (json != null)
            {
                // The cast assumes the TRANSFER_DO entry is a TransferDo; any other type throws
                // InvalidCastException here, before the popup opens.
                cryptId = ((TransferDo)json).crypted_user_id;
            }
        }
        // String.Format renders a null argument as an empty string, so with no id from either
        // source the popup still opens with an empty ID slot.
        message = string.Format(message, cryptId);
        // The method returns true as soon as the popup is requested. The wipe below runs only when
        // the popup invokes this callback.
        Helper.ShowPopupCommon("データ引き継ぎ", message,
            () =>
            {
                // Local keys and user data are removed first, then Unity's asset cache, the API
                // data store and every PlayerPrefs entry. Reset then empties this manager before
                // the scene change, so the START scene finds a fresh dictionary, proxy and
                // tutorial handler and a cleared busy flag.
                CryptographicProtection.DeleteUUIdKey();
                CryptographicProtection.DeleteUser();
                Caching.CleanCache();
                StaticMonoBehaviour<ApiDataManager>.instance.ClearAll();
                PlayerPrefs.DeleteAll();
                Reset();

                SceneDirector.instance.NextScene(Scenes.START, null);
            });
        return true;
    }

    HTTPPacket InitUser()
    {
        // Stays true until OnInitDone handles COMPLETE, and then the follow-up fetch from
        // LoginUser sets it again.
        m_IsBusy = true;

        var param = APIParamBuilder.MakeRequestParam<UserInitRequestParam>(API.USER_INIT);
        // Needs at least one stored gacha result. With none stored, the index on the first entry
        // throws before any request is sent, and the busy flag is left true.
        param.chara_id = Proxy.ListGachaResult[0].chara_id;
        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        // The section key is the enum name lowercased, e.g. API.USER_INIT becomes "user_init".
        // Every request in this class keys its sections this way.
        jsonDictionary[API.USER_INIT.ToString().ToLower()] = param.Pack();

        return HTTP.Request(
            jsonDictionary,
            null,
            new OnHTTPRequestEvent(OnInitDone), false);
    }

    public HTTPPacket FetchUserInfo()
    {
        m_IsBusy = true;

        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        // Sections that take no arguments still need an entry, so an empty dictionary stands in as
        // their parameter object.
        jsonDictionary[API.USER_INFO.ToString().ToLower()] = MasterData.Utility.NewDictionary;

        return HTTP.Request(
            jsonDictionary,
            null,
            new OnHTTPRequestEvent(OnUserInfoFetch), false);
    }

    /// <summary>
    /// Sends the name change and a USER_INFO section in one request, so the same reply carries the
    /// user info after the change.
    /// </summary>
    public HTTPPacket UpdateUserInfo(string name)
    {
        var param = APIParamBuilder.MakeRequestParam<UserInfoUpdateRequestParam>(API.USER_INFO_UPDATE);
        param.name = name;
        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        jsonDictionary[API.USER_INFO_UPDATE.ToString().ToLower()] = param.Pack();
        jsonDictionary[API.USER_INFO.ToString().ToLower()] = MasterData.Utility.NewDictionary;

        // OnUserInfoFetch is reused, so a name update also unpacks USER_INFO and refreshes every
        // status through StatusHandler, like a plain fetch.
        return HTTP.Request(
            jsonDictionary,
            null,
            new OnHTTPRequestEvent(OnUserInfoFetch), false);
    }

    public HTTPPacket UpdatePartyChracter()
    {
        var param = APIParamBuilder.MakeRequestParam<CharacterSetUpdateRequestParam>(API.CHARACTER_SET_UPDATE);

        List<int> param_list = new List<int>();
        // The four ids go in a fixed order: front, support, bottom, top. A set with front 11,
        // support 12, bottom 13 and top 14 sends [11, 12, 13, 14], and reordering these adds would
        // send a different list.
        UserCharacterSet data = instance.Proxy.UserPartyChara;

        param_list.Add(data.front_chara_id);
        param_list.Add(data.support_chara_id);
        param_list.Add(data.bottom_chara_id);
        param_list.Add(data.top_chara_id);
        param.chara_id_list = param_list;

        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        jsonDictionary[API.CHARACTER_SET_UPDATE.ToString().ToLower()] = param.Pack();
        // Asks for the CHARACTER_SET section in the same call, and OnUserCharacterSetFetch unpacks
        // it from the reply.
        jsonDictionary[API.CHARACTER_SET.ToString().ToLower()] = MasterData.Utility.NewDictionary;

        return HTTP.Request(
            jsonDictionary,
            null,
            new OnHTTPRequestEvent(OnUserCharacterSetFetch), false);
    }

    public HTTPPacket FetchUserCharacterSet()
    {
        // Only the CHARACTER_SET section is sent, and the reply goes through the same handler as
        // UpdatePartyChracter.
        m_IsBusy = true;

        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        jsonDictionary[API.CHARACTER_SET.ToString().ToLower()] = MasterData.Utility.NewDictionary;

        return HTTP.Request(
            jsonDictionary,
            null,
            new OnHTTPRequestEvent(OnUserCharacterSetFetch), false);
    }

    /// <summary>
    /// m_IsBusy is cleared on any event, so a failed request ends the busy state too.
    /// </summary>
    void OnUserCharacterSetFetch(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            string response = (string)packet.response;
            CharacterSetResponseParam param;
            param = (CharacterSetResponseParam)APIParamBuilder
                .MakeResponseParam<CharacterSetResponseParam>(
                    API.CHARACTER_SET);
            // The response stays a raw string; the param reads its own section out of it.
            param.Unpack(response);
        }
        m_IsBusy = false;
    }

    public HTTPPacket FetchUserCharacters(bool skipCharaSet = false)
    {
        // Cleared by OnUserCharacterFetch, which clears it on every event.
        m_IsBusy = true;

        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        jsonDictionary[API.CHARACTER_LIST.ToString().ToLower()] = MasterData.Utility.NewDictionary;
        // With skipCharaSet true, only "character_list" is sent. By default, "character_set" is
        // added to the same request.
        if (!skipCharaSet)
        {
            jsonDictionary[API.CHARACTER_SET.ToString().ToLower()] = MasterData.Utility.NewDictionary;
        }

        return HTTP.Request(
            jsonDictionary,
            null,
            new OnHTTPRequestEvent(OnUserCharacterFetch), false);
    }

    void OnInitDone(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            // The packet's response is cast to string here and in every handler below, so a
            // non-string response throws InvalidCastException.
            string response = (string)packet.response;
            UserInitResponseParam param;
            param = (UserInitResponseParam)APIParamBuilder
                .MakeResponseParam<UserInitResponseParam>(
                    API.USER_INIT);
            param.Unpack(response);
            // Once the init response is unpacked, LoginUser runs again. If the account now counts
            // as created, this goes on to fetch user info, which keeps the flag set until it is
            // back. The coroutine started for the init packet also finishes on its own.
            m_IsBusy = false;
            LoginUser();
        }
    }

    void OnUserInfoFetch(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            string response = (string)packet.response;
            UserInfoResponseParam param;
            param = (UserInfoResponseParam)APIParamBuilder
                .MakeResponseParam<UserInfoResponseParam>(
                    API.USER_INFO);
            param.Unpack(response);

            // The status refresh runs after USER_INFO is unpacked, so it works from the new info.
            // The busy flag is cleared only after that.
            StaticMonoBehaviour<StatusHandler>.instance.UpdateStatus(StatusHandler.STATUS.ALL);
            m_IsBusy = false;
        }
    }

    void OnUserCharacterFetch(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            // Both params are unpacked from one response string, list first and then set. The
            // handler serves FetchUserCharacters and RequestChangeViewCharacterEvolution.
            string response = (string)packet.response;
            CharacterListResponseParam param1;
            param1 = (CharacterListResponseParam)APIParamBuilder
                .MakeResponseParam<CharacterListResponseParam>(
                    API.CHARACTER_LIST);
            param1.Unpack(response);

            CharacterSetResponseParam param2;
            param2 = (CharacterSetResponseParam)APIParamBuilder
                .MakeResponseParam<CharacterSetResponseParam>(
                    API.CHARACTER_SET);
            param2.Unpack(response);
        }
        m_IsBusy = false;
    }

    public HTTPPacket RequestChangeViewCharacterEvolution(int chara_id)
    {
        var param = APIParamBuilder.MakeRequestParam<CharacterEvolutionChangeRequestParam>(API.CHARACTER_EVOLUTION_CHANGE);
        param.chara_id = chara_id;

        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        jsonDictionary[API.CHARACTER_EVOLUTION_CHANGE.ToString().ToLower()] = param.Pack();
        // Asks for the character list in the same request as the evolution change, so the reply
        // carries the list after the change.
        jsonDictionary[API.CHARACTER_LIST.ToString().ToLower()] = MasterData.Utility.NewDictionary;

        return HTTP.Request(
            jsonDictionary,
            null,
            new OnHTTPRequestEvent(OnUserCharacterFetch), false);
    }

    public HTTPPacket RequestListGacha()
    {
        // Batches the gacha list with MASTER_NEWS, and SetListGacha unpacks both from one reply.
        m_IsBusy = true;

        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        jsonDictionary[API.GASHA_LIST.ToString().ToLower()] = MasterData.Utility.NewDictionary;
        jsonDictionary[API.MASTER_NEWS.ToString().ToLower()] = MasterData.Utility.NewDictionary;

        return HTTP.Request(
            jsonDictionary,
            null,
            new OnHTTPRequestEvent (SetListGacha), false);
    }

    public void SetListGacha(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            string response = (string)packet.response;

            GashaListResponseParam param = (GashaListResponseParam)APIParamBuilder
                .MakeResponseParam<GashaListResponseParam>(API.GASHA_LIST);
            param.Unpack(response);

            MasterNewsResponseParam param2 = (MasterNewsResponseParam)APIParamBuilder
                .MakeResponseParam<MasterNewsResponseParam>(API.MASTER_NEWS);
            param2.Unpack(response);
        }
        m_IsBusy = false;

    }

    /// <summary>
    /// Unlike most requests here it passes true as the last HTTP.Request argument, and it returns
    /// only the packet number, not the packet.
    /// </summary>
    public int RequestExecGacha(string id_gacha)
    {
        m_IsBusy = true;

        var param = APIParamBuilder.MakeRequestParam<GashaDoVer2RequestParam>(API.GASHA_DO_VER2);
        param.gasha_id = id_gacha;

        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        jsonDictionary[API.GASHA_DO_VER2.ToString().ToLower()] = param.Pack();

        return HTTP.Request(
            jsonDictionary,
            null,
            new OnHTTPRequestEvent(SetResultGacha), true).packetNumber;
    }

    /// <summary>
    /// The busy flag is cleared on every event, whether or not the result was unpacked.
    /// </summary>
    public void SetResultGacha(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            string response = (string)packet.response;
            GashaDoVer2ResponseParam param;
            param = (GashaDoVer2ResponseParam)APIParamBuilder
                .MakeResponseParam<GashaDoVer2ResponseParam>(API.GASHA_DO_VER2);
            param.Unpack(response);
        }
        m_IsBusy = false;
    }

    /// <summary>
    /// Returns the packet number. A caller that must watch the packet itself would need one of the
    /// methods that return HTTPPacket.
    /// </summary>
    public int RequestListBuyDiamond()
    {
        m_IsBusy = true;

        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        jsonDictionary[API.PAYMENT_LIST_DIAMOND.ToString().ToLower()] = MasterData.Utility.NewDictionary;

        return HTTP.Request(
            jsonDictionary,
            null,
            new OnHTTPRequestEvent(SetListBuyDiamond), false).packetNumber;
    }
    public void SetListBuyDiamond(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            string response = (string)packet.response;
            PaymentListDiamondResponseParam param;
            param = (PaymentListDiamondResponseParam)APIParamBuilder
                .MakeResponseParam<PaymentListDiamondResponseParam>(API.PAYMENT_LIST_DIAMOND);
            param.Unpack(response);
        }
        m_IsBusy = false;
    }

    public int RequestListBuyDiamondHistory()
    {
        m_IsBusy = true;

        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        jsonDictionary[API.PAYMENT_HISTORY.ToString().ToLower()] = MasterData.Utility.NewDictionary;

        return HTTP.Request(
            jsonDictionary,
            null,
            new OnHTTPRequestEvent(SetListBuyDiamondHistory), false).packetNumber;
    }
    public void SetListBuyDiamondHistory(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            string response = (string)packet.response;
            PaymentHistoryResponseParam param;
            param = (PaymentHistoryResponseParam)APIParamBuilder
                .MakeResponseParam<PaymentHistoryResponseParam>(API.PAYMENT_HISTORY);
            param.Unpack(response);
        }
        m_IsBusy = false;
    }

    /// <summary>
    /// The payment_id argument travels in the receipt field, and the signature is passed through
    /// unchanged. Returns the whole packet so the caller can watch its state.
    /// </summary>
    public HTTPPacket RequestExecBuy(string payment_id, string signature = "")
    {
        m_IsBusy = true;

        var param = APIParamBuilder.MakeRequestParam<PaymentGoogleRequestParam>(API.PAYMENT_GOOGLE);
        param.receipt = payment_id;
        param.signature =signature;

        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        jsonDictionary[API.PAYMENT_GOOGLE.ToString().ToLower()] = param.Pack();

        return HTTP.Request(
            jsonDictionary,
            null,
            new OnHTTPRequestEvent(SetResultBuy), false);
    }

    /// <summary>
    /// Nothing is unpacked from this reply; the flag is cleared only when the event is COMPLETE.
    /// </summary>
    public void SetResultBuy(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            m_IsBusy = false;
        }
    }

    public int RequestListExchangeCoin()
    {
        m_IsBusy = true;

        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        jsonDictionary[API.PAYMENT_LIST_COIN.ToString().ToLower()] = MasterData.Utility.NewDictionary;

        return HTTP.Request(
            jsonDictionary,
            null,
            new OnHTTPRequestEvent(SetListExchangeCoin), false).packetNumber;
    }
    public void SetListExchangeCoin(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            string response = (string)packet.response;
            PaymentListCoinResponseParam param;
            param = (PaymentListCoinResponseParam)APIParamBuilder
                .MakeResponseParam<PaymentListCoinResponseParam>(API.PAYMENT_LIST_COIN);
            param.Unpack(response);
        }
        m_IsBusy = false;
    }

    public int RequestExecExchangeByDiamond(string id)
    {
        m_IsBusy = true;

        var param = APIParamBuilder.MakeRequestParam<PaymentCoinRequestParam>(API.PAYMENT_COIN);
        // The id must be a decimal integer string. int.Parse throws FormatException or
        // OverflowException before any request is built, and the busy flag stays true from the
        // line above.
        param.receipt = int.Parse(id);

        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        jsonDictionary[API.PAYMENT_COIN.ToString().ToLower()] = param.Pack();

        return HTTP.Request(
            jsonDictionary,
            null,
            new OnHTTPRequestEvent(SetResultExchangeByDiamond), false).packetNumber;
    }

    /// <summary>
    /// Clears the flag on every event and reads nothing from the reply.
    /// </summary>
    public void SetResultExchangeByDiamond(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        m_IsBusy = false;
    }

    public int RequestListExchangeHeart()
    {
        m_IsBusy = true;

        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        // A list request without arguments; SetListExchangeHeart unpacks it and clears the flag on
        // every event.
        jsonDictionary[API.PAYMENT_LIST_HEART.ToString().ToLower()] = MasterData.Utility.NewDictionary;

        return HTTP.Request(
            jsonDictionary,
            null,
            new OnHTTPRequestEvent(SetListExchangeHeart), false).packetNumber;
    }
    public void SetListExchangeHeart(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            string response = (string)packet.response;
            PaymentListHeartResponseParam param;
            param = (PaymentListHeartResponseParam)APIParamBuilder
                .MakeResponseParam<PaymentListHeartResponseParam>(API.PAYMENT_LIST_HEART);
            param.Unpack(response);
        }
        m_IsBusy = false;
    }
    public void SetResultChangeViewCharacterEvolution(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            m_IsBusy = false;
        }
    }

    /// <summary>
    /// One request carries five sections: user news, login bonus, mission reward, mission info and
    /// the present list. OnNewsFetch unpacks all five from the same reply.
    /// </summary>
    public int FetchNews()
    {
        m_IsBusy = true;

        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        jsonDictionary[API.USER_NEWS.ToString().ToLower()] = MasterData.Utility.NewDictionary;
        jsonDictionary[API.LOGIN_BONUS.ToString().ToLower()] = MasterData.Utility.NewDictionary;
        jsonDictionary[API.MISSION_REWARD.ToString().ToLower()] = MasterData.Utility.NewDictionary;
        jsonDictionary[API.MISSION_INFO.ToString().ToLower()] = MasterData.Utility.NewDictionary;
        API api = API.PRESENT_LIST;
        var presentListRequestParam = (PresentListRequestParam)APIParamBuilder.MakeRequestParam<PresentListRequestParam>(api);
        presentListRequestParam.offset = 0;
        // Offset 0 with limit 500 asks for presents from the first one up to 500 of them; larger
        // lists need RequestPresentDataList for later pages.
        presentListRequestParam.limit = 500;
        jsonDictionary[api.ToString().ToLower()] = presentListRequestParam.Pack();

        return HTTP.Request(
            jsonDictionary,
            null,
            new OnHTTPRequestEvent(OnNewsFetch), false).packetNumber;
    }

    void OnNewsFetch(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            // The unpack order below follows the order of the sections in FetchNews, one param per
            // section.
            string response = (string)packet.response;

            UserNewsResponseParam param;
            param = (UserNewsResponseParam)APIParamBuilder
                .MakeResponseParam<UserNewsResponseParam>(
                    API.USER_NEWS);
            param.Unpack(response);

            LoginBonusResponseParam param2;
            param2 = (LoginBonusResponseParam)APIParamBuilder
                .MakeResponseParam<LoginBonusResponseParam>(
                    API.LOGIN_BONUS);
            param2.Unpack(response);

            MissionRewardResponseParam param3;
            param3 = (MissionRewardResponseParam)APIParamBuilder
                .MakeResponseParam<MissionRewardResponseParam>(API.MISSION_REWARD);
            param3.Unpack(response);

            MissionInfoResponseParam param4;
            param4 = (MissionInfoResponseParam)APIParamBuilder
                .MakeResponseParam<MissionInfoResponseParam>(API.MISSION_INFO);
            param4.Unpack(response);

            PresentListResponseParam param5;
            param5 = (PresentListResponseParam)APIParamBuilder
                .MakeResponseParam<PresentListResponseParam>(API.PRESENT_LIST);
            param5.Unpack(response);

        }
        m_IsBusy = false;
    }

    public int RequestPresentDataList(int offset, int limit, bool isGetReceivedPresents)
    {
        m_IsBusy = true;
        API api;
        RequestPack presentListRequestParam;
        OnHTTPRequestEvent listener;

        // The flag picks the API, the parameter type and the handler together, so the received
        // list is always unpacked as PRESENT_RECEIVED_LIST and the open list as PRESENT_LIST.
        if (isGetReceivedPresents)
        {
            api = API.PRESENT_RECEIVED_LIST;
            // The local is typed RequestPack, so each branch casts back to its concrete type to
            // set offset and limit.
            presentListRequestParam = (PresentReceivedListRequestParam)APIParamBuilder.MakeRequestParam<PresentReceivedListRequestParam>(api);
            ((PresentReceivedListRequestParam)presentListRequestParam).offset = offset;
            ((PresentReceivedListRequestParam)presentListRequestParam).limit = limit;
            listener = new OnHTTPRequestEvent(SetPresentReceivedDataList);
        }
        else
        {
            api = API.PRESENT_LIST;
            presentListRequestParam = (PresentListRequestParam)APIParamBuilder.MakeRequestParam<PresentListRequestParam>(api);
            ((PresentListRequestParam)presentListRequestParam).offset = offset;
            ((PresentListRequestParam)presentListRequestParam).limit = limit;
            listener = new OnHTTPRequestEvent(SetPresentDataList);

        }
        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        jsonDictionary[api.ToString().ToLower()] = presentListRequestParam.Pack();

        return HTTP.Request(
            jsonDictionary,
            null,
            listener, false).packetNumber;
    }

    public int RequestReceiveOnePresent(int presentID, int kind)
    {
        m_IsBusy = true;

        // Both the present id and its kind go to the server, and SetReceiveOnePresent unpacks
        // PRESENT_RECEIVE.
        var presentReceiveRequestParam = APIParamBuilder.MakeRequestParam<PresentReceiveRequestParam>(API.PRESENT_RECEIVE);
        presentReceiveRequestParam.id = presentID;
        presentReceiveRequestParam.kind = kind;

        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        jsonDictionary[API.PRESENT_RECEIVE.ToString().ToLower()] = presentReceiveRequestParam.Pack();


        return HTTP.Request(
            jsonDictionary,
            null,
            new OnHTTPRequestEvent(SetReceiveOnePresent), false).packetNumber;
    }

    public int RequestReceiveAllPresent()
    {
        m_IsBusy = true;

        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        // Claiming every present takes no arguments, so the section gets an empty dictionary.
        jsonDictionary[API.PRESENT_RECEIVE_ALL.ToString().ToLower()] = MasterData.Utility.NewDictionary;


        return HTTP.Request(
            jsonDictionary,
            null,
            new OnHTTPRequestEvent(SetReceiveAllPresent), false).packetNumber;
    }

    public int RequestMissionList(int done)
    {
        m_IsBusy = true;
        var api = API.MISSION_INFO;

        var missionInfoRequestParam = (MissionInfoRequestParam)APIParamBuilder.MakeRequestParam<MissionInfoRequestParam>(api);
        var listener = new OnHTTPRequestEvent(SetMissionList);
        // The done value is passed through as given, and SetMissionList unpacks only MISSION_INFO.
        missionInfoRequestParam.done = done;
        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        jsonDictionary[api.ToString().ToLower()] = missionInfoRequestParam.Pack();


        return HTTP.Request(
            jsonDictionary,
            null,
            listener, false).packetNumber;
    }

    /// <summary>
    /// Clears the busy flag after any event, as SetPresentReceivedDataList does.
    /// </summary>
    void SetPresentDataList(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        // Only a COMPLETE event unpacks the present list.
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            string response = (string)packet.response;
            PresentListResponseParam param;
            param = (PresentListResponseParam)APIParamBuilder.MakeResponseParam<PresentListResponseParam>(API.PRESENT_LIST);
            param.Unpack(response);
        }
        m_IsBusy = false;
    }

    void SetPresentReceivedDataList(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            string response = (string)packet.response;
            PresentReceivedListResponseParam param;
            param = (PresentReceivedListResponseParam)APIParamBuilder.MakeResponseParam<PresentReceivedListResponseParam>(API.PRESENT_RECEIVED_LIST);
            param.Unpack(response);
        }
        m_IsBusy = false;
    }

    void SetReceiveOnePresent(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            string response = (string)packet.response;
            PresentReceiveResponseParam param;
            param = (PresentReceiveResponseParam)APIParamBuilder.MakeResponseParam<PresentReceiveResponseParam>(API.PRESENT_RECEIVE);
            param.Unpack(response);
        }
        m_IsBusy = false;
    }

    void SetReceiveAllPresent(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            string response = (string)packet.response;
            PresentReceiveAllResponseParam param;
            param = (PresentReceiveAllResponseParam)APIParamBuilder.MakeResponseParam<PresentReceiveAllResponseParam>(API.PRESENT_RECEIVE_ALL);

            param.Unpack(response);
        }
        m_IsBusy = false;
    }

    void SetMissionList(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {

        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            string response = (string)packet.response;

            MissionInfoResponseParam param;
            param = (MissionInfoResponseParam)APIParamBuilder.MakeResponseParam<MissionInfoResponseParam>(API.MISSION_INFO);
            param.Unpack(response);
        }

        m_IsBusy = false;
    }

    public int RequestListFollower(int offset, int limit)
    {
        m_IsBusy = true;
        var apiParams = APIParamBuilder.MakeRequestParam<FollowersListRequestParam>(API.FOLLOWERS_LIST);
        var listener = new OnHTTPRequestEvent(GetListFollowers);
        // Limit and offset are sent as strings, e.g. offset 20 and limit 50 become "20" and "50".
        // The argument order is offset then limit.
        apiParams.limit = limit.ToString();
        apiParams.offset = offset.ToString();
        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        jsonDictionary[API.FOLLOWERS_LIST.ToString().ToLower()] = apiParams.Pack();

        return HTTP.Request(
            jsonDictionary,
            null,
            listener, false).packetNumber;
    }
    public void GetListFollowers(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            string response = (string)packet.response;
            FollowersListResponseParam param;
            param = (FollowersListResponseParam)APIParamBuilder
                .MakeResponseParam<FollowersListResponseParam>(API.FOLLOWERS_LIST);
            param.Unpack(response);
        }
        m_IsBusy = false;
    }

    public int RequestSearchFriend(string id, int limit = 100, int offset = 0)
    {
        m_IsBusy = true;
        API friendSearch2 = API.FRIEND_SEARCH2;
        FriendSearch2RequestParam param = (FriendSearch2RequestParam)APIParamBuilder.MakeRequestParam<FriendSearch2RequestParam>(friendSearch2);
        // The searched id goes into the name field. Here limit comes before offset, the reverse of
        // RequestListFollower, and they default to 100 and 0.
        param.name = id;
        param.limit = limit.ToString();
        param.offset = offset.ToString();
        OnHTTPRequestEvent listener = new OnHTTPRequestEvent(GetSearchedFriend);
        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        jsonDictionary[friendSearch2.ToString().ToLower()] = param.Pack();
        return HTTP.Request(
            jsonDictionary,
            null,
            listener, false).packetNumber;
    }
    public void GetSearchedFriend(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            string response = (string)packet.response;
            FriendSearch2ResponseParam param;
            param = (FriendSearch2ResponseParam)APIParamBuilder.MakeResponseParam<FriendSearch2ResponseParam>(API.FRIEND_SEARCH2);
            param.Unpack(response);
        }
        m_IsBusy = false;
    }

    public int RequestAddFriend(int id)
    {
        m_IsBusy = true;
        API friendFollowing = API.FRIEND_FOLLOWING;
        FriendFollowingRequestParam param = (FriendFollowingRequestParam)APIParamBuilder.MakeRequestParam<FriendFollowingRequestParam>(friendFollowing);
        // The id is sent as follow_id, and ResponceAddFriend clears the flag on every event
        // without reading the reply.
        param.follow_id = id;
        OnHTTPRequestEvent listener = new OnHTTPRequestEvent(ResponceAddFriend);
        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        jsonDictionary[friendFollowing.ToString().ToLower()] = param.Pack();
        return HTTP.Request(
            jsonDictionary,
            null,
            listener, false).packetNumber;
    }
    public void ResponceAddFriend(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        m_IsBusy = false;
    }

    public int RequestFollowerAndFriend(int offset, int limit)
    {
        m_IsBusy = true;
        OnHTTPRequestEvent listener = new OnHTTPRequestEvent(ResponseFollowerAndFriend);
        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        string p1 = API.FRIEND_LIST.ToString().ToLower();
        // Sends FRIEND_LIST with integer offset and limit, unlike the string fields of the
        // follower and search requests.
        FriendListRequestParam param = (FriendListRequestParam)APIParamBuilder.MakeRequestParam<FriendListRequestParam>(API.FRIEND_LIST);
        param.offset = offset;
        param.limit = limit;
        jsonDictionary[p1] = param.Pack();
        return HTTP.Request(
            jsonDictionary,
            null,
            listener, false).packetNumber;
    }

    public int RequestListFriend()
    {
        m_IsBusy = true;
        OnHTTPRequestEvent listener = new OnHTTPRequestEvent(ResponseListFriendRanking);
        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        // Only the friend ranking section is requested, and ResponseListFriendRanking unpacks it.
        jsonDictionary[API.RANKING_FRIEND.ToString().ToLower()] = MasterData.Utility.NewDictionary;
        return HTTP.Request(
            jsonDictionary,
            null,
            listener, false).packetNumber;
    }
    public void ResponseFollowerAndFriend(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            string response = (string)packet.response;
            FriendListResponseParam param;
            param = (FriendListResponseParam)APIParamBuilder.MakeResponseParam<FriendListResponseParam>(API.FRIEND_LIST);
            param.Unpack(response);
        }
        m_IsBusy = false;
    }
    public void ResponseListFriendRanking(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            string response = (string)packet.response;
            RankingFriendResponseParam param;
            param = (RankingFriendResponseParam)APIParamBuilder.MakeResponseParam<RankingFriendResponseParam>(API.RANKING_FRIEND);
            param.Unpack(response);
        }
        m_IsBusy = false;
    }

    public int RequestReleaseFriendById(int id)
    {
        m_IsBusy = true;
        API friendRelease = API.FRIEND_RELEASE;
        FriendReleaseRequestParam param = (FriendReleaseRequestParam)APIParamBuilder.MakeRequestParam<FriendReleaseRequestParam>(friendRelease);
        // Release uses the same follow_id field as following, and ResponceReleaseFriend only
        // clears the flag.
        param.follow_id = id;
        OnHTTPRequestEvent listener = new OnHTTPRequestEvent(ResponceReleaseFriend);
        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        jsonDictionary[friendRelease.ToString().ToLower()] = param.Pack();
        return HTTP.Request(
            jsonDictionary,
            null,
            listener, false).packetNumber;
    }
    public void ResponceReleaseFriend(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        m_IsBusy = false;
    }

    public int RequestSendHeart(int target_id)
    {
        m_IsBusy = true;
        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        // Minus one is a sentinel: it sends PRESENT_HEART_ALL with no arguments. Any other value,
        // including 0 or another negative, sends PRESENT_HEART for that single user id.
        if (target_id != -1)
        {
            API api = API.PRESENT_HEART;
            PresentHeartRequestParam param = (PresentHeartRequestParam)APIParamBuilder.MakeRequestParam<PresentHeartRequestParam>(api);
            param.target_user_id = target_id;
            jsonDictionary[api.ToString().ToLower()] = param.Pack();
        }
        else
        {

            API api = API.PRESENT_HEART_ALL;
            jsonDictionary[api.ToString().ToLower()] = MasterData.Utility.NewDictionary;
        }
        OnHTTPRequestEvent listener = new OnHTTPRequestEvent(ResponceSendHeart);

        return HTTP.Request(
            jsonDictionary,
            null,
            listener, false).packetNumber;
    }
    void ResponceSendHeart(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        // Clears the flag on every event; nothing from the reply is read.
        m_IsBusy = false;
    }

    public int FetchTutorial(int step = -1)
    {
        m_IsBusy = true;

        var param = APIParamBuilder.MakeRequestParam<UserTutorialRequestParam>(API.USER_TUTORIAL);
        // Only a step of 0 or more is written. The default -1, or any other negative, leaves step
        // as MakeRequestParam built it; step 0 is sent as 0.
        if (step >= 0)
        {
            param.step = step;
        }
        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        jsonDictionary[API.USER_TUTORIAL.ToString().ToLower()] = param.Pack();

        return HTTP.Request(
            jsonDictionary,
            null,
            new OnHTTPRequestEvent(OnTutorialFetch), false).packetNumber;
    }

    void OnTutorialFetch(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            string response = (string)packet.response;
            UserTutorialResponseParam param;
            param = (UserTutorialResponseParam)APIParamBuilder
                .MakeResponseParam<UserTutorialResponseParam>(
                    API.USER_TUTORIAL);
            param.Unpack(response);
        }
        // Runs on every event, after USER_TUTORIAL has been unpacked on COMPLETE.
        m_IsBusy = false;
    }

    public int RequestDataForMain()
    {
        m_IsBusy = true;

        OnHTTPRequestEvent listener = new OnHTTPRequestEvent(ResponseDataForMain);
        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        jsonDictionary[API.BATTLE_INFO.ToString().ToLower()] = MasterData.Utility.NewDictionary;
        // This key comes from a literal string rather than an API enum value, and lowercases to
        // "event_info_v2".
        jsonDictionary["EVENT_INFO_V2".ToLower()] = MasterData.Utility.NewDictionary;
        jsonDictionary[API.USER_MESSAGE.ToString().ToLower()] = MasterData.Utility.NewDictionary;
        jsonDictionary[API.ADVENT_INFO_LIST.ToString().ToLower()] = MasterData.Utility.NewDictionary;

        return HTTP.Request(
            jsonDictionary,
            null,
            listener, false).packetNumber;
    }
    public void ResponseDataForMain(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            // The four sections are unpacked in turn from one response string: battle info, event
            // info, user message and advent info list.
            string response = (string)packet.response;

            BattleInfoResponseParam param1;
            param1 = (BattleInfoResponseParam)APIParamBuilder.MakeResponseParam<BattleInfoResponseParam>(API.BATTLE_INFO);
            param1.Unpack(response);

            EventInfoResponseParam param2;
            param2 = (EventInfoResponseParam)APIParamBuilder.MakeResponseParam<EventInfoResponseParam>(API.EVENT_INFO);
            param2.Unpack(response);

            UserMessageResponseParam param = (UserMessageResponseParam)APIParamBuilder
                .MakeResponseParam<UserMessageResponseParam>(API.USER_MESSAGE);
            param.Unpack(response);

            AdventInfoListResponseParam param3;
            param3 = (AdventInfoListResponseParam)APIParamBuilder.MakeResponseParam<AdventInfoListResponseParam>(API.ADVENT_INFO_LIST);
            param3.Unpack(response);
        }
        m_IsBusy = false;
    }

    public int RequestHighScoreRankingList(int offset, int limit)
    {
        m_IsBusy = true;
        API api = API.RANKING_HIGHSCORE;
        // The param is cast to RankingHighscoreRequestParam to set offset and limit, and
        // SetHighScoreRankingList unpacks the reply.
        var param4 = APIParamBuilder.MakeRequestParam<RankingHighscoreRequestParam>(api);
        ((RankingHighscoreRequestParam)param4).offset = offset;
        ((RankingHighscoreRequestParam)param4).limit = limit;
        OnHTTPRequestEvent listener = new OnHTTPRequestEvent(SetHighScoreRankingList);

        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        jsonDictionary[api.ToString().ToLower()] = param4.Pack();

        return HTTP.Request(
            jsonDictionary,
            null,
            listener, false).packetNumber;
    }
    public int RequestMyEventRankings(int event_id)
    {
        m_IsBusy = true;
        API api = API.MYRANK_LIST_EVENT;
        var param = APIParamBuilder.MakeRequestParam<MyrankListEventRequestParam>(api);
        ((MyrankListEventRequestParam)param).game_id = event_id;

        OnHTTPRequestEvent listener = new OnHTTPRequestEvent(SetMyRankList);

        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        jsonDictionary[api.ToString().ToLower()] = param.Pack();
        // Mission reward, character set and bingo info ride along with the rank request.
        // SetMyRankList unpacks all four sections from the one reply.
        jsonDictionary[API.MISSION_REWARD.ToString().ToLower()] = MasterData.Utility.NewDictionary;
        API api2 = API.CHARACTER_SET;
        jsonDictionary[api2.ToString().ToLower()] = MasterData.Utility.NewDictionary;

        var param2 = APIParamBuilder.MakeRequestParam<EventBingoInfoRequestParam>(API.EVENT_BINGO_INFO);
        param2.event_id = event_id;
        jsonDictionary[API.EVENT_BINGO_INFO.ToString().ToLower()] = param2.Pack();
         

        return HTTP.Request(
            jsonDictionary,
            null,
            listener, false).packetNumber;
    }

    public int RequestEventRankingList(int offset, int limit, int event_id, int schedule_id)
    {
        m_IsBusy = true;
        API api = API.RANKING_SET_EVENT;
        // The event id becomes game_id, sent next to the schedule id and the paging values.
        var param5 = APIParamBuilder.MakeRequestParam<RankingSetEventRequestParam>(api);
        ((RankingSetEventRequestParam)param5).offset = offset;
        ((RankingSetEventRequestParam)param5).limit = limit;
        ((RankingSetEventRequestParam)param5).game_id = event_id;
        ((RankingSetEventRequestParam)param5).schedule_id = schedule_id;
        OnHTTPRequestEvent listener = new OnHTTPRequestEvent(SetEventRankingList);

        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        jsonDictionary[api.ToString().ToLower()] = param5.Pack();

        return HTTP.Request(
            jsonDictionary,
            null,
            listener, false).packetNumber;
    }
    void SetMyRankList(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            string response = (string)packet.response;
            MyrankListEventResponseParam param;
            param = (MyrankListEventResponseParam)APIParamBuilder.MakeResponseParam<MyrankListEventResponseParam>(API.MYRANK_LIST_EVENT);
            param.Unpack(response);

            // The character set, mission reward and bingo info are unpacked in turn after the rank
            // list, all from the same reply string.
            CharacterSetResponseParam param2 = (CharacterSetResponseParam)APIParamBuilder.MakeResponseParam<CharacterSetResponseParam>(API.CHARACTER_SET);
            param2.Unpack(response);

            MissionRewardResponseParam param3;
            param3 = (MissionRewardResponseParam)APIParamBuilder.MakeResponseParam<MissionRewardResponseParam>(API.MISSION_REWARD);
            param3.Unpack(response);

            EventBingoInfoResponseParam param4 = (EventBingoInfoResponseParam)APIParamBuilder.MakeResponseParam<EventBingoInfoResponseParam>(API.EVENT_BINGO_INFO);
            param4.Unpack(response);
        }
        m_IsBusy = false;
    }
    void SetEventRankingList(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            string response = (string)packet.response;
            RankingSetEventResponseParam param;
            param = (RankingSetEventResponseParam)APIParamBuilder.MakeResponseParam<RankingSetEventResponseParam>(API.RANKING_SET_EVENT);
            param.Unpack(response);
        }
        m_IsBusy = false;
    }
    void SetHighScoreRankingList(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            string response = (string)packet.response;
            RankingHighscoreResponseParam param;
            param = (RankingHighscoreResponseParam)APIParamBuilder.MakeResponseParam<RankingHighscoreResponseParam>(API.RANKING_HIGHSCORE);
            param.Unpack(response);
        }
        m_IsBusy = false;
    }

    /// <summary>
    /// Returns the packet itself, and ResponseBingoInfo unpacks EVENT_BINGO_INFO.
    /// </summary>
    public HTTPPacket RequestListBingoInfo(int event_id)
    {
        m_IsBusy = true;

        OnHTTPRequestEvent listener = new OnHTTPRequestEvent(ResponseBingoInfo);

        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        var param2 = APIParamBuilder.MakeRequestParam<EventBingoInfoRequestParam>(API.EVENT_BINGO_INFO);
        param2.event_id = event_id;
        jsonDictionary[API.EVENT_BINGO_INFO.ToString().ToLower()] = param2.Pack();

        return HTTP.Request(
            jsonDictionary,
             null,
            listener, false);
    }

    public void ResponseBingoInfo(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            string response = (string)packet.response;

            EventBingoInfoResponseParam param;
            param = (EventBingoInfoResponseParam)APIParamBuilder.MakeResponseParam<EventBingoInfoResponseParam>(API.EVENT_BINGO_INFO);
            param.Unpack(response);

        }
        m_IsBusy = false;
    }

    public HTTPPacket RequestListBingoReward(int event_id)
    {
        m_IsBusy = true;

        OnHTTPRequestEvent listener = new OnHTTPRequestEvent(ResponseBingoReward);

        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        // Reward listing takes only the event id, and ResponseBingoReward unpacks
        // EVENT_BINGO_REWARD.
        var param2 = APIParamBuilder.MakeRequestParam<EventBingoRewardRequestParam>(API.EVENT_BINGO_REWARD);
        param2.event_id = event_id;
        jsonDictionary[API.EVENT_BINGO_REWARD.ToString().ToLower()] = param2.Pack();

        return HTTP.Request(
            jsonDictionary,
            null,
            listener, false);
    }
    public void ResponseBingoReward(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            string response = (string)packet.response;

            EventBingoRewardResponseParam param;
            param = (EventBingoRewardResponseParam)APIParamBuilder.MakeResponseParam<EventBingoRewardResponseParam>(API.EVENT_BINGO_REWARD);
            param.Unpack(response);

        }
        m_IsBusy = false;
    }


    public HTTPPacket RequestEventBingoChangeSheet(int event_id, int group_id)
    {
        m_IsBusy = true;

        // The sheet change reuses ResponseBingoInfo, so on COMPLETE the reply is read as an
        // EVENT_BINGO_INFO section.
        OnHTTPRequestEvent listener = new OnHTTPRequestEvent(ResponseBingoInfo);

        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;

        var param2 = APIParamBuilder.MakeRequestParam<EventBingoChangeSheetRequestParam>(API.EVENT_BINGO_CHANGE_SHEET);
        param2.event_id = event_id;
        param2.group_id = group_id;
        jsonDictionary[API.EVENT_BINGO_CHANGE_SHEET.ToString().ToLower()] = param2.Pack();

        return HTTP.Request(
            jsonDictionary,
            null,
            listener, false);
    }

    public int RequestListUserItem()
    {
        m_IsBusy = true;
        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        // Items need no arguments, and ResponseListUserItem unpacks ITEM_LIST and clears the flag
        // on every event.
        jsonDictionary[API.ITEM_LIST.ToString().ToLower()] = MasterData.Utility.NewDictionary;
        OnHTTPRequestEvent listener = new OnHTTPRequestEvent(ResponseListUserItem);

        return HTTP.Request(
            jsonDictionary,
            null,
            listener, false).packetNumber;
    }

    public void ResponseListUserItem(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            string response = (string)packet.response;
            ItemListResponseParam param;
            param = (ItemListResponseParam)APIParamBuilder.MakeResponseParam<ItemListResponseParam>(API.ITEM_LIST);
            param.Unpack(response);
        }
        m_IsBusy = false;
    }

    public int RequestExecUseItem(int item_id, int num, int chara_id)
    {
        m_IsBusy = true;

        // Sends the item, how many to use and the target character. Like RequestExecGacha, it
        // passes true as the last HTTP.Request argument.
        var param = APIParamBuilder.MakeRequestParam<UseExpItemRequestParam>(API.USE_EXP_ITEM);
        param.item_id = item_id;
        param.num = num;
        param.chara_id = chara_id;

        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        jsonDictionary[API.USE_EXP_ITEM.ToString().ToLower()] = param.Pack();

        return HTTP.Request(
            jsonDictionary,
            null,
            new OnHTTPRequestEvent(SetResultUseItem), true).packetNumber;
    }

    public void SetResultUseItem(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            string response = (string)packet.response;
            UseExpItemResponseParam param;
            param = (UseExpItemResponseParam)APIParamBuilder
                .MakeResponseParam<UseExpItemResponseParam>(API.USE_EXP_ITEM);
            param.Unpack(response);
        }
        m_IsBusy = false;
    }

    public int RequestListHistoryGacha()
    {
        m_IsBusy = true;

        OnHTTPRequestEvent listener = new OnHTTPRequestEvent(ResponseListHistoryGacha);
        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        // The history request takes no arguments, and ResponseListHistoryGacha unpacks
        // GASHA_HISTORY_VER2.
        jsonDictionary[API.GASHA_HISTORY_VER2.ToString().ToLower()] = MasterData.Utility.NewDictionary;
        return HTTP.Request(
            jsonDictionary,
            null,
            listener, false).packetNumber;
    }
    public void ResponseListHistoryGacha(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            string response = (string)packet.response;
            GashaHistoryVer2ResponseParam param;
            param = (GashaHistoryVer2ResponseParam)APIParamBuilder.MakeResponseParam<GashaHistoryVer2ResponseParam>(API.GASHA_HISTORY_VER2);
            param.Unpack(response);
        }
        m_IsBusy = false;
    }
    public int RequestMasterAndRookie()
    {
        m_IsBusy = true;
        // OnTrainingRelationList is also the handler for accepted offers in
        // SendRequestMasterOrRookie.
        OnHTTPRequestEvent listener = new OnHTTPRequestEvent(OnTrainingRelationList);
        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        jsonDictionary[API.TRAINING_RELATION_LIST.ToString().ToLower()] = MasterData.Utility.NewDictionary;
        return HTTP.Request(
            jsonDictionary,
            null,
             listener, false).packetNumber;
    }

    public void OnTrainingRelationList(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            string response = (string)packet.response;
            TrainingRelationListResponseParam param;
            param = (TrainingRelationListResponseParam)APIParamBuilder.MakeResponseParam<TrainingRelationListResponseParam>(API.TRAINING_RELATION_LIST);
            param.Unpack(response);
        }
        m_IsBusy = false;
    }
    public int RequestOfferList(TRAINING_OFFER_LIST type)
    {
        m_IsBusy = true;
        OnHTTPRequestEvent listener = new OnHTTPRequestEvent(OnTrainingRequestList);
        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        var p1 = API.TRAINING_REQUEST_LIST.ToString().ToLower();
        TrainingRequestListRequestParam param = (TrainingRequestListRequestParam)APIParamBuilder.MakeRequestParam<TrainingRequestListRequestParam>(API.TRAINING_REQUEST_LIST);
        // The enum is sent as its integer value.
        param.type = (int)type;
        jsonDictionary[p1] = param.Pack();
        return HTTP.Request(
            jsonDictionary,
            null,
            listener, false).packetNumber;
    }
    public void OnTrainingRequestList(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            string response = (string)packet.response;
            TrainingRequestListResponseParam param;
            param = (TrainingRequestListResponseParam)APIParamBuilder.MakeResponseParam<TrainingRequestListResponseParam>(API.TRAINING_REQUEST_LIST);
            param.Unpack(response);
        }
        m_IsBusy = false;
    }
    public int TrainingRequestCancel(int friendId)
    {
        m_IsBusy = true;
        // OnTrainingCancel only clears the flag and reads nothing from the reply.
        OnHTTPRequestEvent listener = new OnHTTPRequestEvent(OnTrainingCancel);
        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        var p1 = API.TRAINING_CANCEL.ToString().ToLower();
        TrainingCancelRequestParam param = (TrainingCancelRequestParam)APIParamBuilder.MakeRequestParam<TrainingCancelRequestParam>(API.TRAINING_CANCEL);
        param.friend_id = friendId;
        jsonDictionary[p1] = param.Pack();
        return HTTP.Request(
            jsonDictionary,
            null,
            listener, false).packetNumber;
    }

    public void OnTrainingCancel(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        m_IsBusy = false;
    }

    public int SendRequestMasterOrRookie(int friendId, TRAINING_OFFER_ACTION type)
    {
        m_IsBusy = true;
        OnHTTPRequestEvent listener;
        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        // This key string is reused below for the relation list section when an offer is accepted.
        var p1 = API.TRAINING_REQUEST.ToString().ToLower();
        TrainingRequestRequestParam param = (TrainingRequestRequestParam)APIParamBuilder.MakeRequestParam<TrainingRequestRequestParam>(API.TRAINING_REQUEST);
        param.friend_id = friendId;
        param.type = (int)type;
        jsonDictionary[p1] = param.Pack();
        // Accepting an offer also asks for the relation list, and the reply goes to
        // OnTrainingRelationList, which unpacks it. Every other action uses OnTrainingRequest,
        // which only clears the flag.
        if (type == TRAINING_OFFER_ACTION.ACCEPT_OFFER)
        {
            p1 = API.TRAINING_RELATION_LIST.ToString().ToLower();
            jsonDictionary[p1] = MasterData.Utility.NewDictionary;
            listener = new OnHTTPRequestEvent(OnTrainingRelationList);
        }
        else
        {
            listener = new OnHTTPRequestEvent(OnTrainingRequest);
        }
        return HTTP.Request(
            jsonDictionary,
            null,
            listener, false).packetNumber;
    }
    public void OnTrainingRequest(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        m_IsBusy = false;
    }

    public int RequestTrainingAchivement(int friendId)
    {
        m_IsBusy = true;

        OnHTTPRequestEvent listener = new OnHTTPRequestEvent(OnTrainingAchivement);
        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        var p1 = API.TRAINING_ACHIVEMENT.ToString().ToLower();
        TrainingAchivementRequestParam param = (TrainingAchivementRequestParam)APIParamBuilder.MakeRequestParam<TrainingAchivementRequestParam>(API.TRAINING_ACHIVEMENT);
        // The friend id picks the relation whose achievement is fetched, and OnTrainingAchivement
        // unpacks it.
        param.friend_id = friendId;
        jsonDictionary[p1] = param.Pack();
        return HTTP.Request(
            jsonDictionary,
            null,
            listener, false).packetNumber;
    }
    public void OnTrainingAchivement(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            string response = (string)packet.response;
            TrainingAchivementResponseParam param;
            param = (TrainingAchivementResponseParam)APIParamBuilder.MakeResponseParam<TrainingAchivementResponseParam>(API.TRAINING_ACHIVEMENT);
            param.Unpack(response);
        }
        m_IsBusy = false;
    }
    public int FetchTrainingPopup()
    {
        m_IsBusy = true;

        OnHTTPRequestEvent listener = new OnHTTPRequestEvent(OnFetchTrainingPopup);

        IDictionary jsonDictionary = MasterData.Utility.NewDictionary;
        // Reward and notice are fetched together, and OnFetchTrainingPopup unpacks both from one
        // reply.
        jsonDictionary[API.TRAINING_REWARD.ToString().ToLower()] = MasterData.Utility.NewDictionary;
        jsonDictionary[API.TRAINING_NOTICE.ToString().ToLower()] = MasterData.Utility.NewDictionary;

        return HTTP.Request(
            jsonDictionary,
            null,
            listener, false).packetNumber;
    }
    public void OnFetchTrainingPopup(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            string response = (string)packet.response;
            TrainingRewardResponseParam param;
            param = (TrainingRewardResponseParam)APIParamBuilder.MakeResponseParam<TrainingRewardResponseParam>(API.TRAINING_REWARD);
            param.Unpack(response);

            TrainingNoticeResponseParam param2;
            param2 = (TrainingNoticeResponseParam)APIParamBuilder.MakeResponseParam<TrainingNoticeResponseParam>(API.TRAINING_NOTICE);
            param2.Unpack(response);
        }
        m_IsBusy = false;
    }
    /// <summary>
    /// masterIdからUserCharacter取得
    /// </summary>
    /// <param name="masterId"></param>
    /// <returns></returns>
    public UserCharacter GetUserCharacterByMasterId(int masterId)
    {
        // Find returns the first match, or null when no character has that master id. Reading
        // before any CHARACTER_LIST is stored throws KeyNotFoundException.
        List<UserCharacter> userCharacters = (List<UserCharacter>)m_UserDataDict[UserDataType.CHARACTER_LIST];
        return userCharacters.Find(x => x.master_id == masterId);
    }

    /// <summary>
    /// type=1 Attack type=2 Defence
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public List<UserCharacter> GetUserCharacterListByType(int type)
    {
        // Any value other than 2 is treated as 1, so 0, 3 or -1 all return the type-1 characters.
        if (type != 2) type = 1;
        List<UserCharacter> lstUserCharacter = (List<UserCharacter>)m_UserDataDict[UserDataType.CHARACTER_LIST];
        // The filter keeps the stored list's order and always returns a new list, which is empty
        // when nothing matches.
        var collection = from p in lstUserCharacter where p.master_type == type select p;
        return collection.ToList();
    }

    public UserCharacter GetUserCharacterById(int charaId)
    {
        List<UserCharacter> userCharacters = (List<UserCharacter>)m_UserDataDict[UserDataType.CHARACTER_LIST];
        // This matches the per-user id field, not master_id as GetUserCharacterByMasterId does.
        // Null comes back when nothing matches.
        return userCharacters.Find(x => x.id == charaId);
    }


    /// <summary>
    /// 未読のお知らせをpriorityで降順に並べて返す
    /// 同一priorityの場合は元の並び順が保たれる
    /// </summary>
    /// <returns></returns>
    public List<News> GetUnreadNewsSortByPriority(NewsType type)
    {
        // The NEWS entry must be a UserNews; a missing key throws KeyNotFoundException and another
        // type throws InvalidCastException.
        List<News> lstNews = ((UserNews)m_UserDataDict[UserDataType.NEWS]).news;
        // The type enum is compared as an int and only read == 0 entries are kept. For example,
        // priorities [1, 3, 2, 3] give [3, 3, 2, 1], with the two 3s in their stored order.
        var collection = from x in lstNews
                         where x.type == (int)type
                         where x.read == 0
                         orderby x.priority descending
                         select x;
        return collection.ToList<News>();
    }

    public void Reset()
    {
        // A new dictionary is made rather than the old one cleared, and it has to exist before the
        // proxy line below so that the proxy is built from it. Code that kept the previous Proxy
        // still has the previous one.
        m_UserDataDict = new Dictionary<UserDataType, object>();
        m_Tutorial = new TutorialHandler();
        Proxy = new UserDataProxy(m_UserDataDict);
        // Dropping the busy flag here lets the next request start at once, even if a handler from
        // before the reset is still pending.
        m_IsBusy = false;
    }

    public void SetProxy(UserDataProxy udp)
    {
        // Only the proxy changes. m_UserDataDict, which UpdateUserData writes and the getters
        // above read, stays as it was until the next Reset.
        Proxy = udp;
    }
}
