/*
 * Sends requests to the game server with Unity's WWW, running one coroutine per packet and routing
 * each reply by resource type. The Request overloads build an HTTPPacket with an "api_param" form
 * field holding JSON and the default App-Id header. They start RequestOperation and append the
 * packet to packetList, so PacketSuccession can look it up by index. RequestOperation repeats
 * while the packet is set to RETRY. Each pass waits for a reply or a timeout, passes the WWW to
 * the API, binary or asset bundle handler, then holds while the status is ERROR or TIMEOUT until
 * the PromptRetry popup calls SetRetry. ResponseHandler classifies API replies; maintenance,
 * version and asset bundle changes can force a return to the start scene, deferred while in scenes
 * listed in m_ForceTitleSkipScenes.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using MiniJSON;

/// <summary>
/// HTTPの処理を取りまとめるマネージャー
/// シングルトンで実装
/// </summary>
public class HTTP : StaticMonoBehaviour<HTTP>
{
	/// <summary>
	/// 成功ステータス
	/// </summary>
	public const long API_SUCCESS_CODE = 10000;

	/// <summary>
	/// アプリ侵入
	/// </summary>
	public const long INVALID_UUID = 21000;

	/// <summary>
	/// メンテナンス中
	/// </summary>
	public const long MAINTENENCE = 99999;

	/// <summary>
	/// 全てのパケットのレスポンスを表示させるか
	/// </summary>
	public bool DumpResponse = false;

	/// <summary>
	/// 以下シーンにいる時はタイトルへの強制遷移を後回しにする
	/// </summary>
	private Scenes[] m_ForceTitleSkipScenes = new Scenes[]{
		Scenes.PUZZLEGAME,
		Scenes.RESULT,
		Scenes.GACHA_EFFECT,
		Scenes.GACHA_RESULT
	};

	/// <summary>
	/// ドメイン部分
	/// </summary>
	public const string DOMAIN = "https://game-server.example";

	/// <summary>
	/// 初回アクセスパス
	/// </summary>
	public const string INIT_PATH = "game/init/exec";

	/// <summary>
	/// ゲームアクセスパス
	/// </summary>
	public const string GAME_PATH = "game/api/exec";

	/// <summary>
	/// マスターデータアクセスパス
	/// </summary>
	public const string MASTER_PATH = "game/mst/exec";

	/// <summary>
	/// 全てのパケットをキャッシュするリスト
	/// </summary>
	List<HTTPPacket>	packetList = new List<HTTPPacket>();

	/// <summary>
	/// タイムアウト時間
	/// </summary>
	public float timeOut = 15.0f;

	/// <summary>
	/// 指定パケットが成功したか
	/// </summary>
	/// <returns><c>true</c>, if succession was packeted, <c>false</c> otherwise.</returns>
	/// <param name="packetNumber">Packet number.</param>
	public static bool PacketSuccession( int packetNumber )
	{
		// Returns false when there is no instance or the index is past the list, for example after
		// Release has cleared it.
		if( StaticMonoBehaviour<HTTP>.instance == null )
		{
			return false;
		}

		var packetList = StaticMonoBehaviour<HTTP>.instance.packetList;
		if( packetNumber >= packetList.Count )
		{
			Debug.LogError( "Packet number is over list count!" );
			return false;
		}

		return packetList[packetNumber].isSucceeded;
	}

	/// <summary>
	/// 基本のリクエストヘッダーを保持
	/// </summary>
	/// <value>The request header.</value>
	public static Dictionary<string, string> requestHeader
	{
		get
		{
			// A new dictionary on every access, so a caller may add entries without affecting
			// other requests.
			Dictionary<string, string> header = new Dictionary<string, string>();
			header.Add( "App-Id", CryptographicProtection.EncryptAppId() );
			return header;
		}
	}

	/// <summary>
	/// パスを取得
	/// ユーザーが作成されているかどうかで処理を変える
	/// </summary>
	/// <returns>The URLP ath.</returns>
	private string GetURLPath()
	{
		// Users not yet created go to the init path; a packet's urlOverride replaces this URL.
		return DOMAIN + "/" + ( CryptographicProtection.IsUserCreated() ? GAME_PATH : INIT_PATH );
	}

	/// <summary>
	/// POSTデータクラスを渡して通信する
	/// </summary>
	/// <returns>The request.</returns>
	/// <param name="postData">Post data.</param>
	/// <param name="header">Header.</param>
	/// <param name="callback">Callback.</param>
	/// <param name="skipForceFlag">バージョンや強制終了、などの時の強制遷移のスキップ処理に使用する</param>
	public static HTTPPacket Request( object postData, Dictionary<string, string> header = null, OnHTTPRequestEvent callback = null, bool skipForceFlag = false )
	{
		if( StaticMonoBehaviour<HTTP>.instance == null )
		{
			return null;
		}

		if( header == null ) header = requestHeader;

		// A null postData is sent as an empty JSON object.
		string postDataStr = "{}";
		if( postData != null )
		{
			postDataStr = Json.Serialize( postData );
			Debug.Log( "<color=yellow>" + postDataStr + "</color>" );
		}

		WWWForm form = new WWWForm();
		form.AddField( "api_param", postDataStr );

		// skipForce lets this request succeed through version or asset bundle update replies
		// instead of forcing the title scene.
		return Request( new HTTPPacket( form.data, header, callback ){ skipForce = skipForceFlag } );
	}

	/// <summary>
	/// POSTデータクラスを渡して通信する
	/// </summary>
	/// <returns>The request.</returns>
	/// <param name="postData">Post data.</param>
	/// <param name="header">Header.</param>
	/// <param name="callback">Callback.</param>
	/// <param name="skipForceFlag">強制終了の時に使用。</param>
	public static HTTPPacket Request( string resourceURL, object postData, Dictionary<string, string> header = null, OnHTTPRequestEvent callback = null, bool skipForceFlag = false )
	{
		if( StaticMonoBehaviour<HTTP>.instance == null )
		{
			return null;
		}

		if( header == null ) header = requestHeader;

		string postDataStr = "{}";
		if( postData != null )
		{
			postDataStr = Json.Serialize( postData );
			Debug.Log( "<color=yellow>" + postDataStr + "</color>" );
		}

		WWWForm form = new WWWForm();
		form.AddField( "api_param", postDataStr );

		var packet = new HTTPPacket( form.data, header, callback )
		{
			urlOverride = resourceURL,
			skipForce = skipForceFlag,
		};

		return Request(packet);
	}

	/// <summary>
	/// リソースファイルを取得する通信の実行
	/// </summary>
	/// <param name="resourceURL">リソースURL</param>
	/// <param name="res">HTTP_PACKET_RESOURCE</param>
	public static HTTPPacket Request( string resourceURL, HTTP_PACKET_RESOURCE res )
	{
		if( StaticMonoBehaviour<HTTP>.instance == null )
		{
			return null;
		}

		// res selects the binary or asset bundle handler in RequestOperation. There is no
		// callback, so callers read the returned packet or use PacketSuccession.
		return Request( new HTTPPacket( null, requestHeader, null ){ urlOverride = resourceURL, resource = res } );
	}

	/// <summary>
	/// リクエストを送信する
	/// </summary>
	/// <returns>The request.</returns>
	/// <param name="packet">Packet.</param>
	public static HTTPPacket Request( HTTPPacket packet )
	{
		if( StaticMonoBehaviour<HTTP>.instance == null )
		{
			return null;
		}

		// The connection indicator turned on here is turned off at the end of RequestOperation.
		UIManager.Connection( true );
		packet.coroutine = CoroutineProcessor.Start( StaticMonoBehaviour<HTTP>.instance.RequestOperation( packet ) );
		StaticMonoBehaviour<HTTP>.instance.packetList.Add( packet );
		// packetNumber is the packet's index in packetList at the time it was added.
		packet.packetNumber = StaticMonoBehaviour<HTTP>.instance.packetList.Count-1;

		return packet;
	}

	/// <summary>
	/// 通信中のデータをすべて破棄する
	/// </summary>
	public static void Release()
	{
		if( StaticMonoBehaviour<HTTP>.instance == null )
		{
			return;
		}
		// Clears only the bookkeeping list; coroutines already started are not stopped here.
		StaticMonoBehaviour<HTTP>.instance.packetList.Clear();
	}
		
	/// <summary>
	/// WWWの処理を行う
	/// </summary>
	/// <returns>The operation.</returns>
	IEnumerator RequestOperation( HTTPPacket packet  )
	{
		yield return new WaitForEndOfFrame();
		// The URL is computed once per packet; a non-empty urlOverride replaces it on every
		// attempt.
		string url = GetURLPath();
		do
		{
			packet.status = HTTP_PACKET_STATUS.REQUEST;
			// Counts every attempt, retries included.
			packet.requestCount++;
			// Real time since startup is used, so the timeout ignores Time.timeScale.
			float limitTime = Time.realtimeSinceStartup + timeOut;

			bool isUrlOverride = string.IsNullOrEmpty( packet.urlOverride ) == false;
			if( isUrlOverride ) url = packet.urlOverride;

			Debug.Log( "<color=yellow>" + url + "</color>" );

			using ( WWW www = new WWW(url, packet.postData, packet.header ) )
			{
				while( !www.isDone )
				{
					// タイムアウトしたら終わらせる
					if( limitTime < Time.realtimeSinceStartup )
					{
						// The retry popup is shown and waiting stops. The response handlers below
						// are skipped because the status is TIMEOUT.
						packet.error = "タイムアウトしました";
						packet.status = HTTP_PACKET_STATUS.TIMEOUT;

						PromptRetry( packet, RESPONSE_STATE.NO_RESPONSE );

						break;
					}

					yield return null;
				}

				// 無事にレスポンスが来ていたらレスポンスの共通処理をやる
				if( packet.status != HTTP_PACKET_STATUS.TIMEOUT )
				{
					if( www.error != null )
					{
						Debug.Log( "<color=red>Request Error: " + www.error + "</color>" );
					}
					else if ( DumpResponse )
					{
						Debug.Log( "<color=red>Response: " + www.text + "</color>" );
					}

					// TEXT and any other value go through APIResponse.
					switch( packet.resource )
					{
						case HTTP_PACKET_RESOURCE.ASSETBUNDLE:
							yield return StartCoroutine( AssetBundleResponse( www, packet ) );
							break;

						case HTTP_PACKET_RESOURCE.BINARY:
							yield return StartCoroutine( ResourceResponse( www, packet ) );
							break;

						case HTTP_PACKET_RESOURCE.TEXT:
						default:
							yield return StartCoroutine( APIResponse( www, packet ) );
							break;
					}
				}
			}

			// ポップアップが返事してくるまで待つ
			while( packet.status == HTTP_PACKET_STATUS.ERROR ||
				   packet.status == HTTP_PACKET_STATUS.TIMEOUT )
			{
				// Holds until the popup callback turns ERROR or TIMEOUT into RETRY, which loops
				// again, or CANCEL, which exits. Any other status passes straight through.
				yield return null;
			}
		} while( packet.status == HTTP_PACKET_STATUS.RETRY );

		// 通信終了時にコールバックがあったら呼ぶ
		if( packet.callback != null  )
		{
			// The callback gets COMPLETE only for SUCCEEDED; CANCEL and FORCE_CANCEL report
			// FAILURE.
			packet.callback( packet.requestStatus, packet );
		}

		// 通信ゲージをわざともうちょっと長めに表示させる（ちかちか防止）
		yield return new WaitForSeconds( 1.0f );

		// Runs one second after the callback.
		UIManager.Connection( false );

	}

	/// <summary>
	/// APIレスポンスの処理
	/// 成功失敗の取得後各種処理を行う
	/// </summary>
	IEnumerator APIResponse( WWW www, HTTPPacket packet )
	{
		packet.error = www.error;
		packet.response = www.text;
		// Each PromptRetry branch depends on this status, since SetRetry accepts only ERROR,
		// CANCEL, RETRY, TIMEOUT or FORCE_CANCEL.
		packet.status = HTTP_PACKET_STATUS.ERROR; 	// とりあえずERRORを仕込んでおいて下でちゃんと書き換える

		// レスポンスの検証
		RESPONSE_STATE state = new ResponseHandler( packet ).Validate();

		// バリデート結果
		switch( state )
		{
			// 原因不明の完全にえらー
			case RESPONSE_STATE.NONE:
				packet.error = "予期せぬエラーが発生しました";
				PromptRetry( packet, state );
				break;

			// タイムアウト
			case RESPONSE_STATE.NO_RESPONSE:
				packet.error = "タイムアウトしました";
				PromptRetry( packet, state );
				break;

			// Jsonのデータがない or 失敗
			case RESPONSE_STATE.INVALID_JSON:
				packet.error = "予期せぬデータを受信しました";
				PromptRetry( packet, state );
				break;

			// 失敗した場合
			case RESPONSE_STATE.FAIL_AND_RETRYABLE:
			case RESPONSE_STATE.FAIL_AND_RETRY_PROHIBITED:
				// The fallback covers a parsed reply whose error_message yields null.
				packet.error = GetErrorMessage( www.text ) ?? "予期せぬエラーが発生しました";
				PromptRetry( packet, state );
				break;

			// メンテナンス中
			case RESPONSE_STATE.MAINTENENCE:
				// In maintenance replies the error_message text is stored as the maintenance time.
				// FORCE_CANCEL ends the request loop with a FAILURE callback, and the popup leads
				// to the start scene.
				StaticMonoBehaviour<ApiDataManager>.instance.MaintainenceTime = GetErrorMessage( www.text );
				StaticMonoBehaviour<ApiDataManager>.instance.MaintainenceMode = true;

				// 通信止める
				packet.status = HTTP_PACKET_STATUS.FORCE_CANCEL;

				// 一旦確認ダイアログ
				AlertTitle
				(
					delegate
					{
						SceneDirector.instance.NextScene( Scenes.START );
					}
				);
				break;

			// アプリバージョンを変えないといけない時
			case RESPONSE_STATE.VERSION_UPDATE:
				StaticMonoBehaviour<ApiDataManager>.instance.MaintainenceMode = false;
				StaticMonoBehaviour<ApiDataManager>.instance.MaintainenceTime = string.Empty;
				StaticMonoBehaviour<ApiDataManager>.instance.VersionUp = true;

				// 通信止める
				packet.status = HTTP_PACKET_STATUS.FORCE_CANCEL;

				// Requests marked skipForce succeed so their caller can continue. In scenes where
				// skipping is allowed, the title alert is queued once through IsForceInRegister
				// and WaitAndAlertTitle, and the packet still succeeds. Otherwise the packet stays
				// force-cancelled and the popup is shown now.
				if( packet.skipForce == true )
				{
					packet.status = HTTP_PACKET_STATUS.SUCCEEDED;
				}
				else if ( IsSkipPermittedScene() )
				{
					if(StaticMonoBehaviour<ApiDataManager>.instance.IsForceInRegister == false)
					{
						StaticMonoBehaviour<ApiDataManager>.instance.IsForceInRegister = true;
						StartCoroutine( WaitAndAlertTitle() );
					}
					packet.status = HTTP_PACKET_STATUS.SUCCEEDED;
				}
				else
				{
					// 一旦確認ダイアログ
					AlertTitle
					(
						delegate
						{
							SceneDirector.instance.NextScene( Scenes.START );
						}
					);
				}
				break;

			// タイトル画面に強制するケース
			case RESPONSE_STATE.FORCE_TO_TITLE:
				packet.status = HTTP_PACKET_STATUS.FORCE_CANCEL;
				// Error code INVALID_UUID clears the user cache and goes to the title; other
				// forced cases show an error popup first.
				if( IsINVALID_UUID( www.text ) )
				{
					StaticMonoBehaviour<UserDataManager>.instance.DeleteUseCacheAndGoToTitleScene();
				}
				else
				{
					AlertForceTitle
					(
						delegate
						{
							SceneDirector.instance.NextScene( Scenes.START );
						}
					);
				}
				break;

			// AssetBundleVersionNo不一致時
			case RESPONSE_STATE.ASSET_BUNDLE_UPDATE:
				// On the start scene a bundle mismatch clears the maintenance and version flags
				// and counts as success. Elsewhere it follows the version-update rules, and the
				// move to the start scene also clears Unity's asset cache.
				if( SceneDirector.instance.IsSameScene( Scenes.START ))
				{
					StaticMonoBehaviour<ApiDataManager>.instance.MaintainenceMode = false;
					StaticMonoBehaviour<ApiDataManager>.instance.VersionUp = false;
					packet.status = HTTP_PACKET_STATUS.SUCCEEDED;
				}
				else if( packet.skipForce == true )
				{
					packet.status = HTTP_PACKET_STATUS.SUCCEEDED;
				}
				else if ( IsSkipPermittedScene() )
				{
					if(StaticMonoBehaviour<ApiDataManager>.instance.IsForceInRegister == false)
					{
						StaticMonoBehaviour<ApiDataManager>.instance.IsForceInRegister = true;
						StartCoroutine( WaitAndAlertTitle( true ) );
					}
					packet.status = HTTP_PACKET_STATUS.SUCCEEDED;
				}
				else
				{
					// 通信止める
					packet.status = HTTP_PACKET_STATUS.FORCE_CANCEL;

					// 一旦確認ダイアログ
					AlertTitle
					(
						delegate
						{
							SceneDirector.instance.NextScene( Scenes.START );
							Caching.CleanCache();
						}
					);
				}

				break;

			// 対象のステータスじゃないから規定の処理を通るAPI通信以外はここ
			case RESPONSE_STATE.NORMAL:
				// A normal reply also clears maintenance and version flags left by earlier
				// replies.
				StaticMonoBehaviour<ApiDataManager>.instance.MaintainenceMode = false;
				StaticMonoBehaviour<ApiDataManager>.instance.VersionUp = false;
				packet.status = HTTP_PACKET_STATUS.SUCCEEDED;
				break;
		}

		yield return 0.0f;
	}

	/// <summary>
	/// リソースレスポンスの処理
	/// 経験値リソースなど汎用バイナリデータの取得時に使用
	/// </summary>
	IEnumerator ResourceResponse( WWW www, HTTPPacket packet )
	{
		packet.error = www.error;
		// Binary failures are cancelled without a popup: SetRetry(false) turns ERROR into CANCEL,
		// so RequestOperation exits without waiting.
		if( string.IsNullOrEmpty( www.error ) == false )
		{
			packet.status = HTTP_PACKET_STATUS.ERROR;
			packet.SetRetry( false );
			yield break;
		}

		// response holds byte[] here, a string for API replies and an AssetBundle for bundles, so
		// readers must cast by resource type.
		packet.response = www.bytes;
		packet.status = HTTP_PACKET_STATUS.SUCCEEDED;
	}

	/// <summary>
	/// AssetBundleレスポンスの処理
	/// </summary>
	IEnumerator AssetBundleResponse( WWW www, HTTPPacket packet )
	{
		packet.error = www.error;
		if( string.IsNullOrEmpty( www.error ) == false )
		{
			packet.status = HTTP_PACKET_STATUS.ERROR;
			// Bundle download failures offer a retry through the same popup as retryable API
			// errors.
			packet.error = "データダウンロードに失敗しました";
			PromptRetry( packet, RESPONSE_STATE.FAIL_AND_RETRYABLE );
			yield break;
		}

		packet.response = www.assetBundle;
		packet.status = HTTP_PACKET_STATUS.SUCCEEDED;
	}

	IEnumerator WaitAndAlertTitle( bool isAsset = false )
	{
		// Polls every half second until UseSkipScenes is cleared, then alerts. IsForceInRegister
		// is reset in the popup callback so a later update can queue another alert.
		while(StaticMonoBehaviour<ApiDataManager>.instance.UseSkipScenes == true)
		{
			yield return new WaitForSeconds( 0.5f );
		}
		
		AlertTitle
		(
			delegate
			{
				StaticMonoBehaviour<ApiDataManager>.instance.IsForceInRegister = false;
				SceneDirector.instance.NextScene( Scenes.START );
				if( isAsset )
				{
					Caching.CleanCache();
				}
			}
		);
	}

	/// <summary>
	/// UUID不一致
	/// </summary>
	/// <returns><c>true</c> if this instance is INVALI d_ UUI d; otherwise, <c>false</c>.</returns>
	/// <param name="json">JSON.</param>
	private bool IsINVALID_UUID( string json )
	{
		// Compares the reply's error_code with INVALID_UUID.
		return INVALID_UUID == GetStatus( json );
	}

	/// <summary>
	/// ステータスコード
	/// Jsonを受け取ってレスポンスを判定して正しいJSON内のステータスコードを取得する
	/// </summary>
	/// <returns>The status.</returns>
	/// <param name="json">Json.</param>
	public static long GetStatus( string json )
	{
		if( string.IsNullOrEmpty( json ) )
		{
			// 0 for empty or unparsable text; callers treat 0 as no code.
			return 0;
		}

		IDictionary result = MiniJSON.Json.Deserialize<IDictionary>( json );
		if( result == null )
		{
			return 0;
		}

		// MiniJSON parses integers as long, which this cast expects.
		return (long)result["error_code"];
	}

	/// <summary>
	/// エラーメッセージ取得
	/// </summary>
	/// <returns>The status.</returns>
	/// <param name="json">Json.</param>
	public static string GetErrorMessage( string json )
	{
		if( string.IsNullOrEmpty( json ) )
		{
			// Empty or unparsable text yields the generic unexpected-error message.
			return "予期せぬエラーが発生しました";
		}

		IDictionary result = MiniJSON.Json.Deserialize<IDictionary>( json );
		if( result == null )
		{
			return "予期せぬエラーが発生しました";
		}

		return (string)result["error_message"];
	}

	/// <summary>
	/// タイトルに戻る
	/// </summary>
	private void AlertTitle( Action cb )
	{
		// No popup is shown while level index 1 is loaded, so the callback does not run either.
		if( Application.loadedLevel == 1 ) return;

		Dictionary<string, object> d = new Dictionary<string, object>();
		d[ "title" ] = "運営からのお知らせ";
		d[ "message" ] = "更新があります。\nタイトル画面へ戻ります";
		d[ "type" ] = 2;
		UIManager.ShowPopup( "PopupCommon", d, delegate( object data ) {
			if( cb != null )
			{
				cb();
			}
		});
	}

	/// <summary>
	/// タイトルに戻る
	/// </summary>
	private void AlertForceTitle( Action cb )
	{
		// Same level-index guard as AlertTitle.
		if( Application.loadedLevel == 1 ) return;

		Dictionary<string, object> d = new Dictionary<string, object>();
		d[ "title" ] = "エラー";
		d[ "message" ] = "予期せぬエラーが発生しました\nタイトル画面へ戻ります";
		d[ "type" ] = 2;
		UIManager.ShowPopup( "PopupCommon", d, delegate( object data ) {
			if( cb != null )
			{
				cb();
			}
		});
	}

	/// <summary>
	/// リトライを促すダイアログを表示する
	/// </summary>
	private void PromptRetry( HTTPPacket packet, RESPONSE_STATE state )
	{
		Dictionary<string, object> d = new Dictionary<string, object>();
		string title = "通信エラー";
		// Server "<br>" markers become newlines for the popup.
		string message = packet.error.Replace( "<br>", "\n" );
		int type = 0;

		// Retryable states keep type 0 and add a retry notice; FAIL_AND_RETRY_PROHIBITED uses type
		// 2, the same type as the title alerts.
		switch( state )
		{
			case RESPONSE_STATE.NONE:
			case RESPONSE_STATE.NO_RESPONSE:
			case RESPONSE_STATE.INVALID_JSON:
			case RESPONSE_STATE.FAIL_AND_RETRYABLE:
				message += "\nリトライします";
				break;

			case RESPONSE_STATE.FAIL_AND_RETRY_PROHIBITED:
				type = 2;
				break;
		}

		// Hides the connection wait display while the popup is up.
		UIManager.ConnectionWait( false );

		long status = GetStatus( (string)packet.response );
		if( status != 0 )
		{
			// A non-zero error_code is appended to the title after a colon, e.g. ":12345".
			title = title + ":" + status;
		}

		d[ "title" ] = title;
		d[ "message" ] = message;
		d[ "type" ] = type;
		UIManager.ShowPopup( "PopupCommon", d, delegate( object data ) {
			// A confirm value of true sets RETRY; false, missing or null data sets CANCEL.
			if( data != null && ( (IDictionary)data )[ "confirm" ] != null )
			{
				bool res = (bool)( (IDictionary)data )[ "confirm" ];
				packet.SetRetry( res );
			}
			else
			{
				packet.SetRetry( false );
			}
		});
	}

	/// <summary>
	/// 移動可能なシーンだったらtrue
	/// </summary>
	/// <returns><c>true</c>, if skip permitted scene was ised, <c>false</c> otherwise.</returns>
	private bool IsSkipPermittedScene()
	{
		// True only while UseSkipScenes is set and the current scene is in m_ForceTitleSkipScenes.
		var currentScene = SceneDirector.instance.NowScene;

		// スキップフラグ外ならfalse
		if( StaticMonoBehaviour<ApiDataManager>.instance.UseSkipScenes == false ) return false;
		// スキップ対象シーンならtrue
		var isSkip = Array.FindIndex( m_ForceTitleSkipScenes, x => { return x == currentScene; }) >= 0;
		return isSkip;
	}
}
