/*
 * Drives the gacha result screen. It loads the result layout and, outside the tutorial, refreshes
 * user, gacha, character and event point data from the server. It then reveals each drawn entry
 * one by one through a frame-counted step machine in Update. OnStart builds one result box per
 * entry of the proxy's result list and marks the handler ready. Update walks m_Cnt through the
 * list, using m_EffectManager to track each entry as not started (0), in progress (1) or done (2),
 * and m_ProcCnt to count finished entries. Skip jumps to a bulk reveal; once every entry is done
 * it shows a merge summary, chains gift popups through CheckGift and enables back and retry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

//===========================================================
// <T>ガチャ結果クラス.</T>
//===========================================================
public class GachaResultHandler : SceneBase {

	//=========================================================
	// <T>定数.</T>
	//=========================================================
	private const int WAIT_EFFECT_FADEIN = 60;
	/// <summary>
	/// Waits are counted in Update calls, one per frame. A step that tests m_Wait &gt; N moves on
	/// only after N+1 increments: with WAIT_EFFECT_EKUBO at 20, m_Wait climbs from 0 to 20 over 21
	/// frames and the 22nd frame advances. WAIT_EFFECT_FADEIN applies only before the first entry.
	/// </summary>
	private const int WAIT_EFFECT_EKUBO = 20;
	private const int WAIT_EFFECT_SKILLMAX = 100;
	private const int WAIT_EFFECT_FINISH = 20;

	//=========================================================
	// <T>変数.</T>
	//=========================================================
	private static bool isShowTutorialPopup = true;

	/// <summary>
	/// Root of the instantiated result layout. Every button and the result list are found under it
	/// by child name, so renaming a child in the prefab breaks those lookups.
	/// </summary>
	private GameObject m_baseContent;
	/// <summary>
	/// Holds the members of the current gacha group, collected in OnStart. It stays null in the
	/// tutorial branch or when no enabled member matches, and then retry is neither enabled nor
	/// able to open a popup.
	/// </summary>
	private GachaItem m_gachaItem;
	/// <summary>
	/// Same list object as the proxy's ListGachaResult. Its indices line up with
	/// m_ObjBoxGachaResult and m_EffectManager.
	/// </summary>
	private List<ApiData.GachaResult> m_GachaResult;
	private List<ApiData.GachaGift> m_GachaGift;
	/// <summary>
	/// Index of the next gift to show in CheckGift. It only moves forward, so each gift popup
	/// appears once.
	/// </summary>
	private int m_CntGachaGift;
	/// <summary>
	/// Scratch object shared by several steps: a result box in CreateListGachaResult, the 3D avatar
	/// in step 1, then the effect prefab in step 3. Step 2 reads it as the avatar, so nothing may
	/// reassign it between steps 1 and 2.
	/// </summary>
	private GameObject m_Obj;
	/// <summary>
	/// Master data of the character being handled. Step 1 sets it for m_Cnt and steps 5 and 10
	/// overwrite it per entry, so steps 2, 3 and 7 rely on step 1 having been the last to set it.
	/// </summary>
	private MasterData.CharacterMaster m_Cm;
	private ApiData.UserCharacter m_UserChar;
	private List<ApiData.EventInfo> m_EventInfo;
	/// <summary>
	/// Event points keyed by event id as a string. It is null when there are no events or in the
	/// tutorial, and OnClickRetry then reports zero points.
	/// </summary>
	private Dictionary<string,ApiData.EventPoint> m_EventPoint;
	/// <summary>
	/// Parent for the avatar that the photo studio camera renders into its target texture, which
	/// step 2 reads back.
	/// </summary>
	[SerializeField] private GameObject m_CharaSetSpot;
	[SerializeField] private Camera m_CameraPhotoStudio;
	public Sprite ItemIcon_Coin;
	public Sprite ItemIcon_Heart;
	public Sprite ItemIcon_Diamond;
	/// <summary>
	/// Icons for ItemIcon.KIND_ITEM, indexed by obj_id minus one in GetSprite.
	/// </summary>
	[SerializeField] private Sprite[] ItemIcons;

	private GameObject[] m_ObjBoxGachaResult;
	/// <summary>
	/// Reveal state per entry, parallel to m_GachaResult: 0 means not started, 1 means Action was
	/// triggered but the box is not yet filled, 2 means finished. An entry is counted in m_ProcCnt
	/// only when it moves to 2.
	/// </summary>
	private int[] m_EffectManager;
	/// <summary>
	/// Reused as a scratch local position. Avatar placement overwrites y with -50 or -100 and does
	/// not reset it afterwards.
	/// </summary>
	private Vector3 m_Vec3Pos = new Vector3(0f, 0f, 0f);
	private Vector3 m_Vec3Scale = new Vector3(1f, 1f, 1f);
	private Texture2D m_Tex;
	/// <summary>
	/// Current step of the Update state machine. It is -1 both before OnStart finishes and after
	/// all results are shown, and no case matches -1, so Update then does nothing.
	/// </summary>
	private int m_Step = -1;
	/// <summary>
	/// Set only at the end of OnStart. If a fetch there is abandoned it stays false and Update
	/// never starts the reveal.
	/// </summary>
	private bool m_IsReady = false;
	private int m_Wait = 0;
	/// <summary>
	/// Index of the entry the step machine is on. Update stops running steps once it reaches the
	/// result count.
	/// </summary>
	private int m_Cnt = 0;
	/// <summary>
	/// Number of entries that reached state 2. Reaching the result count is what lets step 6 finish
	/// and lets detail popups open.
	/// </summary>
	private int m_ProcCnt = 0;
	private string m_StateEffect = string.Empty;
	/// <summary>
	/// Skill experience to show for the current entry: one per copy of the same character grouped
	/// in step 1.
	/// </summary>
	private int m_ExpSkill = 0;
	/// <summary>
	/// How many of those grouped copies report a skill level-up. It is used to compute the gauge's
	/// starting level.
	/// </summary>
	private int m_LvupSkill = 0;
	/// <summary>
	/// Counters for the merge summary popup in step 6. Both are reset once that popup is shown.
	/// </summary>
	private int m_numSynthesisChar = 0;
	private int m_numCharSkillMax = 0;
	private int m_numItem = 0;
	/// <summary>
	/// Frame sprites indexed by rarity, so rarity values must lie between 0 and 2.
	/// </summary>
	private Sprite[] m_SpriteElement = new Sprite[3];
	/// <summary>
	/// Keeps tutorial proceed and redo from firing more than once. Nothing in this class resets it.
	/// </summary>
	private bool m_ButtonLock = false;

	/// <summary>
	/// This class only clears it. Step 4 waits until other code holding this handler sets it to
	/// true.
	/// </summary>
	public bool m_FinishEffect { get; set; }

	//---------------------------------------------------------------------
	// <T>初期化</T>
	//---------------------------------------------------------------------
	private void Awake() {
		// Only stores the coroutine in m_SceneStart; this method does not start it.
		m_SceneStart = OnStart();
	}

	private IEnumerator OnStart() {
		// Set before any other work and reset in OnSkipDone once the last gift popup closes.
		StaticMonoBehaviour<ApiDataManager>.instance.UseSkipScenes = true;

		//---------------------------------------------------
		// <T>ベース画面読込.</T>
		//---------------------------------------------------
		m_baseContent = ResourceManager.LoadPrefab("Prefabs/UI/Gacha/contentGacha") as GameObject ;
		// Attaching to the Canvas and then resetting local position and scale places the layout at
		// the canvas origin at unit size. m_Vec3Pos is still zero at this point.
		m_baseContent.transform.SetParent(GameObject.Find("Canvas").transform);
		m_baseContent.transform.localPosition = m_Vec3Pos;
		m_baseContent.transform.localScale = m_Vec3Scale;
		// ベース内のパーツ表示を制御
		m_baseContent.transform.FindChild("btnEvent").gameObject.SetActive(false);
		m_baseContent.transform.FindChild("btnBack").gameObject.SetActive(false);
		m_baseContent.transform.FindChild("bgGachaList").gameObject.SetActive(false);
		m_baseContent.transform.FindChild("noticeGacha").gameObject.SetActive(false);
		m_baseContent.transform.FindChild("footer").gameObject.SetActive(false);
		// Only the result footer stays visible; the list screen's controls are hidden.
		m_baseContent.transform.FindChild("footerResult").gameObject.SetActive(true);
		m_baseContent.transform.FindChild("btnHistoryGacha").gameObject.SetActive(false);

		// エレメント属性配列
		var sprites = Resources.LoadAll<Sprite>("Texture/SupportFrame");
		// Copies the first three sprites found in Texture/SupportFrame, in the order LoadAll
		// returns them. The folder needs at least three sprites or the indexing throws.
		for (int i = 0; i < m_SpriteElement.Length; i++) {
			Debug.Log(sprites[i].name);
			m_SpriteElement[i] = sprites[i];
		}

		// スキップボタンの解禁
		if (StaticMonoBehaviour<UserDataManager>.instance.TutorialSystem.IsTutorialDone) {
			// Outside the tutorial the skip button is shown and wired, and the server data below
			// is refreshed before the reveal can start.
			m_baseContent.transform.FindChild("btnSkip").gameObject.SetActive(true);
			m_baseContent.transform.FindChild ("btnSkip").gameObject.GetComponent<EffectButton> ().onClickWhenEffectOver.AddListener (() => {
				OnBtnSkip ();
			});

			//---------------------------------------------------
			// <T>最新のユーザー情報を取得</T>
			//---------------------------------------------------
			{
				// Each fetch retries until it succeeds. While the packet is busy it waits in
				// one-second steps, then waits one more frame. A forced packet ends OnStart at
				// once and leaves m_IsReady false; any other failure sends the request again, with
				// no retry limit.
				var packet = StaticMonoBehaviour<UserDataManager>.instance.FetchUserInfo();
				while (!packet.isSucceeded) {
					while (packet.isBusy) {
						yield return new WaitForSeconds(1);
					}
					yield return new WaitForEndOfFrame();
					if (packet.isForced) {
						yield break;
					}
					if (!packet.isSucceeded) {
						packet = StaticMonoBehaviour<UserDataManager>.instance.FetchUserInfo();
					}
				}
			}
			//---------------------------------------------------
			// <T>最新のガチャ情報を取得</T>
			//---------------------------------------------------
			{
				// Same retry pattern as the user info fetch, for the gacha list that m_gachaItem
				// is built from below.
				var packet = StaticMonoBehaviour<UserDataManager>.instance.RequestListGacha();
				while (!packet.isSucceeded) {
					while (packet.isBusy) {
						yield return new WaitForSeconds (1);
					}
					yield return new WaitForEndOfFrame ();
					if (packet.isForced) {
						yield break;
					}
					if (!packet.isSucceeded) {
						packet = StaticMonoBehaviour<UserDataManager>.instance.RequestListGacha ();
					}
				}
			}
			//---------------------------------------------------
			// <T>最新のユーザーキャラクター情報を取得</T>
			//---------------------------------------------------
			{
				// Same retry pattern again. Step 3 reads these refreshed characters and subtracts
				// this draw's skill gains from them to get the gauge's start.
				var packet = StaticMonoBehaviour<UserDataManager>.instance.FetchUserCharacters(false);
				while (!packet.isSucceeded) {
					while (packet.isBusy) {
						yield return new WaitForSeconds(1);
					}
					yield return new WaitForEndOfFrame();
					if (packet.isForced) {
						yield break;
					}
					if (!packet.isSucceeded) {
						packet = StaticMonoBehaviour<UserDataManager>.instance.FetchUserCharacters(false);
					}
				}
			}

			//---------------------------------------------------
			// <T>ヘッダーメニューを更新</T>
			//---------------------------------------------------
			//コインアニメON
			UIManager.ChangeCondAnimeCoin(false);
			// The header coin animation is switched off while the header redraws, then switched
			// back on.
			UIManager.UpdateHeaderMenu();
			UIManager.DrawShareMenu(true, true, false);
			//コインアニメOFF
			UIManager.ChangeCondAnimeCoin(true);

			//---------------------------------------------------
			// <T>イベントポイント情報取得</T>
			//---------------------------------------------------
			{
				// For each event in the cached EVENT_INFO data, requests its points and polls
				// every frame until the API manager is idle. The result is stored under the event
				// id string, and Dictionary.Add throws if two events share an id.
				m_EventInfo = (List<ApiData.EventInfo>)StaticMonoBehaviour<ApiDataManager>.instance.GetApiData(ApiDataEnum.EVENT_INFO);
				if( m_EventInfo != null && 0 < m_EventInfo.Count ) {
					m_EventPoint = new Dictionary<string,ApiData.EventPoint>();
					for( int cntEvent=0; cntEvent < m_EventInfo.Count; cntEvent++ ) {
						StaticMonoBehaviour<ApiDataManager>.instance.RequestEventPoint(m_EventInfo[cntEvent].id);
						while( StaticMonoBehaviour<ApiDataManager>.instance.IsBusy ) {yield return null;}
						ApiData.EventPoint etp = (ApiData.EventPoint)StaticMonoBehaviour<ApiDataManager>.instance.GetApiData(ApiDataEnum.EVENT_POINT);
						m_EventPoint.Add( m_EventInfo[cntEvent].id.ToString(), etp );
					}
				}
				else {
					m_EventPoint = null;
				}
			}

			//---------------------------------------------------
			// <T>リスナー設定.</T>
			//---------------------------------------------------
			m_baseContent.transform.FindChild("btnReturn").GetComponent<EffectButton>().onClickWhenEffectOver.AddListener(() => {
				//戻るボタン処理.
				OnBtnBack();
			});
			m_baseContent.transform.FindChild("btnRetry").GetComponent<EffectButton>().onClickWhenEffectOver.AddListener(() => {
				// 再挑戦ボタン処理.
				OnClickRetry();
			});


			//---------------------------------------------------
			// <T>データ読込.</T>
			//---------------------------------------------------
			m_gachaItem = null;
			// Collects every enabled member of the current group id into one GachaItem. Each
			// member's num_do is lowered by one, never below zero. Step 6 and OnClickRetry read
			// the first member's values.
			foreach(var gacha in StaticMonoBehaviour<UserDataManager>.instance.Proxy.ListGacha){
				if( gacha.enabled == 1 && gacha.group_id == StaticMonoBehaviour<UserDataManager>.instance.Proxy.GachaGroupId ) {

					if( 0 < gacha.num_do ) {
						gacha.num_do--;
					}
					else {
						gacha.num_do = 0;
					}
					if(m_gachaItem == null){
						m_gachaItem = new GachaItem();
						m_gachaItem.m_GachaGroupId = gacha.group_id;
					}
					m_gachaItem.m_Member.Add( gacha );
				}
			}

			// Back and retry stay disabled until step 6 finishes the reveal.
			m_baseContent.transform.FindChild ("btnReturn").GetComponent<EffectButton> ().enabled = false;
			m_baseContent.transform.FindChild ("btnRetry").GetComponent<EffectButton> ().enabled = false;

			// Gifts are taken from the proxy only outside the tutorial, and their counter starts
			// at zero.
			m_GachaGift = StaticMonoBehaviour<UserDataManager>.instance.Proxy.ListGachaGift;
			m_CntGachaGift = 0;
		}
		else {	// チュートリアル中はチュートリアルボタンを表示
			// Tutorial branch: the normal and tutorial buttons are all hidden, and
			// OnTutorial_GachaResultEffectOver shows the tutorial ones after the reveal.
			m_baseContent.transform.FindChild("btnReturn").GetComponent<EffectButton>().SetActive(false);
			m_baseContent.transform.FindChild("btnRetry").GetComponent<EffectButton>().SetActive(false);
			m_baseContent.transform.FindChild("btnRedo").GetComponent<EffectButton>().SetActive(false);
			m_baseContent.transform.FindChild("btnProcceed").GetComponent<EffectButton>().SetActive(false);

			m_baseContent.transform.FindChild("btnProcceed").GetComponent<EffectButton>().onClickWhenEffectOver.AddListener(() => {
				// 次へすすむボタン処理
				if (m_ButtonLock) { return; }
				// The lock is set before stepping, so a second tap during the step change does
				// nothing. Redo shares the same lock, so only one of the two can ever fire.
				m_ButtonLock = true;
				StaticMonoBehaviour<UserDataManager>.instance.TutorialSystem.StepUp().Execute();
			});
			m_baseContent.transform.FindChild("btnRedo").GetComponent<EffectButton>().onClickWhenEffectOver.AddListener(() => {
				// やりなおすボタン処理
				if (m_ButtonLock) { return; }
				m_ButtonLock = true;
				StaticMonoBehaviour<UserDataManager>.instance.TutorialSystem.StepDown().Execute();
			});

		}

		//---------------------------------------------------
		// <T>リスト作成.</T>
		//---------------------------------------------------
		CreateListGachaResult();
		//---------------------------------------------------
		// <T>変数初期化.</T>
		//---------------------------------------------------
		m_EffectManager = new int[m_GachaResult.Count];

		// m_EffectManager was just sized from the finished list, with all entries at 0. Setting
		// m_Step to 0 last lets Update begin with the fade-in wait.
		m_State = SCENE_STATE.READY;
		m_FinishEffect = false;
		m_IsReady = true;
		m_Step = 0;
	}

	//---------------------------------------------------------------------
	// <T>ガチャ結果リスト作成</T>
	//---------------------------------------------------------------------
	private void CreateListGachaResult() {
		// Builds one boxGachaResult per drawn entry under listCharResult, named by its index, and
		// keeps each in m_ObjBoxGachaResult for the step machine.
		GameObject listCharResult = m_baseContent.transform.FindChild("listCharResult").gameObject ;

		m_GachaResult = StaticMonoBehaviour<UserDataManager>.instance.Proxy.ListGachaResult;
		// 生成したガチャ結果オブジェクトを保持
		m_ObjBoxGachaResult = new GameObject[m_GachaResult.Count];

		for (int cnt = 0; cnt < m_GachaResult.Count; cnt++) {

			// キャラIDがあるならマスター情報取るよ
			if (m_GachaResult[cnt].chara_id > 0) {
				// m_Cm keeps the previous character's data when an entry has no character, which
				// is why the rarity test below also checks chara_id.
				m_Cm = StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById (m_GachaResult [cnt].chara_id);
			}

			// プレハブ読込.
			m_Obj = ResourceManager.LoadPrefab("Prefabs/UI/Gacha/boxGachaResult") as GameObject;
			m_Obj.name = cnt.ToString ();
			m_ObjBoxGachaResult [cnt] = m_Obj;

			// For a character of rarity 2 or above, image takes image2's sprite. Lower rarities
			// keep the prefab's default.
			if (m_GachaResult[cnt].chara_id > 0 && m_Cm.rarity >= 2) { // SR以上だった場合
				 m_Obj.transform.FindChild("Ekubo/Ekubo/image").GetComponent<Image>().sprite = m_Obj.transform.FindChild ("Ekubo/Ekubo/image2").GetComponent<Image> ().sprite;
			}

			// 追加
			UIUtil.AddChild(listCharResult, m_Obj);
		}
	}

	//---------------------------------------------------------------------
	// <T>更新処理.</T>
	//---------------------------------------------------------------------
	private void Update() {
		// Runs one step per frame once OnStart has finished and entries remain. Characters usually
		// go 0, 1, 2, 3, 4, 5, 6; entries with hearts go 1, 7, 8, 6; items go 1, 11, 12, 6; skip
		// forces 9, 10, 6. Step 6 either moves m_Cnt on and returns to 0 or, when every entry is
		// done, finishes and sets m_Step to -1.
		if (m_IsReady && m_Cnt < m_GachaResult.Count) {
			switch (m_Step) {
			case 0:
				// victor(0)-defeat(1)-victorby(2)
				// ALL演出終了判定用
				if (m_Cnt > 0) {
					// 2がはいてたらスルーー
					if (m_EffectManager [m_Cnt] >= 2) {
						// An entry that is already finished, such as a duplicate handled with an
						// earlier copy, is passed over without a wait. The step stays 0, so the
						// next entry is checked on the next frame.
						m_Cnt++;
					} else {
						m_Step++;
					}
				}
				// CM入るまでは時間まち
				else {
					// Only the first entry waits for the fade-in: 61 frames of counting, then it
					// moves on in the 62nd.
					if (m_Wait > WAIT_EFFECT_FADEIN) {
						m_Step++;
						m_Wait = 0;
					} else {
						m_Wait++;
					}
				}
				break;
			case 1:
				// Starts the entry's box animation, marks it in progress and picks the effect name
				// from whether the character is new, its rarity, or the skill results.
				m_ExpSkill = 0;		//経験値量を格納
				m_ObjBoxGachaResult[m_Cnt].GetComponent<Animator>().SetTrigger("Action");
				m_EffectManager[m_Cnt] = 1;
				if (m_GachaResult [m_Cnt].chara_id > 0) {
					m_Cm = StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById (m_GachaResult [m_Cnt].chara_id);
					if( m_GachaResult[m_Cnt].exist == 0 ) {
						// New character: N and RARE get their own effect names, and every other
						// rarity uses the SR one.
						if (m_Cm.rarity == MasterData.Rarity.N) {
							m_StateEffect = "NewCharacterN";
						} else if (m_Cm.rarity == MasterData.Rarity.RARE) {
							m_StateEffect = "NewCharacterR";
						} else {
							m_StateEffect = "NewCharacterSR";
						}
					}
					else if( m_GachaResult[m_Cnt].exist == 1 && m_GachaResult [m_Cnt].heart <= 0 ) {
						// Owned character turned into skill experience. Later entries of the same
						// character without hearts are started now as well and counted into
						// m_ExpSkill and m_LvupSkill, so step 5 finishes them together with this
						// one.
						if( m_GachaResult[m_Cnt].skill_lvmax == 1 ) {
							m_StateEffect = "SkillLvUpMax";
						}
						else {
							m_StateEffect = "SkillLvUp";
						}
						//解放回数を確認
						m_ExpSkill = 1;
						if( m_GachaResult[m_Cnt].skill_lvup == 1 ) {
							m_LvupSkill = 1;
						}
						else {
							m_LvupSkill = 0;
						}
						// Example: entries A, B, A, A with A owned and the last A reporting
						// skill_lvup gives m_ExpSkill 3 and m_LvupSkill equal to this entry's flag
						// plus 1. A later copy that reaches max level forces SkillLvUpMax and
						// stops the scan, leaving copies after it at 0 for their own turn.
						for( int cnt=m_Cnt+1;cnt < m_GachaResult.Count; cnt++ ) {
							if( m_Cm.id == m_GachaResult[cnt].chara_id && m_GachaResult[cnt].heart <= 0 ) {
								m_ObjBoxGachaResult[cnt].GetComponent<Animator>().SetTrigger("Action");
								m_EffectManager[cnt] = 1;
								m_ExpSkill++;
								if( m_GachaResult[cnt].skill_lvup == 1 ) {
									m_LvupSkill++;
									//SkillレベルアップMaxならexpは確定でOK
									if( m_GachaResult[cnt].skill_lvmax == 1 ) {
										m_StateEffect = "SkillLvUpMax";
										break;
									}
								}
							}
						}
					}
					else if( 0 < m_GachaResult [m_Cnt].heart ) {
						// A character that gave hearts skips the avatar and the effect screen and
						// goes to step 7.
						m_Step = 7;
						break;
					}
				}
				else {
					// An entry with no character is a resource item, handled by step 11.
					m_Step = 11;
					break;
				}

				m_Wait = 0;
				//3Dキャラをつくる
				if (m_Cm.type == MasterData.CharType.GC_CHARA) {
					m_CameraPhotoStudio.gameObject.SetActive(true);
					if (m_CharaSetSpot.transform.FindChild ("CommonAvatar(Clone)") || m_CharaSetSpot.transform.FindChild ("CommonAvatar(Clone)") != null) {
						Destroy (m_CharaSetSpot.transform.FindChild ("CommonAvatar(Clone)").gameObject);
					}
					m_Obj = StaticMonoBehaviour<CommonAvatarLoader>.instance.LoadByMasterId (m_GachaResult [m_Cnt].chara_id, AvatarType.PLAYER, false, AVATAR_SIZE.LARGE, true);
					m_Obj.layer = LayerMask.NameToLayer ("Spine");
					m_Obj.transform.SetParent (m_CharaSetSpot.transform);
					// The shared position is set to (0, -50, 0) here because other steps leave y
					// at -100.
					m_Vec3Pos.z = m_Vec3Pos.x = 0;
					m_Vec3Pos.y = -50;
					m_Obj.transform.localPosition = m_Vec3Pos;
					m_Obj.transform.localScale = Vector3.one;
				}
				m_Step++;
				break;
			case 2:
				//20fめまで待つ
				if (m_Wait > WAIT_EFFECT_EKUBO) {
					// After the wait, puts the avatar's children and grandchildren on the Spine
					// layer; deeper descendants keep their layer. It then copies the camera's
					// target texture into m_Tex through RenderTexture.active and ReadPixels, and
					// step 3 turns it into a sprite.
					m_Wait = 0;
					if (m_Cm.type == MasterData.CharType.GC_CHARA) {
						foreach (Transform child in m_Obj.transform) {
							child.gameObject.layer = LayerMask.NameToLayer ("Spine");
							foreach (Transform child2 in child) {
								child2.gameObject.layer = LayerMask.NameToLayer ("Spine");
							}
						}
						//なんとなくの値で
						m_Tex = new Texture2D ((int)m_CameraPhotoStudio.targetTexture.width, (int)m_CameraPhotoStudio.targetTexture.height, TextureFormat.ARGB32, false, false);
						RenderTexture.active = m_CameraPhotoStudio.targetTexture;
						m_Tex.ReadPixels (new Rect (0, 0, m_CameraPhotoStudio.targetTexture.width, m_CameraPhotoStudio.targetTexture.height), 0, 0);
						m_Tex.Apply ();

						m_CameraPhotoStudio.gameObject.SetActive(false);
					}
					m_Step++;
				} else {
					m_Wait++;
				}
				break;
			case 3:
				//----------------------------------
				//effect
				//----------------------------------
				m_Obj = ResourceManager.LoadPrefab("Prefabs/UI/Gacha/GachaResult");
				m_Obj.transform.SetParent(GameObject.Find("Canvas").transform);
				m_Obj.transform.localPosition = Vector3.zero;
				m_Obj.transform.localScale = Vector3.one;

				if (m_Cm.type == MasterData.CharType.GC_CHARA) {
					m_Obj.GetComponent<GachaResultEffectManager> ().SetParam (m_GachaResult [m_Cnt].chara_id, this,
						m_StateEffect, m_ExpSkill, StaticMonoBehaviour<CommonAvatarLoader> .instance .LoadByMasterId ( m_GachaResult [m_Cnt] .chara_id, AvatarType.PLAYER, false, AVATAR_SIZE .LARGE, true),
						Sprite.Create (m_Tex, new Rect (0, 0, m_Tex.width, m_Tex.height), Vector2.zero, 100, 1, SpriteMeshType.FullRect ));
				} else {
					StaticMonoBehaviour<ResourceManager>.instance.SetupCharacterGcThumbnailById( m_GachaResult [m_Cnt].chara_id ,m_Obj.transform.FindChild("Character/CharacterImg").GetComponent<Image>() );
					m_Obj.transform.FindChild ("Character/CharacterImg/SupportFrame").GetComponent<Image> ().sprite = m_SpriteElement [m_Cm.rarity];
					m_Obj.transform.FindChild("Character/Character_white").GetComponent<Image>().sprite = null;
					StaticMonoBehaviour<ResourceManager>.instance.SetupCharacterGcThumbnailById( m_GachaResult [m_Cnt].chara_id ,m_Obj.transform.FindChild("Character/Character_BL").GetComponent<Image>() );
					m_Obj.GetComponent<GachaResultEffectManager> ().SetParam (m_GachaResult [m_Cnt].chara_id, this,
						m_StateEffect, m_ExpSkill);
				}

				if (m_StateEffect == "SkillLvUp" || m_StateEffect == "SkillLvUpMax") {
					// Gauge values subtract this draw's gains from the refreshed character. With
					// skill_level 5, m_LvupSkill 1, skill_exp 12 and m_ExpSkill 3, the gauge runs
					// from level 4 and exp 9 to level 5 and exp 12.
					m_UserChar = StaticMonoBehaviour<UserDataManager>.instance.GetUserCharacterByMasterId (m_GachaResult [m_Cnt].chara_id);
					m_Obj.GetComponent<GachaResultEffectManager> ().SetParamGage (TypeExp.SKILL, 
						m_UserChar.skill_level - m_LvupSkill,
						m_UserChar.skill_level,
						m_UserChar.skill_exp - m_ExpSkill,
						m_UserChar.skill_exp);
				}

				//初期化
				m_FinishEffect = false;
				// チュートリアル終了時シェアアイコン表示
				if (StaticMonoBehaviour<UserDataManager>.instance.TutorialSystem.IsTutorialDone) {
					// Outside the tutorial, the share icons are redrawn once the effect is on
					// screen.
					UIManager.DrawShareMenu(false, true, true);
				}
				m_Step++;
				break;
			case 4:
				// Waits with no timeout until m_FinishEffect is set.
				if (m_FinishEffect) {
					m_Step++;
				}
				break;
			case 5:
				//---------------------------
				// effect
				//---------------------------
				for (int cnt = 0; cnt < m_EffectManager.Length; cnt++) {
					// Fills every entry still at state 1, which is the current entry plus any
					// copies grouped with it in step 1. Each one gets an avatar or framed
					// thumbnail, then a New or Mix animation, a detail listener, state 2 and a
					// count in m_ProcCnt.
					if (m_EffectManager [cnt] == 1) {
						m_Cm = StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById (m_GachaResult [cnt].chara_id);
						if (m_Cm.type == MasterData.CharType.GC_CHARA) {
							GameObject obj = StaticMonoBehaviour<CommonAvatarLoader>.instance.LoadByMasterId (m_GachaResult [cnt].chara_id, AvatarType.PLAYER, false, AVATAR_SIZE.LARGE, true);
							obj.transform.SetParent (m_ObjBoxGachaResult [cnt] .transform);
							obj.transform.localScale = Vector3.one;
							// Avatars placed in boxes sit at local y -100 and at sibling index 1,
							// so they draw right after the first child.
							m_Vec3Pos.z = m_Vec3Pos.x = 0;
							m_Vec3Pos.y = -100;
							obj.transform.localPosition = m_Vec3Pos;
							obj.transform.SetSiblingIndex (1);
						} else {
							m_ObjBoxGachaResult [cnt].transform.FindChild("support/frame").GetComponent<Image> ().color = new Color (1,1,1,1);
							m_ObjBoxGachaResult [cnt].transform.FindChild("support/charSupport").GetComponent<Image> ().color = new Color (1,1,1,1);
							StaticMonoBehaviour<ResourceManager>.instance.SetupCharacterGcThumbnailById (m_GachaResult [cnt].chara_id, m_ObjBoxGachaResult [cnt].transform.FindChild("support/charSupport").GetComponent<Image> ());
							m_ObjBoxGachaResult [cnt].transform.FindChild("support/frame").GetComponent<Image>().sprite = m_SpriteElement [m_Cm.rarity];
						}

						//New(N->SR,R->SR...きゅーぽん!!)
						if (m_GachaResult [cnt].exist == 0) {
							// New entries show the rarity and element decorations, chosen by child
							// name from the rarity and attribution values.
							m_ObjBoxGachaResult [cnt].GetComponent<Animator> ().SetTrigger ("New");
							m_ObjBoxGachaResult [cnt].transform.FindChild ("Decoration/rarity/" + m_Cm.rarity.ToString ()).gameObject.SetActive (true);
							m_ObjBoxGachaResult [cnt].transform.FindChild ("Decoration/element/" + m_Cm.attribution.ToString ()).gameObject.SetActive (true);
						}
						//auto mix(きゅきゅん!!)
						else if (m_GachaResult [cnt].exist == 1) {
							// Each merged copy counts towards the summary popup.
							m_numSynthesisChar++;
							m_ObjBoxGachaResult [cnt].GetComponent<Animator> ().SetTrigger ("Mix");
						}

						//リスナー設定.
						setButtonDetail (cnt);

						//effect end
						m_EffectManager [cnt] = 2;

						//----------------------------------
						// ALL演出終了判定.
						//----------------------------------
						//win lose effect end.
						m_ProcCnt++;
					}
				}
				m_Step++;
				break;
			case 6:
				// Finished once every entry has reached state 2; otherwise moves to the next index
				// and back to step 0.
				if (m_GachaResult.Count <= m_ProcCnt) {
					if (m_Wait > WAIT_EFFECT_FINISH) {
						m_baseContent.transform.FindChild ("btnSkip").gameObject.SetActive (false);
						if (StaticMonoBehaviour<UserDataManager>.instance.TutorialSystem.IsTutorialDone) {
							m_baseContent.transform.FindChild ("btnReturn").GetComponent<EffectButton> ().enabled = true;

							// Retry is enabled for a group whose first member has reset_type 0 or
							// below, or a positive reset_type with num_do still above 0. A
							// positive reset_type with num_do at 0 leaves it disabled.
							if (m_gachaItem != null) {
								//無限限定でないか
								if (m_gachaItem.m_Member [0].reset_type <= 0  ||	//回数限定のガチャではない
									(m_gachaItem.m_Member [0].reset_type > 0 && m_gachaItem.m_Member [0].num_do > 0) // 回数限定のガチャで残り回数がある
								) {
									m_baseContent.transform.FindChild ("btnRetry").GetComponent<EffectButton> ().enabled = true;
								}
							}
						} else {
							// In the tutorial, the end of the reveal goes to the tutorial buttons
							// instead.
							OnTutorial_GachaResultEffectOver ();
						}

						// -1 matches no case, so the machine stops here.
						m_Step = -1;

						// The summary lists merged characters and characters over the skill limit,
						// with ten hearts per limited character; for example, 2 characters give 20
						// hearts. CheckGift runs after the popup closes, or at once when there is
						// nothing to summarise.
						if (m_numCharSkillMax > 0 || m_numSynthesisChar > 0) {
							Dictionary<string, object> parameters_ = new Dictionary<string, object>();
							parameters_.Add("title", "合成結果");
							string message = string.Empty;

							if (m_numSynthesisChar > 0) {
								message = m_numSynthesisChar + "体のキャラクターが自動合成され\nスキル経験値がアップしました";
							}
							if (m_numCharSkillMax > 0) {
								message += "\n" + m_numCharSkillMax + "体のキャラクターがスキル上限のため\nハート" + (m_numCharSkillMax * 10).ToString() + "個に変換されました";
							}
							parameters_.Add("message", message);
							parameters_.Add("type", 0);

							m_numSynthesisChar = 0;
							m_numCharSkillMax = 0;

							UIManager.ShowPopup("PopupCommon", parameters_, CheckGift );
						}
						else {
							CheckGift(null);
						}
					} else {
						m_Wait++;
					}
				} else {
					m_Cnt++;
					m_Step = 0;
				}
				break;
			case 7:
				// Heart entry: after the wait, fills the box, plays the heart sound and the
				// SkillMaxIn animation, and finishes the entry in one frame. m_Cm still holds the
				// data step 1 looked up.
				if (m_Wait > WAIT_EFFECT_EKUBO) {
					m_Wait = 0;
					if (m_Cm.type == MasterData.CharType.GC_CHARA) {
						GameObject obj = StaticMonoBehaviour<CommonAvatarLoader>.instance.LoadByMasterId (m_GachaResult [m_Cnt].chara_id, AvatarType.PLAYER, false, AVATAR_SIZE.LARGE, true);
						obj.transform.SetParent (m_ObjBoxGachaResult [m_Cnt] .transform);
						obj.transform.localScale = Vector3.one;
						m_Vec3Pos.z = m_Vec3Pos.x = 0;
						m_Vec3Pos.y = -100;
						obj.transform.localPosition = m_Vec3Pos;
						obj.transform.SetSiblingIndex (1);
					} else {
						m_ObjBoxGachaResult [m_Cnt].transform.FindChild("support/frame").GetComponent<Image> ().color = new Color (1,1,1,1);
						m_ObjBoxGachaResult [m_Cnt].transform.FindChild("support/charSupport").GetComponent<Image> ().color = new Color (1,1,1,1);
						StaticMonoBehaviour<ResourceManager>.instance.SetupCharacterGcThumbnailById (m_GachaResult [m_Cnt].chara_id, m_ObjBoxGachaResult [m_Cnt].transform.FindChild("support/charSupport").GetComponent<Image> ());
						m_ObjBoxGachaResult [m_Cnt].transform.FindChild("support/frame").GetComponent<Image>().sprite = m_SpriteElement [m_Cm.rarity];
					}

					m_numCharSkillMax++;
					m_ObjBoxGachaResult[m_Cnt].GetComponent<Animator>().SetTrigger("SkillMaxIn");
					AudioManager.PlayEffect(AudioConstants.SE(SE.HEART_JG), 1.0f, 128);

					//effect end	
					m_EffectManager[m_Cnt] = 2;

					//リスナー設定.
					setButtonDetail(m_Cnt);

					//win lose effect end.
					m_ProcCnt++;
					m_Step++;
				} else {
					m_Wait++;
				}
				break;
			case 8:
				// Gives the SkillMaxIn animation 101 frames before returning to step 6.
				if (m_Wait > WAIT_EFFECT_SKILLMAX) {
					m_Wait = 0;
					m_Step = 6;
				} else {
					m_Wait++;
				}
				break;
			//リソース
			case 11:
				// Item entry: sets the icon from obj_kind and obj_id and a label such as x100 for
				// obj_value 100, then finishes the entry. No detail listener is added here.
				if (m_Wait > WAIT_EFFECT_EKUBO) {
					m_Wait = 0;

					m_ObjBoxGachaResult [m_Cnt].transform.FindChild("Item").GetComponent<Image>().sprite = GetSprite( (ItemIcon)m_GachaResult[m_Cnt].obj_kind, m_GachaResult[m_Cnt].obj_id );
					m_ObjBoxGachaResult [m_Cnt].transform.FindChild("Item/num").GetComponent<Text>().text = "x" + m_GachaResult[m_Cnt].obj_value;

					m_numItem++;
					m_ObjBoxGachaResult[m_Cnt].GetComponent<Animator>().SetTrigger("ItemGetIn");

					//effect end	
					m_EffectManager[m_Cnt] = 2;

					//win lose effect end.
					m_ProcCnt++;
					m_Step++;
				} else {
					m_Wait++;
				}
				break;
			case 12:
				// Allows 101 frames for the ItemGetIn animation, then returns to step 6.
				if (m_Wait > WAIT_EFFECT_SKILLMAX) {
					m_Wait = 0;
					m_Step = 6;
				} else {
					m_Wait++;
				}
				break;
			case 9:	//ALL
				Debug.Log("9");
				// Skip: removes the effect screen if it is open and starts every entry still at 0,
				// so afterwards every entry is at 1 or 2.
				if (GameObject.Find ("Canvas/GachaResult(Clone)") != null || GameObject.Find ("Canvas/GachaResult(Clone)")) {
					Destroy (GameObject.Find ("Canvas/GachaResult(Clone)").gameObject);
				}
				for (int cnt = 0; cnt < m_EffectManager.Length; cnt++) {
					//まだ実行してなかったらやるよ
					if (m_EffectManager [cnt] == 0) {
						//全て飛ばす演出を入れる♡
						m_EffectManager[cnt] = 1;
						m_ObjBoxGachaResult [cnt].GetComponent<Animator> ().SetTrigger ("Action");
					}
				}
				m_Step++;
				break;
			case 10:
				// After the wait, every entry at 1 is filled in the way its own step would have
				// filled it and counted into m_ProcCnt. Unlike step 11, items also get a detail
				// listener here. All entries then end at 2, so m_ProcCnt equals the result count
				// and step 6 finishes.
				if (m_Wait > WAIT_EFFECT_EKUBO) {
					m_Wait = 0;
					for (int cnt = 0; cnt < m_EffectManager.Length; cnt++) {
						// Entries already at 2 keep the detail listener they were given before.
						if (m_EffectManager [cnt] == 1) {
							//win lose effect end.
							m_ProcCnt++;

							// チャーン
							if (m_GachaResult [cnt].chara_id > 0) {
								m_Cm = StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById (m_GachaResult [cnt].chara_id);
								if (m_Cm.type == MasterData.CharType.GC_CHARA) {
									GameObject obj = StaticMonoBehaviour<CommonAvatarLoader>.instance.LoadByMasterId (m_GachaResult [cnt].chara_id, AvatarType.PLAYER, false, AVATAR_SIZE.LARGE, true);
									obj.transform.SetParent (m_ObjBoxGachaResult [cnt] .transform);
									obj.transform.localScale = Vector3.one;
									m_Vec3Pos.z = m_Vec3Pos.x = 0;
									m_Vec3Pos.y = -100;
									obj.transform.localPosition = m_Vec3Pos;
									obj.transform.SetSiblingIndex (1);
								} else {
									m_ObjBoxGachaResult [cnt].transform.FindChild("support/frame").GetComponent<Image> ().color = new Color (1,1,1,1);
									m_ObjBoxGachaResult [cnt].transform.FindChild("support/charSupport").GetComponent<Image> ().color = new Color (1,1,1,1);
									StaticMonoBehaviour<ResourceManager>.instance.SetupCharacterGcThumbnailById (m_GachaResult [cnt].chara_id, m_ObjBoxGachaResult [cnt].transform.FindChild("support/charSupport").GetComponent<Image> ());
									m_ObjBoxGachaResult [cnt].transform.FindChild("support/frame").GetComponent<Image>().sprite = m_SpriteElement [m_Cm.rarity];
								}
							} else {
								m_ObjBoxGachaResult [cnt].transform.FindChild("Item").GetComponent<Image>().sprite = GetSprite( (ItemIcon)m_GachaResult [cnt].obj_kind, m_GachaResult[cnt].obj_id );
								m_ObjBoxGachaResult [cnt].transform.FindChild("Item/num").GetComponent<Text>().text = "x" + m_GachaResult[cnt].obj_value;

								m_ObjBoxGachaResult[cnt].GetComponent<Animator>().SetTrigger("ItemGetIn");
								m_numItem++;
							}


							//New
							if (m_GachaResult [cnt].chara_id > 0) {
								// An owned entry without hearts counts as merged, whatever value
								// exist holds.
								if (m_GachaResult [cnt].exist == 0) {
									m_ObjBoxGachaResult [cnt].GetComponent<Animator> ().SetTrigger ("New");
									m_ObjBoxGachaResult [cnt].transform.FindChild ("Decoration/rarity/" + m_Cm.rarity.ToString ()).gameObject.SetActive (true);
									m_ObjBoxGachaResult [cnt].transform.FindChild ("Decoration/element/" + m_Cm.attribution.ToString ()).gameObject.SetActive (true);
								} else if( 0 < m_GachaResult[cnt].heart ) {
									m_numCharSkillMax++;
									AudioManager.PlayEffect(AudioConstants.SE(SE.HEART_JG), 1.0f, 128);
									m_ObjBoxGachaResult[cnt].GetComponent<Animator>().SetTrigger("SkillMaxIn");
								}
								else {
									m_numSynthesisChar++;
									m_ObjBoxGachaResult [cnt].GetComponent<Animator> ().SetTrigger ("Mix");
								}
							}
						}

						//リスナー設定.
						if (m_EffectManager [cnt] == 1) {
							setButtonDetail (cnt);
						}
						//effect end
						m_EffectManager [cnt] = 2;
					}
					m_Step = 6;
				} else {
					m_Wait++;
				}
				break;
			}
		}
	}

	//---------------------------------------------------------------------
	// <T>ガチャ報酬チェック</T>
	//---------------------------------------------------------------------
	void CheckGift( object data ) {
		// Shows the gift popups one at a time. Each popup's close callback waits half a second and
		// calls CheckGift again for the next index. Example with two gifts: gift 0, close, 0.5 s,
		// gift 1, close, 0.5 s, then OnSkipDone. With no gift list, as in the tutorial, OnSkipDone
		// runs at once.
		Debug.Log ("-------------------------------------------------- GachaResultHundler.CheckGift()");
		if( m_GachaGift != null && m_CntGachaGift < m_GachaGift.Count ) {
			Debug.Log ("*** gacha gift : obj_kind = " + m_GachaGift[m_CntGachaGift].obj_kind + " / obj_id = " + m_GachaGift[m_CntGachaGift].obj_id + " / obj_value = " +  m_GachaGift[m_CntGachaGift].obj_value );
			Debug.Log ("draw gift : " + m_CntGachaGift);
			Dictionary<string, object> parameters_ = new Dictionary<string,object>();
			parameters_.Add("obj_kind", m_GachaGift[m_CntGachaGift].obj_kind);
			parameters_.Add("obj_id", m_GachaGift[m_CntGachaGift].obj_id);
			parameters_.Add("obj_value", m_GachaGift[m_CntGachaGift].obj_value );
			m_CntGachaGift++;
			UIManager.ShowPopup ("PopupGachaGift", parameters_, (object data_) => {
				StaticMonoBehaviour<AutoTimer>.instance.AddDelay (0.5f, () => {
					CheckGift (data);
				});
			});
		}
		else {
			OnSkipDone (null);
		}
	}

	//---------------------------------------------------------------------
	// <T>Skipボタン処理</T>
	//---------------------------------------------------------------------
	void OnSkipDone( object data ) {
		// Ends the skip scene mode that OnStart turned on.
		Debug.Log ("-------------------------------------------------- GachaResultHundler.OnSkipDone()");
		StaticMonoBehaviour<ApiDataManager>.instance.UseSkipScenes = false;
	}

	//---------------------------------------------------------------------
	// <T>Skipボタン処理</T>
	//---------------------------------------------------------------------
	public void OnBtnSkip() {
		// Hides skip and forces the step machine to step 9 from whatever step it is in, resetting
		// the wait. The steps only run while m_Cnt is below the result count. The photo studio
		// camera is turned off because a reveal interrupted between steps 1 and 2 would otherwise
		// leave it on.
		m_baseContent.transform.FindChild("btnSkip").gameObject.SetActive(false);
		m_Step = 9;
		m_Wait = 0;
		UIManager.DrawShareMenu(true, true, false);
		m_CameraPhotoStudio.gameObject.SetActive(false);
	}

	//---------------------------------------------------------------------
	// <T>戻るボタン処理</T>
	//---------------------------------------------------------------------
	public void OnBtnBack () {
		// Returns to the gacha list scene.
		SceneDirector.instance.NextScene(Scenes.GACHA);
	}

	//---------------------------------------------------------------------
	// <T>再挑戦ボタン処理</T>
	//---------------------------------------------------------------------
	public void OnClickRetry() {
		// Builds the purchase popup parameters for the current group, and does nothing when
		// m_gachaItem is null. Every slot starts at -1, which the popup choice below reads as
		// unset. Each member then fills a one or ten slot by its num, and members with payment_id
		// 1002 use the slots ending in 2.
		Debug.Log ("-------------------------------------------------- GachaResultHundler.OnClickRetry() --- id_group_gacha : " + StaticMonoBehaviour<UserDataManager>.instance.Proxy.GachaGroupId );

		if (m_gachaItem != null) {

			Dictionary<string,object> parameters= new Dictionary<string,object>();
			parameters.Add( "title" ,m_gachaItem.m_Member[0].name );
			parameters.Add( "have_coin" ,-1 );
			parameters.Add( "have_diamond" ,-1 );
			parameters.Add( "have_diamond_bought" ,-1 );
			parameters.Add( "have_event_point" ,-1 );
			if( 0 < m_gachaItem.m_Member[0].limit ) {
				parameters.Add( "limit" ,m_gachaItem.m_Member[0].limit );
				parameters.Add( "num_do" ,m_gachaItem.m_Member[0].num_do );
			}
			else {
				parameters.Add( "limit" , 0 );
				parameters.Add( "num_do" , 0 );
			}
			parameters.Add( "id_one" ,-1 );
			parameters.Add( "need_one" ,-1 );
			parameters.Add( "num_one_step" ,-1 );
			parameters.Add( "num_one_step_max" ,-1 );
			parameters.Add( "one_appeal" ,-1 );
			parameters.Add( "id_ten" ,-1 );
			parameters.Add( "need_ten" ,-1 );
			parameters.Add( "num_ten_step" ,-1 );
			parameters.Add( "num_ten_step_max" ,-1 );
			parameters.Add( "ten_appeal" ,-1 );
			parameters.Add( "id_one2" ,-1 );
			parameters.Add( "need_one2" ,-1 );
			parameters.Add( "num_one2_step" ,-1 );
			parameters.Add( "num_one2_step_max" ,-1 );
			parameters.Add( "one2_appeal" ,-1 );
			parameters.Add( "id_ten2" ,-1 );
			parameters.Add( "need_ten2" ,-1 );
			parameters.Add( "num_ten2_step" ,-1 );
			parameters.Add( "num_ten2_step_max" ,-1 );
			parameters.Add( "ten2_appeal" ,-1 );

			//---------------------------------------------------
			// <T>支払方法をセット.</T>
			//---------------------------------------------------
			for(int cnt = 0; cnt < m_gachaItem.m_Member.Count; cnt++ ) {
				// Holdings are filled only for payment ids present in the group. 1002 reports
				// diamond plus free_diamond, 1004 only diamond, and 1003 the member's event point,
				// or 0 when it is not found.
				if( m_gachaItem.m_Member[cnt].payment_id == 1001 ) {
					parameters[ "have_coin" ] =StaticMonoBehaviour<UserDataManager>.instance.Proxy.UserInfoData.coin;
				}
				else if( m_gachaItem.m_Member[cnt].payment_id == 1002 ) {
					parameters[ "have_diamond" ] =StaticMonoBehaviour<UserDataManager>.instance.Proxy.UserInfoData.diamond + StaticMonoBehaviour<UserDataManager>.instance.Proxy.UserInfoData.free_diamond;
				}
				else if( m_gachaItem.m_Member[cnt].payment_id == 1004 ) {
					parameters[ "have_diamond_bought" ] =StaticMonoBehaviour<UserDataManager>.instance.Proxy.UserInfoData.diamond;
				}
				else if( m_gachaItem.m_Member[cnt].payment_id == 1003 ) {
					if( m_EventPoint != null && 0 < m_EventPoint.Count ) {
						if( m_EventPoint.ContainsKey( m_gachaItem.m_Member[cnt].event_id.ToString() ) ) {
							parameters[ "have_event_point" ] =m_EventPoint[ m_gachaItem.m_Member[cnt].event_id.ToString() ].event_point;
						}
						else {
							parameters[ "have_event_point" ] =0;
						}
					}
					else {
						parameters[ "have_event_point" ] =0;
					}
				}
				
				// num 1 fills the one slots and any other num fills the ten slots. Step is filled
				// only for type 11, while max_step and appeal are always filled. A later member
				// with the same num and payment kind overwrites an earlier one.
				if (m_gachaItem.m_Member [cnt].num == 1) {
					if( m_gachaItem.m_Member[cnt].payment_id != 1002 ) {
						parameters ["id_one"] = m_gachaItem.m_Member [cnt].id;
						parameters ["need_one"] = m_gachaItem.m_Member [cnt].payment_num;
						if (m_gachaItem.m_Member [cnt].type == 11) {
							parameters ["num_one_step"] = m_gachaItem.m_Member [cnt].step;
						}
						parameters ["num_one_step_max"] = m_gachaItem.m_Member [cnt].max_step;
						parameters ["one_appeal"] = m_gachaItem.m_Member [cnt].appeal_id;
					}
					else {
						parameters ["id_one2"] = m_gachaItem.m_Member [cnt].id;
						parameters ["need_one2"] = m_gachaItem.m_Member [cnt].payment_num;
						if (m_gachaItem.m_Member [cnt].type == 11) {
							parameters ["num_one2_step"] = m_gachaItem.m_Member [cnt].step;
						}
						parameters ["num_one2_step_max"] = m_gachaItem.m_Member [cnt].max_step;
						parameters ["one2_appeal"] = m_gachaItem.m_Member [cnt].appeal_id;
					}
				} else {
					if( m_gachaItem.m_Member[cnt].payment_id != 1002 ) {
						parameters ["id_ten"] = m_gachaItem.m_Member [cnt].id;
						parameters ["need_ten"] = m_gachaItem.m_Member [cnt].payment_num;
						if (m_gachaItem.m_Member [cnt].type == 11) {
							parameters ["num_ten_step"] = m_gachaItem.m_Member [cnt].step;
						}
						parameters ["num_ten_step_max"] = m_gachaItem.m_Member [cnt].max_step;
						parameters ["ten_appeal"] = m_gachaItem.m_Member [cnt].appeal_id;
					}
					else {
						parameters ["id_ten2"] = m_gachaItem.m_Member [cnt].id;
						parameters ["need_ten2"] = m_gachaItem.m_Member [cnt].payment_num;
						if (m_gachaItem.m_Member [cnt].type == 11) {
							parameters ["num_ten2_step"] = m_gachaItem.m_Member [cnt].step;
						}
						parameters ["num_ten2_step_max"] = m_gachaItem.m_Member [cnt].max_step;
						parameters ["ten2_appeal"] = m_gachaItem.m_Member [cnt].appeal_id;
					}
				}
			}

			//---------------------------------------------------
			// <T>ガチャのタイプに応じてポップアップを変更</T>
			//---------------------------------------------------
			if (parameters ["id_one"].ToString () != "-1" && parameters ["id_one2"].ToString () != "-1") {
				// Setting both a one slot and a one2 slot selects PopupGacha2. Otherwise a first
				// member with a positive limit selects PopupGacha1, else PopupGacha. For example,
				// members with num 1 and num 10 both paid with 1001 leave id_one2 at -1.
				UIManager.ShowPopup ("PopupGacha2", parameters, (object data) => {
					ExecGacha ((Dictionary<string,object>)data);
				});
			} else {
				if (m_gachaItem.m_Member [0].limit > 0) {
					UIManager.ShowPopup ("PopupGacha1", parameters, (object data) => {
						ExecGacha ((Dictionary<string,object>)data);
					});
				} else {
					UIManager.ShowPopup ("PopupGacha", parameters, (object data) => {
						ExecGacha ((Dictionary<string,object>)data);
					});
				}
			}



		}
	}
	
	//---------------------------------------------------------------------
	// <T>ポップアップ選択後のガチャ実行処理</T>
	//---------------------------------------------------------------------
	public void ExecGacha(Dictionary<string, object> data) {
		// Starts a draw only if the popup's result holds exec. Its value is passed on as the gacha
		// id string.
		Debug.Log ("-------------------------------------------------- GachaResultHundler.ExecGacha(Dictionary<string, object> data)");
		if (data.ContainsKey("exec")) {
			StartCoroutine(ProcGacha(System.Convert.ToString(data["exec"])));
		}
	}

	//---------------------------------------------------------------------
	// <T>ガチャ実行</T>
	//---------------------------------------------------------------------
	private IEnumerator ProcGacha( string id_gacha ) {
		Debug.Log ("-------------------------------------------------- GachaResultHundler.ProcGacha(id_gacha : " + id_gacha + ")");
		// Sends the draw and waits in one-second steps while the user data manager is busy, then
		// one more frame. It stops quietly if the packet failed; on success the effect scene is
		// loaded.
		int packetNumber = StaticMonoBehaviour<UserDataManager>.instance.RequestExecGacha( id_gacha );
		while (StaticMonoBehaviour<UserDataManager>.instance.IsBusy) {
			yield return new WaitForSeconds( 1 );
		}
		
		yield return new WaitForEndOfFrame();
		if( ! HTTP.PacketSuccession( packetNumber ) ) {
			yield break;
		}
		
		//---------------------------------------------------
		// <T>ガチャ演出に移行.</T>
		//---------------------------------------------------
		SceneDirector.instance.NextScene(Scenes.GACHA_EFFECT);
	}

	//---------------------------------------------------------------------
	// <T>演出が終わったあとに実行する処理</T>
	//---------------------------------------------------------------------
	private void OnTutorial_GachaResultEffectOver(){
		// Returns without showing buttons while a tutorial popup is open. isShowTutorialPopup is
		// static, so only the first call in the process shows tutorial page 2 and then the proceed
		// button. Later calls show redo and proceed at once.
		if (PopupTutorial.IsOpen) { return; }
		if (isShowTutorialPopup) {
			isShowTutorialPopup = false;
			var tutorialAct = new NoParameterDel(()=> {
				m_baseContent.transform.FindChild("btnProcceed").GetComponent<EffectButton>().SetActive(true);
			});
			PopupTutorial.Show( tutorialAct, new int[]{ 2 } );
		}
		else {
			m_baseContent.transform.FindChild("btnRedo").GetComponent<EffectButton>().SetActive(true);
			m_baseContent.transform.FindChild("btnProcceed").GetComponent<EffectButton>().SetActive(true);
		}
	}

	//---------------------------------------------------
	// <ボタン詳細リスナー設定>
	//---------------------------------------------------
	private void setButtonDetail(int index) {
		// Adds a listener capturing this index. Listeners are never removed, so each call adds one
		// more.
		m_ObjBoxGachaResult[index].transform.FindChild("btnDetail").GetComponent<Button>().onClick.AddListener(() => onClickCharaDetail(index));
	}
	//---------------------------------------------------------------------
	// <T>キャラ詳細ボタン処理</T>
	//---------------------------------------------------------------------
	public void onClickCharaDetail(int index) {
		Debug.Log ("-------------------------------------------------- GachaResultHundler.onClickCharaDetail(index : " + index + ") --- chara_id : " + m_GachaResult [index].chara_id);
		// Detail popups open only after every entry is finished, so taps during the reveal do
		// nothing.
		if ( m_GachaResult.Count <= m_ProcCnt ) {
			
			Dictionary<string,object> params_ = new Dictionary<string,object>();
			params_ ["id"] = m_GachaResult [index].chara_id;
			UIManager.ShowPopup ("CharaWindow",params_);
			
		}
	}

	/// <summary>
	/// Maps an item kind to its icon. KIND_ITEM is 1-based: obj_id 3 gives ItemIcons[2], and an
	/// obj_id above the array length gives null. Any kind not listed falls back to the coin icon.
	/// </summary>
	private Sprite GetSprite( ItemIcon itemIcon, int obj_id ) {
		switch (itemIcon) {
		case ItemIcon.KIND_COIN: 
			return ItemIcon_Coin;
		case ItemIcon.KIND_HEART: 
			return ItemIcon_Heart;
		case ItemIcon.KIND_DIAMOND: 
			return ItemIcon_Diamond;
		case ItemIcon.KIND_ITEM: {
				if ( ItemIcons != null && ItemIcons.Length >= obj_id)
					return ItemIcons[obj_id-1];
				return null;}
		}
		return ItemIcon_Coin;
	}
}
