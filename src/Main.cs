/*
 * Drives the home screen. On start it blocks input and fetches news and main data from the server.
 * It then fills the news, present and mission badges, the three formation avatars and the support
 * thumbnail, runs the tutorial if it is unfinished, and loads rotating banners. After the scene is
 * marked ready, a fixed chain of popups runs, each step calling the next through its callback:
 * forced news, login bonus, mission rewards, training rewards, heart notice, save-data check, and
 * finally the training offer notice. Menu buttons go through OnClickButton, which turns an enum
 * index into a handler name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ApiData;
using MasterData;
using UnityEngine;
using UnityEngine.UI;

public class Main : SceneBase
{
    /// <summary>
    /// Button ids that arrive as int indexes in OnClickButton. Each member's name becomes part of a
    /// handler method name, so renaming or reordering members changes which method a button
    /// reaches.
    /// </summary>
    enum BUTTON_INDEX
    {
        PUZZLE,       // 対戦(プレイ)
        MISSION,        // クエスト
        GACHA,          // ガチャ
        FRONT,          // 編成
        SUPPORT,        // 助っ人選択
        EVENT,          // 配布イベント
        PRESENT,        // プレゼント
        INFO,           // お知らせ
        SETTING,        // 設定
        FRIENDSEARCH,   // フレンド検索
        HEARTGIVING,    // ハート送信
        RANKING_SCENE,  // ランキングシーン
    }

    [SerializeField]
    private GameObject m_FrontCharacterSpawn;
    [SerializeField]
    private LevelStarWidget m_FrontLevel;
    [SerializeField]
    private GameObject m_BottomCharacterSpawn;
    [SerializeField]
    private GameObject m_BottomNoCharacter;
    [SerializeField]
    private LevelStarWidget m_BottomLevel;
    [SerializeField]
    private GameObject m_TopCharacterSpawn;
    [SerializeField]
    private LevelStarWidget m_TopLevel;
    [SerializeField]
    private GameObject m_TopNoCharacter;
    [SerializeField]
    private Image m_SupportCharaImage;
    [SerializeField]
    private LevelStarWidget m_SupportLevel;
    [SerializeField]
    private EffectButton m_BtnPlay;
    [SerializeField]
    private Text m_NewsCount;
    [SerializeField]
    private GameObject banInput;
    /// <summary>
    /// Forced-display news still waiting to be shown. QueueForceNews rebuilds it, and
    /// DisplayInformation dequeues one item per popup.
    /// </summary>
    private Queue<News> m_ForceDisplayNews;
    [SerializeField]
    private Sprite m_NoFrontCharaSprite;
    [SerializeField]
    private GameObject m_UnconsumeHeart;
    [SerializeField]
    private Text m_UnconsumeHeartText;

    private List<RankingFriend> m_RankingFriend;

    [SerializeField]
    private Image m_BannerButtonImage;
    /// <summary>
    /// Download currently being polled in PrepareHomeBanners. It is cleared after each image and
    /// set to null once every banner has been processed.
    /// </summary>
    private DownLoadImageData m_DownLoadImageData;
    /// <summary>
    /// Banner sprites in download order; RenewBanner and OnBannerTap index into this list.
    /// </summary>
    private List<Sprite> m_BannerSprites;
    private Dispatcher m_Dispatcher;

    private float m_BannerElapsedTime;
    /// <summary>
    /// Current banner position. OnBannerChange and the timer can push it past the end or below
    /// zero, and RenewBanner wraps it.
    /// </summary>
    private int m_BannerIndex;
    /// <summary>
    /// Handle of the AutoTimer interval that rotates banners; -1 means no interval has been
    /// registered.
    /// </summary>
    private int m_IntervalInstance = -1;

    private void Awake()
    {
        // The banner container stays hidden until PrepareHomeBanners has at least one sprite to
        // show.
        m_BannerButtonImage.transform.parent.gameObject.SetActive(false);
        m_Dispatcher = new Dispatcher();
        SetupBeginnerHeart();
        banInput.SetActive(false);
        // Only stores the startup coroutine in m_SceneStart; nothing here starts it.
        m_SceneStart = OnStart();
        UIManager.GetFooterShortcut();
    }

    private void SetupBeginnerHeart()
    {
        UserInfo userInfo = StaticMonoBehaviour<UserDataManager>.instance.Proxy.UserInfoData;
        if (userInfo == null)
        {
            return;
        }
        if (!userInfo.is_beginner)
        {
            return;
        }
        // The label's own text is used as the format template, with beginner_level filling the
        // placeholder. This method is only called once, from Awake.
        m_UnconsumeHeartText.text = string.Format(m_UnconsumeHeartText.text, userInfo.beginner_level);
        m_UnconsumeHeart.SetActive(true);
    }

    private void OnDestroy()
    {
        // Removes the banner rotation so its callback no longer sets sprites on this scene's image
        // after destruction.
        if(m_IntervalInstance != -1 && StaticMonoBehaviour<AutoTimer>.instance != null)
        {
            StaticMonoBehaviour<AutoTimer>.instance.DeleteMethod(m_IntervalInstance);
        }
        // The second argument allows Unity to destroy an asset, so the displayed banner sprite is
        // freed, not just detached.
        DestroyImmediate(m_BannerButtonImage.sprite, true);
        m_BannerButtonImage.sprite = null;
        m_Dispatcher = null;
    }

    //----- ここから初期処理のコード

    private IEnumerator OnStart()
    {
        // Input stays blocked and the header covered until the last callback of the popup chain
        // releases both.
        banInput.SetActive(true);
        UIManager.OnCoverOnHeader(true);
        // ヘッダーメニュー
        UIManager.UpdateHeaderMenu();

        // BGM再生
        AudioManager.PlayStream(0, AudioConstants.BGM(BGM.MAIN));

        // FetchNews returns a packet number. The loop waits until the manager is idle, then
        // PacketSuccession reports whether that request succeeded.
        int packetNumber = StaticMonoBehaviour<UserDataManager>.instance.FetchNews();
        while (StaticMonoBehaviour<UserDataManager>.instance.IsBusy)
        {
            yield return 0;
        }

        // Badges are refreshed only when the news request succeeded; on failure they keep their
        // current state.
        if (HTTP.PacketSuccession(packetNumber))
        {
            UpdateNewsCount();
            UpdatePresentCount();
            UpdateMissionCount();
        }

        // Each WaitForEndOfFrame yield spreads the UI setup over several frames.
        yield return new WaitForEndOfFrame();
        UIManager.DrawShareMenu(true, true, true);
        
        // キャラクター表示
        SetupFrontChara();
        yield return new WaitForEndOfFrame();
        SetupSupportChara();

        yield return new WaitForEndOfFrame();
        UIManager.UpdateHeaderMenu();

        // Second server round trip. It is made after the characters have been drawn from the proxy
        // data already held.
        packetNumber = StaticMonoBehaviour<UserDataManager>.instance.RequestDataForMain();
        while (StaticMonoBehaviour<UserDataManager>.instance.IsBusy)
        {
            yield return null;
        }

        if (HTTP.PacketSuccession(packetNumber))
        {

        }

        // チュートリアル
        yield return StartCoroutine(TutorialProcess());
        yield return new WaitForSeconds(0.1f);

        // バナーの用意
        yield return StartCoroutine(PrepareHomeBanners());

        // 訓練所ポップの用意
        yield return StartCoroutine(PrepareTrainingPopup());

        UIManager.UpdateHeaderMenu();

        // The scene reports READY before any popup appears. The chain below starts after a
        // one-second pause, while banInput still blocks input.
        m_State = SCENE_STATE.READY;
        yield return new WaitForSeconds(1f);

        // The nesting fixes the popup order. Each Show step calls its callback at once when it has
        // nothing to show, so empty steps pass straight through to the next.
        ShowInformation(() =>
        {
            ShowLoginBonus(() =>
            {
                ShowMissionRewards(() =>
                {
                    ShowTrainingIncentive(() =>
                    {
                        ShowGetPresentHeart(() =>
                        {
                            CheckSaveData(() =>
                            {
                                banInput.SetActive(false);
                                UIManager.OnCoverOnHeader(false);
                                ShowTrainingNotice();
                            });
                        });
                    });
                });
            });
        });
    }

    private IEnumerator TutorialProcess()
    {
        // Players who finished the tutorial return here at once. Otherwise an event is tracked,
        // the scene is marked READY early, and completion is polled once a second.
        if (StaticMonoBehaviour<UserDataManager>.instance.TutorialSystem.IsTutorialDone)
        {
            yield break;
        }

        AdjustEventManager.AdjustTrackEvent(AdjustEventManager.EVENT_FINISH_TUTRIAL);
        m_State = SCENE_STATE.READY;

        StaticMonoBehaviour<UserDataManager>.instance.TutorialSystem.Execute();
        while (!StaticMonoBehaviour<UserDataManager>.instance.TutorialSystem.IsTutorialDone)
        {
            yield return new WaitForSeconds(1f);
        }
    }

    private IEnumerator PrepareHomeBanners()
    {
        // A fresh list is made even if the fetch later fails, so RenewBanner then finds it empty
        // and returns.
        m_BannerSprites = new List<Sprite>();
        int packetNumber = StaticMonoBehaviour<ApiDataManager>.instance.FetchTitleBanners();
        while (StaticMonoBehaviour<ApiDataManager>.instance.IsBusy)
        {
            yield return new WaitForSeconds(1f);
        }

        yield return new WaitForEndOfFrame();
        if (!HTTP.PacketSuccession(packetNumber))
        {
            yield break;
        }

        if (StaticMonoBehaviour<ApiDataManager>.instance.GetApiData(ApiDataEnum.BANNER) == null)
        {
            yield break;
        }

        List<News> bannerData = (List<News>)StaticMonoBehaviour<ApiDataManager>.instance.GetApiData(ApiDataEnum.BANNER);
        foreach (News banner in bannerData)
        {
            // Only entries whose category_id is 22 are downloaded; every other entry is ignored.
            if (banner.category_id != 22)
            {
                continue;
            }

            string url = banner.article_url;
            // Images download one at a time, and each download is polled every frame until
            // IsFinish is set.
            m_DownLoadImageData = ImageDownLoader.download(url, "img");
            while (!m_DownLoadImageData.IsFinish)
            {
                yield return 0;
            }

            // A finished download with no texture adds nothing, so the sprite list can be shorter
            // than the matching entries.
            if (m_DownLoadImageData.ImageTexture != null)
            {
                Sprite _sprite = m_DownLoadImageData.convertSprite();
                m_BannerSprites.Add(_sprite);

                m_DownLoadImageData.clear();
            }
        }
        m_DownLoadImageData = null;

        // With no sprites the banner stays hidden and no rotation is registered, so
        // m_IntervalInstance stays -1.
        if(m_BannerSprites.Count <= 0)
        {
            yield break;
        }
        m_BannerButtonImage.transform.parent.gameObject.SetActive(true);
        RenewBanner();
        AddBannerRotation();
    }

    private void AddBannerRotation()
    {
        // Registers a repeating callback every StartScreen.BANNER_SWITCH_TIME that advances the
        // index; the callback always returns false. The handle overwrites m_IntervalInstance, so a
        // caller must delete any previous interval first, as OnBannerChange does.
        m_IntervalInstance = StaticMonoBehaviour<AutoTimer>.instance.AddInterval(StartScreen.BANNER_SWITCH_TIME, () =>
        {
            m_BannerIndex += 1;
            RenewBanner();
            return false;
        });
    }

    private void RenewBanner()
    {
        if(m_BannerSprites == null)
        {
            return;
        }
        if(m_BannerSprites.Count <= 0)
        {
            return;
        }
        // C# % keeps the sign of the left operand. With 3 sprites, index 4 becomes 1, and index -1
        // stays -1, which Mathf.Abs turns into 1.
        m_BannerIndex %= m_BannerSprites.Count;
        m_BannerButtonImage.sprite = m_BannerSprites[Mathf.Abs(m_BannerIndex)];
    }

    // 編成キャラをセットアップ
    private void SetupFrontChara()
    {
        // The front slot id is not tested for zero, unlike the bottom and top slots; it is loaded
        // as a large avatar.
        int charaId = StaticMonoBehaviour<UserDataManager>.instance.Proxy.FrontChara;

        // The child named "CharaTapAudioControl" must exist under the spawn point, or Find returns
        // null before StartUp is called.
        m_FrontCharacterSpawn.transform.Find("CharaTapAudioControl").GetComponent<CharaTapAudioControl>().StartUp();
        GameObject avatarObj = StaticMonoBehaviour<CommonAvatarLoader>.instance.LoadByUserCharaId(charaId, AVATAR_SIZE.LARGE);
        
        UserCharacter chara = StaticMonoBehaviour<UserDataManager>.instance.GetUserCharacterByMasterId(charaId);

        UIUtil.AddChildToFirst(m_FrontCharacterSpawn, avatarObj);
        m_FrontLevel.Active(true).Setup(chara.level);
        // The bottom and top slots are set up right after the front one, in the same frame.
        SetupBottomChara();
        SetupTopChara();
    }

    private void SetupBottomChara()
    {
        int bottomCharaId = StaticMonoBehaviour<UserDataManager>.instance.Proxy.BottomChara;

        m_BottomCharacterSpawn.transform.Find("CharaTapAudioControl").GetComponent<CharaTapAudioControl>().StartUp();
        // An id of zero or less means an empty slot: the level widget is hidden and the
        // no-character object is left as it is.
        if (bottomCharaId > 0)
        {
            GameObject avatarObj = StaticMonoBehaviour<CommonAvatarLoader>.instance.LoadByUserCharaId(bottomCharaId, AVATAR_SIZE.MEDIUM);
            UIUtil.AddChildToFirst(m_BottomCharacterSpawn, avatarObj);
            UserCharacter chara = StaticMonoBehaviour<UserDataManager>.instance.GetUserCharacterByMasterId(bottomCharaId);
            m_BottomLevel.Active(true).Setup(chara.level);
            m_BottomNoCharacter.SetActive(false);
        }
        else
        {
            m_BottomLevel.Active(false);
        }
    }

    private void SetupTopChara()
    {
        int topCharaId = StaticMonoBehaviour<UserDataManager>.instance.Proxy.TopChara;

        m_TopCharacterSpawn.transform.Find("CharaTapAudioControl").GetComponent<CharaTapAudioControl>().StartUp();
        // Same empty-slot rule as the bottom slot: zero or less hides the level and keeps the
        // placeholder.
        if (topCharaId > 0)
        {
            GameObject avatarObj = StaticMonoBehaviour<CommonAvatarLoader>.instance.LoadByUserCharaId(topCharaId, AVATAR_SIZE.MEDIUM);
            UIUtil.AddChildToFirst(m_TopCharacterSpawn, avatarObj);
            UserCharacter chara = StaticMonoBehaviour<UserDataManager>.instance.GetUserCharacterByMasterId(topCharaId);
            m_TopLevel.Active(true).Setup(chara.level);
            m_TopNoCharacter.SetActive(false);
        }
        else
        {
            m_TopLevel.Active(false);
        }
    }

    // 助っ人キャラをセットアップ
    private void SetupSupportChara()
    {
        int charaId = StaticMonoBehaviour<UserDataManager>.instance.Proxy.SupportChara;
        // An empty support slot shows m_NoFrontCharaSprite instead of a character thumbnail.
        if (charaId > 0)
        {
            StaticMonoBehaviour<ResourceManager>.instance.SetupCharacterThumbnailById(charaId, m_SupportCharaImage);
            UserCharacter chara = StaticMonoBehaviour<UserDataManager>.instance.GetUserCharacterByMasterId(charaId);
            m_SupportLevel.Active(true).Setup(chara.level);
        }
        else
        {
            m_SupportCharaImage.sprite = m_NoFrontCharaSprite;
            m_SupportLevel.Active(false);
        }
    }

    private void ShowInformation(NoParameterDel onClose)
    {
        // The queue must be built before DisplayInformation reads it.
        QueueForceNews();
        DisplayInformation(onClose);
    }

    private void QueueForceNews()
    {
        m_ForceDisplayNews = new Queue<News>();
        // UpdateNewsCount also reports whether news data exists. Without news data the queue stays
        // empty and DisplayInformation calls onClose at once.
        if (!UpdateNewsCount())
        {
            return;
        }
        List<News> newsSortByPriority = StaticMonoBehaviour<UserDataManager>.instance.GetUnreadNewsSortByPriority(NewsType.FORCE);
        foreach (News news in newsSortByPriority)
        {
            // Items already read are filtered out again while the queue is built.
            if (news.IsRead())
            {
                continue;
            }
            m_ForceDisplayNews.Enqueue(news);
        }
    }

    private bool UpdateNewsCount()
    {
        bool result = false;
        UserNews newsData = StaticMonoBehaviour<UserDataManager>.instance.Proxy.NewsData;
        if (newsData != null)
        {
            // Appending string.Empty turns the count into text; the badge's parent is hidden when
            // the count is zero.
            m_NewsCount.text = newsData.unread + string.Empty;
            m_NewsCount.transform.parent.gameObject.SetActive(newsData.unread != 0);
            result = true;
        }
        return result;
    }

    private void DisplayInformation(NoParameterDel onClose)
    {
        // An empty queue runs the callback straight away and shows no popup.
        if(m_ForceDisplayNews.Count == 0)
        {
            if(onClose != null)
            {
                onClose();
            }
            return;
        }
        banInput.SetActive(true);

        News news = m_ForceDisplayNews.Dequeue();
        // The page address is built from the news id and the user's crypted_user_id.
        string memberId = StaticMonoBehaviour<UserDataManager>.instance.Proxy.UserInfoData.crypted_user_id;

        Dictionary<string, object> data = new Dictionary<string, object>();
        data["title"] = news.title;
        data["url"] = GlobalSettings.InfoPage(news.id.ToString(), memberId);
        // When a popup closes, the next queued item is shown 0.5 s later through AutoTimer. Only
        // after the last item does onClose run, so the startup chain continues exactly once.
        UIManager.ShowPopup("PopupWebview", data, delegate (object x)
        {
            if(m_ForceDisplayNews.Count > 0)
            {
                UIManager.OnCoverOnHeader(true);
                StaticMonoBehaviour<AutoTimer>.instance.AddDelay(0.5f, delegate
                {
                    DisplayInformation(onClose);
                });
            }
            else
            {
                if (onClose != null)
                {
                    onClose();
                }
            }
        });
    }

    /// <summary>
    /// Ignored while the user data manager is busy. The handler name is "On" plus the enum name
    /// after Utility.StartCapital, and Invoke finds that method on this component by name.
    /// </summary>
    public void OnClickButton(int buttonIndex)
    {
        if(StaticMonoBehaviour<UserDataManager>.instance.IsBusy)
        {
            return;
        }
		string text = ((BUTTON_INDEX)buttonIndex).ToString();
		text = Utility.StartCapital(text);
		text = $"On{text}";
        Invoke(text, 0f);
    }

    public void OnPuzzle(EffectButton btn_puzzle)
    {
        UIManager.ShowPopup("PopupBattleList", null, null);
    }

    private void OnMission()
    {
        SceneDirector.instance.NextScene(Scenes.MISSIONLIST, null);
    }

    private void OnGacha()
    {
        SceneDirector.instance.NextScene(Scenes.GACHA, null);
    }

    private void OnEvent()
    {
        UIManager.OnButtonEvent();
    }

    private void OnPresent()
    {
        SceneDirector.instance.NextScene(Scenes.PRESENTBOXLIST, null);
    }

    private void OnInfo()
    {
        // Closing the info popup refreshes the unread badge.
        UIManager.ShowPopup("PopupInfo", null, delegate (object x)
        {
            UpdateNewsCount();
        });
    }

    private void OnFriendsearch()
    {
        UIManager.OnButtonSearchFriend(null);
    }

    private void OnSetting()
    {
        UIManager.ShowPopup("PopupSetting", null, null);
    }

    private void OnRanking_scene()
    {
        SceneDirector.instance.NextScene(Scenes.RANKING, null);
    }

    private void UpdatePresentCount()
    {
        List<PresentData> presentList = (List<PresentData>)StaticMonoBehaviour<ApiDataManager>.instance.GetApiData(ApiDataEnum.PRESENT_LIST);
        Text text = Helper.FindChild<Text>(transform, "PresentCount_txt");
        // The badge shows the total number of present entries and is hidden when the list is
        // empty.
        text.text = presentList.Count.ToString();
        text.transform.parent.gameObject.SetActive(presentList.Count != 0);
    }

    private void UpdateMissionCount()
    {
        List<MissionInfo> missionList = (List<MissionInfo>)StaticMonoBehaviour<ApiDataManager>.instance.GetApiData(ApiDataEnum.MISSION_INFO);
        Text text = Helper.FindChild<Text>(transform, "MissionCount_txt");
        // The badge starts hidden, so a missing mission list leaves it off.
        text.transform.parent.gameObject.SetActive(false);
        if (missionList == null)
        {
            return;
        }
        int num = 0;
        foreach (MissionInfo mission in missionList)
        {
            // Missions in state 2 or 3 are not counted. For example, states 1, 2, 3 and 0 give a
            // badge of 2.
            if (mission.state != 2 && mission.state != 3)
            {
                num++;
            }
        }
        text.text = num.ToString();
        text.transform.parent.gameObject.SetActive(num != 0);
    }

    private void ShowMissionRewards(NoParameterDel onClose)
    {
        List<MissionReward> missionReward = (List<MissionReward>)StaticMonoBehaviour<ApiDataManager>.instance.GetApiData(ApiDataEnum.MISSION_REWARD);
        // With no rewards the chain moves on at once; otherwise onClose is passed to
        // PopupMissionClear.
        if (missionReward == null || missionReward.Count == 0)
        {
            if (onClose != null)
            {
                onClose();
            }
            return;
        }
        banInput.SetActive(true);
        PopupMissionClear.Show(missionReward, this, onClose);
    }

    private void ShowGetPresentHeart(NoParameterDel onClose)
    {
        // Any positive message count shows one fixed heart notice, and closing it continues the
        // chain.
        int num = StaticMonoBehaviour<UserDataManager>.instance.Proxy.UserMessageCount;
        if (num <= 0)
        {
            if (onClose != null)
            {
                onClose();
            }
            return;
        }
        banInput.SetActive(true);

        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        dictionary.Add("title", "ハートのプレゼント");
        dictionary.Add("message", "フォロワーさんから\nハートが届きました\nプレゼントボックスから\n受け取りましょう！");
        dictionary.Add("type", 0);
        UIManager.ShowPopup("PopupCommon", dictionary, delegate (object data)
        {
            onClose.Invoke();
        });
    }

    private void CheckSaveData(NoParameterDel onClose)
    {
        // The local gamedata.json is only examined when the global IsSetDataSave flag is on.
        if (StaticMonoBehaviour<MasterDataManager>.instance.GetGlobalData().IsSetDataSave)
        {
            // If the stored delete flag is set and the file exists, the file is removed. The flag
            // is then reset to 0 in every case, so this removal runs at most once per flag.
            if (CryptographicProtection.IsDelGameData() && Helper.CheckSaveData("gamedata.json"))
            {
                Debug.Log("!!!!! delete save data, because you shut down at last time.");
                Helper.DeleteDataFile("gamedata.json");
            }
            CryptographicProtection.SaveIsDelGameData(0);

            // No file: continue the chain. File present and tutorial finished: ask through
            // PopupConfirmRestartPuzzle and continue when it closes. File present during the
            // tutorial: the file is deleted.
            if (!Helper.CheckSaveData("gamedata.json"))
            {
                if (onClose != null)
                {
                    onClose();
                }
            }
            else if (StaticMonoBehaviour<UserDataManager>.instance.TutorialSystem.IsTutorialDone)
            {
                banInput.SetActive(true);
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                UIManager.ShowPopup("PopupConfirmRestartPuzzle", dictionary, delegate (object data)
                {
                    onClose.Invoke();
                });
            }
            else
            {
                Helper.DeleteDataFile("gamedata.json");
            }
        }
        else if (onClose != null)
        {
            onClose();
        }
    }

    private void ShowLoginBonus(NoParameterDel onAllShowOver)
    {
        List<LoginBonusData> loginBonusList = (List<LoginBonusData>)StaticMonoBehaviour<ApiDataManager>.instance.GetApiData(ApiDataEnum.LOGIN_BONUS);
        if (loginBonusList == null || loginBonusList.Count == 0)
        {
            if(onAllShowOver != null)
            {
                onAllShowOver();
            }
        }
        else
        {
            banInput.SetActive(true);
            // The last argument tells the popup whether there is exactly one bonus.
            PopupLoginBonus.ShowPopupLoginBonus(loginBonusList, onAllShowOver, this, loginBonusList.Count == 1);
        }
    }

    // バナー
    public void OnBannerTap()
    {
        // Uses the same Abs as RenewBanner, so the dispatched index matches the banner on screen
        // after wrapping.
        m_Dispatcher.DipatchByHomeBannerIndex(Mathf.Abs(m_BannerIndex));
    }

    public void OnBannerChange(int dir)
    {
        // The running rotation is removed and added again, so a manual change restarts the full
        // switch interval.
        if (m_IntervalInstance != -1)
        {
            StaticMonoBehaviour<AutoTimer>.instance.DeleteMethod(m_IntervalInstance);
        }
        m_BannerIndex += dir;
        RenewBanner();
        AddBannerRotation();
    }

    // 訓練所
    private IEnumerator PrepareTrainingPopup()
    {
        // Requests training popup data through UserDataManager but waits on ApiDataManager's busy
        // flag.
        int packetNumber = StaticMonoBehaviour<UserDataManager>.instance.FetchTrainingPopup();
        while (StaticMonoBehaviour<ApiDataManager>.instance.IsBusy)
        {
            yield return new WaitForSeconds(1f);
        }

        yield return new WaitForEndOfFrame();
        if (!HTTP.PacketSuccession(packetNumber))
        {
            yield break;
        }

        if (StaticMonoBehaviour<ApiDataManager>.instance.GetApiData(ApiDataEnum.BANNER) == null)
        {
            yield break;
        }
    }

    public void ShowTrainingIncentive(NoParameterDel onClose)
    {
        // Works through the proxy's own reward list from its head. The first entry fills the
        // popup, and after it closes ShowNextPopupTrainingIncentiveClear removes that entry and
        // repeats until the list is empty.
        List<TrainingReward> TrainingRewards = StaticMonoBehaviour<UserDataManager>.instance.Proxy.TrainingRewardList;

        if (TrainingRewards == null || TrainingRewards.Count == 0)
        {
            if (onClose != null)
            {
                onClose();
            }
            return;
        }

        banInput.SetActive(true);

        Dictionary<string, object> _dic = new Dictionary<string, object>();
        _dic["title"] = "Training";
        _dic["titleType"] = TrainingRewards[0].from_master;
        _dic["txtMission"] = TrainingRewards[0].comment;
        _dic["count"] = TrainingRewards[0].obj_value;
        // obj_kind is cast straight to ItemIcon, so its values must line up with that enum.
        _dic["itemIcon"] = (ItemIcon)TrainingRewards[0].obj_kind;
        _dic["obj_id"] = TrainingRewards[0].obj_id;

        UIManager.ShowPopup("PopupMissionClear", _dic, delegate (object data)
        {
            UIManager.OnCoverOnHeader(true);
            StartCoroutine(ShowNextPopupTrainingIncentiveClear(TrainingRewards, onClose));
        });
        // The sound plays as the popup opens, not when it closes.
        AudioManager.PlayEffect(AudioConstants.SE(SE.ITEM_GET_JG), 1.0f, 128);
    }

    private IEnumerator ShowNextPopupTrainingIncentiveClear(List<TrainingReward> TrainingRewards, NoParameterDel onClose)
    {
        yield return new WaitForSeconds(0.2f);
        // Removing from the shared list also shortens Proxy.TrainingRewardList itself.
        TrainingRewards.RemoveAt(0);
        if (TrainingRewards.Count > 0)
        {
            ShowTrainingIncentive(onClose);
        }
        else if (onClose != null)
        {
            onClose();
        }
    }

    public void ShowTrainingNotice()
    {
        // Last startup step, run after input is released; confirming opens the training scene
        // through ToTraining.
        bool isOffer = StaticMonoBehaviour<UserDataManager>.instance.Proxy.TrainingNotice;
        if (isOffer)
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("title", "オファーが届いてます");
            dictionary.Add("message", "あなたにオファーが届いてます。\r\n師弟ページで確認しましょう！");
            dictionary.Add("type", 1);
            UIManager.ShowPopup("PopupCommon", dictionary, delegate (object data) {
                ToTraining((Dictionary<string, object>) data);
            });
        }
    }

    public void ToTraining(Dictionary<string, object> data)
    {
        // Only a dictionary with "confirm" set to true changes scene; null data or a missing key
        // does nothing.
        if (data != null && data.ContainsKey("confirm") && (bool)data["confirm"])
        {
            SceneDirector.instance.NextScene(Scenes.TRAINING, null);
        }
    }
}
