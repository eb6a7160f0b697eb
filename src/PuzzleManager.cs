/*
 * Runs one puzzle session from opening to result. Awake copies timing values into static
 * properties, caches the sibling process components and stores the OnStart coroutine in
 * m_SceneStart. OnStart plays the opening with input locked, then enables spawning, input, fever
 * and the timer. Update polls advent success and time-up each frame. When play ends it sets
 * m_IsGameOver and either shows the continue popup or runs EndingSequence or AdventEnding, which
 * lead through Judge to PuzzleResult. OnResultDone retries the finish request until it completes
 * or is forced to stop, then moves to the result scene.
 */
using MasterData;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// パズルシーンのコンテンツ全般を司るマネージャークラス.
/// </summary>
public class PuzzleManager : SceneBase
{
	#region Constant
	/// <summary>
	/// Doubled, this gives the 2-second wait between bomb explosion rounds in EndingSequence.
	/// </summary>
	private const float TIME_END_DELAY = 1.0f;
	/// <summary>
	/// These counts are compared with the number of enemies left standing in GetResultByKills; any
	/// other count keeps the BAD cut-in.
	/// </summary>
	private const int NO_ENEMY = 0;
	private const int ONE_ENEMY = 1;
	private const int TWO_ENEMY = 2;
	#endregion

	#region exposed properties
	/// <summary>
	/// The component getters below return references cached in Awake, so they are null before Awake
	/// runs and null for any component missing from this GameObject.
	/// </summary>
	public PieceSpawner Spawner
	{
		get { return m_Spawner; }
	}

	public PieceProcess Processor
	{
		get { return m_Processor; }
	}

	public ScoreProcess ScoreProcessor
	{
		get { return m_Score; }
	}

	public FeverProcess FeverProcessor
	{
		get { return m_Fever; }
	}

	public ComboProcess ComboProcessor
	{
		get { return m_Combo; }
	}

	public TimeProcess TimeProcessor
	{
		get { return m_Time; }
	}

	public CutinProcess CutinProcessor
	{
		get { return m_Cutin; }
	}

	public ItemProcess ItemProcessor
	{
		get { return m_Item; }
	}

	public GrayscaleControl GrayscaleController
	{
		get { return m_grayCtrl; }
	}

	public SkillProcess SkillProcessor
	{
		get { return m_SkillProcess; }
	}

	public MatchProcess MatchProcessor
	{
		get { return m_Match; }
	}

	public CoinProcess CoinProcessor
	{
		get { return m_CoinProcess; }
	}

	public PieceEffectManager EffectManager
	{
		get { return m_effectManger; }
	}
	public LineDrawer LineProcessor
	{
		get { return m_lineDrawer; }
	}

	public PuzzleDataManager DataManager
	{
		get { return m_DataManager; }
	}

	public PuzzleAdventProcess AdventProcessor
	{
		get { return m_AdventProcess; }
	}
	/// <summary>
	/// This class never reads or writes this flag; it is only exposed.
	/// </summary>
	public bool IsFever { get; set; }

	/// <summary>
	/// Set only in Awake from InspectorValues. Being static, they can be read without a manager
	/// reference and keep their last values after this object is destroyed.
	/// </summary>
	public static float DROP_TIME { get; private set; }
	public static float MOVE_TIME { get; private set; }
	public static float FADE_TIME { get; private set; }
	public static float CHECK_OFFSET { get; private set; }
	public static float DELAY_TIME { get; private set; }
	public static float MOVE_DIST { get; private set; }
	public static float DROP_SPEED { get; private set; }

	public static float CheckAutoShuffle_Time { get; private set; }
	#endregion
	private PieceSpawner m_Spawner;
	private PieceProcess m_Processor;
	private ScoreProcess m_Score;
	private FeverProcess m_Fever;
	private ComboProcess m_Combo;
	private TimeProcess m_Time;
	private CutinProcess m_Cutin;
	private ItemProcess m_Item;
	private GrayscaleControl m_grayCtrl;
	private SkillProcess m_SkillProcess;
	private MatchProcess m_Match;
	private CoinProcess m_CoinProcess;
	/// <summary>
	/// Not exposed; only OnStart drives it, calling Setup at the start of the opening and Hide once
	/// the timer starts.
	/// </summary>
	private OpeningProcess m_OpeningProcess;

	private PuzzleDataManager m_DataManager;
	private PuzzleAdventProcess m_AdventProcess;

	/// <summary>
	/// Serialized fields are assigned in the inspector rather than fetched in Awake.
	/// </summary>
	[SerializeField]
	private PieceEffectManager m_effectManger;

	[SerializeField]
	private LineDrawer m_lineDrawer;

	private CameraShake m_ShakeHandler;
	public PieceInput InputManager;
	public AvatarManager AvatarObjManager;

	public GameObject PercentUpObject;
	public UnityEngine.UI.Text PercentLabel;
	public GameObject CoinPercentUpObject;
	public UnityEngine.UI.Text CoinPercentLabel;

	// 特殊演出
	public Emphasize Emphasizer;
	public RectTransform ComicEffect;
	public GameObject lastBonus;
	public GameObject levelBonus;

