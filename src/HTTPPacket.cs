/*
 * Holds one request's inputs, reply and progress for the HTTP manager, with properties that
 * classify its status. RequestOperation writes status and response as the request runs. Callers
 * read isSucceeded, isError or requestStatus, and SetRetry is how the retry popup moves a failed
 * packet to RETRY or CANCEL.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// HTTPでやり取りするパケット
/// </summary>
public class HTTPPacket
{
	public HTTP_PACKET_STATUS status;			/// ステート
	public Dictionary<string, string> header;	/// ヘッダー情報 Request時に設定
	public string error;						/// エラーメッセージ WWW発行後に取得
	public int requestCount;					/// リクエスト回数
	public byte[] postData;						/// POSTデータ Request時に設定
	/// <summary>
	/// A string for TEXT, a byte[] for BINARY and an AssetBundle for ASSETBUNDLE.
	/// </summary>
	public object response;						/// レスポンス 返信後にセットされる

	public HTTP_PACKET_RESOURCE resource;		/// リソースのタイプ

	public string urlOverride;					/// URLを上書きする

	public Coroutine coroutine;					/// 発行されたコルーチン

	public OnHTTPRequestEvent callback;			/// HTTP処理完了時用コールバック

	/// <summary>
	/// Valid only until HTTP.Release clears the list.
	/// </summary>
	public int packetNumber = 0;				/// HTTPマネージャーが保持しているパケットのリストの中でのナンバリング

	/// <summary>
	/// When true, version or asset bundle update replies mark the packet SUCCEEDED instead of
	/// forcing the title scene.
	/// </summary>
	public bool skipForce;

	public HTTPPacket() {}

	/// <summary>
	/// APIへのリクエストの場合のパケット初期化
	/// </summary>
	public HTTPPacket( byte[] _postData, Dictionary<string, string> _header, OnHTTPRequestEvent _callback = null )
	{
		status = HTTP_PACKET_STATUS.CREATE;
		header = _header;
		error = null;
		postData = _postData;
		response = null;
		urlOverride = null;
		resource = HTTP_PACKET_RESOURCE.TEXT;
		coroutine = null;
		callback = _callback;

		requestCount = 0;
	}

	/// <summary>
	/// 処理中か
	/// </summary>
	public bool isBusy
	{
		get
		{
			// CREATE, REQUEST, RETRY, ERROR and TIMEOUT all count as busy.
			if( status == HTTP_PACKET_STATUS.SUCCEEDED || status == HTTP_PACKET_STATUS.CANCEL || status == HTTP_PACKET_STATUS.FORCE_CANCEL )
			{
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// エラー発生してるか
	/// </summary>
	public bool isError
	{
		get
		{
			// CANCEL and FORCE_CANCEL count both as errors and as not busy.
			if( status == HTTP_PACKET_STATUS.TIMEOUT || status == HTTP_PACKET_STATUS.ERROR || status == HTTP_PACKET_STATUS.CANCEL || status == HTTP_PACKET_STATUS.FORCE_CANCEL )
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// リトライ中かどうか
	/// </summary>
	public bool isRetry
	{
		get
		{
			return status == HTTP_PACKET_STATUS.RETRY ? true : false;
		}
	}

	/// <summary>
	/// StaticMonoBehaviour<HTTP>.Releaseメソッドで強制キャンセルされたかどうか
	/// </summary>
	public bool isForced
	{
		get
		{
			return status == HTTP_PACKET_STATUS.FORCE_CANCEL;
		}
	}

	/// <summary>
	/// 成功したかどうか
	/// </summary>
	public bool isSucceeded
	{
		get
		{
			return status == HTTP_PACKET_STATUS.SUCCEEDED ? true : false;
		}
	}

	/// <summary>
	/// 今のステータスコードを返す
	/// </summary>
	public HTTP_REQUEST_EVENT requestStatus
	{
		get
		{
			return isSucceeded ? HTTP_REQUEST_EVENT.COMPLETE : HTTP_REQUEST_EVENT.FAILURE;
		}
	}

	/// <summary>
	/// この通信を改めて再実行させる
	/// </summary>
	public bool SetRetry( bool retryEnable )
	{
		// For CREATE, REQUEST or SUCCEEDED nothing changes and false is returned, so a late popup
		// answer cannot undo a success.
		if( status == HTTP_PACKET_STATUS.ERROR || status == HTTP_PACKET_STATUS.CANCEL || status == HTTP_PACKET_STATUS.RETRY || status == HTTP_PACKET_STATUS.TIMEOUT || status == HTTP_PACKET_STATUS.FORCE_CANCEL )
		{
			status = retryEnable ? HTTP_PACKET_STATUS.RETRY : HTTP_PACKET_STATUS.CANCEL;
			return true;
		}
		return false;
	}
}
