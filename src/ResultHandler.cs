/*
 * Drives the post-game result screen: it shows score, rewards and defeated enemies, plays timed
 * effects, animates experience gauges, and then steps through optional follow-up events before
 * enabling the return and retry buttons. Awake stores the OnStart coroutine and sets up the
 * beginner heart notice. OnStart fetches user characters until the request succeeds, fills the
 * views from m_Proxy, and runs the effects in a fixed timed order. It ends by moving m_ResultState
 * from IDLE to EVOLUTION and setting m_ResultStateOn. From then on Update runs one state per
 * frame: a true condition runs that step's handler and parks the state at IDLE until its close
 * callback sets the next state, and a false condition moves straight to the next enum member.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// 結果画面の流れ
/// １：進化イベント（進化があれば表示）
/// ２：プレイヤーイベント（上がっていれば）
/// ３：イベントクリアポイント（あれば）
/// ４：アドベントギフトアイテム（あれば）
/// ５：ビンゴポイント（あれば）
/// ６：round1大会スコア送信（あれば）
/// </summary>
public class ResultHandler : SceneBase {
	
	// アニメーション時間
	private const int GAUGE_ANIMATION_FRAME = 30;
	/// <summary>
	/// Seconds used twice in OnStart: once before the score count-up starts and once after the
	/// gauges are started, before the result states begin.
	/// </summary>
	private const float ANIMATION_DELAY_TIME = 1.5f;
	
	// ローカルテスト
	public bool IsInLocalTest = false;
	
	/* --------------------------------------------------------*/		
	// Buffer
	
	// プレイヤーリスト
	private List<GameObject> m_Avatars = new List<GameObject>();
	
	// スコア管理
	[SerializeField] private NumberManager m_Score = null;
	/// <summary>
	/// m_TargetScore and m_HighScore are set once through forceSetValue. The other counters are set
	/// through Value in SetupDataView after the delay, so they appear together with the count-up
	/// sound.
	/// </summary>
	[SerializeField] private NumberManager m_TargetScore = null;
	[SerializeField] private NumberManager m_HighScore = null;
	[SerializeField] private NumberManager m_LevelBonus = null;
	[SerializeField] private NumberManager m_LevelBonusRate = null;
	[SerializeField] private NumberManager m_Exp = null;
	[SerializeField] private NumberManager m_Coin = null;
	
	// キャラクター
	[SerializeField] private GameObject m_FrontCharacterSpawn = null;
	
	// 撃破敵アイコン
	[SerializeField] private Image[] m_EnemyImages = null;
	
	// ゲージ管理
	[SerializeField] private ExpGageManager m_FrontGauge = null;
	/// <summary>
	/// SetInitDataToFrontAndSupportGauge and SetupHelperChara cast these gauges, and the bottom and
	/// top ones, to EffectExpGageManager. Each assigned gauge must be that subtype, or the cast
	/// throws InvalidCastException.
	/// </summary>
	[SerializeField] private ExpGageManager m_SupportGauge = null;

	// 左下ゲージ Obj
	[SerializeField] private GameObject m_objHelper1 = null;

	// 右上ゲージ Obj
	[SerializeField] private GameObject m_objHelper2 = null;

	// 左下Gage
	[SerializeField] private ExpGageManager m_BottomGauge = null;

	// 右上Gage
	[SerializeField] private ExpGageManager m_TopGauge = null;

	// ボタン
	[SerializeField] private EffectButton m_BtnReturn = null;
	/// <summary>
	/// Both buttons are hidden in OnStart. Return appears at COMPLETE, and Retry appears there only
	/// once the tutorial is done. In local test mode both appear as soon as OnStart ends.
	/// </summary>
	[SerializeField] private EffectButton m_BtnRetry = null;
	
	// 進化イベント
	[SerializeField] private EvolutionHandler m_Evolution = null;
	
	// ユーザーデータ
	private UserDataProxy m_Proxy = null;
	
	// クライアント側でみせるユーザーデータ
	private ApiData.UserInfo m_ResultUserInfo = null;
	
	// 結果画面のステート管理
	private enum RESULT_STATE {
		/// <summary>
		/// IDLE is both the start value and the waiting value. Update ignores it, so a step that
		/// has opened a popup or evolution stays parked until that step's callback writes the next
		/// state.
		/// </summary>
		IDLE = 0,
		EVOLUTION,
		EVOLUTION_HELPER1,
		EVOLUTION_HELPER2,
		PLAYER_LEVEL_UP,
		EVENT_CLEAR,
		ADVENT_GIFT,
		BINGO_CLEAR,
		ELRELIN,
		COMPLETE
	}
	/// <summary>
	/// Starts at the enum default, IDLE, so the single ResultStateUP call at the end of OnStart
	/// lands on EVOLUTION.
	/// </summary>
	private RESULT_STATE m_ResultState;
	/// <summary>
	/// Keeps Update from touching the state machine until OnStart has reached its end. If the
	/// coroutine stops early, the result steps never run.
	/// </summary>
	private bool m_ResultStateOn = false;
	/// <summary>
	/// Set in MakeReulstUserInfo from the level difference against the cached user info, and read
	/// by the PLAYER_LEVEL_UP step.
	/// </summary>
	private bool m_IsUserLevelUp = false;
	
	/* --------------------------------------------------------*/
    // Resultの演出担当
    private ResultSceneEffect resultSceneEffect = null;
	
	// リターンスケジュール
	private Scenes[] m_RedirectScenesByGameType = new Scenes[4] {
		Scenes.MAIN,
		Scenes.MAIN,
		Scenes.EVENT,
		Scenes.MAIN
	};

	/* -------------------------------- TutorialScene ------------------------- */

	// Unconsume Heart 
	[SerializeField] private GameObject m_UnconsumeHeart = null;


	/// <summary>
	/// The label's authored text serves as the format pattern, and beginner_level is filled into
	/// its placeholder.
	/// </summary>
	[SerializeField] private Text m_UnconsumeHeartText = null;

	
	/* --------------------------------------------------------*/
	// Entry Point
	
	private void Awake() {
		// Calling an iterator method only creates the enumerator and runs none of its body.
		// OnStart runs only when this stored m_SceneStart is iterated.
		m_SceneStart = OnStart();
		SetupBeginnerHeart();
	}
	
	/// <summary>
	/// Returns without showing anything when there is no user info or the user is not a beginner.
	/// </summary>
	private void SetupBeginnerHeart() {
		ApiData.UserInfo info = StaticMonoBehaviour<UserDataManager>.instance.Proxy.UserInfoData;
		if ( info == null ) { return; }
		if ( !info.is_beginner ) { return; }

		// The formatted result replaces the pattern, so a second call would format text that has
		// already been filled in.
		m_UnconsumeHeartText.text = string.Format( m_UnconsumeHeartText.text, info.beginner_level  );
		m_UnconsumeHeart.SetActive( true );
	}
	
	/// <summary>
	/// エントリーポイント
	/// </summary>
	/// <returns>The start.</returns>
	private IEnumerator OnStart() {
		
		// ゲーム情報削除
		Helper.DeleteDataFile("gamedata.json"); // ゲーム情報削除
		
		// 敵アイコンを消しておく
		for(int cnt = 0; cnt < m_EnemyImages.Length; ++cnt) {
            // Every enemy slot starts hidden. SetupEnemies turns back on only the slots that have
            // an enemy, so unused slots stay hidden.
            m_EnemyImages[cnt].gameObject.SetActive(false);
		}
		
		// Skip するよ
		StaticMonoBehaviour<ApiDataManager>.instance.UseSkipScenes = true;
		
		AudioManager.PlayEffect(AudioConstants.SE(SE.RESULT_JG), 1, 128);

		// ResultSceneEffectの取得
		resultSceneEffect = ResourceManager.LoadPrefab("Effects/resultSceneEffect").GetComponent<ResultSceneEffect>();
		// 初期化
		resultSceneEffect.Init(transform);
		
    // Hidden here so the player cannot leave or retry while the timed effects and result steps are
    // still running.
    m_BtnRetry.gameObject.SetActive(false);
    m_BtnReturn.gameObject.SetActive(false);
		
		// End of Frame まで待つ
		yield return new WaitForEndOfFrame();
		
		// The normal path reads the pre-refresh proxy first, so the header, characters and gauges
		// start from the values held before the game. The refetch below then supplies the updated
		// ones.
		if (!IsInLocalTest) {
			
			// チュートリアル中
			m_Proxy = GetOldProxy();
			
			// ヘッダー表示
			UIManager.DrawShareMenu(true, false, false);
            
            // 宝箱（イベント報酬）分をヘッダーから差し引く
            ChestDataHeaderMenu(false);
			
			// Setup FrontChara
			SetupFrontChara(true);
			// SetupHelperChara and the gauge setup below still use the proxy from GetOldProxy.
			// Their starting values come from CachedPuzzleChara, and the animations later move
			// them to PuzzleCharacter.
			SetupHelperChara();

			// GAMEDATA.JSONから取得した情報で、ゲージを更新する。
			SetInitDataToFrontAndSupportGauge();
			
			// Keeps requesting until the fetch succeeds. While the packet is busy it polls once a
			// second. If the packet reports isForced, the coroutine ends, nothing below runs and
			// m_ResultStateOn stays false. Any other failure sends a new request.
			HTTPPacket packet = StaticMonoBehaviour<UserDataManager>.instance.FetchUserCharacters(false);
			while(!packet.isSucceeded) {
				while(packet.isBusy) { yield return new WaitForSeconds(1f); }
				yield return new WaitForEndOfFrame();
				
				if(packet.isForced) {
					yield break;
				}
				
				if(!packet.isSucceeded) {
					packet = StaticMonoBehaviour<UserDataManager>.instance.FetchUserCharacters(false);
				}
			}
			// Swaps in the refreshed proxy. Everything from here on, including the gauge
			// animations and the result conditions, reads the post-fetch data.
			m_Proxy = StaticMonoBehaviour<UserDataManager>.instance.Proxy;
		} else { // Local Test
			// Test data replaces both the master records and the proxies, so the rest of OnStart
			// runs without a server.
			UseLocalTestData();
		}
		
		// サポートなしゲージ
		if (m_Proxy.SupportChara == 0) {
			((Component) m_SupportGauge).gameObject.SetActive(false);
		}
		
		// ReadyState
		m_State = SCENE_STATE.READY;
		
		// ターゲットスコア
		m_TargetScore.forceSetValue(m_Proxy.CalculateTargetScore);
		
		// ハイスコア設定
		m_HighScore.forceSetValue(m_Proxy.ResultData.high_score);
		
		// リザルト表示用
		MakeReulstUserInfo();
		
		// 敵アイコン
		SetupEnemies();
		
		// ちょっと待つ
		yield return new WaitForSeconds(ANIMATION_DELAY_TIME);
		
		// JGの演出と一緒にカウントが増えるヨ
		AudioManager.PlayEffect(AudioConstants.SE(SE.RESULT_COUNT), 1, 128);
		
		// データセット
		SetupDataView();
		// Each wait below uses the play time that the effect object reports, so the next stage
		// starts only after the previous one has had its full time.
		yield return new WaitForSeconds(resultSceneEffect.NumberUpdate_PlayTime);
		
		//########################################################################
		// ハイスコア
		bool isHighScore = m_Proxy.ResultData.high_score_renew > 0;
		// Local test always shows the high-score effect. Otherwise it plays only when
		// high_score_renew is above zero.
		if (IsInLocalTest || isHighScore) {
				// HighScore来たよ来たよ来たよ演出
				resultSceneEffect.PlayHighScore();
				
				// ハイスコアボイス再生
				
				GlobalVFXParam param = StaticMonoBehaviour<UserDataManager>.instance.Proxy.FrontVFXParam;
				param.Spot = VOICE_SPOT.HIGH_SCORE;
				AudioManager.PlayVoice(AudioConstants.GlobalVFX(param), 1f);
				
				// Se再生
				AudioManager.PlayEffect(AudioConstants.SE(SE.HIGH_SCORE_UPDATE_JG), 1, 128);
				
				yield return new WaitForSeconds(resultSceneEffect.HighScore_PlayTime);
		}
		//########################################################################
		// use status voice only when no high score
		bool useStatusVoice = !isHighScore;
		// ランクとコメントの演出
		resultSceneEffect.PlayStatusEffect((int)PuzzleDataManager.GameStatus, useStatusVoice);
		
		// The status voice plays only without a high score, so two voices never play back to back.
		yield return new WaitForSeconds(resultSceneEffect.StatusEffect_PlayTime);
		//########################################################################
		// ステータスの星がゲージに入っていく演出
		resultSceneEffect.PlayFlyStarEffect();

		// 少し待ってから
		yield return new WaitForSeconds(resultSceneEffect.flyStar_MoveTime);

		// HeaderMenuにExp加算分を表示する
		UIManager.GetHeaderMenuWithoutCreate().ShowPlayerGetExpEffect(m_ResultUserInfo.exp, true);

		// The header first shows the gained exp (m_ResultUserInfo.exp holds only the difference).
		// It is then refreshed to the latest totals below, and the gain display is cleared after
		// the gauges start.
		yield return new WaitForSeconds(resultSceneEffect.ShowPlayerExpTime);

		// 最新情報で更新する
		if(!IsInLocalTest) {
			UIManager.UpdateHeaderMenu();
		} else {
			UIManager.UpdateHeaderMenu_LocalTest();
		}
        
		// 宝箱分の差し引きを戻す
        ChestDataHeaderMenu(true);
		// The chest reward amounts are no longer subtracted from the header at this point.
		// ChestDataHeaderMenu(true) sets the header's minus values back to zero.
		yield return new WaitForSeconds(resultSceneEffect.HeadNumberUpdate_PlayTime);
		
		// BGM再生
		AudioManager.PlayStream(0, AudioConstants.BGM(BGM.REUSLT));

		// ゲージ演出
		PlayFrontGauge();
		// All three gauge animations start in the same frame, and the delay below gives them time
		// to run.
		PlaySupportGauge();
		PlayHelperGauge();

		UIManager.GetHeaderMenuWithoutCreate().ShowPlayerGetExpEffect(0, false);

		// 全演出が終わるまでなんか待つ
		yield return new WaitForSeconds(ANIMATION_DELAY_TIME);

		// 味方が進化したか、プレイヤーがレベルアップしたか、イベントをクリアしたか、アドベントギフトを獲得したか、ビンゴを獲得したか、その他結果認証処理へ
		ResultStateUP();
		
		// The state is now EVOLUTION, and Update begins evaluating it on the next frame.
		m_ResultStateOn = true;

		if (IsInLocalTest) {
			m_BtnRetry.gameObject.SetActive(true);
                	m_BtnReturn.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// 次のステートへ
	/// </summary>
	private void ResultStateUP() {
		// The enum order is the order of the result steps. From IDLE (0) one step lands on
		// EVOLUTION, and from ELRELIN it lands on COMPLETE, so reordering or inserting members
		// changes the sequence.
		m_ResultState = (RESULT_STATE)(((int)m_ResultState) + 1);
	}
	
	/// <summary>
	/// アップデート処理
	/// </summary>
	private void Update() {
		if(!m_ResultStateOn) return;
		// Each frame handles one state. Example with no evolutions, no level-up and an event
		// clear: the frames go EVOLUTION to HELPER1, then HELPER2, then PLAYER_LEVEL_UP, then
		// EVENT_CLEAR. On the fifth frame the popup opens and the state becomes IDLE. Closing that
		// popup sets ADVENT_GIFT.
		switch(m_ResultState) {
			// All three evolution states call the same OnEvolution, which branches on
			// m_ResultState. This works because ResultStateHandler runs the action before it
			// overwrites the state with IDLE.
			case RESULT_STATE.EVOLUTION: ResultStateHandler(IsFrontCharaEvolved(CharacterType.FRONT), OnEvolution); break;
			case RESULT_STATE.EVOLUTION_HELPER1: ResultStateHandler(IsFrontCharaEvolved(CharacterType.HELPER1), OnEvolution); break;
			case RESULT_STATE.EVOLUTION_HELPER2: ResultStateHandler(IsFrontCharaEvolved(CharacterType.HELPER2), OnEvolution); break;
			case RESULT_STATE.PLAYER_LEVEL_UP: ResultStateHandler(m_IsUserLevelUp, OnPlayerLevelUp); break;
			case RESULT_STATE.EVENT_CLEAR: ResultStateHandler(IsEventClear(), OnEventClear); break;
			case RESULT_STATE.ADVENT_GIFT: ResultStateHandler(IsGetAdventGift(), OnAdventGift); break;
			case RESULT_STATE.BINGO_CLEAR: ResultStateHandler(IsGetBingoClear(), OnBingoClear); break;
			case RESULT_STATE.ELRELIN: ResultStateHandler(IsEnableSendScoreForElreLin(), OnSendScoreForElreLin); break;
			case RESULT_STATE.COMPLETE: OnComplete(); break;
			case RESULT_STATE.IDLE: break;
		}
	}


	/// <summary>
	/// Each branch plays the matching character's evolution voice, hides part of the shared menu
	/// and starts m_Evolution. The completion callback restores the menu and names the next state
	/// directly.
	/// </summary>
	private void OnEvolution() {
		if (m_ResultState == RESULT_STATE.EVOLUTION) {
            //Evolution前の処理
			
			// Play voice
			GlobalVFXParam param = StaticMonoBehaviour<UserDataManager>.instance.Proxy.FrontVFXParam;
			param.Spot = VOICE_SPOT.EVOLUTION;
			AudioManager.PlayVoice(AudioConstants.GlobalVFX(param), 1f);

			// 進化イベントヘッダーメニューのセットアップ
			UIManager.DrawShareMenu(false, true, false);

			m_Evolution.gameObject.SetActive(true);
			// After the front evolution the avatar is rebuilt with SetupFrontChara(false), which
			// hides the old model and spawns the new one.
			m_Evolution.Setup(CharacterType.FRONT, () =>{
                //Evolution後の処理
				// State処理
				m_ResultState = RESULT_STATE.EVOLUTION_HELPER1;
				UIManager.DrawShareMenu(true, true, false);
				SetupFrontChara(false);
			});

		} else if( m_ResultState == RESULT_STATE.EVOLUTION_HELPER1) {
            
			// Play voice
			GlobalVFXParam param = StaticMonoBehaviour<UserDataManager>.instance.Proxy.BottomVFXParam;
			param.Spot = VOICE_SPOT.EVOLUTION;
			AudioManager.PlayVoice(AudioConstants.GlobalVFX(param), 1f);
			
			// 進化イベントヘッダーメニューのセットアップ
			UIManager.DrawShareMenu(false, true, false);

			m_Evolution.gameObject.SetActive(true);
			m_Evolution.Setup(CharacterType.HELPER1, () =>{
                //Evolution後の処理
				// State処理
				m_ResultState = RESULT_STATE.EVOLUTION_HELPER2;
				UIManager.DrawShareMenu(true, true, false);
			});

		} else if( m_ResultState == RESULT_STATE.EVOLUTION_HELPER2) {
			
			// Play voice
			GlobalVFXParam param = StaticMonoBehaviour<UserDataManager>.instance.Proxy.TopVFXParam;
			param.Spot = VOICE_SPOT.EVOLUTION;
			AudioManager.PlayVoice(AudioConstants.GlobalVFX(param), 1f);

			// 進化イベントヘッダーメニューのセットアップ
			UIManager.DrawShareMenu(false, true, false);

			m_Evolution.gameObject.SetActive(true);
			m_Evolution.Setup(CharacterType.HELPER2, () =>{
                //Evolution後の処理
				// State処理
				m_ResultState = RESULT_STATE.PLAYER_LEVEL_UP;
				UIManager.DrawShareMenu(true, true, false);
			});
		}
	}

	/// <summary>
	/// プレイヤーレベルアップイベント
	/// </summary>
	private void OnPlayerLevelUp() {
		
		//######################################################################
		// プレイヤーレベルアップ来たよ来たよ来たよ演出 SEとか
		if (IsInLocalTest) {
			return;
		}
		// The level-up popup reads nothing from this class. When it closes, its callback continues
		// with EVENT_CLEAR.
		AudioManager.PlayEffect(AudioConstants.SE(SE.LEVEL_UP_JG), 1f, 128);
		//######################################################################
		// プレイヤーレベルアップ
		UIManager.ShowPopup("PopupPlayerLevelUp",null, delegate(object dict) {
            //Popup のClose処理の後に来る。次の処理
			m_ResultState = RESULT_STATE.EVENT_CLEAR;
		});
	}
	
	/// <summary>
	/// イベントクリアイベント
	/// </summary>
	private void OnEventClear() {
		
		// The header coin and diamond values are replaced 0.4 seconds after the reward popup
		// opens. The popup's close callback removes those values again with
		// ChestDataHeaderUpdate(true).
		StaticMonoBehaviour<AutoTimer>.instance.AddDelay(0.4f, () => { ChestDataHeaderUpdate(); });
        
		UIManager.ShowPopup("PopupEventReward", null, delegate(object dict) {
			m_ResultState = RESULT_STATE.ADVENT_GIFT;
			ChestDataHeaderUpdate(true);
		});
	}
	
	/// <summary>
	/// 終了処理
	/// </summary>
	private void OnComplete() {
		// Retry appears only after the tutorial, while Return always appears. The state goes back
		// to IDLE, so this runs once.
		if (StaticMonoBehaviour<UserDataManager>.instance.TutorialSystem.IsTutorialDone) {
			m_BtnRetry.gameObject.SetActive(true);
		}
		
		m_BtnReturn.gameObject.SetActive(true);
		
		// GAMEDATA削除
		StaticMonoBehaviour<UserDataManager>.instance.ClearCacheUserInfo();

		// State処理
		m_ResultState = RESULT_STATE.IDLE;
		
		// Skip やめるよ
		StaticMonoBehaviour<ApiDataManager>.instance.UseSkipScenes = false;
	}
	
	/// <summary>
	/// ResultStateの処理
	/// </summary>
	/// <param name="stateCondition">State condition.</param>
	/// <param name="stateAction">State action.</param>
	private void ResultStateHandler(bool stateCondition, System.Action stateAction) {
		// When the condition holds, the action runs and the state parks at IDLE. The action's own
		// callback must set the next state on a later frame, because a callback that ran
		// synchronously here would be overwritten by the IDLE below.
		if (stateCondition) {
			if ( stateAction != null ) { stateAction(); }
			m_ResultState = RESULT_STATE.IDLE;
		}
		else {
			ResultStateUP();
		}		
	}
	
	/// <summary>
	/// 進化したかどうかの判定
	/// </summary>
	/// <returns><c>true</c>, if front chara is evolved was ised, <c>false</c> otherwise.</returns>
	/// <param name="type">Type.</param>
	private bool IsFrontCharaEvolved(CharacterType type) {
		// A character counts as evolved when it gained at least one level this game (lvUp > 0) and
		// its new lv equals the master max level. Example: lvUp 1 and lv 50 with max 50 gives
		// true, while lvUp 0 at max gives false.
		if(type == CharacterType.FRONT) {
			ApiData.Front front = m_Proxy.PuzzleCharacter.front;
			bool isMaxLevel = StaticMonoBehaviour<MasterDataManager>.instance.IsFrontLevelMax(front.id, front.lv);
			bool isLvUp = front.lvUp > 0;
			return (isLvUp && isMaxLevel);
			
		} else if (type == CharacterType.HELPER1) {
			// A missing bottom or top character falls through to false, so its evolution step is
			// skipped.
			if (m_Proxy.PuzzleCharacter.bottom != null) {
				ApiData.Front front = m_Proxy.PuzzleCharacter.bottom;
				bool isMaxLevel = StaticMonoBehaviour<MasterDataManager>.instance.IsFrontLevelMax(front.id, front.lv);
				bool isLvUp = front.lvUp > 0;
				return (isLvUp && isMaxLevel);
			}
		} else if (type == CharacterType.HELPER2) {
			if (m_Proxy.PuzzleCharacter.top != null) {
				ApiData.Front front = m_Proxy.PuzzleCharacter.top;
				bool isMaxLevel = StaticMonoBehaviour<MasterDataManager>.instance.IsFrontLevelMax(front.id, front.lv);
				bool isLvUp = front.lvUp > 0;
				return (isLvUp && isMaxLevel);
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// イベントをクリアしたかどうか
	/// </summary>
	/// <returns><c>true</c>, if clear was eventged, <c>false</c> otherwise.</returns>
	private bool IsEventClear() {
		// The event step runs when any event points were earned, or when the reward flag is set
		// even with zero points.
		if(m_Proxy.ResultData.point > 0) {
			return true;
		} else {
			return m_Proxy.PuzzleEventReward.rewarded;
		}
	}
	
	/// <summary>
	/// アドベントギフトを取得したかどうか
	/// </summary>
	/// <returns><c>true</c>, if advent gift was gotted, <c>false</c> otherwise.</returns>
	private bool IsGetAdventGift() {
		// A missing gift or an obj_kind of zero or below means there was no gift, so the advent
		// step is skipped.
		if(m_Proxy.AdventGift == null) {
			return false;
		} else {
			if(m_Proxy.AdventGift.obj_kind <= 0) {
				return false;
			} else {
				return true;
			}
		}
	}
	
	/// <summary>
	/// アドベントギフトが取れたので、ポップアップ表示
	/// </summary>
	private void OnAdventGift() {
		// The popup receives mode 0 here, and the bingo popup receives mode 1.
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["mode"] = 0;
		
		UIManager.ShowPopup("PopupAdventGift", dict, delegate(object data) {
			m_ResultState = RESULT_STATE.BINGO_CLEAR;
		});
	}
	
	/// <summary>
	/// ビンゴが取得できたかどうか
	/// </summary>
	/// <returns><c>true</c>, if get bingo clear was ised, <c>false</c> otherwise.</returns>
	private bool IsGetBingoClear() {
		// Only games of the EVENT type qualify. The first event entry must also exist and have
		// type 3.
		if(PuzzleDataManager.LastGameType == GameType.EVENT) {
			List<ApiData.EventInfo> eventInfoList = (List<ApiData.EventInfo>)StaticMonoBehaviour<ApiDataManager>.instance.GetApiData(ApiDataEnum.EVENT_INFO);
			if(eventInfoList != null && eventInfoList.Count > 0 && eventInfoList[0].type == 3) {
				return true;
			} else {
				return false;
			}
		} else {
			return false;
		}
	}
	
	/// <summary>
	/// ビンゴ取得ポップアップ表示
	/// </summary>
	private void OnBingoClear() {
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["mode"] = 1;
		
		UIManager.ShowPopup("PopupBingo", dict, delegate(object data) {
			m_ResultState = RESULT_STATE.ELRELIN;
		});
	}
	
	/// <summary>
	/// round1大会にスコアを送信できるかどうか
	/// </summary>
	/// <returns><c>true</c>, if enable send score for elrelin was ised, <c>false</c> otherwise.</returns>
	private bool IsEnableSendScoreForElreLin() {
		Debug.Log("***** isTutorial : " + StaticMonoBehaviour<UserDataManager>.instance.TutorialSystem.IsTutorialDone);
		Debug.Log("***** global data / is proc elrelin : " + StaticMonoBehaviour<MasterDataManager>.instance.GetGlobalData().IsSetElreLin);
		// チュートリアル終わり かつ 
		// round1大会の条件を満たしている
		if(StaticMonoBehaviour<UserDataManager>.instance.TutorialSystem.IsTutorialDone && StaticMonoBehaviour<MasterDataManager>.instance.GetGlobalData().IsSetElreLin) {
			
			// round1大会に参加中かどうか
            Debug.Log("***** RMCManager.getInstance(URL_RMC : https://rmc.round1.jp/proto / APP_ID : YOUR_RMC_APP_ID / version : " + VersionFetch.ApplicationVersion + " / scheme mobpuz : mobpsycho-puzzle://)");
			// This runs only after the tutorial and with the IsSetElreLin flag set. The step is
			// offered only when the init call returns exactly 10.
			int ret = RMCManager.getInstance().rmc_app_init("https://rmc.round1.jp/proto", "YOUR_RMC_APP_ID", VersionFetch.ApplicationVersion, "mobpsycho-puzzle://");
			Debug.Log("***** RMCManager.getInstance() --- ret : " + ret);
			Debug.Log("***** MCManager.rmc_get_message() : " + RMCManager.getInstance().rmc_get_message());
			if(ret == 10) {
				return true;
			} else {
				return false;
			}
		} else {
			return false;
		}
	}
	
	/// <summary>
	/// スコアを送信する？ しない？ 
	/// </summary>
	private void OnSendScoreForElreLin() {
		Dictionary<string, object> dict = new Dictionary<string, object>();
		// The popup gets the current score both inside its message text and as a separate score
		// value.
		dict["message"] = "アプリ大会に参加できます！\n\nスコアを送信しますか？\nスコア：" + m_Score.Value;
		dict["score"] = m_Score.Value;
		
		UIManager.ShowPopup("PopupSendScoreForElreLin", dict, delegate(object data) {
			// However the popup closes (No, OK or the back key), the sequence moves to COMPLETE.
			m_ResultState = RESULT_STATE.COMPLETE;
		});
	}
	
	/// <summary>
	/// フロントキャラの描画
	/// </summary>
	/// <param name="initSet">If set to <c>true</c> init set.</param>
	private void SetupFrontChara(bool initSet) {

		// ローカルテストなら何もしない
		if (IsInLocalTest) {
			return;
		}
		// On first setup (true), the front avatar is loaded and parented under the spawn point.
		// Afterwards (false), the old avatar found by its name is hidden and the evolved one is
		// spawned beside it.
		if (initSet) {
			int cid = m_Proxy.PuzzleCharacter.front.id;
			
			GameObject _front = StaticMonoBehaviour<CommonAvatarLoader>.instance.LoadByUserCharaId(cid, AVATAR_SIZE.LARGE);
			
			_front.name = "playerFrontChara";
			// Every loaded avatar is tracked here so OnDestroy can remove it.
			m_Avatars.Add(_front);
			
			// キャラクターをスポンする
			UIUtil.AddChildToFirst(m_FrontCharacterSpawn, _front);
		} else {
			// キャラクターをスポンする
            Helper.FindChild(m_FrontCharacterSpawn, "playerFrontChara").gameObject.SetActive(false);

			// Depends on the name given at setup. Renaming "playerFrontChara" would stop this
			// lookup from finding the old avatar.
			int cid = m_Proxy.PuzzleCharacter.front.id;
			GameObject _front = StaticMonoBehaviour<CommonAvatarLoader>.instance.LoadByUserCharaId(cid, AVATAR_SIZE.LARGE);
			
			_front.name = "playerFrontChara_Evolved";
			m_Avatars.Add(_front);
			
			// キャラクターをスポンする
			UIUtil.AddChildToFirst(m_FrontCharacterSpawn, _front);
		}
	}
	
	/// <summary>
	/// 左下、右上のHelperのセットアップ
	/// </summary>
	private void SetupHelperChara() {
		// Each helper slot is shown only when its character exists and has an id above 0.
		// Otherwise its gauge object is hidden.
		if (m_Proxy.PuzzleCharacter.bottom != null) {
			int nID = m_Proxy.PuzzleCharacter.bottom.id;
			if(nID > 0) {
				// 表示
				m_objHelper1.SetActive(true);
			
				ApiData.UserCharacter uc = StaticMonoBehaviour<UserDataManager>.instance.GetUserCharacterByMasterId(nID);
				// The thumbnail uses the evolved art when the user's copy has evolution > 0. The
				// gauge is then drawn from CachedPuzzleChara, the pre-game values that
				// PlayHelperGauge animates from.
				StaticMonoBehaviour<ResourceManager>.instance.SetupFrontThumbnailById(nID, (uc.evolution>0), m_objHelper1.transform.FindChild("Mask/PartyChara").GetComponent<Image>());
        
				// get exp assigned to Helper only.
				ApiData.Front front = m_Proxy.CachedPuzzleChara.bottom;

				// max levelならそのまま描画する
				if (GetMaxLevel(front.id) == front.chara_lv) {
					// A helper already at max level gets a full gauge. Otherwise the gauge shows
					// its cached level and exp without the gained-exp label.
					m_BottomGauge.SetfillAmount(front.chara_lv, 1f);

				} else {
					// ゲージを描く
					((EffectExpGageManager)m_BottomGauge).SetDataWithoutGetExpLable(TypeExp.FRONT, front.chara_lv, front.chara_exp);
				}
			} else {
				// 無ければ表示しない
				m_objHelper1.SetActive(false);
			}
		} else {
			// 無ければ表示しない
			m_objHelper1.SetActive(false);
		}
			
		if (m_Proxy.PuzzleCharacter.top != null) {
			int nID = m_Proxy.PuzzleCharacter.top.id;
			if(nID > 0) {
				// 表示
				m_objHelper2.SetActive(true);
			
				ApiData.UserCharacter uc = StaticMonoBehaviour<UserDataManager>.instance.GetUserCharacterByMasterId(nID);
				StaticMonoBehaviour<ResourceManager>.instance.SetupFrontThumbnailById(nID, (uc.evolution>0), m_objHelper2.transform.FindChild("Mask/PartyChara").GetComponent<Image>());

				// get exp assigned to Helper only.
				ApiData.Front front = m_Proxy.CachedPuzzleChara.top;

				// max levelならそのまま描画する
				if (GetMaxLevel(front.id) == front.chara_lv) {
					m_TopGauge.SetfillAmount(front.chara_lv, 1f);

				} else {
					// ゲージを描く
					((EffectExpGageManager)m_TopGauge).SetDataWithoutGetExpLable(TypeExp.FRONT, front.chara_lv, front.chara_exp);
				}
			} else {
				// 無ければ表示しない
				m_objHelper2.SetActive(false);
			}
		} else {
			// 無ければ表示しない
			m_objHelper2.SetActive(false);
		}
	}

	/// <summary>
	/// Gammedata.JSONから取得した情報で、ゲージを更新する。
	/// </summary>
	private void SetInitDataToFrontAndSupportGauge() {
		// Draws the pre-game front and support gauges from the cached data. These are the starting
		// points for PlayFrontGauge and PlaySupportGauge.
		ApiData.Front front = m_Proxy.CachedPuzzleChara.front;

		// max levelならそのまま描画する
		if (GetMaxLevel(front.id) == front.chara_lv) {
			m_FrontGauge.SetfillAmount(front.chara_lv, 1f);

		} else {
			// ゲージを描く
			((EffectExpGageManager)m_FrontGauge).SetDataWithoutGetExpLable(TypeExp.FRONT, front.chara_lv, front.chara_exp);
		}

		// With no support character the support gauge is left alone. OnStart has already hidden
		// it.
		if (m_Proxy.SupportChara == 0) { return; }
		ApiData.Support support = m_Proxy.CachedPuzzleChara.support;

		// max levelならそのまま描画する
		if (GetMaxLevel(support.id) == support.chara_lv) {
			m_SupportGauge.SetfillAmount(support.chara_lv, 1f);

		} else {
			// ゲージを描く
			((EffectExpGageManager)m_SupportGauge).SetDataWithoutGetExpLable(TypeExp.SUPPORT, support.chara_lv, support.chara_exp);
		}
	}
	
	/// <summary>
	/// Front Character のゲージにアニメを通してExpを足す
	/// </summary>
	private void PlayFrontGauge() {
		// There are three cases. When the new exp is above the cached exp, the gauge animates from
		// the cached level and exp to the new ones. When the level is at max, the gauge is full.
		// Otherwise it is set statically. Example: cache lv 5 and exp 120 with new lv 6 and exp
		// 180 gives an animation from 5 to 6, with a false max flag unless 6 is the max.
		ApiData.Front front = m_Proxy.PuzzleCharacter.front;
		ApiData.Front cache = m_Proxy.CachedPuzzleChara.front;
		
		// Sets the gauge's frame count for the animation before SetData is called.
		m_FrontGauge.m_FrameAnime = GAUGE_ANIMATION_FRAME;

		// EXPゲージが足りない。
		if (cache.chara_exp < front.exp ) {
			m_FrontGauge.SetData(TypeExp.FRONT, cache.chara_lv, front.lv,
			                     cache.chara_exp, front.exp, (GetMaxLevel(front.id) == front.lv));

		// EXPが足りているが最大Lv
		} else if (GetMaxLevel(front.id) == front.lv ) {
			m_FrontGauge.SetfillAmount(front.lv, 1f);

		} else {
			// ゲージ描画する
			m_FrontGauge.SetData(TypeExp.FRONT, front.lv, front.exp);
		}
	}
	
	/// <summary>
	/// Support Character のゲージにアニメを通してExpを足す
	/// </summary>
	private void PlaySupportGauge() {
		// サポートなし
		if (m_Proxy.SupportChara == 0) { return; }
		
		// Follows the same three cases as the front gauge, using the support data.
		ApiData.Support support = m_Proxy.PuzzleCharacter.support;
		ApiData.Support cache = m_Proxy.CachedPuzzleChara.support;
		
		m_SupportGauge.m_FrameAnime = GAUGE_ANIMATION_FRAME;

		// EXPゲージが足りない。
		if (cache.chara_exp < support.exp ) {
			m_SupportGauge.SetData(TypeExp.SUPPORT, cache.chara_lv, support.lv,
			                     cache.chara_exp, support.exp, (GetMaxLevel(support.id) == support.lv));
			
			// EXPが足りているが最大Lv
		} else if (GetMaxLevel(support.id) == support.lv ) {
			m_SupportGauge.SetfillAmount(support.lv, 1f);
			
		} else {
			// ゲージ描画する
			m_SupportGauge.SetData(TypeExp.SUPPORT, support.lv, support.exp);
		}
	}

	/// <summary>
	/// helperのゲージにアニメを通してExpを足す
	/// </summary>
	private void PlayHelperGauge() {
		// Bottom
		if (m_Proxy.PuzzleCharacter.bottom != null) {
			// Each helper is animated only if it exists in PuzzleCharacter. Its cached entry is
			// read without a null check.
			ApiData.Front front = m_Proxy.PuzzleCharacter.bottom;
			ApiData.Front cache = m_Proxy.CachedPuzzleChara.bottom;

			m_BottomGauge.m_FrameAnime = GAUGE_ANIMATION_FRAME;

			// EXPゲージが足りない。
			if (cache.chara_exp < front.exp ) {
				m_BottomGauge.SetData(TypeExp.FRONT, cache.chara_lv, front.lv,
				                    cache.chara_exp, front.exp, (GetMaxLevel(front.id) == front.lv));
				
				// EXPが足りているが最大Lv
			} else if (GetMaxLevel(front.id) == front.lv) {
				m_BottomGauge.SetfillAmount(front.lv, 1f);
				
			} else {
				// ゲージ描画する
				m_BottomGauge.SetData(TypeExp.FRONT, front.lv, front.exp);
			}
		}

		// Top
		if (m_Proxy.PuzzleCharacter.top != null) {
			ApiData.Front front = m_Proxy.PuzzleCharacter.top;
			ApiData.Front cache = m_Proxy.CachedPuzzleChara.top;
			
			m_TopGauge.m_FrameAnime = GAUGE_ANIMATION_FRAME;
			
			// EXPゲージが足りない。
			if (cache.chara_exp < front.exp ) {
				m_TopGauge.SetData(TypeExp.FRONT, cache.chara_lv, front.lv,
				                      cache.chara_exp, front.exp, (GetMaxLevel(front.id) == front.lv));
				
				// EXPが足りているが最大Lv
			} else if (GetMaxLevel(front.id) == front.lv) {
				m_TopGauge.SetfillAmount(front.lv, 1f);
				
			} else {
				// ゲージ描画する
				m_TopGauge.SetData(TypeExp.FRONT, front.lv, front.exp);
			}
		}

	}
	
	
	/// <summary>
	/// Enemyをセットアップする
	/// </summary>
	private void SetupEnemies() {
		
		// ローカルテストじゃないなら
		if(!IsInLocalTest) {
			
			// Only as many slots as there are enemies are filled. Example: 5 slots, 3 enemies and
			// 2 kills gives grey icons with coin values in slots 0 and 1, a normal icon showing 0
			// in slot 2, and hidden slots 3 and 4.
			List<ApiData.EnemyData> enemies = m_Proxy.Enemies;
			
			// エネミー
			int enemyNum = enemies.Count;
			// Kills are matched to enemies by list position, so the first TotalKills enemies count
			// as defeated.
			int killedEnemyNum = PuzzleDataManager.TotalKills;
			
			for(int i = 0; i < m_EnemyImages.Length; ++i) {
				if(i < enemyNum) {
					
					int cid = enemies[i].chara_id;
					bool isEvolved = (enemies[i].evolution > 0);
					
					// 表示
					StaticMonoBehaviour<ResourceManager>.instance.SetupThumbnailByIdAndSetActive(cid, isEvolved, m_EnemyImages[i]);
					m_EnemyImages[i].gameObject.SetActive(true);

					// 撃破数分はグレースケール表示
					if(i < killedEnemyNum) {
						// Defeated enemies get the grayscale material.
						m_EnemyImages[i].material = StaticMonoBehaviour<ResourceManager>.instance.LoadMaterial("Grayscale");
						SetEnemyCoin(m_EnemyImages[i].transform, enemies[i], true);
					} else {
                        SetEnemyCoin(m_EnemyImages[i].transform, enemies[i], false);
					}
				} else {
					m_EnemyImages[i].gameObject.SetActive(false);
				}
			}
		}
	}
	
	/// <summary>
	/// リザルトビューのほうのセットアップ
	/// </summary>
	private void SetupDataView() {
		// 表示
		m_Score.Value = m_Proxy.ResultData.score;
		// The exp shown comes from m_ResultUserInfo, so it is the amount gained this game and not
		// the total.
		m_Coin.Value = m_Proxy.ResultData.coin;
		m_LevelBonusRate.Value = m_Proxy.ResultData.bonus_score_rate;
		m_LevelBonus.Value = m_Proxy.ResultData.bonus_score;
		m_Exp.Value = m_ResultUserInfo.exp;
	}
	
	/// <summary>
	/// クライアント側でみせるユーザー情報
	/// </summary>
	private void MakeReulstUserInfo() {
		// Builds display values by cloning the current user info and subtracting the cached
		// pre-game totals. Example: before coin 1000, exp 500, level 7 and after 1250, 620, 8
		// gives coin 250, exp 120 and a level-up. The level field itself keeps its absolute value.
		ApiData.UserInfo beforeinfo = StaticMonoBehaviour<UserDataManager>.instance.CachedUserInfo;
		m_ResultUserInfo = m_Proxy.UserInfoData.Clone<ApiData.UserInfo>();
		
		m_ResultUserInfo.coin -= beforeinfo.coin;
		m_ResultUserInfo.exp  -= beforeinfo.exp;
		m_IsUserLevelUp = (m_ResultUserInfo.level - beforeinfo.level) > 0;
	}
	
	/// <summary>
	/// 終了ボタンを押したとき
	/// </summary>
	public void OnOK() {
		
		// LastGameType is used as an index into m_RedirectScenesByGameType. Index 2 goes to EVENT,
		// and indexes 0, 1 and 3 go to MAIN. A value outside 0 to 3 throws
		// IndexOutOfRangeException.
		int type = (int)PuzzleDataManager.LastGameType;
		SceneDirector.instance.NextScene(m_RedirectScenesByGameType[type], null);
	}
	
	/// <summary>
	/// リトライボタン
	/// </summary>
	public void OnRetry() {
		// Retry starts a new puzzle only when enough hearts are available. Otherwise the player is
		// asked whether to open the heart exchange.
		if(UIManager.CheckHaveUsableHeart(PuzzleDataManager.NumHeart)) {
			// Advent games restart with their stored difficulty and retry game id. Every other
			// type starts with zeros for both.
			if(PuzzleDataManager.LastGameType != GameType.ADVENT) {
				PuzzleDataManager.PuzzleStart((int)PuzzleDataManager.LastGameType, 0, 0);
			} else {
				PuzzleDataManager.PuzzleStart((int)PuzzleDataManager.LastGameType, PuzzleDataManager.Difficulty, PuzzleDataManager.RetryUniqueGameId);
			}
		} else {
			Dictionary<string, object> dict = new Dictionary<string,object>();
			dict["title"] = "ハート不足";
			dict["message"] = "ハートが足りません\nハートの回復を行いますか？";
			dict["type"] = 1;
			
			UIManager.ShowPopup("PopupCommon", dict, delegate(object data) {
				// The exchange popup opens only when the result dictionary holds a true "confirm"
				// value. A null result or a missing key does nothing.
				if(data != null && ((Dictionary<string, object>)data).ContainsKey("confirm") && (bool)((Dictionary<string, object>)data)["confirm"]) {
					UIManager.ShowPopup("PopupHeartsExchange", new Dictionary<string, object>(), null);
				}
			});
		}
	}
	
	/// <summary>
	/// The coin icon depends on the enemy master type. A type below 100 shows the normal icon. Any
	/// other type shows the event icon, whose sprite is "pointIcon" plus the first event's
	/// icon_type, for example "pointIcon2".
	/// </summary>
	private void SetEnemyCoin(Transform enemyIcon, ApiData.EnemyData ed, bool isKill) {
		
		MasterData.EnemyMaster em = StaticMonoBehaviour<MasterDataManager>.instance.GetEnemyById(ed.id);

		//通常コインか？
		if(em.type < 100) {
			Helper.FindChild(enemyIcon, "Icon").SetActive(true);
			Helper.FindChild(enemyIcon, "EventIcon").SetActive(false);
		} else {
			Helper.FindChild(enemyIcon, "Icon").SetActive(false);
			
				List<ApiData.EventInfo> ev = (List<ApiData.EventInfo>)StaticMonoBehaviour<ApiDataManager>.instance.GetApiData(ApiDataEnum.EVENT_INFO);
				if(ev != null && ev.Count > 0 && ev[0].icon_type > 0) {
					StaticMonoBehaviour<ResourceManager>.instance.SetupPuzzleBg("pointIcon" + ev[0].icon_type, enemyIcon.FindChild("CoinEnemy/EventIcon").GetComponent<Image>());
				}
			Helper.FindChild(enemyIcon, "EventIcon").SetActive(true);
		}
		
		if(isKill) {
			// Defeated enemies show the master coin value, and the rest show "0".
			Helper.FindChild<Text>(enemyIcon, "label").text = "" + em.coin;
		} else {
			Helper.FindChild<Text>(enemyIcon, "label").text = "0";
		}
	}
	
	/// <summary>
	/// 該当charaidのmax_levelを取ってくる
	/// </summary>
	/// <returns>The max level.</returns>
	/// <param name="id">Identifier.</param>
	private int GetMaxLevel(int id) {
		
		// With no master record the maximum is 99. A level of 99 then counts as max in every gauge
		// check.
		MasterData.CharacterMaster _cm= StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById(id);
		
		if(_cm == null) {
			return 99;
		}
		
		return _cm.max_level;
	}
	
    /// <summary>
    /// Does nothing when the event reward has no coin and no diamonds. Otherwise false makes the
    /// header subtract the reward amounts, so it shows pre-reward totals, and true sets both
    /// subtractions back to zero.
    /// </summary>
    private void ChestDataHeaderMenu(bool isRestoreData = false)
    {
        if(m_Proxy.PuzzleEventReward.coin == 0 && m_Proxy.PuzzleEventReward.diamond == 0) {  return; }

		HeaderMenu header = UIManager.GetHeaderMenuWithoutCreate();
		if(!isRestoreData) {
			header.MinusCoin = m_Proxy.PuzzleEventReward.coin;
			header.MinusDiamond = m_Proxy.PuzzleEventReward.diamond;
		} else {
		header.MinusCoin = 0;
		header.MinusDiamond = 0;
		}
    }
    
	/// <summary>
	/// Chest Report of Get Item
	/// </summary>
	private void ChestDataHeaderUpdate(bool isRestore = false)
	{
		// Stores status copies holding pre-reward totals. Example: coin 1500 with a 300 coin
		// reward stores 1200, and diamonds use paid plus free minus the reward. After 0.2 seconds
		// the header and both statuses refresh. Restore mode removes the copies.
		if(!isRestore) {
			// Coinの変更が有れば
			if(m_Proxy.PuzzleEventReward.coin > 0) {
				StaticMonoBehaviour<StatusHandler>.instance.CloneStatus(StatusHandler.STATUS.Coin,
				                                      m_Proxy.UserInfoData.coin - m_Proxy.PuzzleEventReward.coin);
			}

			// Diamondの変更があれば
			if(m_Proxy.PuzzleEventReward.diamond > 0) {
				StaticMonoBehaviour<StatusHandler>.instance.CloneStatus(StatusHandler.STATUS.Diamond,
				                                      m_Proxy.UserInfoData.diamond + m_Proxy.UserInfoData.free_diamond - m_Proxy.PuzzleEventReward.diamond);
			}
			StaticMonoBehaviour<AutoTimer>.instance.AddDelay(0.2f, () => {
				UIManager.GetHeaderMenuWithoutCreate().UpdateCoinAndDiamond();
				StaticMonoBehaviour<StatusHandler>.instance.UpdateStatus(StatusHandler.STATUS.Coin);
				StaticMonoBehaviour<StatusHandler>.instance.UpdateStatus(StatusHandler.STATUS.Diamond);
			});
		} else {
			StaticMonoBehaviour<StatusHandler>.instance.RemoveStatus(StatusHandler.STATUS.Coin);
			StaticMonoBehaviour<StatusHandler>.instance.RemoveStatus(StatusHandler.STATUS.Diamond);
		}
	}
	
	/// <summary>
	/// チュートリアル中ならプロキシを加工する
	/// </summary>
	private UserDataProxy GetOldProxy() {
		
		// During the tutorial, the cached front exp and lv on the proxy returned by Proxy are set
		// to 0 and 1. That proxy is then returned.
		if(!StaticMonoBehaviour<UserDataManager>.instance.TutorialSystem.IsTutorialDone) {
			UserDataProxy proxy = StaticMonoBehaviour<UserDataManager>.instance.Proxy;
			proxy.CachedPuzzleChara.front.exp = 0;
			proxy.CachedPuzzleChara.front.lv = 1;
			return proxy;
		}
        
		return StaticMonoBehaviour<UserDataManager>.instance.Proxy;
	}

	/// <summary>
	/// LocalTest用のデータの格納
	/// </summary>
	private void UseLocalTestData() {
		UserDataProxy _cached, _proxy;
		Dictionary<MasterType ,object> _master;

		// The test helper provides a cached proxy, a result proxy and master records.
		TestHelper.GetUserDataProxy_ResultScene(out _cached, out _proxy, out _master );

		StaticMonoBehaviour<MasterDataManager>.instance.MasterRecords = _master;
		// Order matters here. The cached proxy is installed and its user info cached first, so
		// MakeReulstUserInfo later subtracts the test's pre-game values. The result proxy then
		// replaces it.
		StaticMonoBehaviour<UserDataManager>.instance.SetProxy( _cached );
		// GameDataManagerのものではプロキシが変わるので
		StaticMonoBehaviour<UserDataManager>.instance.UpdateUserData( UserDataType.INFO, StaticMonoBehaviour<UserDataManager>.instance.Proxy.UserInfoData );
		StaticMonoBehaviour<UserDataManager>.instance.CacheUserInfo();

		UIManager.DrawShareMenu(true, true, false);
		UIManager.UpdateHeaderMenu_LocalTest();

		// ユーザーデータの更新
		m_Proxy = _proxy;
		
		// プロキシーのキャッシュ
		StaticMonoBehaviour<UserDataManager>.instance.SetProxy(m_Proxy);

		// A fixed GOOD status gives PlayStatusEffect a value to show in tests.
		PuzzleDataManager.GameStatus = GAME_STATUS.GOOD;
	}

	/// <summary>
	/// Destroys every avatar this screen spawned, passing true so DestroyImmediate is also allowed
	/// to remove assets. Entries that Unity already destroyed compare equal to null and are
	/// skipped.
	/// </summary>
	private void OnDestroy() {
		foreach(GameObject avatar in m_Avatars) {
			if(avatar != null) {
				DestroyImmediate(avatar, true);
			}
		}
		m_Avatars.Clear();
		m_Avatars = null;
	}
	
}