	// パズルシーンが終了したのかどうか.
	private bool m_IsGameOver = false;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null before the scene starts and after it
	/// unloads.
	/// </summary>
	public static PuzzleManager instance
	{
		get { return m_Instance; }
	}
	private static PuzzleManager m_Instance = null;

	[SerializeField]
	public UnityEngine.UI.Image m_Bg;

	[SerializeField]
	public UnityEngine.UI.Image m_Bg_red;

	[SerializeField]
	public GameObject m_PauseBlackSheet;

	[SerializeField]
	public GameObject m_AdventSpawnPoint;

	/// <summary>
	/// Seconds the battle comic effect stays up before ShowBattleResultComicEffect destroys it.
	/// </summary>
	public float ResultComicEffectTime = 3f;

	/// <summary>
	/// Shown for one second in OnStart when intimidation data exists; m_Jyubaku is shown instead
	/// when its time_loss is set.
	/// </summary>
	[SerializeField]
	private GameObject m_Iatsu;

	[SerializeField]
	private GameObject m_Jyubaku;

	/// <summary>
	/// Hidden through Mist(false) in EndingSequence and destroyed in OnDestroy.
	/// </summary>
	[SerializeField]
	private GameObject m_Mist;

	// ゲームタイプ毎のシーン遷移先.
	private Scenes[] m_RedirectScenesByGameType = new Scenes[4]
	{
		Scenes.MAIN,
		Scenes.MAIN,
		Scenes.EVENT,
		Scenes.MAIN
	};

	private void Awake()
	{
		DROP_TIME = InspectorValues.Instance.Piece_DROP_TIME;
		MOVE_TIME = InspectorValues.Instance.Piece_MOVE_TIME;
		FADE_TIME = InspectorValues.Instance.Piece_FADE_TIME;
		CHECK_OFFSET = InspectorValues.Instance.Piece_CHECK_OFFSET;
		DELAY_TIME = InspectorValues.Instance.Piece_DELAY_TIME;
		MOVE_DIST = InspectorValues.Instance.Piece_MOVE_DIST;
		DROP_SPEED = InspectorValues.Instance.Piece_DROP_SPEED;
		CheckAutoShuffle_Time = InspectorValues.Instance.CheckAutoShuffle_Time;

		// Keeps the game running while unfocused. It is set back to false just before leaving the
		// scene in OnResultDone and ReturnMain.
		Application.runInBackground = true;

		// インスタンスの生成.
		m_Instance = this;
		m_Spawner = GetComponent<PieceSpawner>();
		m_Processor = GetComponent<PieceProcess>();
		m_Score = GetComponent<ScoreProcess>();
		m_Fever = GetComponent<FeverProcess>();
		m_Combo = GetComponent<ComboProcess>();
		m_Time = GetComponent<TimeProcess>();
		m_Cutin = GetComponent<CutinProcess>();
		m_Item = GetComponent<ItemProcess>();
		m_grayCtrl = GetComponent<GrayscaleControl>();
		m_OpeningProcess = GetComponent<OpeningProcess>();
		m_SkillProcess = GetComponent<SkillProcess>();
		m_ShakeHandler = GetComponent<CameraShake>();
		m_CoinProcess = GetComponent<CoinProcess>();
		m_Match = GetComponent<MatchProcess>();

		m_DataManager = new PuzzleDataManager();
		m_AdventProcess = new PuzzleAdventProcess();

		// The coroutine is only created here, not started.
		m_SceneStart = OnStart();
	}

