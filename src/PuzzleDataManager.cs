/*
 * Holds puzzle settings and counters in static fields for the next game, plus per-instance spawn
 * rates, incidence timers and chest state. The constructor resets the statics, so each new
 * instance starts a game from the same defaults. The StartPuzzle overloads check hearts and show a
 * start popup whose callback calls PuzzleStart. PuzzleStart posts a start request, optionally with
 * an event point request in the same batch, and OnPuzzleStartDone unpacks the reply and changes
 * scene. Continue stores two callbacks and posts a continue request, and OnPuzzleContinue runs one
 * of them depending on the outcome.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MasterData;
using ApiData;

public class PuzzleDataManager
{
	/* ------------------------------ Member -----------------------------*/
	
	public const int AREA_BOMB_LIFE   = 1;
	public const int ONE_LIFE         = 1;
	public const int TWO_LIFE         = 2;
	
	public const int MINMUM_MATCH_COUNT = 3;   // 最小マッチ数
	public const int LINE_BOMB_MATCH_COUNT = 4;   // ラインボムを爆発させるのに必要な最低ピース数
	public const int COLOR_BOMB_MATCH_COUNT = 5;   // 色ボムを爆発させるのに必要な最低ピース数
	public const int AREA_BOMB_MATCH_COUNT = 6;   // エリアボムを爆発させるのに必要な最低ピース数
	
	public const int TIME_UP_PER_PIECE      = 3;  // 1ピースマッチ：3秒加算
	
	public const float SHUFFLE_START_DELAY = 0.35f ;    // シャッフルの開始待ち
	public const float SHUFFLE_EFFECT_TIME = 0.7f ;     // シャッフルのエフェクト側の処理時間

	public const int NORMAL_DELAY = 3 ;                 // 近づくのに何フレームかかるか
	public const int AREA_DELAY = 2 ;                   // 近づくのに何フレームかかるか

	private const int TOTAL_FILL_RATE = 100;               // 全ピース数に必要な割合
	private const int INCIDENCE_OFFSET = 8;                    // カテゴリ襲来の計算に使うオフセット値
	private const int PIECE_COUNT_FOR_CHEST_APPEAR = 60;   // 宝箱出現に必要なピース数
	/// <summary>パズル関係のデータ置き場 </summary>
	
	// ゲーム開始前にセットされるデータ
	// ゲームプレイの計算などで使用する為、静的メモリに確保
	public static int MaxRow ;   // 1列に並ぶブロックの要素数
	public static int MaxColumn ;   // 横に並ぶブロックの要素数
	public static int TotalTurn = PIECE_COUNT_FOR_CHEST_APPEAR ;   // ピースを消す事が出来る回数（ターン数）
	public static int BonusTime = 0;       // ステージのボーナスタイム
	public static float ComboAllowTime;   // コンボ受付時間
	public static int[] GaugeMaxValue = new int[3];   // ゲージ全回復量
	public static int TotalDestroyPieces = 0 ;    // 合計消したピース数
	public static int TotalMatches = 0 ;
	public static GAME_STATUS GameStatus ;
	public static int TotalKills = 0;   // 累計撃破数(パーティ戦自分のみ)
	public static int ContinueTime = 0;   // 復活回数
	public static Advent AdventData { get; set; }
	public static ContinueInfo continueInfo { get; set; }
	public static Intimidation IntimidationData { get; set; }
		// リトライでアドベントのエネミーを判定するためにuniqueをいれておく
	public static int AdventEnemyID = 0 ;    // エネミーを特定するのに使うユニークID
	public static GameType LastGameType = GameType.DEFAULT ;		// 最後にプレイしたゲームタイプ
	public static int RetryUniqueGameId = 0;
	public static int Difficulty = 0;
	public static int NumHeart;
	
	/*------------------------------------------------------------------------------------------*/
	
	// ゲーム中に変更する可能性のある値
	// ゲーム容量を削減する為に静的メモリ上に定義
	private float[] m_ColorFillRate = new float[6] ;
	private int[] m_CategoryIncidenceTime = new int[4] ;   // 襲来カテゴリのイベントタイム
	private List<ApiData.PuzzleChest> m_ChestData;
	/// <summary>
	/// Number of chests handed out so far. Once it reaches the chest list's count, ChestLottery
	/// returns null on every call.
	/// </summary>
	private int m_ChestSpawn = 0;
	/// <summary>
	/// Counts ChestLottery calls since the last draw. After the first chest it must pass 60 before
	/// another draw is tried.
	/// </summary>
	private int chestRespawnCount = 0;

	/* ------------------------------ GPropaty ------------------------------*/

	public int ScoreUpPercent { get; set; } // スペシャルの時はここの値を上げてプレイヤーに通知する
	public int CoinUpPercent  { get; set; } // スペシャルの時はここを上げる
	public float[] ColorRates { get { return m_ColorFillRate; } }
	public int[] Incidences { get { return m_CategoryIncidenceTime; } }

	/* ------------------------------ Public, Protected ------------------------------*/
	
	// コンストラクタ
	public PuzzleDataManager()
	{
		Reset();
	}
	
	// 静的データを初期化(次のゲーム遷移用）
	private void Reset()
	{
		// Rows and columns go back to 7, turns to 60 and combo time to 3. AdventEnemyID takes the
		// unique id that PuzzleStart last stored in RetryUniqueGameId.
		PuzzleDataManager.MaxRow    = 7 ;
		PuzzleDataManager.MaxColumn = 7 ;
		PuzzleDataManager.TotalTurn = PIECE_COUNT_FOR_CHEST_APPEAR ;
		PuzzleDataManager.BonusTime = 0;
		PuzzleDataManager.ComboAllowTime = MINMUM_MATCH_COUNT;
		PuzzleDataManager.GaugeMaxValue[0] = 0 ;
		PuzzleDataManager.GaugeMaxValue[1] = 0 ;
		PuzzleDataManager.GaugeMaxValue[2] = 0 ;
		PuzzleDataManager.GameStatus = GAME_STATUS.BAD ;
		PuzzleDataManager.TotalDestroyPieces = 0 ;
		PuzzleDataManager.TotalMatches = 0 ;
		PuzzleDataManager.TotalKills = 0 ;
		PuzzleDataManager.ContinueTime = 0 ;
		PuzzleDataManager.AdventEnemyID = PuzzleDataManager.RetryUniqueGameId ;
	}

	// 指定カテゴリの出現率をセットアップ
	public void SetupFillRate(PIECE_TYPE type = PIECE_TYPE.NONE, float upRate = 0f)
	{
		int colorNum = m_ColorFillRate.Length;
		// Both operands are int, so the division truncates. With six colours each share is 16
		// rather than 16.67, and the six shares add up to 96.
		float typeFillRate = TOTAL_FILL_RATE / colorNum;
		if(upRate > 0f){
			// Example: upRate 10 for type index 2 gives that colour 26. The other five split the
			// remaining 74 as 14.8 each, for a total of 100.
			float upFillRate = typeFillRate + upRate;
			float nextFillRate = 100.0f - upFillRate;
			float nextOtherValue = nextFillRate / (float)(colorNum - 1);
			for(int i = 0; i < colorNum; i++){
				if((int)type == i){
					m_ColorFillRate[i] = upFillRate;
				}else{
					m_ColorFillRate[i] = nextOtherValue;
				}
			}
		}else{
			// 割合をパーセントに変換して格納
			for(int i = 0; i < colorNum; i++)
			{
				m_ColorFillRate[i] = typeFillRate;
			}
		}
	}
	
	// 襲来イベント発生までの時間をセットアップ
	public void SetupIncidence(PIECE_CATEGORY category, int time)
	{
		// The index is the category value minus 8, so only categories with values 8 through 11
		// land in the four timer slots.
		int index = ConvertIncidenceIndex(category) ;
		m_CategoryIncidenceTime[index] = time ;
	}
	
	// 宝箱出現
	public ApiData.PuzzleChest ChestLottery(){
		// ※　PIECE_CATEGORY.INCIDENCE_4以降は宝箱に利用してるので使用禁止
		if (m_ChestData == null) {
			// The chest list is taken from the user data proxy on the first call and reused on
			// later calls.
			m_ChestData = UserDataManager.instance.Proxy.ChestData;
		}
		int length = m_ChestData.Count;
		if(m_ChestSpawn >= length){
			return null;
		}
		// The first chest can be drawn on any call. After that, calls that see the counter at 0
		// through 59 return null, and the next call draws.
		if (m_ChestSpawn > 0) {
			if ( chestRespawnCount++ < PIECE_COUNT_FOR_CHEST_APPEAR) {
				return null;
			}
		}
		// The counter resets before the random pick. A pick that hits an already spawned chest
		// therefore returns null and starts a new wait.
		chestRespawnCount = 0;
		// Range with int arguments excludes the upper bound, so the index always falls within the
		// list.
		int maxCount = UnityEngine.Random.Range(0, length);
		if(m_ChestData[maxCount].spawned){
			return null;
		}
		
		m_ChestSpawn++;
		m_ChestData[maxCount].spawned = true;
		return m_ChestData[maxCount];
	}
	
	// 襲来イベントのインデックスを変換
	private int ConvertIncidenceIndex(PIECE_CATEGORY category)
	{
		return (int)category - INCIDENCE_OFFSET ;
	}
	
	// 襲来イベントに適した PIECE_CATEGORY を返す
	public static PIECE_CATEGORY ConvertIncidenceToCategory(int incidence)
	{
		// Inverse of ConvertIncidenceIndex: incidence 0 becomes category value 8.
		return (PIECE_CATEGORY)( incidence + INCIDENCE_OFFSET ) ;
	}
	
	public static void StartPuzzle(GameType gameType = GameType.DEFAULT)
	{
		// One heart is required for the default start. The EnemyList overload uses the list's own
		// heart cost instead.
		NumHeart = 1;
		
		if ( UIManager.CheckHaveUsableHeart(NumHeart) ){

			// Runs only when the start popup invokes it. LastGameType is updated unless the type
			// is the enum's zero value.
			NoParameterDel onChangeScene = delegate() {
				PuzzleStart((int)gameType, 0, 0);
				if( gameType != default(GameType) ){
					PuzzleDataManager.LastGameType = gameType;
				}
			};
		
			Dictionary<string,object> dic = new Dictionary<string, object>();
			dic["onChangeScene"] = onChangeScene;
			dic["onClickClose"] = null;
			if( gameType == GameType.DEFAULT ){
				UIManager.ShowPopup("PopupPuzzleStart", dic, null);
			}
			else {
				UIManager.ShowPopup("PopupPuzzleStartAllParty", dic, null);
			}
		
		}
		else {
			Dictionary<string,object> tdic = new Dictionary<string, object>();
			tdic["title"] = "ハート不足";
			tdic["message"] = "ハートが足りません\nハートの回復を行いますか？";
			tdic["type"] = (int)CommonPopup.TYPE.YESNO;
			UIManager.ShowPopup("PopupCommon", tdic, delegate(object data){
				// The heart exchange opens only when the popup result is a dictionary holding a
				// confirm value of true.
				if(data != null && ((Dictionary<string, object>)data).ContainsKey("confirm") && (bool)(((IDictionary)data)["confirm"])){
					UIManager.ShowPopup("PopupHeartsExchange", new Dictionary<string, object>(), null);
				}
			});
		}
	}

	public static void StartPuzzle(GameType gameType, EnemyList enemyList)
	{
		NumHeart = enemyList.heart;

		if ( UIManager.CheckHaveUsableHeart(NumHeart) ){

			NoParameterDel onChangeScene = delegate() {
				// advent_id is sent as the unique game id, which PuzzleStart stores in
				// RetryUniqueGameId for the next Reset.
				PuzzleStart((int)gameType, enemyList.difficulty, enemyList.advent_id);
				if( gameType != default(GameType) ){
					PuzzleDataManager.LastGameType = gameType;
				}
				PuzzleDataManager.Difficulty = enemyList.difficulty; 
			};
		
			Dictionary<string,object> dic = new Dictionary<string, object>();
			dic["onChangeScene"] = onChangeScene;
			dic["onClickClose"] = null;
			dic["data"] = enemyList;
			UIManager.ShowPopup("PopupPuzzleStartSE", dic, null);
		
		}
		else {
			Dictionary<string,object> tdic = new Dictionary<string, object>();
			tdic["title"] = "ハート不足";
			tdic["message"] = "ハートが足りません\nハートの回復を行いますか？";
			tdic["type"] = (int)CommonPopup.TYPE.YESNO;
			UIManager.ShowPopup("PopupCommon", tdic, delegate(object data){
				if(data != null && ((Dictionary<string, object>)data).ContainsKey("confirm") && (bool)(((IDictionary)data)["confirm"])){
					UIManager.ShowPopup("PopupHeartsExchange", new Dictionary<string, object>(), null);
				}
			});
		}
	}
	
	/// <summary>
	/// An api for puzzle game start.
	/// パズルゲーム開始API。
	/// </summary>
	public static void PuzzleStart(int gameId, int difficulty = 0, int uniqueGameId = 0)
	{
		PuzzleDataManager.RetryUniqueGameId = uniqueGameId ;
		Debug.Log("-------------------------------------------------- PuzzleDataManager.StartPuzzle(gameId : " + gameId + " / difficulty : " + difficulty + ")");
		PuzzleStartRequestParam parameter = APIParamBuilder.MakeRequestParam<PuzzleStartRequestParam> (API.PUZZLE_START);
		parameter.game_id = gameId.ToString();
		parameter.difficulty = difficulty;
		parameter.unique_game_id = uniqueGameId;

		var dictSend = MasterData.Utility.NewDictionary;
		// Each request is packed under the lower-case API name, which lets the event point request
		// join the same dictionary below.
		dictSend[API.PUZZLE_START.ToString().ToLower()] = parameter.Pack();
 
		// イベント情報をとってきていたら
		// パズルのゲームIDだったらイベントポイント更新
		var bef = StaticMonoBehaviour<ApiDataManager>.instance.GetApiData(ApiDataEnum.EVENT_INFO);
		// Event points are requested only when event info is already cached, the game id is not
		// zero and at least one event exists. The first event's id is sent.
		if (bef != null) {
			if (gameId != 0) {
				var max = ((List<EventInfo>)bef).Count;
				if (max > 0){
					int evtID = ((List<EventInfo>)bef)[0].id;
					EventPointRequestParam evtParam = APIParamBuilder.MakeRequestParam<EventPointRequestParam> (API.EVENT_POINT);
					evtParam.game_id = evtID;
					dictSend[API.EVENT_POINT.ToString().ToLower()] = evtParam.Pack();
				}
			}
		}
		
		OnHTTPRequestEvent onEvent = new OnHTTPRequestEvent(OnPuzzleStartDone);
		
		HTTP.Request (dictSend, null, onEvent, true);
	}
	
	private static void OnPuzzleStartDone(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
	{
		// The popup is hidden before the outcome is checked, so a failed request also closes it.
		UIManager.ForceHidePopup();
		// 成功したら
		if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE) {
			// とりあえずゲームの前に必要なレスポンスを取得だけ
			var pzltFrame = APIParamBuilder.MakeResponseParam<PuzzleStartResponseParam> (API.PUZZLE_START);
			pzltFrame.Unpack ((string)packet.response);
			
			UnityEngine.Screen.sleepTimeout = -1;	// ゲーム中はディスプレイスリープ停止を解除

			var evtInfo = StaticMonoBehaviour<ApiDataManager>.instance.GetApiData(ApiDataEnum.EVENT_INFO);
			// The event point reply is read from the same response body, and only once the
			// tutorial is done.
			if (evtInfo != null && UserDataManager.instance.TutorialSystem.IsTutorialDone) {
				var max = ((List<EventInfo>)evtInfo).Count;
				if (max > 0) {
					EventPointResponseParam evtResult = APIParamBuilder.MakeResponseParam<EventPointResponseParam> (API.EVENT_POINT);
					evtResult.Unpack((string)packet.response);
				}
			}

			// Players still in the tutorial go straight to the tutorial puzzle scene. Others have
			// the stream stopped and the heart cost shown, then change scene after one second.
			if(!UserDataManager.instance.TutorialSystem.IsTutorialDone){
				SceneDirector.instance.NextScene_TutorialGoToPuzzle();
			}else{
				AudioManager.StopStream(0, null);
				UIManager.UpdateHeaderUseHeart(PuzzleDataManager.NumHeart);
				// ここで画面遷移まで待つディレイが挟まる
				StaticMonoBehaviour<AutoTimer>.instance.AddDelay(1f, () => {
					SceneDirector.instance.NextScene(Scenes.PUZZLEGAME, null) ;
				});
			}
		}
	}
	

	static System.Action m_OnContinue;
	static System.Action m_OnContinueCancel;
	
	public static void Continue(System.Action cb, System.Action cb_cancel) {
		var param = APIParamBuilder.MakeRequestParam<PuzzleContinueRequestParam> (API.PUZZLE_CONTINUE);
		// Sends the current continue count together with the current UTC time converted to Unix
		// time.
		param.continue_count = PuzzleDataManager.ContinueTime;
		param.timestamp = MasterData.Utility.ConvertToUnixTime(System.DateTime.UtcNow).ToString();
		var dictSend = MasterData.Utility.NewDictionary;
		dictSend[API.PUZZLE_CONTINUE.ToString().ToLower()] = param.Pack();
		
		var onEvent = new OnHTTPRequestEvent(OnPuzzleContinue);

		// The callbacks are held in static fields until OnPuzzleContinue runs, so a second
		// Continue before the reply replaces them.
		m_OnContinue = cb;
		m_OnContinueCancel = cb_cancel;
		
		HTTP.Request (dictSend, null, onEvent, true);
	}
	
	private static void OnPuzzleContinue(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
	{
		// On COMPLETE the success callback runs and is cleared. Any other event runs the cancel
		// callback and clears it.
		if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE) {
			var res = APIParamBuilder.MakeResponseParam<PuzzleContinueResponseParam> (API.PUZZLE_CONTINUE);
			res.Unpack((string)packet.response);
			
			if (m_OnContinue != null) m_OnContinue();
			m_OnContinue = null;
		} else {
			// 失敗しました
			if (m_OnContinueCancel != null) m_OnContinueCancel();
			m_OnContinueCancel = null;
		}
	}
}
