/*
 * Classifies an HTTP packet's JSON reply into a RESPONSE_STATE by running checks in a fixed
 * priority order and stopping at the first match. Each check deserializes the raw string again and
 * reads one top-level field: error_code, is_enable_version, retry or bundle_version. Before any
 * status check runs, the server time and season decoration are copied into the user data proxy.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;


public class ResponseHandler {

	private const string ERROR_CODE = "error_code";
	private const string REVIEW_VERSION = "is_review_version";
	private const string ENABLE_VERSION = "is_enable_version";
	private const string RETRY = "retry";

	private HTTPPacket m_PacketToValidate;

	public ResponseHandler(HTTPPacket packet) {
		m_PacketToValidate = packet;
	}

	/// <summary>
	/// Order decides the result. A transport error wins over everything. A reply with retry 1 and
	/// error_code 10000 returns FAIL_AND_RETRYABLE, because the retry checks run before the success
	/// check.
	/// </summary>
	public RESPONSE_STATE Validate() {
		string json = (string)m_PacketToValidate.response;

		if(!string.IsNullOrEmpty(m_PacketToValidate.error)){
			return RESPONSE_STATE.NO_RESPONSE;
		}
		
		if(!IsValidJson(json)){
			return RESPONSE_STATE.INVALID_JSON;
		}

        // This runs before the status checks, so the proxy is updated even for maintenance,
        // version-update or retry replies.
        GetData(json);

        if(IsMaintainenceMode(json)) {
			return RESPONSE_STATE.MAINTENENCE;
		}

		if(IsUpdateVersionExists(json)) {
			return RESPONSE_STATE.VERSION_UPDATE;
		}
		
		if(IsForceToTitle(json)) {
			return RESPONSE_STATE.FORCE_TO_TITLE;
		}

		if (IsRetryAble(json)) {
			return RESPONSE_STATE.FAIL_AND_RETRYABLE;
		}

		if (IsRetryProhibited(json)) {
			return RESPONSE_STATE.FAIL_AND_RETRY_PROHIBITED;
		}

		if(IsResponseSucceed(json)) {
			if(IsAssetBundleUpdate(json)) {
				return RESPONSE_STATE.ASSET_BUNDLE_UPDATE;
			}
			return RESPONSE_STATE.NORMAL;
		}

		// Reached only when no check matched: the version is enabled, retry is not 1, 2 or 3, and
		// error_code is neither 99999 nor 10000.
		return RESPONSE_STATE.NONE;
	}



	
	private bool IsMaintainenceMode(string json) {
		IDictionary dic = MiniJSON.Json.Deserialize<IDictionary>(json);
		long errorCode = MasterData.Utility.CastChildWith<long>(dic, ERROR_CODE);
		
		if(errorCode == 0) {
			return false;
		}
		
		return errorCode == 99999;
	}
	
	
	/// <summary>
	/// A false is_enable_version yields VERSION_UPDATE.
	/// </summary>
	private bool IsUpdateVersionExists(string json) {
		IDictionary dic = MiniJSON.Json.Deserialize<IDictionary>(json);
		bool enableVersion = MasterData.Utility.CastChildWith<bool>(dic, ENABLE_VERSION);
		return !enableVersion;
	}

	private bool IsForceToTitle(string json) {
		IDictionary dic = MiniJSON.Json.Deserialize<IDictionary>(json);
		int retry = (int)MasterData.Utility.CastChildWith<long>(dic, RETRY);

		return retry == 3;
	}

	
	private bool IsRetryAble(string json) {
		IDictionary dic = MiniJSON.Json.Deserialize<IDictionary>(json);
		int retry = (int)MasterData.Utility.CastChildWith<long>(dic, RETRY);
		
		return retry == 1;
	}
	
	private bool IsRetryProhibited(string json) {
		IDictionary dic = MiniJSON.Json.Deserialize<IDictionary>(json);
		int retry = (int)MasterData.Utility.CastChildWith<long>(dic, RETRY);
		
		return retry == 2;
	}
	
	private bool IsResponseSucceed(string json) {
		IDictionary dic = MiniJSON.Json.Deserialize<IDictionary>(json);
		long errorCode = MasterData.Utility.CastChildWith<long>(dic, ERROR_CODE);
		
		if(errorCode == 0) {
			return false;
		}
		
		return errorCode == 10000;
	}
	
	/// <summary>
	/// Null or empty strings fail, as does any input that does not deserialize to a dictionary.
	/// </summary>
	private bool IsValidJson(string json) {
		if(string.IsNullOrEmpty(json)) {
			return false;
		}
		
		IDictionary dic = MiniJSON.Json.Deserialize<IDictionary>(json);
		if(dic == null) {
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Only reached for replies with error_code 10000. ResourceManager compares bundle_version to
	/// decide on ASSET_BUNDLE_UPDATE.
	/// </summary>
	private bool IsAssetBundleUpdate(string json) {
		IDictionary dic = MiniJSON.Json.Deserialize<IDictionary>(json);
		string bundleVersion = (string)dic["bundle_version"];
		return ResourceManager.IsAssetUpdated(bundleVersion);
	}

    private void GetData(string json)
    {
        IDictionary dic = MiniJSON.Json.Deserialize<IDictionary>(json);
		// When a key is missing, the proxy value is reset to an empty string or to 0 rather than
		// keeping the value from an earlier reply.
		if (dic.Contains("server_date_time"))
		{
			UserDataManager.instance.Proxy.DateTimeFromServer = (string)dic["server_date_time"];
		}
		else
		{
			UserDataManager.instance.Proxy.DateTimeFromServer = string.Empty;
		}

		if (dic.Contains("season_decoration"))
		{
			UserDataManager.instance.Proxy.SeasonDecoration = (int)(long)dic["season_decoration"];
		} else
		{
			UserDataManager.instance.Proxy.SeasonDecoration = 0;
		}
    }
}