	/// <summary>
	/// Timeline: one frame, opening, 0.5 s, READY state, 2.7 s, respawn on, optional 1 s
	/// intimidation effect, input unlock, then 1 s before the timer starts. The timer therefore
	/// starts 4.2 s after the first frame, or 5.2 s with intimidation.
	/// </summary>
	private IEnumerator OnStart()
	{
		InputManager.Lock();
		yield return new WaitForEndOfFrame();

		StaticMonoBehaviour<ApiDataManager>.instance.UseSkipScenes = true;

		// パズル冒頭開始演出.
		var enemyCount = StaticMonoBehaviour<UserDataManager>.instance.Proxy.Enemies.Count;
		AudioManager.PlayEffect(AudioConstants.SE(SE.READY_GO_JG));
		// The style is the enemy count minus one, so one enemy gives style value 0 and two give 1.
		m_OpeningProcess.Setup((OpeningProcess.STYLE)(enemyCount - 1));
		// Non-null AdventData marks an advent run; AdventSetup also hides the score UI.
		if (PuzzleDataManager.AdventData != null)
		{
			AdventSetup();
		}
		SetupBackground();

		AvatarObjManager = AvatarManager.instance;
		AvatarObjManager.LoadAvatars();
		SkillProcessor.SetupPassive();
		yield return new WaitForSeconds(0.5f);

		// Puzzle Gen Begin.
		m_State = SceneBase.SCENE_STATE.READY;

		// The READY state set just above is held for 2.7 seconds before pieces respawn and the
		// processor starts.
		yield return new WaitForSeconds(2.7f);

		Spawner.IsRespawn = true;
		Processor.IsStarted = true;

		if (PuzzleDataManager.IntimidationData != null)
		{
			GameObject effectObj = m_Iatsu;

			if (PuzzleDataManager.IntimidationData.time_loss != null)
			{
				effectObj = m_Jyubaku;
			}

			effectObj.SetActive(true);
			yield return new WaitForSeconds(1.0f);
			effectObj.SetActive(false);
		}

		// Input stays locked until the intimidation effect has finished.
		InputManager.UnLock();

		var param = StaticMonoBehaviour<UserDataManager>.instance.Proxy.FrontVFXParam;
		param.Spot = VOICE_SPOT.PUZZLE_START;
		AudioManager.PlayVoice(AudioConstants.GlobalVFX(param));

		AudioManager.PlayStream(0, AudioConstants.BGM(BGM.PUZZLE));

		FeverProcessor.Setup();

		PieceUtils.HideHint();
		InputManager.ResetLastInputTime();

		yield return new WaitForSeconds(1.0f);

		// タイマー始動.
		TimeProcessor.TimerStart();
		m_OpeningProcess.Hide();

		// Created only here, after the timer starts. Update and OnShuffleByPlayer skip shuffle
		// work while it is still null.
		PieceUtils.ShuffleCtrl = new ShuffleControl();

		// パーティキャラボイスを再生
		if (StaticMonoBehaviour<UserDataManager>.instance.Proxy.PuzzleCharacter.bottom != null)
		{
			PartyCharacterVoice(StaticMonoBehaviour<UserDataManager>.instance.Proxy.PuzzleCharacter.bottom.id);
			yield return new WaitForSeconds(1.0f);
		}
		if (StaticMonoBehaviour<UserDataManager>.instance.Proxy.PuzzleCharacter.top != null)
		{
			PartyCharacterVoice(StaticMonoBehaviour<UserDataManager>.instance.Proxy.PuzzleCharacter.top.id);
		}
	}

	/// <summary>
	/// Image names are "BG" plus bg_ver, with "_red" added for the red variant; bg_ver 3 gives
	/// "BG3" and "BG3_red". When no matching data exists, the scene's existing sprites stay.
	/// </summary>
	private void SetupBackground()
	{
		if (PuzzleDataManager.LastGameType == GameType.EVENT)
		{
			var enventData = StaticMonoBehaviour<ApiDataManager>.instance.GetApiData(ApiDataEnum.EVENT_INFO) as List<ApiData.EventInfo>;
			if (enventData != null && enventData.Count > 0)
			{
				StaticMonoBehaviour<ResourceManager>.instance.SetupPuzzleBg("BG" + enventData[0].bg_ver, m_Bg);
				StaticMonoBehaviour<ResourceManager>.instance.SetupPuzzleBg("BG" + enventData[0].bg_ver + "_red", m_Bg_red);
			}
		}
		else if (PuzzleDataManager.LastGameType == GameType.ADVENT)
		{
			if (StaticMonoBehaviour<UserDataManager>.instance.Proxy.AdventInfoList != null && StaticMonoBehaviour<UserDataManager>.instance.Proxy.AdventInfoList.Count > 0)
			{
				// Find returns null when no entry has the current advent enemy id, which skips the
				// background change.
				var adventData = StaticMonoBehaviour<UserDataManager>.instance.Proxy.AdventInfoList.Find(x => x.id == PuzzleDataManager.AdventEnemyID);
				if (adventData != null)
				{
					StaticMonoBehaviour<ResourceManager>.instance.SetupPuzzleBg("BG" + adventData.bg_ver, m_Bg);
					StaticMonoBehaviour<ResourceManager>.instance.SetupPuzzleBg("BG" + adventData.bg_ver + "_red", m_Bg_red);
				}
			}
		}

		// Runs in every case, so the timer background always mirrors m_Bg, whether or not it was
		// replaced.
		m_Time.Background.sprite = m_Bg.sprite;
	}

	// 月間クエ初期化
	private void AdventSetup()
	{
		// Init is called on the AdventCondition component of the loaded object after it is
		// attached under the spawn point.
		var advCondition = ResourceManager.LoadPrefab("Prefabs/UI/Puzzle/AdventCondition") as GameObject;
		UIUtil.AddChild(m_AdventSpawnPoint, advCondition);
		advCondition.GetComponent<AdventCondition>().Init();
		ScoreProcessor.HideScoreUI();
	}

	/// <summary>
	/// An id with no master character plays no voice.
	/// </summary>
	private void PartyCharacterVoice(int id)
	{
		var param = new GlobalVFXParam();

		var chara = StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById(id);
		if (chara != null)
		{
			param.ControlId = chara.control_id;
			// Rarity values below 2 use BELOW_SR voices and all higher values use SR voices.
			param.Rarity = chara.rarity < 2 ? VOICE_RARITY.BELOW_SR : VOICE_RARITY.SR;
			param.Spot = VOICE_SPOT.PUZZLE_START;

			AudioManager.PlayVoice(AudioConstants.GlobalVFX(param));
		}
    }

