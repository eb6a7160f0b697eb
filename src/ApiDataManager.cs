/*
 * Sends the game's API requests and keeps a cache of API results keyed by ApiDataEnum. Each
 * request method builds a dictionary that maps lowercase API names to packed request params and
 * hands it to HTTP.Request with a handler. It then returns the packet number, except
 * RequestEventInfo, which returns nothing. Most request methods set m_IsBusy first, and the paired
 * handler clears it on any event, unpacking the response only on COMPLETE. Handlers never write
 * the cache: it is filled through UpdateApiData and read by GetApiData, IsEventExists and
 * IsEventOutdated. VersionCheck and FetchTutorialGachaResult send without a handler, leave
 * m_IsBusy alone and return the packet itself.
 */
using System;
using System.Collections.Generic;
using MasterData;
using ApiData;
using UnityEngine;


//-----------------------------------------------
// APIマネージャクラス
//-----------------------------------------------
public class ApiDataManager : StaticMonoBehaviour<ApiDataManager>
{
    /// <summary>
    /// 同期フラグ
    /// </summary>
    private bool	m_IsBusy = false;

    /// <summary>
    /// API取得データ格納用
    /// </summary>
    private Dictionary<ApiDataEnum, object>		m_ApiDataDict = new Dictionary<ApiDataEnum, object>();


    /// <summary>
    /// 強制登録
    /// </summary>
    public bool		IsForceInRegister = false;

    /// <summary>
    /// スキップシーン使用フラグ
    /// </summary>
    public bool		UseSkipScenes = true;


    //=========================================================
    // イベント情報取得
    //=========================================================

	public void RequestEventInfo()
	{
		// Set before sending so IsBusy reads true for the whole round trip. The handler clears it
		// again on any event.
		m_IsBusy = true;

		OnHTTPRequestEvent eventFunc = new OnHTTPRequestEvent( SetEventInfo );

		var send_data = MasterData.Utility.NewDictionary;
		{
			// The key is this literal lowercased, event_info_v2, while SetEventInfo unpacks with
			// API.EVENT_INFO; the two are not derived from each other.
			var key = "EVENT_INFO_V2".ToLower();
			// An empty dictionary as the value sends the API with no parameters.
			send_data[key] = MasterData.Utility.NewDictionary;
		}

		// The packet is discarded. Unlike the other request methods this one gives the caller no
		// packet number, which leaves IsBusy as the only sign of completion.
		HTTPPacket ret = HTTP.Request(send_data, null, eventFunc);
	}

