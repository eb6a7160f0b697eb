/*
 * Drives the event top screen, choosing between a ranking-style layout and a bingo layout (event
 * type 3) from the first event in the cached event info. Awake stores the OnStart coroutine, which
 * loads event data, waits on API requests, downloads banner images, fetches the player's own
 * rankings and then calls SetupUI to fill labels, reward icons and the active page. Button
 * handlers open popups, web views or other scenes, and OnClickButton dispatches to them by name.
 * Update slides the main page and the helper-setting page sideways over a few frames after
 * OnClickCursor starts a move, and OnDestroy releases downloaded sprites.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using MasterData;

public class EventScreen : SceneBase
{
	/// <summary>
	/// Each value's position is the int that UI buttons pass to OnClickButton, and its name is
	/// turned into the handler name, so reordering or renaming values changes which handler a
	/// button reaches.
	/// </summary>
	private enum BUTTON_INDEX
	{
		PUZZLE,
		RANKINGLIST,
		REWARD,
		RANKINGREWARD,
		EVENTGACHA,
		RULE,
		HOME,
		BINGO,
		BINGOREWARD
	}

	/// <summary>
	/// Filled by FetchEventData; stays 0 when no event info is cached, which ShowEventWebView
	/// treats as "no event".
	/// </summary>
	private int m_EventId;

	private int m_BannerVersion;

	/// <summary>
	/// The event's info_end string; SetupUI parses it with DateTime.Parse, and an empty or null
	/// value blanks the duration label.
	/// </summary>
	private string m_FinishTimestamp;

	[SerializeField]
	private NumberManager m_EventPointLabel;

	[SerializeField]
	private Text m_DurationLabel;

	[SerializeField]
	private Text playerName;

	[SerializeField]
	private Image playerIcon;

	[SerializeField]
	private Text[] m_DateStartRanking;

	[SerializeField]
	private Image m_BgEvent;

	[SerializeField]
	private Image m_BannerNoRank;

	[SerializeField]
	private Image m_Logo;

	[SerializeField]
	private Image m_BgSeason;

	[SerializeField]
	private Image m_BgSeasonBingo;

	[SerializeField]
	private GameObject m_InfoReward;

	[SerializeField]
	private GameObject m_ObjBgEvent;

	[SerializeField]
	private GameObject m_Line;

	[SerializeField]
	private GameObject m_Footer;

	[SerializeField]
	private GameObject m_BtnGacha;

	[SerializeField]
	private Image m_ImgBannerTop;

	[SerializeField]
	private Image m_ImgBannerBottom;

	[SerializeField]
	private Text m_TxtSheetDetail;

	[SerializeField]
	private Text m_TxtBingoDetail;

	[SerializeField]
	private Image m_IconBingo;

	[SerializeField]
	private Image m_IconBingo_item;

	[SerializeField]
	private Image m_IconBingo_char;

	[SerializeField]
	private Sprite m_SprBlank;

	[SerializeField]
	private Text m_TxtNumGetBingo;

	/// <summary>
	/// One sheet-change button per bingo group, indexed the same as group_list; the button of the
	/// group being played is hidden.
	/// </summary>
	[SerializeField]
	private GameObject[] m_ChangeHalf;

	private ApiData.EventBingoInfo m_EventBingoInfo;

	[SerializeField]
	private GameObject m_iconNextRewardScore;

	[SerializeField]
	private GameObject m_iconNextRewardPoint;

	[SerializeField]
	private GameObject m_objRemainNextReward;

	[SerializeField]
	private NumberManager m_TotalValue;

	[SerializeField]
	private NumberManager m_RemainNextReward;

	[SerializeField]
	private Image m_GageRemainNextReward;

	[SerializeField]
	private Image m_Icon;

	[SerializeField]
	private Image m_Icon_item;

	[SerializeField]
	private Image m_Icon_char;

	[SerializeField]
	private Text m_TxtNotice;

	[SerializeField]
	private Text m_TxtNumGet;

	[SerializeField]
	private GameObject m_TxtKiloTotal;

	[SerializeField]
	private GameObject m_TxtKiloReward;

	[SerializeField]
	private Sprite ItemIcon_Coin;

	[SerializeField]
	private Sprite ItemIcon_Heart;

	[SerializeField]
	private Sprite ItemIcon_Diamond;

	[SerializeField]
	private Sprite[] ItemIcons;

	[SerializeField]
	private GameObject m_objFrameChar;

	[SerializeField]
	private Image IconFooterPoint;

	[SerializeField]
	private GameObject m_BtnCursorLeft;

	[SerializeField]
	private GameObject m_BtnCursorRight;

	[SerializeField]
	private GameObject m_objFrameCharMain;

	[SerializeField]
	private GameObject m_objFrameSupport;

	[SerializeField]
	private GameObject m_objFrameCharHelper1;

	[SerializeField]
	private GameObject m_objFrameCharHelper2;

	[SerializeField]
	private EffectButton m_btnChangeHelper1;

	[SerializeField]
	private EffectButton m_btnChangeHelper2;

	[SerializeField]
	private EffectButton m_btnChangeSupport;

	[SerializeField]
	private Sprite[] m_sprElements;

	[SerializeField]
	private GameObject banInput;

	private DownLoadImageData m_DownLoadImageData;

	private EventRankListItem playerEventDetail;

	private ApiData.EventInfo eventInfo;

	private ApiData.EventPoint m_EventPoint;

	private ApiData.EventNextReward m_EventNextReward;

	/// <summary>
	/// Selects both the page shown (ParsonalWindow or ParsonalWindowNoRank) and whether the no-rank
	/// banner is downloaded and later destroyed.
	/// </summary>
	private bool m_IsRankingOpen;

	private CharacterMaster m_Cm;

	private ApiData.UserCharacter m_Uc;

	/// <summary>
	/// Assigned in SetupUI from a named child, so Update must not run a slide before SetupUI has
	/// set it.
	/// </summary>
	private GameObject m_ObjPageMain;

	[SerializeField]
	private GameObject m_ObjPageHelperSetting;

	/// <summary>
	/// Frame counter of the page slide; -1 means idle, and OnClickCursor sets it to 0 to start a
	/// move.
	/// </summary>
	private int m_CntAnime = -1;

	/// <summary>
	/// Direction of the slide: 0 moves the pages toward +x, any other value toward -x.
	/// </summary>
	private int m_ModeMoveWindow;

	/// <summary>
	/// Total slide distance shared by all instances: with 6 frames each Update moves the pages 540
	/// / 6 = 90 units, reaching 540 after 6 frames.
	/// </summary>
	private static float m_MoveFull = 540f;

	private static int m_FrameAnime = 6;

	/// <summary>
	/// Scratch copies of the two pages' local positions, rewritten on each animated frame.
	/// </summary>
	private Vector3 m_Vec3_1;

	private Vector3 m_Vec3_2;

	[SerializeField]
	private GameObject m_UnconsumeHeart;

	[SerializeField]
	private Text m_UnconsumeHeartText;

	/// <summary>
	/// Shows the beginner heart notice only for beginner users; the label's designer text is used
	/// as a format template with the beginner level as argument {0}.
	/// </summary>
	private void SetupBeginnerHeart()
	{
		ApiData.UserInfo userInfoData = StaticMonoBehaviour<UserDataManager>.instance.Proxy.UserInfoData;
		if (!(userInfoData == null) && userInfoData.is_beginner)
		{
			m_UnconsumeHeartText.text = string.Format(m_UnconsumeHeartText.text, userInfoData.beginner_level);
			m_UnconsumeHeart.SetActive(true);
		}
	}

	/// <summary>
	/// Releases sprites built from downloaded images; only sprites whose name is empty are
	/// destroyed, and DestroyImmediate with true is allowed to remove the underlying asset.
	/// </summary>
	private void OnDestroy()
	{
		if (m_Logo != null && m_Logo.sprite != null && m_Logo.sprite.name.Equals(string.Empty))
		{
			UnityEngine.Object.DestroyImmediate(m_Logo.sprite, true);
		}
		m_Logo.sprite = null;
		// The no-rank banner is only downloaded when ranking is closed, so it is only cleaned up
		// in that case.
		if (!m_IsRankingOpen)
		{
			if (m_BannerNoRank != null && m_BannerNoRank.sprite != null && m_BannerNoRank.sprite.name.Equals(string.Empty))
			{
				UnityEngine.Object.DestroyImmediate(m_BannerNoRank.sprite, true);
			}
			m_BannerNoRank = null;
		}
		// Type 3 is the bingo layout, the only case where the top banner is downloaded.
		if (eventInfo.type == 3)
		{
			if (m_ImgBannerTop != null && m_ImgBannerTop.sprite != null && m_ImgBannerTop.sprite.name.Equals(string.Empty))
			{
				UnityEngine.Object.DestroyImmediate(m_ImgBannerTop.sprite, true);
			}
			m_ImgBannerTop = null;
		}
	}

	/// <summary>
	/// The duration label stays hidden until SetupUI has replaced its format text with the finish
	/// time.
	/// </summary>
	private void Awake()
	{
		m_SceneStart = OnStart();
		m_DurationLabel.gameObject.SetActive(false);
		SetupBeginnerHeart();
	}

	private void Update()
	{
		// Each frame of a slide moves both pages by the same step so they stay side by side; after
		// m_FrameAnime frames the counter returns to -1.
		if (m_CntAnime != -1)
		{
			m_Vec3_1 = m_ObjPageMain.transform.localPosition;
			m_Vec3_2 = m_ObjPageHelperSetting.transform.localPosition;
			if (m_ModeMoveWindow == 0)
			{
				m_Vec3_1.x += m_MoveFull / (float)m_FrameAnime;
				m_Vec3_2.x += m_MoveFull / (float)m_FrameAnime;
			}
			else
			{
				m_Vec3_1.x += 0f - m_MoveFull / (float)m_FrameAnime;
				m_Vec3_2.x += 0f - m_MoveFull / (float)m_FrameAnime;
			}
			m_ObjPageMain.transform.localPosition = m_Vec3_1;
			m_ObjPageHelperSetting.transform.localPosition = m_Vec3_2;
			m_CntAnime++;
			if (m_CntAnime >= m_FrameAnime)
			{
				// Re-enables the cursor button on the side the slide came from, the one
				// OnClickCursor did not hide (direction 0 hides left and later shows right).
				if (m_ModeMoveWindow == 1)
				{
					Debug.Log("*** on btn left");
					m_BtnCursorLeft.SetActive(true);
				}
				else
				{
					Debug.Log("*** on btn right");
					m_BtnCursorRight.SetActive(true);
				}
				m_CntAnime = -1;
			}
		}
	}

	/// <summary>
	/// Startup sequence whose order matters: event data must be fetched first because every request
	/// and image name uses m_EventId and m_BannerVersion, and SetupUI runs only after the point,
	/// banner and ranking requests finish.
	/// </summary>
	private IEnumerator OnStart()
	{
		AudioManager.PlayStream(0, AudioConstants.BGM(BGM.MAIN));
		UIManager.UpdateHeaderMenu();
		UIManager.DrawShareMenu(true, true, true);
		FetchEventData();
		// Loads event point and next-reward data that SetupUI later reads from the ApiDataManager
		// cache; the loop polls every half second until the manager is idle.
		StaticMonoBehaviour<ApiDataManager>.instance.RequestEventPointWithNextReward(m_EventId);
		while (StaticMonoBehaviour<ApiDataManager>.instance.IsBusy)
		{
			yield return new WaitForSeconds(0.5f);
		}
		// Non-bingo events show a logo, bingo events a top banner; both names follow
		// prefix_eventId_bannerVersion, e.g. event 12 with version 3 gives logo_event_12_3.png.
		if (eventInfo.type != 3)
		{
			m_DownLoadImageData = null;
			m_DownLoadImageData = ImageDownLoader.download("logo_event_" + m_EventId + "_" + m_BannerVersion + ".png", "img");
			while (!m_DownLoadImageData.IsFinish)
			{
				yield return null;
			}
			// A failed download leaves the existing sprite in place; the loader is cleared either
			// way so it can be released.
			if (m_DownLoadImageData.ImageTexture != null)
			{
				m_Logo.sprite = m_DownLoadImageData.convertSprite();
			}
			m_DownLoadImageData.clear();
			m_DownLoadImageData = null;
		}
		else
		{
			m_DownLoadImageData = null;
			m_DownLoadImageData = ImageDownLoader.download("banner_event_bingo_" + m_EventId + "_" + m_BannerVersion + "_top.png", "img");
			while (!m_DownLoadImageData.IsFinish)
			{
				yield return null;
			}
			if (m_DownLoadImageData.ImageTexture != null)
			{
				m_ImgBannerTop.sprite = m_DownLoadImageData.convertSprite();
			}
			m_DownLoadImageData.clear();
			m_DownLoadImageData = null;
		}
		if (!m_IsRankingOpen && eventInfo.type != 3)
		{
			m_DownLoadImageData = null;
			m_DownLoadImageData = ImageDownLoader.download("banner_event_noRank_" + m_EventId + "_" + m_BannerVersion + ".png", "img");
			while (!m_DownLoadImageData.IsFinish)
			{
				yield return null;
			}
			if (m_DownLoadImageData.ImageTexture != null)
			{
				m_BannerNoRank.sprite = m_DownLoadImageData.convertSprite();
			}
			m_DownLoadImageData.clear();
			m_DownLoadImageData = null;
		}
		// Only a successful packet fills the player panel; on failure the panel keeps its designer
		// defaults and setup continues.
		int packetNumber = StaticMonoBehaviour<UserDataManager>.instance.RequestMyEventRankings(m_EventId);
		while (StaticMonoBehaviour<UserDataManager>.instance.IsBusy)
		{
			yield return null;
		}
		if (HTTP.PacketSuccession(packetNumber))
		{
			LoadPlayerDetailPanel(StaticMonoBehaviour<UserDataManager>.instance.Proxy.MyEventRanks);
		}
		SetupUI();
		m_State = SCENE_STATE.READY;
		// Passing type 2 makes the popup return to the main scene when closed.
		if (StaticMonoBehaviour<ApiDataManager>.instance.IsEventOutdated(m_EventId, true))
		{
			AlertEventOutdated("\u30a4\u30d9\u30f3\u30c8\u306f\u7d42\u4e86\u3057\u307e\u3057\u305f\n\u30db\u30fc\u30e0\u306b\u3082\u3069\u308a\u307e\u3059", 2);
		}
		UIManager.UpdateHeaderMenu();
		m_State = SCENE_STATE.READY;
		// After a one-second pause, pending mission rewards are shown, and input is unblocked only
		// once they are closed or when there are none.
		yield return new WaitForSeconds(1f);
		ShowMissionRewards(delegate
		{
			banInput.SetActive(false);
			UIManager.OnCoverOnHeader(false);
		});
	}

	/// <summary>
	/// Calls onClose at once when there are no mission rewards, otherwise hands it to the mission
	/// popup so the caller's follow-up still runs after the popup closes.
	/// </summary>
	private void ShowMissionRewards(NoParameterDel onClose)
	{
		List<ApiData.MissionReward> list = (List<ApiData.MissionReward>)StaticMonoBehaviour<ApiDataManager>.instance.GetApiData(ApiDataEnum.MISSION_REWARD);
		if (list == null || list.Count == 0)
		{
			if (onClose != null)
			{
				onClose();
			}
		}
		else
		{
			PopupMissionClear.Show(list, this, onClose);
		}
	}

	/// <summary>
	/// Fills the visible screen from cached API data; the ranking layout sets background,
	/// recommended character, next-reward gauge and ranking start dates, while the bingo layout
	/// sets sheet info and group buttons.
	/// </summary>
	private void SetupUI()
	{
		m_EventPoint = (ApiData.EventPoint)StaticMonoBehaviour<ApiDataManager>.instance.GetApiData(ApiDataEnum.EVENT_POINT);
		if (eventInfo.type != 3)
		{
			StaticMonoBehaviour<ResourceManager>.instance.SetupPuzzleBg("BG" + eventInfo.bg_ver, m_BgEvent);
			Debug.Log("-------------------------------------------------- set season deco");
			Debug.Log("***** season : " + StaticMonoBehaviour<UserDataManager>.instance.Proxy.SeasonDecoration);
			if (StaticMonoBehaviour<UserDataManager>.instance.Proxy.SeasonDecoration > 0)
			{
				StaticMonoBehaviour<ResourceManager>.instance.SetupImageFromPackedSprite("UISeason" + StaticMonoBehaviour<UserDataManager>.instance.Proxy.SeasonDecoration, "PersonalWaku", m_BgSeason);
			}
			if (eventInfo.icon_type > 0)
			{
				StaticMonoBehaviour<ResourceManager>.instance.SetupPuzzleBg("pointIcon" + eventInfo.icon_type, m_iconNextRewardPoint.GetComponent<Image>());
				StaticMonoBehaviour<ResourceManager>.instance.SetupPuzzleBg("pointIcon" + eventInfo.icon_type, IconFooterPoint);
			}
			Debug.Log("-------------------------------------------------- set recommend character");
			// pickup_chara_id is a comma-separated id list; one entry is picked at random (Range
			// excludes the upper bound, so every index is valid), and ids of 0 or less show no
			// avatar.
			if (eventInfo.pickup_chara_id != null && eventInfo.pickup_chara_id != string.Empty)
			{
				string[] array = eventInfo.pickup_chara_id.Split(',');
				int num = UnityEngine.Random.Range(0, array.Length);
				int num2 = int.Parse(array[num]);
				Debug.Log("*** pickupChar count : " + array.Length + " / choose : " + num + " / view char : " + num2);
				if (num2 > 0)
				{
					GameObject gameObject = StaticMonoBehaviour<CommonAvatarLoader>.instance.LoadByMasterId(num2, AvatarType.PLAYER, false, AVATAR_SIZE.SMALL, true);
					UIUtil.AddChildToFirst(m_objFrameChar, gameObject);
				}
			}
			Debug.Log("-------------------------------------------------- set reward info");
			m_EventNextReward = (ApiData.EventNextReward)StaticMonoBehaviour<ApiDataManager>.instance.GetApiData(ApiDataEnum.EVENT_NEXT_REWARD);
			// Reward category 1 shows the accumulated event points as total, other categories the
			// total from the next-reward data with the score icon.
			if (eventInfo.reward_category == 1)
			{
				m_TotalValue.Value = m_EventPoint.total_point;
				m_iconNextRewardPoint.SetActive(value: true);
			}
			else
			{
				if (m_EventNextReward != null)
				{
					m_TotalValue.Value = m_EventNextReward.total_point;
				}
				m_iconNextRewardScore.SetActive(value: true);
			}
			if (m_EventNextReward != null)
			{
				Debug.Log("*** next : " + m_EventNextReward.next_point + " / rest : " + m_EventNextReward.rest_point);
				m_RemainNextReward.Value = m_EventNextReward.rest_point;
				Debug.Log("*** gage : (stored point)" + (m_EventNextReward.next_point - m_EventNextReward.rest_point) + " / (next point)" + m_EventNextReward.next_point + " = " + (float)(m_EventNextReward.next_point - m_EventNextReward.rest_point) / (float)m_EventNextReward.next_point);
				// Gauge fill is the share already collected toward the next reward, e.g.
				// next_point 1000 and rest_point 250 give 750 / 1000 = 0.75.
				m_GageRemainNextReward.fillAmount = (float)(m_EventNextReward.next_point - m_EventNextReward.rest_point) / (float)m_EventNextReward.next_point;
				Debug.Log("*** reward : obj_kind = " + m_EventNextReward.reward.obj_kind + " / obj_id = " + m_EventNextReward.reward.obj_id + " / obj_value = " + m_EventNextReward.reward.obj_value);
				// Kind 130 is shown as a character thumbnail (front thumbnail for master type 1),
				// kind 150 in the item image, and other kinds in the generic icon; each kind
				// writes to its own Image.
				if (m_EventNextReward.reward.obj_kind == 130)
				{
					m_Cm = StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById(m_EventNextReward.reward.obj_id);
					if (m_Cm.type == 1)
					{
						StaticMonoBehaviour<ResourceManager>.instance.SetupFrontThumbnailById(m_EventNextReward.reward.obj_id, isEvolve: false, m_Icon_char);
					}
					else
					{
						StaticMonoBehaviour<ResourceManager>.instance.SetupCharacterThumbnailById(m_EventNextReward.reward.obj_id, m_Icon_char);
					}
				}
				else if (m_EventNextReward.reward.obj_kind == 150)
				{
					m_Icon_item.sprite = GetSprite((ItemIcon)m_EventNextReward.reward.obj_kind, m_EventNextReward.reward.obj_id);
				}
				else
				{
					m_Icon.sprite = GetSprite((ItemIcon)m_EventNextReward.reward.obj_kind, m_EventNextReward.reward.obj_id);
				}
				m_TxtNumGet.text = "x" + m_EventNextReward.reward.obj_value;
				// Category 3 values are shown in thousands, so the kilo suffix labels and the
				// notice text are switched on.
				if (eventInfo.reward_category == 3)
				{
					m_TxtKiloTotal.SetActive(value: true);
					m_TxtKiloReward.SetActive(value: true);
					m_TxtNotice.text = "\u203b\u30b9\u30b3\u30a2\u306e\u5358\u4f4d\u306f1/1000\u3067\u8868\u793a\u3055\u308c\u3066\u3044\u307e\u3059";
				}
			}
			else
			{
				m_objRemainNextReward.SetActive(value: false);
			}
			for (int i = 0; i < eventInfo.event_ranking_list.Count; i++)
			{
				// schedule_id is 1-based: id 1 fills the first date label, and ids outside
				// 1..label count are skipped.
				if (eventInfo.event_ranking_list[i].schedule_id - 1 >= 0 && eventInfo.event_ranking_list[i].schedule_id - 1 < m_DateStartRanking.Length)
				{
					DateTime dateTime = DateTime.ParseExact(eventInfo.event_ranking_list[i].from_date, "yyyy-MM-dd HH:mm:ss", null);
					// Shows month/day hour:minute with the minute padded to two digits, so minute
					// 7 appears as 07.
					m_DateStartRanking[eventInfo.event_ranking_list[i].schedule_id - 1].text = "(" + dateTime.Month + "/" + dateTime.Day + " " + dateTime.Hour + ":" + dateTime.Minute.ToString("D2") + "\uff5e)";
				}
			}
		}
		else
		{
			SetBingoUI();
			// Sheet-change buttons only appear when there is more than one group; each button is
			// wired once here to its group id.
			if (m_EventBingoInfo.group_list != null && m_EventBingoInfo.group_list.Count > 1)
			{
				for (int j = 0; j < m_EventBingoInfo.group_list.Count; j++)
				{
					SetBtnChangeSheet(m_ChangeHalf[j], m_EventBingoInfo.group_list[j]);
					if (m_EventBingoInfo.group_list[j] == m_EventBingoInfo.play_group_id)
					{
						m_ChangeHalf[j].SetActive(value: false);
					}
					else
					{
						m_ChangeHalf[j].SetActive(value: true);
					}
				}
			}
		}
		// Event points show 0 when no point data is cached.
		int value2 = 0;
		if (m_EventPoint != null)
		{
			value2 = m_EventPoint.event_point;
		}
		m_EventPointLabel.Value = value2;
		m_DurationLabel.gameObject.SetActive(value: true);
		if (string.IsNullOrEmpty(m_FinishTimestamp))
		{
			m_DurationLabel.text = string.Empty;
		}
		else
		{
			DateTime dateTime2 = DateTime.Parse(m_FinishTimestamp);
			m_DurationLabel.text = string.Format(m_DurationLabel.text, dateTime2.ToString("yyyy/MM/dd HH:mm"));
		}
		if (eventInfo.type != 3)
		{
			if (m_IsRankingOpen)
			{
				// The page found here is the one moved by Update's slide, so these child names
				// must exist in the scene hierarchy.
				m_ObjPageMain = base.gameObject.transform.FindChild("ParsonalWindow").gameObject;
			}
			else
			{
				m_ObjPageMain = base.gameObject.transform.FindChild("ParsonalWindowNoRank").gameObject;
			}
			m_InfoReward.SetActive(value: true);
			m_ObjBgEvent.SetActive(value: true);
			m_Line.SetActive(value: true);
			m_Footer.SetActive(value: true);
			m_BtnGacha.SetActive(value: true);
		}
		else
		{
			m_ObjPageMain = base.gameObject.transform.FindChild("BingoWindow/move").gameObject;
			m_InfoReward.SetActive(value: false);
			m_ObjBgEvent.SetActive(value: false);
			m_Line.SetActive(value: false);
			m_Footer.SetActive(value: true);
			m_BtnGacha.SetActive(value: true);
			base.gameObject.transform.FindChild("BingoWindow").gameObject.SetActive(value: true);
		}
		// After setup the left cursor is hidden, leaving only the right cursor available to start
		// the first slide.
		m_ObjPageMain.SetActive(value: true);
		m_BtnCursorLeft.SetActive(value: false);
	}

	/// <summary>
	/// Reads bingo state from the user proxy and shows the sheet number, cleared mission count and
	/// complete reward; ExecChangeSheet calls it again after switching sheets.
	/// </summary>
	private void SetBingoUI()
	{
		Debug.Log("-------------------------------------------------- set season deco ... season : " + StaticMonoBehaviour<UserDataManager>.instance.Proxy.SeasonDecoration);
		if (StaticMonoBehaviour<UserDataManager>.instance.Proxy.SeasonDecoration > 0)
		{
			StaticMonoBehaviour<ResourceManager>.instance.SetupImageFromPackedSprite("UISeason" + StaticMonoBehaviour<UserDataManager>.instance.Proxy.SeasonDecoration, "PersonalWaku", m_BgSeasonBingo);
		}
		m_EventBingoInfo = StaticMonoBehaviour<UserDataManager>.instance.Proxy.ListEventBingoInfo;
		// Only the last digit of play_sheet_id is shown, e.g. 23 displays as 3.
		m_TxtSheetDetail.text = "\u6311\u6226\u4e2d\u306e\u30b7\u30fc\u30c8 : " + m_EventBingoInfo.play_sheet_id % 10 + "\u679a\u76ee";
		int num = 0;
		// Counts the cleared entries, e.g. 4 cleared of 9 shows 4/9.
		for (int i = 0; i < m_EventBingoInfo.bingo_info.Count; i++)
		{
			if (m_EventBingoInfo.bingo_info[i].clear)
			{
				num++;
			}
		}
		m_TxtBingoDetail.text = "\u30af\u30ea\u30a2\u30df\u30c3\u30b7\u30e7\u30f3\u6570 : " + num + "/" + m_EventBingoInfo.bingo_info.Count;
		// All three icon slots are blanked first so the icon from a previous sheet does not remain
		// after a refresh.
		m_IconBingo.sprite = m_SprBlank;
		m_IconBingo_item.sprite = m_SprBlank;
		m_IconBingo_char.sprite = m_SprBlank;
		Debug.Log("*** bingo comp reward : obj_kind = " + m_EventBingoInfo.comp_reward_obj_kind + " / obj_id = " + m_EventBingoInfo.comp_reward_obj_id + " / obj_value = " + m_EventBingoInfo.comp_reward_obj_value);
		if (m_EventBingoInfo.comp_reward_obj_kind == 130)
		{
			m_Cm = StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById(m_EventBingoInfo.comp_reward_obj_id);
			if (m_Cm.type == 1)
			{
				StaticMonoBehaviour<ResourceManager>.instance.SetupFrontThumbnailById(m_EventBingoInfo.comp_reward_obj_id, isEvolve: false, m_IconBingo_char);
			}
			else
			{
				StaticMonoBehaviour<ResourceManager>.instance.SetupCharacterThumbnailById(m_EventBingoInfo.comp_reward_obj_id, m_IconBingo_char);
			}
		}
		else if (m_EventBingoInfo.comp_reward_obj_kind == 150)
		{
			m_IconBingo_item.sprite = GetSprite((ItemIcon)m_EventBingoInfo.comp_reward_obj_kind, m_EventBingoInfo.comp_reward_obj_id);
		}
		else
		{
			m_IconBingo.sprite = GetSprite((ItemIcon)m_EventBingoInfo.comp_reward_obj_kind, m_EventBingoInfo.comp_reward_obj_id);
		}
		m_TxtNumGetBingo.text = "x" + m_EventBingoInfo.comp_reward_obj_value;
	}

	/// <summary>
	/// The group value is captured by the listener, so each button always requests its own group.
	/// </summary>
	private void SetBtnChangeSheet(GameObject btn, int group)
	{
		Debug.Log("---------- SetBtnChangeSheet(group : " + group + ")");
		EffectButton component = btn.GetComponent<EffectButton>();
		component.onClickWhenEffectOver.AddListener(delegate
		{
			OnClickChangeSheet(group);
		});
	}

	private void OnClickChangeSheet(int group)
	{
		StartCoroutine(ExecChangeSheet(group));
	}

	/// <summary>
	/// Requests the sheet change, waits until the user manager is idle, then redraws bingo info and
	/// hides only the button of the group now being played.
	/// </summary>
	private IEnumerator ExecChangeSheet(int group_id)
	{
		HTTPPacket packet = StaticMonoBehaviour<UserDataManager>.instance.RequestEventBingoChangeSheet(m_EventId, group_id);
		while (StaticMonoBehaviour<UserDataManager>.instance.IsBusy)
		{
			yield return null;
		}
		SetBingoUI();
		for (int i = 0; i < m_EventBingoInfo.group_list.Count; i++)
		{
			if (m_EventBingoInfo.group_list[i] == m_EventBingoInfo.play_group_id)
			{
				m_ChangeHalf[i].SetActive(value: false);
			}
			else
			{
				m_ChangeHalf[i].SetActive(value: true);
			}
		}
	}

	/// <summary>
	/// Maps a reward kind to a sprite; unknown kinds fall back to the coin icon.
	/// </summary>
	private Sprite GetSprite(ItemIcon itemIcon, int obj_id)
	{
		switch (itemIcon)
		{
		case ItemIcon.KIND_COIN:
			return ItemIcon_Coin;
		case ItemIcon.KIND_HEART:
			return ItemIcon_Heart;
		case ItemIcon.KIND_DIAMOND:
			return ItemIcon_Diamond;
		case ItemIcon.KIND_ITEM:
			// Item ids are 1-based: obj_id 3 returns ItemIcons[2]; an id larger than the array
			// length gives null.
			if (ItemIcons != null && ItemIcons.Length >= obj_id)
			{
				return ItemIcons[obj_id - 1];
			}
			return null;
		default:
			return ItemIcon_Coin;
		}
	}

	/// <summary>
	/// Uses only the first cached event; with no cache or an empty list all event fields keep their
	/// defaults.
	/// </summary>
	private void FetchEventData()
	{
		object apiData = StaticMonoBehaviour<ApiDataManager>.instance.GetApiData(ApiDataEnum.EVENT_INFO);
		if (apiData != null)
		{
			int count = ((List<ApiData.EventInfo>)apiData).Count;
			if (count > 0)
			{
				eventInfo = ((List<ApiData.EventInfo>)apiData)[0];
				m_EventId = ((List<ApiData.EventInfo>)apiData)[0].id;
				m_BannerVersion = ((List<ApiData.EventInfo>)apiData)[0].img_ver;
				m_FinishTimestamp = ((List<ApiData.EventInfo>)apiData)[0].info_end;
				m_IsRankingOpen = eventInfo.is_ranking_open;
			}
		}
	}

	/// <summary>
	/// Ignored while the user manager is busy; otherwise the enum name is converted and prefixed,
	/// so BINGOREWARD reaches OnBingoreward, which Invoke calls by name on this component.
	/// </summary>
	public void OnClickButton(int buttonIndex)
	{
		if (!StaticMonoBehaviour<UserDataManager>.instance.IsBusy)
		{
			string text = ((BUTTON_INDEX)buttonIndex).ToString();
			text = Utility.StartCapital(text);
			text = string.Format("On{0}", text);
			Invoke(text, 0f);
		}
	}

	/// <summary>
	/// An outdated event offers a normal puzzle instead through AlertEventOutdated with type 0.
	/// </summary>
	public void OnPuzzle()
	{
		if (StaticMonoBehaviour<ApiDataManager>.instance.IsEventOutdated(m_EventId, false))
		{
			AlertEventOutdated("\u30a4\u30d9\u30f3\u30c8\u306f\u7d42\u4e86\u3057\u307e\u3057\u305f\n\u901a\u5e38\u30d1\u30ba\u30eb\u3092\u306f\u3058\u3081\u307e\u3059", 0);
		}
		else
		{
			PuzzleDataManager.StartPuzzle(GameType.EVENT);
		}
	}

	/// <summary>
	/// On close, type 2 always returns to the main scene; other types start a normal puzzle only
	/// when the popup result holds confirm set to true.
	/// </summary>
	private void AlertEventOutdated(string message, int type)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		string value = "\u6b8b\u5ff5\uff01";
		dictionary["title"] = value;
		dictionary["message"] = message;
		dictionary["type"] = type;
		UIManager.ShowPopup("PopupCommon", dictionary, delegate(object data)
		{
			if (type == 2)
			{
				SceneDirector.instance.NextScene(Scenes.MAIN);
			}
			else if (data != null && ((IDictionary)data)["confirm"] != null && (bool)((IDictionary)data)["confirm"])
			{
				PuzzleDataManager.StartPuzzle(GameType.DEFAULT);
			}
		});
	}

	private void OnReward()
	{
		ShowEventWebView("game/info/ranking_reward?event={0}&user={1}", "\u30e9\u30f3\u30ad\u30f3\u30b0\u5831\u916c");
	}

	private void OnRankingreward()
	{
		ShowEventWebView("game/info/event_reward?event={0}&user={1}", "\u7d2f\u8a08\u5831\u916c");
	}

	private void OnEventgacha()
	{
		SceneDirector.instance.NextScene(Scenes.GACHA);
	}

	private void OnRule()
	{
		ShowEventWebView("game/info/event?event={0}&user={1}", "\u30eb\u30fc\u30eb");
	}

	private void OnHome()
	{
		SceneDirector.instance.NextScene(Scenes.MAIN);
	}

	private void OnBingo()
	{
		Debug.Log("------------------------------ OnBingo()");
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary["mode"] = 0;
		UIManager.ShowPopup("PopupBingo", dictionary);
	}

	private void OnBingoreward()
	{
		Debug.Log("------------------------------ OnBingoreward()");
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		UIManager.ShowPopup("PopupBingoReward", dictionary);
	}

	/// <summary>
	/// pageName keeps its placeholders and is passed with the event id and the user's crypted id to
	/// GlobalSettings.EventPage to build the URL; nothing opens while no event id is loaded.
	/// </summary>
	private void ShowEventWebView(string pageName, string pageTitle)
	{
		if (m_EventId != 0)
		{
			string crypted_user_id = StaticMonoBehaviour<UserDataManager>.instance.Proxy.UserInfoData.crypted_user_id;
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary["title"] = pageTitle;
			dictionary["url"] = GlobalSettings.EventPage(m_EventId + string.Empty, crypted_user_id, pageName);
			UIManager.ShowPopup("PopupWebview", dictionary);
		}
	}

	/// <summary>
	/// Fills the first rank set from entry 0; the second set uses entry 1 when both lists have two
	/// or more entries, otherwise it reuses entry 0 with the final flag set to true.
	/// </summary>
	private void LoadPlayerDetailPanel(List<ApiData.MyEventRanks> myData)
	{
		if (myData != null)
		{
			if (myData.Count > 0 && eventInfo.event_ranking_list.Count > 0)
			{
				ApiData.MyEventRanks myEventRanks = myData[0];
				playerName.text = myEventRanks.my.name;
				Helper.FindChild<MyRankMessage>(this, "firstSet").SetData(myEventRanks, eventInfo.icon_type, eventInfo.event_ranking_list[0].category, false);
				bool flag = myEventRanks.my.front_evolution > 0;
				StaticMonoBehaviour<ResourceManager>.instance.SetupFrontThumbnailById(myEventRanks.my.front_chara_id, flag, playerIcon);
			}
			if (myData.Count > 1 && eventInfo.event_ranking_list.Count > 1)
			{
				ApiData.MyEventRanks myEventRanks2 = myData[1];
				Helper.FindChild<MyRankMessage>(this, "secondSet").SetData(myEventRanks2, eventInfo.icon_type, eventInfo.event_ranking_list[1].category, false);
			}
			else if (myData.Count > 0 && eventInfo.event_ranking_list.Count > 0)
			{
				ApiData.MyEventRanks myEventRanks3 = myData[0];
				playerName.text = myEventRanks3.my.name;
				Helper.FindChild<MyRankMessage>(this, "secondSet").SetData(myEventRanks3, eventInfo.icon_type, eventInfo.event_ranking_list[0].category, true);
			}
		}
	}

	/// <summary>
	/// An index past the ranking list sends schedule id 0; closing the popup reloads the player
	/// panel from the proxy's ranking data.
	/// </summary>
	public void OnClick_RankingButton(int index)
	{
		if (eventInfo != null)
		{
			int current_schedule_id = 0;
			if (index < eventInfo.event_ranking_list.Count)
			{
				current_schedule_id = eventInfo.event_ranking_list[index].schedule_id;
			}
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("isEventRanking", true);
			dictionary.Add("current_schedule_id", current_schedule_id);
			dictionary.Add("index", index);
			Helper.ShowPopup<PopupEventRanking>(delegate
			{
				LoadPlayerDetailPanel(StaticMonoBehaviour<UserDataManager>.instance.Proxy.MyEventRanks);
			}, dictionary);
		}
	}

	/// <summary>
	/// Hides the cursor on the side being left and starts Update's slide; the button is shown again
	/// when the slide ends.
	/// </summary>
	public void OnClickCursor(int direction)
	{
		Debug.Log("-------------------------------------------------- EventScreen.OnClickCursor(direction : " + direction + ")");
		m_ModeMoveWindow = direction;
		if (direction == 0)
		{
			m_BtnCursorLeft.SetActive(value: false);
		}
		else
		{
			m_BtnCursorRight.SetActive(value: false);
		}
		m_CntAnime = 0;
	}
}