	//////////////////////////////
	//// MonoBehaviourilstner ////
	//////////////////////////////
	private void Update()
	{
		// Once the game is over nothing below runs, including shuffle updates, until
		// OnContinueResult clears the flag.
		if (m_IsGameOver == true)
		{
			return;
		}

		if (PieceUtils.ShuffleCtrl != null)
		{
			PieceUtils.ShuffleCtrl.Update();
		}

		// 月間クエストクリアしたら専用処理.
		if (m_AdventProcess.IsAdventMode && m_AdventProcess.IsSucceed)
		{
			// Advent success is checked before time-up, so a clear wins when both happen on the
			// same frame.
			TimeProcessor.Stop();
			m_IsGameOver = true;
			AdventEnd();
			return;
		}

		// タイムアップなら終了.
		if (TimeProcessor.IsEnd() == true)
		{
			// Set first so later frames return early instead of starting the ending again.
			m_IsGameOver = true;
			if (m_AdventProcess.IsAdventMode)
			{
				AdventEnd();
			}
			else if (PuzzleDataManager.continueInfo != null)
			{
				SkillProcessor.SkillSwitch(false);
				InputManager.Lock();
				FeverProcessor.Pause();
				// Skills, input and fever are stopped before the continue popup appears one second
				// later.
				StaticMonoBehaviour<AutoTimer>.instance.AddDelay(1.0f, () =>
				{
					ContinueProcess();
				});
			}
			else
			{
				OnGameEnd();
			}
		}
	}

	// 月間終了
	private void AdventEnd()
	{
		// On advent success the result runs immediately. On failure the continue popup is offered
		// whether or not continueInfo is set.
		SkillProcessor.SkillSwitch(false);
		InputManager.Lock();
		if (m_AdventProcess.IsSucceed)
		{
			// クリアしたら即終了
			AdventResult();
		}
		else
		{
			FeverProcessor.Pause();
			StaticMonoBehaviour<AutoTimer>.instance.AddDelay(1.0f, () =>
			{
				ContinueProcess();
			});
		}
	}

	/// <summary>
	/// Same shutdown steps as OnGameEnd, but it runs AdventEnding instead of EndingSequence.
	/// </summary>
	private void AdventResult()
	{
		TimeProcessor.Stop();
		SkillProcessor.SkillSwitch(false);
		ComboProcessor.TimeResume();

		AudioManager.PlayEffect(AudioConstants.SE(SE.FINISH));
		InputManager.Lock();
		PieceUtils.ShuffleCtrl.OnGameEnd();
		StartCoroutine(AdventEnding());
	}

	private void ContinueProcess()
	{
		var param = new Dictionary<string, object>();
		// The same callback is passed in the popup parameters and as its close callback.
		Action<object> callback = OnContinueResult;
		param["ContinueAction"] = callback;
		UIManager.ShowPopup("PopupTimeExtension", param, callback);
	}
	// Continue終了時の処理.
	private void OnContinueResult(object data)
	{
		var popData = data as Dictionary<string, object>;
		// The popup data must carry a bool under "result".
		var result = (bool)popData["result"];

		if (!result)
		{
			// Any exception from stopping stream 1 is swallowed so declining still reaches the
			// ending.
			try
			{
				AudioManager.StopStream(1);
			}
			catch (Exception)
			{
			}

			// In an advent run AdventEnding runs, taking its BAD branch unless the advent
			// succeeded; otherwise the normal ending runs.
			if (PuzzleDataManager.AdventData != null)
			{
				AdventResult();
			}
			else
			{
				OnGameEnd();
			}
		}
		else
		{
			// Accepting adds continueInfo.time and clears m_IsGameOver so Update polls the timer
			// again. Skills are re-enabled only when the skill is at max.
			TimeProcessor.TimeAddition(PuzzleDataManager.continueInfo.time);
			instance.EffectManager.ShowTimeEffect();
			AudioManager.PlayEffect(AudioConstants.SE(SE.SKILL_PERCENT));
			m_IsGameOver = false;
			TimeProcessor.Resume();
			FeverProcessor.Resume();
			if (instance.SkillProcessor.IsSkillMax)
			{
				SkillProcessor.SkillSwitch(true);
			}
			InputManager.UnLock();
		}
	}

	public void OnGameEnd()
	{
		TimeProcessor.Stop();
		SkillProcessor.SkillSwitch(false);
		ComboProcessor.TimeResume();

		AudioManager.PlayEffect(AudioConstants.SE(SE.FINISH));
		InputManager.Lock();
		PieceUtils.ShuffleCtrl.OnGameEnd();
		StartCoroutine(EndingSequence());
	}

	/// <summary>
	/// Ignored when already paused or after the game ends. GlobalHalt pauses time, locks input and
	/// turns grayscale on; the popup's close callback passes its "flag" value to ClosePopupPause.
	/// </summary>
	public void OnPause()
	{
		if (TimeProcessor.IsPaused)
		{
			return;
		}

		if (m_IsGameOver)
		{
			return;
		}

		var param = new Dictionary<string, object>();
		param.Add("flag", false);

		instance.GlobalHalt();
		m_PauseBlackSheet.SetActive(true);
		UIManager.ShowPopup("PopupPause", param, (object data) =>
		{
			m_PauseBlackSheet.SetActive(false);
			ClosePopupPause((Dictionary<string, object>)data);
		});
	}