	public void SetEventInfo(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
	{
		if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
		{
			string resultStr		= (string)packet.response;
			// The response param is built fresh and goes out of scope at the end of the block, so
			// any effect of the parsed data has to come from Unpack itself.
			var result				= APIParamBuilder.MakeResponseParam<EventInfoResponseParam>(API.EVENT_INFO);
			result.Unpack(resultStr);
		}
		// Cleared on every event, so a failed request ends the busy state too.
		m_IsBusy = false;
	}


    //=========================================================
    // イベントポイント取得
    //=========================================================

    public int RequestEventPoint( int event_id )
    {
        m_IsBusy = true;

        OnHTTPRequestEvent eventFunc = new OnHTTPRequestEvent( SetEventPoint );

        var param				= APIParamBuilder.MakeRequestParam<EventPointRequestParam>(API.EVENT_POINT);
        // The event id travels in the param's game_id field.
        param.game_id			= event_id;

        var send_data = MasterData.Utility.NewDictionary;
        {
            // The key is the enum name lowercased, so EVENT_POINT becomes event_point.
            string key			= API.EVENT_POINT.ToString().ToLower();
            send_data[key] = param.Pack();
        }

        var ret = HTTP.Request(send_data, null, eventFunc);
        // The number identifies this request, so callers can match it to its packet.
        return ret.packetNumber;
    }

    public void SetEventPoint( HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet )
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            string resultStr	= (string)packet.response;
            EventPointResponseParam result = APIParamBuilder.MakeResponseParam<EventPointResponseParam>(API.EVENT_POINT);
            result.Unpack(resultStr);
        }
        m_IsBusy = false;
    }

    /// <summary>
    /// Batches the point query and the next-reward query into one request, so one round trip and
    /// one handler cover both.
    /// </summary>
    public int RequestEventPointWithNextReward( int event_id )
    {
        m_IsBusy = true;

        OnHTTPRequestEvent eventFunc = new OnHTTPRequestEvent( SetEventPointWithNextReward );

        var param = APIParamBuilder.MakeRequestParam<EventPointRequestParam>(API.EVENT_POINT);
        param.game_id = event_id;

        var send_data = MasterData.Utility.NewDictionary;
        {
            var key = API.EVENT_POINT.ToString().ToLower();
            send_data[key] = param.Pack();
        }

        var param2 = APIParamBuilder.MakeRequestParam<EventNextRewardPointRequestParam>(API.EVENT_NEXT_REWARD_POINT);
        param2.game_id = event_id;
        {
            var key = API.EVENT_NEXT_REWARD_POINT.ToString().ToLower();
            // A second, distinct key in the same dictionary, so neither entry overwrites the
            // other; both carry the same event_id.
            send_data[key] = param2.Pack();
        }

        var ret = HTTP.Request(send_data, null, eventFunc);
        return ret.packetNumber;
    }

    public void SetEventPointWithNextReward( HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet )
    {
        if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
        {
            string resultStr	= (string)packet.response;
            {
                // The full response string goes to both params, first the point result and then
                // the next-reward result, each built for its own API.
                var result		= APIParamBuilder.MakeResponseParam<EventPointResponseParam>(API.EVENT_POINT);
                result.Unpack(resultStr);
            }
            {
                var result = APIParamBuilder.MakeResponseParam<EventNextRewardPointResponseParam>(API.EVENT_NEXT_REWARD_POINT);
                result.Unpack(resultStr);
            }
        }
        m_IsBusy = false;
    }


	//=========================================================
	// 引き継ぎコード取得
	//=========================================================

	public int RequestTransferCode()
	{
		m_IsBusy = true;

		OnHTTPRequestEvent eventFunc = new OnHTTPRequestEvent( OnGetTransferCode );

		var send_data = MasterData.Utility.NewDictionary;
		{
			var key = API.TRANSFER_INFO.ToString().ToLower();
			// Sent with no parameters.
			send_data[key] = MasterData.Utility.NewDictionary;
		}

		HTTPPacket ret = HTTP.Request(send_data, null, eventFunc);
		return ret.packetNumber;
	}

	private void OnGetTransferCode( HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet )
	{
		if ( requestEvent == HTTP_REQUEST_EVENT.COMPLETE )
		{
			string resultStr	= (string)packet.response;
			var result			= APIParamBuilder.MakeResponseParam<TransferInfoResponseParam>(API.TRANSFER_INFO);
			result.Unpack( resultStr );
		}
		m_IsBusy = false;
	}


	//=========================================================
	// 引き継ぐ
	//=========================================================

	public int RequestTransferDo( string code )
	{
		m_IsBusy = true;

		var param	= APIParamBuilder.MakeRequestParam<TransferDoRequestParam>(API.TRANSFER_DO);
		// The code is passed on as given; this method checks neither null nor empty.
		param.code	= code;

		OnHTTPRequestEvent eventFunc = new OnHTTPRequestEvent( OnTransferDo );

		var send_data = MasterData.Utility.NewDictionary;
		{
			var key = API.TRANSFER_DO.ToString().ToLower();
			send_data[key] = param.Pack();
		}

		string initExecURL = "https://game.example/game/init/exec";
		// Uses the HTTP.Request overload that takes an explicit endpoint string instead of the
		// default one.
		var ret = HTTP.Request(initExecURL, send_data, null, eventFunc);
		return ret.packetNumber;
	}

	/// <summary>
	/// Shared by RequestTransferDo and RequestTransferDoVer2. It always unpacks as
	/// TransferDoResponseParam under API.TRANSFER_DO, even when the request was TRANSFER_DO_VER2.
	/// </summary>
	private void OnTransferDo( HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet )
	{
		if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
		{
			string resultStr	= (string)packet.response;
			var result			= APIParamBuilder.MakeResponseParam<TransferDoResponseParam>(API.TRANSFER_DO);
			result.Unpack(resultStr);
		}
		m_IsBusy = false;
	}


	//=========================================================
	// 引き継ぎ(ボタン)
	//=========================================================

	public int RequestTransferDoVer2( string email, string pass )
	{
		Debug.Log("-------------------------------------------------- RequestTransferDoVer2(email : " + email + ")");

		m_IsBusy = true;

		var param				= APIParamBuilder.MakeRequestParam<TransferDoVer2RequestParam>(API.TRANSFER_DO_VER2);
		param.account			= email;
		param.password			= pass;

		// Reuses OnTransferDo rather than having a separate handler.
		OnHTTPRequestEvent eventFunc = new OnHTTPRequestEvent( OnTransferDo );

		var send_data			= MasterData.Utility.NewDictionary;
		{
			var key				= API.TRANSFER_DO_VER2.ToString().ToLower();
			send_data[key]		= param.Pack();
		}

		string initExecURL		= "https://game.example/game/init/exec";
		var ret = HTTP.Request(initExecURL, send_data, null, eventFunc);
		return ret.packetNumber;
	}

	//=========================================================
	// 引き継ぎ(新規作成)
	//=========================================================

	public int RequestTransferAccountCreate( string email, string pass1, string pass2 )
	{
		Debug.Log("-------------------------------------------------- RequestTransferAccountCreate(email : " + email + ")");

		m_IsBusy = true;

		var param				= APIParamBuilder.MakeRequestParam<TransferAccountCreateRequestParam>(API.TRANSFER_ACCOUNT_CREATE);
		param.account			= email;
		param.password			= pass1;
		// Both passwords are sent as given; whether they match is not checked here.
		param.password_confirm	= pass2;

		OnHTTPRequestEvent eventFunc = new OnHTTPRequestEvent( ResponseTransferAccountCreate );

		var send_data			= MasterData.Utility.NewDictionary;
		{
			var key				= API.TRANSFER_ACCOUNT_CREATE.ToString().ToLower();
			send_data[key]		= param.Pack();
		}

		// The account create and edit calls below use a different endpoint string from the
		// transfer-do calls.
		string initExecURL		= "https://game.example/game/api/exec";
		var ret = HTTP.Request(initExecURL, send_data, null, eventFunc);
		return ret.packetNumber;
	}

	private void ResponseTransferAccountCreate( HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet )
	{
		if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
		{
			string resultStr	= (string)packet.response;
			var result			= APIParamBuilder.MakeResponseParam<TransferAccountCreateResponseParam>(API.TRANSFER_ACCOUNT_CREATE);
			result.Unpack(resultStr);
		}
		m_IsBusy = false;
	}


	//=========================================================
	// 引き継ぎ(メールアドレス変更)
	//=========================================================

	public int RequestTransferAccountEdit( string email, string email_old )
	{
		Debug.Log("-------------------------------------------------- RequestTransferAccountEdit(email : " + email + " / email_old : " + email_old + ")");

		m_IsBusy = true;

		var param				= APIParamBuilder.MakeRequestParam<TransferAccountEditRequestParam>(API.TRANSFER_ACCOUNT_EDIT);
		param.account			= email;
		// The previous address goes in account_before next to the new one.
		param.account_before	= email_old;

		OnHTTPRequestEvent eventFunc = new OnHTTPRequestEvent( ResponseTransferAccountEdit );

		var send_data			= MasterData.Utility.NewDictionary;
		{
			var key				= API.TRANSFER_ACCOUNT_EDIT.ToString().ToLower();
			send_data[key]		= param.Pack();
		}

		string initExecURL		= "https://game.example/game/api/exec";
		var ret = HTTP.Request(initExecURL, send_data, null, eventFunc);
		return ret.packetNumber;
	}

	private void ResponseTransferAccountEdit( HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet )
	{
		if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
		{
			string resultStr	= (string)packet.response;
			var result			= APIParamBuilder.MakeResponseParam<TransferAccountEditResponseParam>(API.TRANSFER_ACCOUNT_EDIT);
			result.Unpack(resultStr);
		}
		m_IsBusy = false;
	}


	//=========================================================
	// 引き継ぎ(パスワード変更)
	//=========================================================

	public int RequestTransferPasswordEdit( string pass1, string pass2, string pass_old )
	{
		Debug.Log("-------------------------------------------------- RequestTransferPasswordEdit()");

		m_IsBusy = true;

		var param				= APIParamBuilder.MakeRequestParam<TransferPasswordEditRequestParam>(API.TRANSFER_PASSWORD_EDIT);
		param.password			= pass1;
		param.password_confirm	= pass2;
		// The new password, its confirmation and the old password are all sent, unchecked here.
		param.password_before	= pass_old;

		OnHTTPRequestEvent eventFunc = new OnHTTPRequestEvent( ResponseTransferPasswordEdit );

		var send_data			= MasterData.Utility.NewDictionary;
		{
			var key				= API.TRANSFER_PASSWORD_EDIT.ToString().ToLower();
			send_data[key]		= param.Pack();
		}

		string initExecURL		= "https://game.example/game/api/exec";
		var ret = HTTP.Request(initExecURL, send_data, null, eventFunc);
		return ret.packetNumber;
	}

	private void ResponseTransferPasswordEdit( HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet )
	{
		if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
		{
			string resultStr  = (string)packet.response;
			var result		  = APIParamBuilder.MakeResponseParam<TransferPasswordEditResponseParam>(API.TRANSFER_PASSWORD_EDIT);
			result.Unpack(resultStr);
		}
		m_IsBusy = false;
	}


	//=========================================================
	// タイトル画面データ取得
	//=========================================================

	public int FetchTitleBanners()
	{
		m_IsBusy = true;

		var host_send_data						= MasterData.Utility.NewDictionary;
		{
			var key		    = API.MASTER_NEWS.ToString().ToLower();
			host_send_data[key] = MasterData.Utility.NewDictionary;
		}

		// The cache-size query is added only once the tutorial is done, so before that the request
		// carries MASTER_NEWS alone.
		if (UserDataManager.instance.TutorialSystem.IsTutorialDone)
		{
			var key = API.ASSET_CACHE_SIZE.ToString().ToLower();
			host_send_data[key] = MasterData.Utility.NewDictionary;
		}

		OnHTTPRequestEvent eventFunc = new OnHTTPRequestEvent( OnTitleBannerFetch );
		var ret = HTTP.Request(host_send_data, null, eventFunc);

		return ret.packetNumber;
	}

	private void OnTitleBannerFetch( HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet )
	{
		if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
		{
			string resultStr	= (string)packet.response;

			{
				var result		= APIParamBuilder.MakeResponseParam<MasterNewsResponseParam>(API.MASTER_NEWS);
				result.Unpack(resultStr);
			}

			// The flag is read again when the response arrives, not remembered from the request.
			// The cache-size result is unpacked only if the tutorial is done at that point.
			if(UserDataManager.instance.TutorialSystem.IsTutorialDone)
			{
				var result		= APIParamBuilder.MakeResponseParam<AssetCacheSizeResponseParam>(API.ASSET_CACHE_SIZE);
				result.Unpack(resultStr);
			}
		}

		m_IsBusy = false;
	}


	//=========================================================
	// チュートリアルガチャ結果取得
	//=========================================================

	public HTTPPacket FetchTutorialGachaResult()
	{
		// Does not set m_IsBusy, so IsBusy says nothing about this request.
		var host_send_data  = MasterData.Utility.NewDictionary;
		{
			var key			= API.GASHA_FIRST.ToString().ToLower();
			host_send_data[key] = MasterData.Utility.NewDictionary;
		}

		// Sent with no handler, so the caller gets the packet and follows it directly.
		HTTPPacket ret		= HTTP.Request(host_send_data, null, null, false);
		// urlOverride is set on the returned packet after HTTP.Request has created it.
		ret.urlOverride     = "https://game.example/game/init/exec";
		return ret;
	}


	//=========================================================
	// バージョンチェック
	//=========================================================

	public HTTPPacket VersionCheck()
	{
		var send_data = MasterData.Utility.NewDictionary;
		{
			var key = API.VERSION_CHECK.ToString().ToLower();
			send_data[key] = MasterData.Utility.NewDictionary;
		}

		// Same shape as FetchTutorialGachaResult: no handler, no busy flag, and the packet itself
		// is returned.
		HTTPPacket ret = HTTP.Request(send_data, null, null, false);
		ret.urlOverride = "https://game.example/game/init/exec";
		return ret;
	}


	//=========================================================
	// フラグチェック
	//=========================================================

	/// <summary>
	/// 古いイベントデータか判定
	/// </summary>
	public bool IsEventOutdated(int eventId, bool infoIncluded = false)
	{
		// A zero or negative id always counts as outdated.
		if(eventId <= 0){ return true;}

		// With no cached event list, every id counts as outdated.
		if(IsEventExists() == false){ return true;}

		// The cached object is cast to List<EventInfo>; an object of another type stored under
		// EVENT_INFO would throw InvalidCastException here.
		var event_data = (List<EventInfo>)GetApiData(ApiDataEnum.EVENT_INFO);
		// Only the first entry is compared; any later events in the list are ignored.
		var current    = event_data[0];

		//IDが変わったら古いデータとみなす
		if(eventId != current.id){return true;}

		// Local time, compared against the parsed string, which DateTime treats as having no time
		// zone.
		DateTime now = DateTime.Now;

		// infoIncluded chooses info_end instead of to_date as the end moment.
		string dateStr = infoIncluded ? current.info_end : current.to_date;
		// The string must match this exact pattern. Any other form throws FormatException and null
		// throws ArgumentNullException. A null provider uses the current culture.
		DateTime toDate = DateTime.ParseExact(dateStr, "yyyy-MM-dd HH:mm:ss", null);

		// Reaching the end moment exactly counts as outdated: if now equals the parsed value,
		// Compare returns 0 and this returns true.
		return System.DateTime.Compare(now, toDate) >= 0;
	}

	/// <summary>
	/// イベント情報があるかどうか
	/// </summary>
	public bool IsEventExists()
	{
		var event_data = (List<EventInfo>)GetApiData(ApiDataEnum.EVENT_INFO);
		// Absent key and stored null both end up here, as GetApiData returns null for either.
		if(event_data == null){ return false;}

		var data_count = event_data.Count;
		// An empty list counts the same as no data.
		if(data_count <= 0){ return false;}

		return true;
	}


	/// <summary>
	/// 処理中かどうか
	/// </summary>
	public bool IsBusy
	{
		// Read-only outside; only the request methods and their handlers change it.
		get { return m_IsBusy; }
	}


    /// <summary>
    /// メンテナンスモードかどうか
    /// </summary>
    public bool MaintainenceMode
    {
        // An auto-property that nothing in this class assigns; its value comes only from outside.
        get; set;
    }

    /// <summary>
    /// メンテナンスモードの時間
    /// </summary>
    public string MaintainenceTime
    {
        get; set;
    }

    /// <summary>
    /// バージョンアップかどうか
    /// </summary>
    public bool VersionUp
    {
        get; set;
    }


	//-------------------------------------------------
	// monoBehaviour call
	//-------------------------------------------------

	protected override void Start() {}

	//-------------------------------------------------
	// system method
	//-------------------------------------------------
	public void UpdateApiData(ApiDataEnum type, object data)
	{
		// The indexer adds a new key or replaces the old value, so repeated updates never throw. A
		// stored null later reads the same as a missing entry.
		m_ApiDataDict[type] = data;
	}

	public object GetApiData(ApiDataEnum type)
	{
		// The key check makes a missing type return null instead of throwing KeyNotFoundException.
		if (m_ApiDataDict.ContainsKey(type))
		{
			return m_ApiDataDict[type];
		}

		return null;
	}

	public void ClearAll()
	{
		m_ApiDataDict.Clear();
		// The empty dictionary is replaced with a new instance after Clear, and the old one is
		// dropped.
		m_ApiDataDict = new Dictionary<ApiDataEnum, object>();
	}
}
