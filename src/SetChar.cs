/*
 * Builds a Unity screen for choosing the player's main or support character, depending on a mode
 * read from the user-data proxy. OnStart instantiates the layout prefab, caches the detail-panel
 * widgets through initViewChar, draws the current character on the board with SetViewChar and
 * fills the scrolling list through CreateListChar. List rows are named by their index in
 * m_ListCharFilter, and m_IdViewChar (the board) and m_IdSetChar (the set marker) are indexes into
 * that same filtered list, so each rebuild of the list has to re-derive them. Confirming a choice
 * or a costume change sends a request through UserDataManager, polls it and then shows a popup,
 * while a frame counter throttles repeated taps.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using MasterData;
using ApiData;
using UnityEngine.Events;

/// <summary>
/// Scene controller; the fields below hold cached widgets and selection state that the handlers
/// share.
/// </summary>
public class SetChar : SceneBase
{
	//キャラ変更の時の連打対策用ウエイト
	const int WAIT_CLICK	= 0x0a;

	/// <summary>
	/// Scratch reference reused for whichever prefab or avatar was instantiated last;
	/// CreateListChar, SetViewChar and ChangeCharEvo each overwrite it, so it carries no meaning
	/// between calls.
	/// </summary>
	GameObject	obj	= null;

	/// <summary>
	/// Shared scratch colour: callers set its channels and assign it to an Image, and since Color
	/// is a struct each assignment stores a copy, so later edits do not change images already
	/// coloured.
	/// </summary>
	Color		m_Color				= new Color();
	/// <summary>
	/// 1 selects main-character mode and the other branches run for any other value, except
	/// CreateListChar's selected-marker test, which checks for 2 explicitly.
	/// </summary>
	int			m_ModeSetChar;
	/// <summary>
	/// Unfiltered characters of the current mode; CallbackFilter filters and sorts from this list.
	/// </summary>
	List<UserCharacter>	m_ListChar			= null;
	/// <summary>
	/// Characters currently shown as rows; row names, m_IdSetChar and m_IdViewChar all index into
	/// this list.
	/// </summary>
	List<UserCharacter>	m_ListCharFilter	= null;
	GameObject			m_ContentSetChar	= null;
	GameObject			m_BaseListChar		= null;

	UserCharacter		m_Uc		= null;	//プレイヤーのキャラ情報
	CharacterMaster		m_Cm		= null;	//マスターキャラ情報
	SkillMaster			m_Sm		= null;	//マスタースキル情報

	/// <summary>
	/// Shared position and scale vectors; CreateListChar and ChangeCharEvo change them in place, so
	/// a later placement reuses whatever values the previous step left.
	/// </summary>
	Vector3				m_Vec3Pos		= new Vector3(0f, 0f, 0f);
	Vector3				m_Vec3Scale		= new Vector3(1f, 1f, 1f);

	/// <summary>
	/// Name-panel colours with one RGB row per attribution value 0 to 5 and channels on a 0 to 255
	/// scale; SetViewChar divides each by 0xff, so 255 maps to 1.0. The attribution used as row
	/// index must stay within 0 to 5.
	/// </summary>
	float [,]			m_ColorElement	= new float [ 6, 3 ]{
		{ 219f,  52f, 129f},
		{  49f, 211f, 171f},
		{ 231f, 149f,  60f},
		{  54f, 130f, 218f},
		{ 136f, 207f,  56f},
		{ 126f,  55f, 210f},
	};
	//リストのオブジェクトタイプを保持する
	GameObject [] m_ObjRare = new GameObject[ 3 ];

	//スクロールバー作成
	ScrollRectController scrollRectController;

	//レアリティ、属性ソート条件リストの初期化
	Dictionary<string,string> m_FilterRare		= new Dictionary<string, string>();
	/// <summary>
	/// Both filter maps use string keys "0", "1", ... per rarity or attribution value, with "1"
	/// meaning ticked; CallbackFilter reads them by key in index order.
	/// </summary>
	Dictionary<string,string> m_FilterElement	= new Dictionary<string, string>();
	/// <summary>
	/// Sort key as an int cast to TypeSort; 0 together with no unticked filter takes the unsorted
	/// path in CallbackFilter.
	/// </summary>
	int		m_TypeSort	= 0x00;
	int		m_TypeOrder	= 0x01;	// 0:昇順, 1:降順
	/// <summary>
	/// The Tmp copies snapshot sort, order and filters when the popup opens so that a cancelled
	/// popup can restore them.
	/// </summary>
	int		m_TypeSortTmp	= 0x00;
	int		m_TypeOrderTmp	= 0x01;
	Dictionary<string,string> m_FilterRareTmp		= new Dictionary<string, string>();
	Dictionary<string,string> m_FilterElementTmp	= new Dictionary<string, string>();

	/// <summary>
	/// Index in m_ListCharFilter of the row carrying the set marker, -1 when the set character is
	/// not in the list; it is a list position, not a master id.
	/// </summary>
	int				m_IdSetChar			= -0x01;		//変更後のキャラ
	/// <summary>
	/// Index of the character drawn on the detail board, -1 when the board is empty.
	/// </summary>
	int				m_IdViewChar		= -0x01;		//キャラの表示
	int				last_IdViewChar		= -0x01;		//前に表示したキャラ

	//キャラ変更の時の連打対策用ウエイト
	int				m_WaitChangeChar	= 0x00;

	/// <summary>
	/// The widgets below are looked up once by initViewChar from the windowChar subtree and then
	/// rewritten by SetViewChar for each character shown.
	/// </summary>
	GameObject	m_WindowChar		= null;
	GameObject	m_ImgBgSupport		= null;
	Image		m_ImgBgName			= null;
	Text		m_MainTextName		= null;
	Text		m_MainTextID		= null;
	Text		m_MainTextLvNext	= null;
	LevelStarWidget	m_LvChar		= null;
	Image		m_ImgGageLV			= null;
	Text		m_MainTextNameSkill	= null;
	Text		m_MainTextLvSkillNext	= null;
	LevelStarWidget	m_LvSkill		= null;
	Image		m_ImgGageLVSkill	= null;
	GameObject	m_ObjBtnInfoSkill	= null;
	GameObject	m_ImgRare			= null;
	Text		m_MainTextRateElement	= null;
	GameObject	m_ImgElement		= null;
	Image		m_ImgBgChar			= null;
	GameObject	m_BaseViewChar		= null;
	Image		m_ImgSupportChar	= null;
	GameObject	m_BtnChangeCharEvo	= null;
	Image		m_ImgViewCharSelected	= null;
	GameObject	m_ObjBgCharaElement		= null;

	GameObject	m_BtnVoice		= null;
	GameObject	m_ImgLVMax1		= null;
	GameObject	m_ImgLVMax2		= null;
	Text		m_MaxLV			= null;
	Text		m_MaxLVSkill	= null;

//=============================================================================
//=============================================================================
	void Awake ()
	{
		// OnStart is only created here as an iterator; none of its body runs until m_SceneStart is
		// advanced.
		m_SceneStart	= OnStart ();
	}
	IEnumerator OnStart ()
	{
		UIManager.DrawShareMenu (true, true);

		// The mode is read once here; every later branch uses this copy.
		m_ModeSetChar		= StaticMonoBehaviour<UserDataManager>.instance.Proxy.ModeSetChar;

		//矢印ボタンのUI作成
		m_ContentSetChar	= ResourceManager.LoadPrefab ("Prefabs/UI/SetChar/contentSetChar");
		// Parented before position and scale are set, so both are applied in the Canvas's local
		// space.
		m_ContentSetChar.transform.SetParent (GameObject.Find ("Canvas").transform);
		m_ContentSetChar.transform.localPosition	= m_Vec3Pos;
		m_ContentSetChar.transform.localScale		= m_Vec3Scale;

		//btnBack
		m_ContentSetChar.transform.Find ("btnBack").GetComponent<EffectButton> ().onClickWhenEffectOver.AddListener (() => 
		{
			OnBtnBack ();
		});

		//btnSetEffect
		m_ContentSetChar.transform.Find ("btn_change").GetComponent<EffectButton> ().onClickWhenEffectOver.AddListener (() => 
		{
			ChangeClickChar ();
		});

		//btnSearch
		m_ContentSetChar.transform.Find ("btnSearch").GetComponent<EffectButton> ().onClickWhenEffectOver.AddListener (() => 
		{
			OnFilter ();
		});

		// Rows are parented under this content object; their names double as indexes for later
		// Find calls.
		m_BaseListChar	= m_ContentSetChar.transform.Find ("listChar/Viewport/Content").gameObject;

		//スクロール設定
		scrollRectController	= GetComponentInChildren<ScrollRectController> ();

		//共通UIパネル作成
		initViewChar ();

		//empty表示（ゲーム開始時はあり得ない）

		if (m_ModeSetChar == 0x01) {
			//メインキャラの表示作成
			SetViewChar (StaticMonoBehaviour<UserDataManager>.instance.Proxy.FrontChara);
		} else {
			//支援キャラの表示作成
			SetViewChar (StaticMonoBehaviour<UserDataManager>.instance.Proxy.SupportChara);
			//支援の時は横スクロールでダブル表示
			m_BaseListChar.GetComponent<GridLayoutGroup>().cellSize		= new Vector2 (m_BaseListChar.GetComponent<GridLayoutGroup>().cellSize.x, 110);
			// Support mode uses shorter cells (height 110) with a constraint count of 2, so the
			// grid lays thumbnails out in two lines.
			m_BaseListChar.GetComponent<GridLayoutGroup>().constraintCount = 2;

			//サポート背景はON
			m_ImgBgSupport.SetActive	(true);
			// Support mode has no voice playback button.
			m_BtnVoice.SetActive		(false);
		}

		//プレイヤーのキャラ情報取得
		m_ListChar			= StaticMonoBehaviour<UserDataManager>.instance.GetUserCharacterListByType (m_ModeSetChar);
		// Both lists start from the same query; m_ListChar stays the unfiltered source while
		// m_ListCharFilter is what the rows are built from.
		m_ListCharFilter	= StaticMonoBehaviour<UserDataManager>.instance.GetUserCharacterListByType (m_ModeSetChar);

		//全キャラ一覧表示作成
		CreateListChar ();

		//選択中キャラがいない時は変更ボタンを無効にする
		if (m_IdViewChar < 0) {
			// CreateListChar sets m_IdViewChar only when a row matches the current character; -1
			// here means there is nothing to confirm, so the change button stays disabled until
			// OnClickChar enables it.
			m_ContentSetChar.transform.Find ("btn_change").GetComponent<EffectButton> ().enabled	= false;
		}

		// Marked ready before yielding, so the scene counts as ready during the one-frame wait.
		m_State = SCENE_STATE.READY;

		//バグるので１フレ待ち
		yield return null;

		// Centres the list on the row of the current character; m_IdSetChar is still -1 if no row
		// matched.
		scrollRectController.SetCenterIndex (m_IdSetChar);
	}

//=============================================================================
//=============================================================================
	void Update ()
	{
		//キャラ変更の時の連打対策用ウエイト
		if (0 < m_WaitChangeChar) {
			// Counts down once per frame, so WAIT_CLICK (0x0a) blocks further character taps for
			// ten frames.
			m_WaitChangeChar--;
		}
	}

//=============================================================================
//戻るボタン
//=============================================================================
	public void OnBtnBack ()
	{
		//おつかいプロキシ情報読み込み中の時は処理を中断
		if (StaticMonoBehaviour<UserDataManager>.instance.IsBusy) {
			// A back press while UserDataManager is busy is dropped; the user must tap again.
			return;
		}

		SceneDirector.instance.NextScene (Scenes.MAIN);
	}

//=============================================================================
//リスト作成処理
//=============================================================================
	void CreateListChar ()
	{
		// A null or empty list leaves the content empty.
		if (m_ListCharFilter != null && 0 < m_ListCharFilter.Count) {
			for (var i = 0; i < m_ListCharFilter.Count; i++) {
				// num copies the loop index; it names the row so that ChangeClickChar and
				// ChangeCharEvo can later find it as "index/selected" or "index/setChar".
				var num		= i;
				//インスタンス化
				if (m_ModeSetChar == 0x01) {
					//メインキャラのリスト
					obj	= ResourceManager.LoadPrefab ("Prefabs/UI/SetChar/boxAvaterSet");
					GameObject avatar = StaticMonoBehaviour<CommonAvatarLoader>.instance.LoadByUserCharaId(
						m_ListCharFilter [i].master_id, AVATAR_SIZE.LARGE);
					avatar.transform.SetParent (obj.transform.Find ("setChar").transform);

					// Main rows hang a large avatar under setChar, 100 units down; the same
					// m_Vec3Pos is then reused at the end of the loop for the row itself.
					m_Vec3Pos			= Vector3.zero;
					m_Vec3Pos.y			= -100f;
					avatar.transform.localPosition	= m_Vec3Pos;
					m_Vec3Scale.x = m_Vec3Scale.y = 0.9f;
				} else {
					//支援キャラのリスト
					obj	= ResourceManager.LoadPrefab ("Prefabs/UI/SetChar/boxThumnailSet");
					// Support rows show a thumbnail image instead of an avatar, and m_Vec3Pos
					// keeps whatever value it had.
					StaticMonoBehaviour<ResourceManager>.instance.SetupCharacterThumbnailById (
						m_ListCharFilter [i].master_id, obj.transform.Find ("setChar").GetComponent<Image> ());
					m_Vec3Scale.x = m_Vec3Scale.y = 0.9f;
				}
				obj.name			= num.ToString ();

				//選択中キャラはマーカー表示
				if (	((m_ModeSetChar == 0x01) && (m_ListCharFilter [i].master_id == StaticMonoBehaviour<UserDataManager>.instance.Proxy.FrontChara))
					||	((m_ModeSetChar == 0x02) && (m_ListCharFilter [i].master_id == StaticMonoBehaviour<UserDataManager>.instance.Proxy.SupportChara))) {
					// Full-alpha white reveals the marker on the row of the current main or
					// support character, and both indexes point at that row; if several rows
					// match, the last one wins.
					m_Color.r = m_Color.g = m_Color.b = m_Color.a = 1f;
					obj.transform.Find ("selected").GetComponent<Image> ().color	= m_Color;
					m_IdSetChar		= i;
					m_IdViewChar	= i;
				}

				// The row's star widget shows the level, and the rarity child named by master_rare
				// is switched on.
				obj.transform.Find ("Level_star").GetComponent<LevelStarWidget> ().Active (true).Setup (m_ListCharFilter [i].level);
				obj.transform.Find ("rarity/" + m_ListCharFilter [i].master_rare.ToString ()).gameObject.SetActive(true);
				string target	= num.ToString();
				// target is a per-iteration string, so each button's closure reports its own row
				// index.
				obj.GetComponent<Button>().onClick.AddListener(() => OnClickChar(target));

				obj.transform.SetParent (m_BaseListChar.transform);
				obj.transform.localPosition	= m_Vec3Pos;
				obj.transform.localScale	= m_Vec3Scale;
			}
		}
	}

//=============================================================================
//共通のパネルを作っておく
//=============================================================================
	void initViewChar ()
	{
		// Every path below must exist in the prefab; Find returns null for a missing child and the
		// following GetComponent or gameObject access would then throw.
		m_WindowChar			= m_ContentSetChar.transform.Find ("windowChar").gameObject;
		m_ImgBgSupport			= m_WindowChar.transform.Find ("bgSupport").gameObject;
		m_ImgBgName				= m_WindowChar.transform.Find ("NamePanel").GetComponent<Image> ();
		m_MainTextName			= m_WindowChar.transform.Find ("NamePanel/Name").GetComponent<Text> ();
		m_MainTextID			= m_WindowChar.transform.Find ("NamePanel/ID").GetComponent<Text> ();
		m_MainTextLvNext		= m_WindowChar.transform.Find ("LV/Next").GetComponent<Text> ();
		m_LvChar				= m_WindowChar.transform.Find ("LV/Level_star").GetComponent<LevelStarWidget> ();
		m_ImgGageLV				= m_WindowChar.transform.Find ("LV/gage").GetComponent<Image> ();
		m_MainTextNameSkill		= m_WindowChar.transform.Find ("Skill/NameSkill").GetComponent<Text> ();
		m_MainTextLvSkillNext	= m_WindowChar.transform.Find ("Skill/Next").GetComponent<Text> ();
		m_LvSkill				= m_WindowChar.transform.Find ("Skill/Level_star").GetComponent<LevelStarWidget> ();
		m_ImgGageLVSkill		= m_WindowChar.transform.Find ("Skill/gage").GetComponent<Image> ();
		m_ObjBtnInfoSkill		= m_WindowChar.transform.Find ("Skill/btnInfoSkill").gameObject;
		// The skill-info button opens a popup for the board character through OnClickInfoSkill.
		m_ObjBtnInfoSkill.GetComponent<EffectButton>().onClickWhenEffectOver.AddListener(() => OnClickInfoSkill());
		//レアリティオブジェクト作成
		m_ImgRare				= m_WindowChar.transform.Find ("rare").gameObject;
		//子のオブジェクトを登録します。
		for (var i = 0; i < m_ObjRare.Length; i++) {
			// Rarity badges are children named "0" to "2"; all start hidden and SetViewChar
			// enables the one matching master_rare.
			m_ObjRare [i]					= m_ImgRare.transform.Find (i.ToString()).gameObject;
			m_ObjRare [i].SetActive (false);
		}
		//属性オブジェクト作成
		m_MainTextRateElement	= m_WindowChar.transform.Find ("bonus/value").GetComponent<Text> ();
		m_ImgElement			= m_WindowChar.transform.Find ("bonus/element").gameObject;

		//ボード作成
		m_ImgBgChar				= m_WindowChar.transform.Find ("viewChar").GetComponent<Image> ();
		m_BaseViewChar			= m_WindowChar.transform.Find ("viewChar/setChar").gameObject;
		m_ImgSupportChar		= m_WindowChar.transform.Find ("viewChar/mask/charSupport").GetComponent<Image> ();
		m_BtnChangeCharEvo		= m_WindowChar.transform.Find ("viewChar/btnChange").gameObject;
		// SetViewChar shows this costume button only in main mode when the front level is at
		// maximum.
		m_BtnChangeCharEvo.GetComponent<EffectButton>().onClickWhenEffectOver.AddListener(() => OnChangeCharEvo());
		m_ImgViewCharSelected	= m_WindowChar.transform.Find ("viewChar/seleted").GetComponent<Image> ();
		m_ObjBgCharaElement		= m_WindowChar.transform.Find ("viewChar/bgCharaElement").gameObject;

		m_BtnVoice				= m_WindowChar.transform.Find ("viewChar/btnVoice").gameObject;
		// SetViewChar shows the voice button only when voice_set_id contains "VFX".
		m_BtnVoice.GetComponent<EffectButton> ().onClickWhenEffectOver.AddListener (() => OnClickVoice ());
		m_ImgLVMax1				= m_WindowChar.transform.Find ("viewChar/levelMax1").gameObject;
		m_ImgLVMax2				= m_WindowChar.transform.Find ("viewChar/levelMax2").gameObject;
		m_MaxLV					= m_WindowChar.transform.Find ("maxLevel/value").GetComponent<Text> ();
		m_MaxLVSkill			= m_WindowChar.transform.Find ("maxSkillLevel/value").GetComponent<Text> ();
	}

//=============================================================================
//キャラ単体表示
//=============================================================================
	void SetViewChar (int master_id)
	{
		// A master_id of 0 or below draws the empty board: max badges, skill info and the costume
		// button are hidden.
		if (0 < master_id) {

			// Counts how many of skill level and front level are at maximum (0, 1 or 2), which
			// chooses the max badge shown below.
			int		maxChara		= 0x00;

			//マスターキャラ情報
			m_Cm					= StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById (master_id);

			//プレイヤーのキャラ情報
			m_Uc					= StaticMonoBehaviour<UserDataManager>.instance.GetUserCharacterByMasterId (master_id);

			//マスター情報
			m_Sm					= StaticMonoBehaviour<MasterDataManager>.instance.GetSkillById (m_Cm.skill_id);

			//名前
			m_MainTextName.text		= m_Cm.name;
			m_ImgBgName.color		= new Color (
				m_ColorElement [m_Cm.attribution, 0] / 0xff,
				m_ColorElement [m_Cm.attribution, 1] / 0xff,
				m_ColorElement [m_Cm.attribution, 2] / 0xff, 1f);
			m_MainTextID.text		= "ID:" + m_Cm.id;

			//スキル
			m_MainTextNameSkill.text	= m_Sm.name;
			//Lv
			m_LvSkill.Active (true).Setup (m_Uc.skill_level);

			//スキルゲージ
			ExpSkillMaster	now		= StaticMonoBehaviour<MasterDataManager>.instance.GetExpSkillByLevel(m_Uc.skill_level);
			// The skill gauge uses the exp thresholds of this level and the next; when the next
			// level has no record, the skill counts as maxed.
			ExpSkillMaster	next	= StaticMonoBehaviour<MasterDataManager>.instance.GetExpSkillByLevel(m_Uc.skill_level + 1);

			if (next != null) {

				int	need	= next.exp - now.exp;
				// Example: now.exp 100, next.exp 250 and skill_exp 175 give need 150 and curr 75,
				// so the text reads "あと 75" and the gauge fills to 0.5.
				int	curr	= m_Uc.skill_exp - now.exp;

				m_MainTextLvSkillNext.text	= "あと " + (need - curr);
				m_ImgGageLVSkill.fillAmount	= ((float)curr) / ((float)need);

			} else {
				//Lvmax
				maxChara++;

				m_MainTextLvSkillNext.text		= string.Empty;
				m_ImgGageLVSkill.fillAmount		= 1f;
			}
			// The skill max level shown is the number of EXP_SKILL master records.
			m_MaxLVSkill.text		= StaticMonoBehaviour<MasterDataManager>.instance.MasterRecords[MasterType.EXP_SKILL].Count.ToString();


			//メインキャラ
			//Lv
			m_LvChar.Active (true).Setup (m_Uc.level);
			m_MaxLV.text			= m_Cm.max_level.ToString ();

			//フロントのレベルがMaxか？
			if (StaticMonoBehaviour<MasterDataManager>.instance.IsFrontLevelMax (m_Uc.master_id, m_Uc.level)) {
				m_MainTextLvNext.text	= string.Empty;
				m_ImgGageLV.fillAmount = 1f;

				// Front max counts toward the badge; the costume change is offered only in main
				// mode.
				maxChara++;
				//進化ボタン
				if (m_ModeSetChar == 0x01) {
					m_BtnChangeCharEvo.SetActive (true);
				} else {
					m_BtnChangeCharEvo.SetActive (false);
				}

			} else {

				m_BtnChangeCharEvo.SetActive (false);

				//レベルゲージ
				ExpFrontMaster	nowExp		= StaticMonoBehaviour<MasterDataManager>.instance.GetExpFrontByLevel(m_Uc.level);
				// Same gauge arithmetic as the skill gauge, against the front exp table.
				ExpFrontMaster	nextExp		= StaticMonoBehaviour<MasterDataManager>.instance.GetExpFrontByLevel(m_Uc.level + 1);

				if (nextExp != null) {

					int	need	= nextExp.exp - nowExp.exp;
					int	curr	= m_Uc.exp - nowExp.exp;

					m_MainTextLvNext.text	= "あと " + (need - curr);
					m_ImgGageLV.fillAmount	= ((float)curr) / ((float)need);

				} else {

					// Not maxed according to IsFrontLevelMax but with no next exp record: the
					// gauge is shown full with no remaining text, and maxChara is not increased.
					m_MainTextLvNext.text	= string.Empty;
					m_ImgGageLV.fillAmount	= 1f;
				}
			}

			//MAXPanel
			if (maxChara == 1) {
				//メインかサポートがMAX
				m_ImgLVMax1.SetActive	(true);
				m_ImgLVMax2.SetActive	(false);
			} else if (maxChara == 2) {
				m_ImgLVMax1.SetActive	(false);
				m_ImgLVMax2.SetActive	(true);
			} else {
				m_ImgLVMax1.SetActive	(false);
				m_ImgLVMax2.SetActive	(false);
			}

			//レアリティのオブジェクト作成
			for(var i = 0; i < m_ObjRare.Length; i++){
				// Only the badge whose index equals master_rare is shown; a value outside 0 to 2
				// hides all three.
				if (i == m_Uc.master_rare) {
					m_ObjRare[i].SetActive(true);
				} else {
					m_ObjRare[i].SetActive(false);
				}
			}

			// Example: level 20 and score_bonus 50 give 20 × 0.05 = 1.0, shown as "+1"; the (int)
			// cast drops any fraction.
			var rateElement				= m_Uc.level * (m_Cm.score_bonus * 0.001f);
			m_MainTextRateElement.text	= string.Format ("+{0:0}", (int)rateElement);
			//属性オブジェクト作成
			foreach (Transform child in m_ImgElement.transform) {
				// All attribution icons are hidden first, then the child named by
				// master_attribution is shown.
				child.gameObject.SetActive (false);
			}
			m_ImgElement.transform.Find (m_Uc.master_attribution.ToString()).gameObject.SetActive (true);

			//サポートキャラか？
			if (m_ModeSetChar == 0x01)
			{
				//メインキャラ
				foreach (Transform child in m_ObjBgCharaElement.transform) {
					child.gameObject.SetActive (false);
				}
				// Main mode also swaps the attribution background and loads a large avatar onto
				// the board, 116 units down; OnClickChar destroys the previous avatar before this
				// runs.
				m_ObjBgCharaElement.transform.Find (m_Cm.attribution.ToString()).gameObject.SetActive (true);
				obj = StaticMonoBehaviour<CommonAvatarLoader>.instance.LoadByUserCharaId (master_id, AVATAR_SIZE.LARGE);
				UIUtil.AddChild(m_BaseViewChar, obj, 0.0f, -116.0f);

				//キャラボイスのボタン
				if (m_Cm.voice_set_id.Contains("VFX")) {
					m_BtnVoice.SetActive(true);
				} else {
					m_BtnVoice.SetActive(false);
				}
			}
			else
			{
				//支援キャラ
				StaticMonoBehaviour<ResourceManager>.instance.SetupCharacterGcThumbnailById (master_id, m_ImgSupportChar);
				// Support mode draws into a fixed image and forces it opaque.
				m_Color.r = m_Color.g = m_Color.b = m_Color.a = 1f;
				m_ImgSupportChar.color = m_Color;
			}

			//選択中キャラマーカーを表示--------------------------------------------
			if (m_IdSetChar == m_IdViewChar) {
				// The board marker is opaque only when the shown row is the set row.
				m_Color.r = m_Color.g = m_Color.b = m_Color.a = 1f;
				m_ImgViewCharSelected.color	= m_Color;
			} else {
				m_Color.r = m_Color.g = m_Color.b = 1f;
				m_Color.a = 0f;
				m_ImgViewCharSelected.color	= m_Color;
			}

		} else {

			//emptyの時は進化ボタンは消す
			m_ImgLVMax1.SetActive(false);
			m_ImgLVMax2.SetActive(false);

			//emptyは透明
			m_Color.r = m_Color.g = m_Color.b = 1f;
			m_Color.a = 0f;

			//emptyの時はスキルはでてこない
			m_ObjBtnInfoSkill.SetActive(false);

			m_BtnChangeCharEvo.SetActive(false);

		} // if 0 < master_id

	} // SetViewChar()

//=============================================================================
//キャラボタンを押した時
//=============================================================================
	public void OnClickChar (string target, bool flag = false)
	{
		Debug.Log ("-------------------------------------------------- SetChar.OnClickChar(target : " + target + ")");

		//連打してたら処理をキャンセル
		if (0 < m_WaitChangeChar) {
			// Ignored during the tap cooldown.
			return;
		}

		//同キャラを押された時は何もしない
		if (m_IdViewChar == int.Parse(target) && !flag) {
			// Tapping the row already shown does nothing unless flag is true, which ChangeCharEvo
			// passes to force a redraw.
			return;
		}

		// Starts the cooldown that Update counts down.
		m_WaitChangeChar	= WAIT_CLICK;

		//変更後のキャラボードはいらないので削除
		if(m_BaseViewChar.transform.Find ("CommonAvatar(Clone)")){
			// The board avatar is removed because SetViewChar adds a fresh one under
			// m_BaseViewChar.
			Destroy (m_BaseViewChar.transform.Find ("CommonAvatar(Clone)").gameObject);
		}

		//empty画像からキャラが表示されたときのレアリティー表示
		if (m_IdViewChar < 0) {
			//emptyの時はスキルはない
			m_ObjBtnInfoSkill.SetActive(true);

			// Coming from an empty board re-enables the skill info and the change button that the
			// empty state turned off.
			m_Color.r = m_Color.g = m_Color.b = m_Color.a = 1f;
			//キャラ登録ボタン機能ON
			m_ContentSetChar.transform.Find ("btn_change").GetComponent<EffectButton> ().enabled		= true;
		}

		//それ以外は今の>のoff
		last_IdViewChar	= m_IdViewChar;
		// Callers pass a row index as a decimal string; int.Parse throws on anything else.
		m_IdViewChar	= int.Parse(target);
		SetViewChar (m_ListCharFilter [int.Parse(target)].master_id);
	}

//=============================================================================
//キャラ変更ボタン
//=============================================================================
	public void ChangeClickChar ()
	{
		//ボタンをクリックしたら前に選んでたキャラのマーカーを解除を表示

		//連打してたらキャンセル
		if (0 < m_WaitChangeChar) {
			return;
		}

		//>で選んだキャラと変更後のキャラが違う場合
		if (m_IdSetChar == m_IdViewChar || m_IdViewChar < 0) {
			// Nothing to do when the shown row is already the set row or the board is empty.
			return;
		}

		// The cooldown starts before the busy check, so a press refused for busyness still blocks
		// taps for ten frames.
		m_WaitChangeChar	= WAIT_CLICK;

		//おつかいプロキシ情報読み込み中の時は処理を中断（連打対策）
		if (StaticMonoBehaviour<UserDataManager>.instance.IsBusy) {
			return;
		}

		m_Color.r = m_Color.g = m_Color.b = 1f;
		//empty画像の時のキャラ解除はマーカーはない
		if (-1 < m_IdSetChar) {
			m_Color.a		= 0f;
			// Hides the marker on the previously set row; skipped when no row was set.
			m_BaseListChar.transform.Find (m_IdSetChar.ToString() + "/selected").GetComponent<Image> ().color	= m_Color;
		}

		m_Color.a		= 1f;
		// The markers and m_IdSetChar are updated before the server request is sent.
		m_BaseListChar.transform.Find (m_IdViewChar.ToString() + "/selected").GetComponent<Image> ().color	= m_Color;
		//変更後のソート後の配列番号キャラIDを入れる
		m_IdSetChar		= m_IdViewChar;

		//10体以上いた場合、センタ位置であることを保証するため、どの場所を選んでもリストの中央がくるように調節する
		scrollRectController.SetCenterIndex (m_IdViewChar);

		m_Color.r = m_Color.g = m_Color.b = m_Color.a = 1f;
		m_ImgViewCharSelected.color	= m_Color;

		// The request runs as a coroutine; this method returns immediately.
		StartCoroutine (ExecChangeChar ());
	}

	IEnumerator ExecChangeChar ()
	{
		HTTPPacket	packet;
		// Mode 1 updates the front character and any other mode the support character, using the
		// master id at the board index.
		if (m_ModeSetChar == 1) {
			packet	= StaticMonoBehaviour<UserDataManager>.instance.UpdateFrontChara (m_ListCharFilter [m_IdViewChar].master_id);
		} else {
			packet	= StaticMonoBehaviour<UserDataManager>.instance.UpdateSupportChara (m_ListCharFilter [m_IdViewChar].master_id);
		}

		while(packet.isBusy) {

			// Polls once a second until the packet is no longer busy.
			yield return new WaitForSeconds (1.0f);
		}

		yield return new WaitForEndOfFrame();

		// On failure the coroutine ends with no popup and the scene stays open.
		if (!packet.isSucceeded) {
			yield break;
		}

		// メインキャラだったら音声の再生
		if (m_ModeSetChar == 1) {
			GlobalVFXParam vfx;
			vfx				= new GlobalVFXParam();
			vfx.ControlId	= StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById (m_ListCharFilter [m_IdViewChar].master_id).control_id;
			// A master rarity below 2 picks the normal voice set, otherwise the rare one.
			vfx.Rarity		= (StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById (m_ListCharFilter [m_IdViewChar].master_id).rarity < 2 ? VOICE_RARITY.NORMAL : VOICE_RARITY.RARE);
			vfx.Spot		= VOICE_SPOT.CHARACTER_SELECT;
			AudioManager.PlayVoice (AudioConstants.GlobalVFX (vfx));
		}

		Dictionary<string,object>	dict	= new Dictionary<string, object> ();
		dict ["title"]		= "キャラクター変更";
		dict ["message"]	= "キャラクターを変更しました";
		dict ["type"]		= 0;

		// Closing the popup returns to the main scene.
		UIManager.ShowPopup ("PopupCommon", dict, (data) =>
			{
			SceneDirector.instance.NextScene (Scenes.MAIN);
		});
	}

//=============================================================================
//インフォスキルボタン
//=============================================================================
	public void OnClickInfoSkill ()
	{
		Debug.Log ("-------------------------------------------------- SetChar.OnClickInfoSkill()");

		//マスターキャラ情報
		m_Cm		= StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById (m_ListCharFilter[m_IdViewChar].master_id);

		//マスター情報
		m_Sm		= StaticMonoBehaviour<MasterDataManager>.instance.GetSkillById (m_Cm.skill_id);

		Dictionary<string,object>	dict	= new Dictionary<string, object> ();
		dict["nameSkill"]	= m_Sm.name;
		dict["detailSkill"]	= m_Sm.description;

		// Skill levels 1 to 6 select the matching charge and power fields; the "#" in power_text
		// is replaced by the power value, so "#" with lv2_power 30 becomes "30".
		switch (m_ListCharFilter [m_IdViewChar].skill_level) {
		case 1:
			dict["need"]	= m_Sm.lv1_charge + "ブロック";
			dict["result"]	= m_Sm.power_text.Replace ("#", m_Sm.lv1_power.ToString());
			break;
		case 2:
			dict["need"]	= string.Empty + m_Sm.lv2_charge + "ブロック";
			dict["result"]	= m_Sm.power_text.Replace ("#", m_Sm.lv2_power.ToString());
			break;
		case 3:
			dict["need"]	= string.Empty + m_Sm.lv3_charge + "ブロック";
			dict["result"]	= m_Sm.power_text.Replace ("#", m_Sm.lv3_power.ToString());
			break;
		case 4:
			dict["need"]	= string.Empty + m_Sm.lv4_charge + "ブロック";
			dict["result"]	= m_Sm.power_text.Replace ("#", m_Sm.lv4_power.ToString());
			break;
		case 5:
			dict["need"]	= string.Empty + m_Sm.lv5_charge + "ブロック";
			dict["result"]	= m_Sm.power_text.Replace ("#", m_Sm.lv5_power.ToString());
			break;
		case 6:
			dict["need"]	= string.Empty + m_Sm.lv6_charge + "ブロック";
			dict["result"]	= m_Sm.power_text.Replace ("#", m_Sm.lv6_power.ToString());
			break;
		}

		// A charge cost of zero is shown as always active instead of "0ブロック".
		if ((string)dict ["need"] == "0ブロック") {
			dict ["need"]	= "常に発動";
		}
			
		UIManager.ShowPopup ("PopupInfoSkill", dict, null);
	}

//=============================================================================
//衣装変更ボタン
//=============================================================================
	public void OnChangeCharEvo ()
	{
		Debug.Log ("-------------------------------------------------- SetChar.OnChangeCharEvo()");

		StartCoroutine (ChangeCharEvo ());
	}

	IEnumerator ChangeCharEvo ()
	{
		//進化したキャラにIDを変更
		HTTPPacket	packet;
		// The request is skipped entirely during the tap cooldown.
		if (m_WaitChangeChar <= 0) {
			packet	= StaticMonoBehaviour<UserDataManager>.instance.RequestChangeViewCharacterEvolution (m_ListCharFilter [m_IdViewChar].master_id);
		} else {
			yield break;
		}

		//終わるまで待つ
		while(packet.isBusy) {
			yield return new WaitForSeconds (1.0f);
		}

		yield return new WaitForEndOfFrame();

		// On failure nothing on screen changes.
		if (!packet.isSucceeded) {
			yield break;
		}

		//キャラリストの更新
		m_ListChar	= StaticMonoBehaviour<UserDataManager>.instance.GetUserCharacterListByType (m_ModeSetChar);
		// Copies the new evolution value from the refreshed list into the filtered entry with the
		// same master id.
		for (var i = 0; i < m_ListChar.Count; i++) {
			//リストの中から現在>を押しているキャラのIDを探して変更
			if( m_ListCharFilter [m_IdViewChar].master_id == m_ListChar [i].master_id) {
				m_ListCharFilter [m_IdViewChar].evolution = m_ListChar [i].evolution;
				break;
			}
		}

		// Passes flag true so the unchanged index is redrawn; it still returns early if the
		// cooldown was restarted during the wait.
		OnClickChar(m_IdViewChar.ToString (),true);

		//１つ目のキャラはいらないので削除
		if(m_BaseListChar.transform.Find (m_IdViewChar.ToString () + "/setChar/CommonAvatar(Clone)")){
			// The row's old avatar is destroyed and replaced by the evolved one below.
			Destroy (m_BaseListChar.transform.Find (m_IdViewChar.ToString () + "/setChar/CommonAvatar(Clone)").gameObject);
		}
		//変更後をロード
		//リストに衣装チェンジ
		obj						= StaticMonoBehaviour<CommonAvatarLoader>.instance.LoadByUserCharaId (m_ListCharFilter [m_IdViewChar].master_id, AVATAR_SIZE.LARGE);
		obj.transform.parent	= m_BaseListChar.transform.Find (m_IdViewChar.ToString () + "/setChar").transform;
		m_Vec3Pos				= Vector3.zero;
		m_Vec3Pos.y				= -100f;
		obj.transform.localPosition		= m_Vec3Pos;

		//スケール調整
		m_Vec3Scale				= Vector3.one;
		// Sets scale to one instead of the 0.9 used by CreateListChar; the shared vector keeps
		// this until CreateListChar next sets x and y.
		obj.transform.localScale		= m_Vec3Scale;

		Dictionary<string,object>	dict	= new Dictionary<string, object> ();
		dict["title"]			= "衣装変更";
		dict["message"]			= "衣装を変更しました";
		dict["type"]			= 0;
		UIManager.ShowPopup ("PopupCommon", dict, null);
	}

//=============================================================================
//フィルタ帯
//=============================================================================
	public void OnFilter ()
	{
		Debug.Log ("-------------------------------------------------- SetChar.OnFilter()");

		//検索窓行く前の保存値
		Dictionary<string,object>	dict	= new Dictionary<string, object> ();

		// Snapshot taken before the popup opens; the live dictionaries themselves are placed in
		// dict, so the snapshot is what a cancel restores from.
		m_FilterRareTmp								= new Dictionary<string, string>(m_FilterRare);
		m_FilterElementTmp							= new Dictionary<string, string>(m_FilterElement);
		m_TypeSortTmp								= m_TypeSort;
		m_TypeOrderTmp								= m_TypeOrder;

		dict["rare"]		= m_FilterRare;
		dict["element"]		= m_FilterElement;
		dict["sort"]		= m_TypeSort;
		dict["order"]		= m_TypeOrder;

		UIManager.ShowPopup ("PopupSort", dict, (data) => {
			CallbackFilter ((Dictionary<string, object>)data);
		});
	}

	public void CallbackFilter (Dictionary<string, object> data)
	{
		Debug.Log ("-------------------------------------------------- SetChar.CallbackFilter() --- exec : " + data["exec"]);

		//執行ボタン
		if (data["exec"] == "1") {

			bool		onFilter		= false;
			// Remembers the board character's master id (0 if none) so its new index can be found
			// after the list is rebuilt.
			int			viewMasterId	= (0 <= m_IdViewChar) ? m_ListCharFilter [m_IdViewChar].master_id : 0;

			//セットアップ
			m_FilterRareTmp			= new Dictionary<string, string>(m_FilterRare);
			m_FilterElementTmp		= new Dictionary<string, string>(m_FilterElement);

			// sort and order come back from the popup as objects; ToString and then int.Parse
			// convert them.
			m_TypeSort				= int.Parse (data["sort"].ToString());
			m_TypeOrder				= int.Parse (data["order"].ToString());
			Debug.Log("m_TypeSort : " + m_TypeSort + " / m_TypeOrder : " + m_TypeOrder);

			//チェックの入ったレアリティとキャラ属性を取得
			int[] listRare			= new int [m_FilterRare.Count];
			// Each array has one slot per filter key: a ticked key stores its own number and an
			// unticked one 9999, so Contains rejects that value. Example: rare
			// {"0":"1","1":"0","2":"1"} gives [0, 9999, 2], which removes rarity 1.
			int[] listElement		= new int [m_FilterElement.Count];

			string condSort         = ((TypeSort)m_TypeSort).ToString ().ToLower ();
			Debug.Log ("condSort : " + condSort);
			for (var i = 0; i < m_FilterRare.Count; i++) {

				if (m_FilterRare [i.ToString ()] == "1") {		//"1"はONフラグ
					listRare [i]			= i;

				} else {
					Debug.Log("onFilter true");
					onFilter		= true;
					listRare [i]			= 9999;
				}
			}

			for (var i = 0; i < m_FilterElement.Count; i++) {

				if (m_FilterElement [i.ToString ()] == "1") {	//"1"はONフラグ
					listElement [i]			= i;
				} else {
					Debug.Log("onFilter true");
					onFilter		= true;
					listElement [i]			= 9999;
				}
			}
			Debug.Log("***** on filter : " + onFilter);

			// With no unticked box and sort 0, master-list order is kept: order 1 copies the list
			// as it is and any other order reverses it.
			if(!onFilter && m_TypeSort == 0x00) {
				//レア度選択解除の場合
				Debug.Log("***** default sort!!");
				if (m_TypeOrder == 1) {
					//昇順
					m_ListCharFilter		= new List<UserCharacter>(m_ListChar);
				} else {
					//降順
					m_ListCharFilter		= new List<UserCharacter>();
					for (var i = m_ListChar.Count - 1; 0 <= i; i--) {
						m_ListCharFilter.Add (m_ListChar[i]);
					}
				}

			} else {

				m_ListCharFilter		= new List<UserCharacter>();
				IOrderedEnumerable<UserCharacter> tmpList = null;
				// Otherwise characters must pass both filters and are sorted by the UserCharacter
				// property whose name is the TypeSort name in lower case, read by reflection;
				// order 0 sorts ascending and any other value descending.
				if (m_TypeOrder == 0) {
					//昇順
					tmpList	= from x in m_ListChar where listRare.Contains (x.master_rare) && listElement.Contains (x.master_attribution) orderby x.GetType ().GetProperty (((TypeSort)m_TypeSort).ToString().ToLower ()).GetValue (x, null) select x;
				} else {
					//降順
					tmpList = from x in m_ListChar where listRare.Contains (x.master_rare) && listElement.Contains (x.master_attribution) orderby x.GetType ().GetProperty (((TypeSort)m_TypeSort).ToString().ToLower ()).GetValue (x, null) descending select x;
				}

				foreach (var d in tmpList) {
					m_ListCharFilter.Add (d);
				}
			}

			// Destroy takes effect at the end of the frame, so the old rows are detached from
			// the parent before CreateListChar adds the new ones under the same names.
			foreach (Transform child in m_BaseListChar.transform) {
				Destroy (child.gameObject);
			}
			m_BaseListChar.transform.DetachChildren ();

			//全キャラ一覧表示作成
			m_IdSetChar		= -0x01;
			CreateListChar ();
			// Re-finds the board character in the new list; -1 means it was filtered out, so its
			// buttons and the change button are turned off.
			m_IdViewChar	= m_ListCharFilter.FindIndex (x => x.master_id == viewMasterId);
			if (m_IdViewChar < 0) {
				m_ObjBtnInfoSkill.SetActive (false);
				m_BtnChangeCharEvo.SetActive (false);
				m_BtnVoice.SetActive (false);
				m_ContentSetChar.transform.Find ("btn_change").GetComponent<EffectButton> ().enabled	= false;
			}

		} else {
			//スキップしたら値を戻す
			m_FilterRare			= new Dictionary<string, string>(m_FilterRareTmp);
			// Cancel restores the filters and sort from the snapshot taken in OnFilter.
			m_FilterElement			= new Dictionary<string, string>(m_FilterElementTmp);
			m_TypeSort				= m_TypeSortTmp;
			m_TypeOrder				= m_TypeOrderTmp;
		}
	}

//=============================================================================
//キャラボイスボタンを押した時
//=============================================================================
	public void OnClickVoice()
	{
		Debug.Log ("-------------------------------------------------- SetChar.OnClickVoice()");

		// Only main mode plays voices.
		if (m_ModeSetChar == 1) {

			GlobalVFXParam vfx;
			vfx				= new GlobalVFXParam();
			vfx.ControlId	= StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById (m_ListCharFilter [m_IdViewChar].master_id).control_id;
			vfx.Rarity		= (    StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById (m_ListCharFilter [m_IdViewChar].master_id).rarity < 2
				               ?	VOICE_RARITY.NORMAL
				               :	VOICE_RARITY.RARE);
			//7~10はキャラ別なのでそれ以外をランダムに指定　7～10は入れると別タイプの一部のキャラボイスの一部がだめ
			int randam		 = UnityEngine.Random.Range (1, 14);
			// Random.Range with int arguments excludes the upper bound, so the spot is a value
			// from 1 to 13 cast to VOICE_SPOT.
			vfx.Spot		= (VOICE_SPOT) randam;
			AudioManager.PlayVoice (AudioConstants.GlobalVFX (vfx));
		}
	}

//=============================================================================
//前と同じキャラをしていたら＞を付けない
//=============================================================================
	bool IsSelectSameChara()
	{
		// Main mode compares against the support character and support mode against the front
		// character; the result is true when both share a control_id.
		if (m_ModeSetChar == 1) {
			//サポートチェック
			if (StaticMonoBehaviour<UserDataManager>.instance.Proxy.SupportChara == 0x00) {
				// A support character of 0 (none set) counts as different.
				return false;
			}

			MasterData.CharacterMaster		oldMc		= StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById (StaticMonoBehaviour<UserDataManager>.instance.Proxy.SupportChara);
			MasterData.CharacterMaster		newMc		= StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById (m_ListCharFilter [m_IdViewChar].master_id);

			if (oldMc.control_id == newMc.control_id) {
				return true;
			}
		} else {
			//メインチェック
			MasterData.CharacterMaster		oldMc		= StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById (StaticMonoBehaviour<UserDataManager>.instance.Proxy.FrontChara);
			MasterData.CharacterMaster		newMc		= StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById (m_ListCharFilter [m_IdViewChar].master_id);

			if (oldMc.control_id == newMc.control_id) {
				return true;
			}
		}
		return false;
	}
}