	#region CoroutineFunction
	/// <summary>
	/// 月間終了時の演出.
	/// </summary>
	private IEnumerator AdventEnding()
	{
		// Success: SUCCESS cut-in, its length plus 1 s, coin bonus, ULTIMA cut-in for its length
		// minus 0.5 s, then Judge. Failure: BAD status with zero kills, BAD cut-in and coin bonus,
		// then PuzzleResult directly, skipping Judge.
		AudioManager.GetStreamChannel(0).Stop();

		var wait = 0f;

		if (m_AdventProcess.IsSucceed)
		{
			PuzzleDataManager.GameStatus = GAME_STATUS.EXCELLENT;
			//コンボカットIN
			wait = m_Cutin.Play(CutinProcess.CUTIN.SUCCESS, null);
			yield return new WaitForSeconds(wait);
			yield return new WaitForSeconds(1.0f);
			yield return StartCoroutine(CoinBonusAddition());

			//ULTIMAカットIN
			wait = m_Cutin.Play(CutinProcess.CUTIN.MOB_ULTIMA, null);
			AudioManager.PlayEffect(AudioConstants.SE(SE.ULTIMA));

			yield return new WaitForSeconds(wait - 0.5f);
			m_Cutin.Stop(CutinProcess.CUTIN.SUCCESS);
			yield return StartCoroutine(Judge());
		}
		else
		{
			// コンティニュー後に失敗した時.
			PuzzleDataManager.GameStatus = GAME_STATUS.BAD;
			PuzzleDataManager.TotalKills = 0;

			// 残念ボイスとBAD演出.
			wait = m_Cutin.Play(CutinProcess.CUTIN.BAD, null);
			yield return new WaitForSeconds(wait);

			yield return new WaitForSeconds(1.0f);
			yield return StartCoroutine(CoinBonusAddition());

			PuzzleResult();
		}
	}

	/// <summary>
	/// ゲーム終了時の演出.
	/// </summary>
	private IEnumerator EndingSequence()
	{
		AudioManager.GetStreamChannel(0).Stop();

		//タイムアップカットIN.
		float wait = m_Cutin.Play(CutinProcess.CUTIN.TIMEUP, null);
		yield return new WaitForSeconds(wait + 1.0f);

		//炸裂ジェム
		var loopCount = 0;
		var bombWaitTime = Time.realtimeSinceStartup;
		// Bombs explode in rounds while ExplodeAllBomb returns true, with lastBonus shown on the
		// first round. The real-time cap ends the loop once 20 s have passed, which takes about
		// ten of the 2-second waits regardless of time scale.
		while (PieceUtils.ExplodeAllBomb())
		{
			if (loopCount == 0)
			{
				lastBonus.gameObject.SetActive(true);
			}
			loopCount++;

			if (Time.realtimeSinceStartup - bombWaitTime >= 20.0f)
			{
				break;
			}
			yield return new WaitForSeconds(TIME_END_DELAY * 2);
		}

		//ラストチャンスボーナス
		yield return StartCoroutine(ScoreBonusAddition());

		//戦闘演出
		if (IsBad() == false)
		{
			//ULTIMAカットIN
			wait = m_Cutin.Play(CutinProcess.CUTIN.MOB_ULTIMA, null);
			AudioManager.PlayEffect(AudioConstants.SE(SE.ULTIMA));
			yield return new WaitForSeconds(wait - 0.5f);
		}
		// Bonus overlays, the TIMEUP cut-in and mist are cleared before Judge.
		lastBonus.gameObject.SetActive(false);
		m_Cutin.Stop(CutinProcess.CUTIN.TIMEUP);
		Mist(false);

		levelBonus.gameObject.SetActive(false);
		yield return new WaitForSeconds(0.5f);


		//終了処理
		yield return StartCoroutine(Judge());
	}

	/// <summary>
	/// FinalScore runs before Score is read. levelBonus shows only for a positive score. After 1 s
	/// a positive passive percent applies the score-up and replaces levelBonus; only then are the
	/// extra 2.5 s spent.
	/// </summary>
	private IEnumerator ScoreBonusAddition()
	{
		bool bonusFound = false;
		ScoreProcessor.FinalScore();
		if (ScoreProcessor.Score > 0)
		{
			levelBonus.gameObject.SetActive(true);
		}
		yield return new WaitForSeconds(1.0f);

		if (m_DataManager.ScoreUpPercent > 0)
		{
			PercentUpObject.SetActive(true);
			PercentLabel.text = string.Format("+{0}", m_DataManager.ScoreUpPercent);
			ScoreProcessor.ScoreUpByPassiveSkill();
			Emphasizer.Perform(Emphasize.CATEGORY.SCORE);
			bonusFound = true;
			AudioManager.PlayEffect(AudioConstants.SE(SE.SKILL_PERCENT));
			levelBonus.gameObject.SetActive(false);
		}

		if (bonusFound)
		{
			yield return new WaitForSeconds(1.5f);
			Emphasizer.Done();
			yield return new WaitForSeconds(1.0f);
		}
	}

	/// <summary>
	/// Does nothing without a positive coin-up percent. Otherwise FinalCoin runs and the emphasis
	/// is cleared after 1.5 s.
	/// </summary>
	private IEnumerator CoinBonusAddition()
	{
		bool bonusFound = false;
		if (m_DataManager.CoinUpPercent > 0)
		{
			CoinPercentUpObject.SetActive(true);
			CoinPercentLabel.text = string.Format("+{0}", m_DataManager.CoinUpPercent);
			CoinProcessor.FinalCoin();
			Emphasizer.Perform(Emphasize.CATEGORY.COIN);
			bonusFound = true;
			AudioManager.PlayEffect(AudioConstants.SE(SE.SKILL_PERCENT));
		}

		if (bonusFound)
		{
			yield return new WaitForSeconds(1.5f);
			Emphasizer.Done();
		}
	}

	/// <summary>
	/// Players attack, then after 0.5 s the sounds, shake and comic effect start. After another 0.3
	/// s enemies are resolved. Non-advent runs get the coin bonus here because AdventEnding already
	/// ran it for advent runs.
	/// </summary>
	private IEnumerator Judge()
	{
		// 味方、敵に「戦闘開始」を告げる
		var players = AvatarManager.instance.Players;
		foreach (var player in players)
		{
			player.Request(AvatarStateBase.State.ATTACK);
		}
		yield return new WaitForSeconds(0.5f);

		//投げる SE
		AudioManager.PlayEffect(AudioConstants.SE(SE.THROWN));

		// ボム爆発SE
		AudioManager.PlayEffect(AudioConstants.SE(SE.COMMON_BOMB));

		Shake(0.15f);

		//コミックエフェクト表示
		StartCoroutine(ShowBattleResultComicEffect());
		yield return new WaitForSeconds(0.3f);

		// 敵の総数
		int total = StaticMonoBehaviour<UserDataManager>.instance.Proxy.Enemies.Count;

		// 倒した敵をカウント
		int kills = EnemyLOSE(total);
		yield return new WaitForSeconds(1.0f);

		if (!m_AdventProcess.IsAdventMode)
		{
			yield return StartCoroutine(CoinBonusAddition());
		}

		AudioChannel ac01 = AudioManager.GetStreamChannel(1);
		if (ac01 != null)
		{
			ac01.Stop();
		}
		AudioManager.GetStreamChannel(0).Stop();

		PuzzleDataManager.TotalKills = kills;
		// The cut-in depends on enemies left: 3 enemies with 2 kills leaves 1, giving GREAT. Zero
		// kills forces BAD even when zero enemies make GetResultByKills pick EXCELLENT.
		var cutin = (CutinProcess.CUTIN)GetResultByKills(total - kills);
		if (kills == 0)
		{
			cutin = CutinProcess.CUTIN.BAD;
			PuzzleDataManager.GameStatus = GAME_STATUS.BAD;
		}

		// 結果歓声＆演出.
		float wait = m_Cutin.Play(cutin, null);
		yield return new WaitForSeconds(wait);
		yield return new WaitForSeconds(1.0f);

		PuzzleResult();
	}

	// カットイン種別取得.
	private object GetResultByKills(int enemyLeft)
	{
		var cutin = CutinProcess.CUTIN.BAD;

		if (enemyLeft == NO_ENEMY)
		{
			PuzzleDataManager.GameStatus = GAME_STATUS.EXCELLENT;
			cutin = CutinProcess.CUTIN.EXCELLENT;
		}
		else if (enemyLeft == ONE_ENEMY)
		{
			PuzzleDataManager.GameStatus = GAME_STATUS.GREAT;
			cutin = CutinProcess.CUTIN.GREAT;
		}
		else if (enemyLeft == TWO_ENEMY)
		{
			PuzzleDataManager.GameStatus = GAME_STATUS.GOOD;
			cutin = CutinProcess.CUTIN.GOOD;
		}

		return cutin;
	}
	#endregion

	/// <summary>
	/// Clears the static instance, destroys the mist object with asset destruction allowed, removes
	/// the avatar manager's object and stops stream 0.
	/// </summary>
	private void OnDestroy()
	{
		m_Instance = null;

		if (m_Mist != null)
		{
			DestroyImmediate(m_Mist, true);
		}

		if (AvatarObjManager != null)
		{
			Destroy(AvatarObjManager.gameObject);
		}


		AudioChannel ac01 = AudioManager.GetStreamChannel(0);
		if (ac01 != null)
		{
			ac01.Stop();
		}

	}

	/// <summary>
	/// ゲームオーバーか調べる.
	/// </summary>
	private bool IsBad()
	{
		// Enemy hp values are subtracted in turn from the score, returning false as soon as the
		// remainder is non-negative. Score 500 against a first hp of 300 returns false. With
		// non-negative hp values this asks whether the score covers the first enemy; zero enemies
		// returns true.
		var enemies = AvatarManager.instance.Enemies;
		var total = m_Score.Score;

		for (int i = 0, count = StaticMonoBehaviour<UserDataManager>.instance.Proxy.Enemies.Count; i < count; ++i)
		{
			var enemy = (EnemyController)enemies[i];

			total -= StaticMonoBehaviour<UserDataManager>.instance.Proxy.Enemies[i].hp;

			if (total >= 0)
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Losing focus pauses the timer and shows the black sheet; regaining focus reverses both.
	/// </summary>
	private void OnApplicationFocus(bool focusStatus)
	{
		if (!focusStatus)
		{
			m_Time.Pause_ApplicationFocus();
			m_PauseBlackSheet.SetActive(true);
		}
		else
		{
			m_Time.Resume_ApplicationFocus();
			m_PauseBlackSheet.SetActive(false);
		}
	}

	/// <summary>
	/// Only sets the shake duration on the CameraShake component.
	/// </summary>
	public void Shake(float duration = 0.25f)
	{
		m_ShakeHandler.shakeDuration = duration;
	}

	public void Mist(bool flag)
	{
		m_Mist.SetActive(flag);
	}

	/// <summary>
	/// No effect after the game ends. GlobalResume undoes it, and the grayscale flag lets callers
	/// halt without dimming.
	/// </summary>
	public void GlobalHalt(bool grayscale = true)
	{
		if (m_IsGameOver)
		{
			return;
		}
		TimeProcessor.Pause();
		InputManager.Lock();
		if (grayscale)
		{
			GrayscaleController.SwitchOn(true);
		}
	}
	public void GlobalResume(bool grayscale = true)
	{
		if (m_IsGameOver)
		{
			return;
		}
		TimeProcessor.Resume();
		InputManager.UnLock();
		if (grayscale)
		{
			GrayscaleController.SwitchOn(false);
		}
	}

	/// <summary>
	/// Collects match, score, coin, combo, skill and chest totals into one finish request.
	/// adventStatus is set only on advent success. The request also includes an empty user-info
	/// entry; keys are lowercased enum names, such as "puzzle_finish".
	/// </summary>
	private void PuzzleResult()
	{
		// param pack
		var param = APIParamBuilder.MakeRequestParam<PuzzleFinishRequestParam>(API.PUZZLE_FINISH);
		param.piece = m_Match.DestroyedPiecesType.Values.ToList();
		param.special = m_Match.DestroyedPiecesCategory.Values.ToList();
		param.bomb = m_Match.DestroyedBombCategory.Values.ToList();
		param.score = m_Score.Score;
		param.coin = m_CoinProcess.TotalCoin;
		param.combo = m_Combo.Max;
		param.skill = m_SkillProcess.ActivatedTime;
		param.chest = m_Match.TreasureChestCount;
		if (m_AdventProcess.IsSucceed)
		{
			param.adventStatus = (int)PuzzleAdventProcess.Status.CLEAR;
		}

		PuzzleDataManager.TotalDestroyPieces = param.piece.Sum();
		PuzzleDataManager.TotalMatches = m_Processor.TotalMatches;
		var request = MasterData.Utility.NewDictionary;
		request[API.PUZZLE_FINISH.ToString().ToLower()] = param.Pack();
		StaticMonoBehaviour<UserDataManager>.instance.CacheUserInfo();
		request[API.USER_INFO.ToString().ToLower()] = MasterData.Utility.NewDictionary;

		// turn into api request.
		HTTP.Request(request, null, OnResultDone);
	}

	/// <summary>
	/// On completion both response objects unpack from the same response string, the tutorial
	/// advances if unfinished, and the result scene loads. Other events resend the full request
	/// through PuzzleResult unless the packet is forced.
	/// </summary>
	private void OnResultDone(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
	{
		if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
		{
			var result = APIParamBuilder.MakeResponseParam<PuzzleFinishResponseParam>(API.PUZZLE_FINISH);
			result.Unpack((string)packet.response);
			var userInfo = APIParamBuilder.MakeResponseParam<UserInfoResponseParam>(API.USER_INFO);
			userInfo.Unpack((string)packet.response);

			if (false == StaticMonoBehaviour<UserDataManager>.instance.TutorialSystem.IsTutorialDone)
			{
				StaticMonoBehaviour<UserDataManager>.instance.TutorialSystem.StepUp().Execute();
			}

			Application.runInBackground = false;

			SceneDirector.instance.NextScene(Scenes.RESULT);
		}
		else
		{
			if (packet.isForced)
			{
				return;
			}
			PuzzleResult();
		}
	}

	public void ClosePopupPause(Dictionary<string, object> dict)
	{
		// True deletes the saved game data, locks input and returns to the menu scene; false
		// resumes play and removes grayscale.
		if ((bool)dict["flag"])
		{
			// リザルトで使用する情報として一時データファイルを削除する.
			Helper.DeleteDataFile("gamedata.json");

			InputManager.Lock();
			StartCoroutine(ReturnMain());
		}
		else
		{
			GlobalResume();
		}
	}

	public void OnShuffleByPlayer()
	{
		if (PieceUtils.ShuffleCtrl != null)
		{
			PieceUtils.ShuffleCtrl.ShuffleByPlayer();
		}
	}

	// メインへ戻る.
	private IEnumerator ReturnMain()
	{
		// User info is fetched repeatedly, polling once per second while busy, until it succeeds.
		// A forced packet abandons the coroutine without leaving the scene.
		HTTPPacket packet = StaticMonoBehaviour<UserDataManager>.instance.FetchUserInfo();

		while (!packet.isSucceeded)
		{
			while (packet.isBusy)
			{
				yield return new WaitForSeconds(1.0f);
			}
			yield return new WaitForEndOfFrame();

			if (packet.isForced)
			{
				yield break;
			}

			if (!packet.isSucceeded)
			{
				packet = StaticMonoBehaviour<UserDataManager>.instance.FetchUserInfo();
			}
		}

		PieceUtils.ShuffleCtrl.OnGameEnd();

		UIManager.UpdateHeaderMenu();

		Application.runInBackground = false;

		// The game type's int value indexes the four-entry table, where index 2 leads to
		// Scenes.EVENT and the rest to MAIN.
		int gameType = (int)PuzzleDataManager.LastGameType;
		SceneDirector.instance.NextScene(m_RedirectScenesByGameType[gameType]);
	}

	/// <summary>
	/// ResultQuest のラスト歓声時に表示するコミックエフェクトの表示コルーチン.
	/// </summary>
	private IEnumerator ShowBattleResultComicEffect()
	{
		// The effect is placed under ComicEffect with zero position and unit scale while inactive,
		// then shown. It is destroyed after ResultComicEffectTime if it still exists.
		var effect = ResourceManager.LoadPrefab("Effects/battleResultComicEffect") as GameObject;
		effect.gameObject.SetActive(false);
		effect.transform.parent = ComicEffect;
		effect.transform.localPosition = Vector3.zero;
		effect.transform.localScale = Vector3.one;
		effect.gameObject.SetActive(true);
		yield return new WaitForSeconds(ResultComicEffectTime);
		if (effect != null)
		{
			Destroy(effect);
		}
	}

	/// <summary>
	/// Enemy hp is subtracted in list order from the score, or from the target score for a
	/// non-score-mode advent clear. Score 1000 against hp 400, 500, 300 leaves 600 and 100 (two
	/// kills), then -200 (damage). Each kill adds coin times 1000, so 0.5 gives 500.
	/// </summary>
	private int EnemyLOSE(int total)
	{
		int kill_count = 0;
		int totalScore = m_Score.Score;
		if (m_AdventProcess.IsSucceed && !m_AdventProcess.IsScoreMode)
		{
			totalScore = StaticMonoBehaviour<UserDataManager>.instance.Proxy.CalculateTargetScore;
		}

		var enemies = AvatarManager.instance.Enemies;
		for (int i = 0; i < total; ++i)
		{
			var enemy = (EnemyController)enemies[i];

			totalScore -= StaticMonoBehaviour<UserDataManager>.instance.Proxy.Enemies[i].hp;
			if (totalScore >= 0)
			{
				kill_count++;
				enemy.Request(AvatarStateBase.State.LOSE);
				m_CoinProcess.AddCoin((int)(enemy.GetModel().enemyData.coin * 1000));
			}
			else
			{
				enemy.Request(AvatarStateBase.State.DAMAGE);
			}
		}

		return kill_count;
	}

	/// <summary>
	/// True as soon as any current enemy's master type is 100 or higher; false for an empty list.
	/// </summary>
	public bool IsEncounterEventEnemy()
	{
		for (int i = 0, count = StaticMonoBehaviour<UserDataManager>.instance.Proxy.Enemies.Count; i < count; ++i)
		{
			var enemyInfo = StaticMonoBehaviour<UserDataManager>.instance.Proxy.Enemies[i];
			var enemyMaster = StaticMonoBehaviour<MasterDataManager>.instance.GetEnemyById(enemyInfo.id);
			if (enemyMaster.type >= 100)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Only when data saving is enabled, it records 1 and deletes the saved game data file.
	/// </summary>
	private void OnApplicationQuit()
	{
		Debug.Log("-------------------------------------------------- PuzzleManager.OnApplicationQuit()");
		if (StaticMonoBehaviour<MasterDataManager>.instance.GetGlobalData().IsSetDataSave)
		{
			CryptographicProtection.SaveIsDelGameData(1);
			Helper.DeleteDataFile("gamedata.json");
		}
	}

	/// <summary>
	/// Only when data saving is enabled, it records 1 on pause and 0 on resume; the file itself is
	/// not touched here.
	/// </summary>
	private void OnApplicationPause(bool flag)
	{
		Debug.Log("-------------------------------------------------- PuzzleManager.OnApplicationPause(flag : " + flag + ")");
		if (StaticMonoBehaviour<MasterDataManager>.instance.GetGlobalData().IsSetDataSave)
		{
			if (flag)
			{
				CryptographicProtection.SaveIsDelGameData(1);
			}
			else
			{
				CryptographicProtection.SaveIsDelGameData(0);
			}
		}
	}
}
