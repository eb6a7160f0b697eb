/*
 * Shows a ranking popup in one of two modes, chosen by the isEventRanking data flag: an event
 * ranking split into cut-off pages, or a nationwide high-score ranking. Init loads the first chunk
 * through GetRankingFromServer, which also fills the player's own row. Later chunks come from
 * GetDataFromServer, started either by a page button or by OnOverListEnd when the list is scrolled
 * past its end. startIndex and endIndex hold the rank window of the current page and bound every
 * later request. eventInfo, set by SetPageButton, has to exist before an event request is sent,
 * and page buttons stay disabled while a request runs until its callback re-enables them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using ApiData;

public class PopupEventRanking : UIPopup{

    #region EventRankList相關
    [SerializeField]
    protected Image m_BgSeason;
    [SerializeField]
    protected Image m_TitleSeason;
    [SerializeField]
    protected Image m_Ribbon1;
    [SerializeField]
    protected Image m_Ribbon2;
    [SerializeField]
    protected Image m_BgPlayerInfo;
    /// <summary>
    /// Scrolling list filled by the fetch coroutines; its DataCount, IsInLoading and
    /// IsAlreadyGetAllData flags decide whether and from where the next chunk is requested.
    /// </summary>
    private EventRankList eventRankList;
    /// <summary>
    /// Row for the player's own rank, filled separately from the list rows.
    /// </summary>
    private EventRankListItem myRank;
    #endregion

    #region page相關
    /// <summary>
    /// Clones of btnPage, one per cut-off page, added by CreateNewButton and toggled together by
    /// HideAllPageButton.
    /// </summary>
    private List<EffectButton> pageBtns = new List<EffectButton>();
    private EffectButton btnPage;
    /// <summary>
    /// btnNormal marks unselected page buttons; btnDisable marks the selected page in
    /// ChangeBtnImage.
    /// </summary>
    public Sprite btnNormal;
    public Sprite btnDisable;
    /// <summary>
    /// Largest number of rows asked for in one request; it is trimmed near the end of a page
    /// window.
    /// </summary>
    readonly int onceGetCount = 30;
    /// <summary>
    /// Rank window of the current page: page i covers cutOffList[i-1] up to cutOffList[i], with 0
    /// as the start of the first page; high-score mode uses 0 to 99999.
    /// </summary>
    private int startIndex = 0;
    private int endIndex = 0;
    /// <summary>
    /// Entry picked by ToRankingFriend for the current schedule.
    /// </summary>
    private MyEventRanks myEventRanks;
    private EventInfo eventInfo;
    private bool isEventRanking;
    private string selectBtnName = string.Empty;
    /// <summary>
    /// Taken from the Init data; it selects which schedule's ranking is requested and which
    /// MyEventRanks entry counts as the player's.
    /// </summary>
    private int current_schedule_id;
    #endregion

    /// <summary>
    /// When true, both fetch coroutines skip the server and build rows with GetTestData instead.
    /// </summary>
    [SerializeField]
    private bool isTest;
    public override void Init(Dictionary<string, object> _Data, System.Action<object> _CallBackOnDone)
    {
        base.Init(_Data, _CallBackOnDone);

        eventRankList = Helper.FindChild<EventRankList>(this, "EventRankList");
        myRank = Helper.FindChild<EventRankListItem>(this, "itemPlayer");
        // Scrolling past the list end triggers OnOverListEnd, which pages in the next chunk.
        eventRankList.OnOverListEnd = OnOverListEnd;

        Text title = Helper.FindChild<Text>(this, "Title_txt");
        isEventRanking = Helper.GetFromDic<bool>(_Data, "isEventRanking", true);

	    Debug.Log ("***** season : " + UserDataManager.instance.Proxy.SeasonDecoration);
	    // The five images take sprites from the "UISeason" + n pack only when a season decoration
	    // is set; otherwise they keep their inspector sprites.
	    if (UserDataManager.instance.Proxy.SeasonDecoration > 0) {
		    ResourceManager.instance.SetupImageFromPackedSprite ("UISeason" + UserDataManager.instance.Proxy.SeasonDecoration, "RankingWindow", m_BgSeason);
		    ResourceManager.instance.SetupImageFromPackedSprite ("UISeason" + UserDataManager.instance.Proxy.SeasonDecoration, "PopupTitle", m_TitleSeason);
		    ResourceManager.instance.SetupImageFromPackedSprite ("UISeason" + UserDataManager.instance.Proxy.SeasonDecoration, "PopupWindowRibbon", m_Ribbon1);
		    ResourceManager.instance.SetupImageFromPackedSprite ("UISeason" + UserDataManager.instance.Proxy.SeasonDecoration, "PopupWindowRibbon", m_Ribbon2);
		    ResourceManager.instance.SetupImageFromPackedSprite ("UISeason" + UserDataManager.instance.Proxy.SeasonDecoration, "SesonPlateMy_bk", m_BgPlayerInfo);
	    }

        // An index of 0 picks the first title string; any other value picks the second.
        if (Helper.GetFromDic<int>(_Data, "index", 0) == 0)
        {
            title.text = "前半戦ランキング";
        }
        else
        {
            title.text = "後半戦ランキング";
        }

        if (isEventRanking)
        {
            // SetPageButton must run before the fetch below: it sets eventInfo, whose id the event
            // request sends, and sets endIndex to the first cut-off.
            current_schedule_id = Helper.GetFromDic<int>(_Data, "current_schedule_id", 0);
            btnPage = Helper.FindChild<EffectButton>(this, "btnPage");
            btnPage.ChangeColor(Color.white);
            SetPageButton();

            List<EventInfo> eventDataList = (List<EventInfo>)ApiDataManager.instance.GetApiData(ApiDataEnum.EVENT_INFO);
            // The point icon on the list's template item and on the own row is swapped only when
            // reward_category is 1 and icon_type is positive.
            if(eventDataList != null && eventDataList.Count > 0 && eventDataList[0].reward_category == 1 && eventDataList[0].icon_type > 0)
            {
                ResourceManager.instance.SetupPuzzleBg("pointIcon" + eventDataList[0].icon_type, eventRankList.transform.FindChild("EndlessList/Viewport/content/item/coin").GetComponent<Image>());
			    ResourceManager.instance.SetupPuzzleBg("pointIcon" + eventDataList[0].icon_type, myRank.transform.FindChild("coin").GetComponent<Image>());
            }
            
            // The limit is endIndex as SetPageButton left it, so with event_opt "100:500" the
            // first request asks for 100 rows from offset 0.
            StartCoroutine(GetRankingFromServer(endIndex));
        }
        else
        {
            // 要修改item的外觀 !!
            // 刪除一些不需要的物件
            myRank.ChangeToHighScoreIcon();
            Helper.FindChild(this, "btns").gameObject.SetActive(false);
            Helper.FindChild(this, "listBg").gameObject.SetActive(false);
            title.text = "全国ハイスコアランキング";

            // 取得高分排行資料
            startIndex = 0;
            // A window of 0 to 99999 lets OnOverListEnd keep paging in chunks of 30 until the
            // server returns an empty chunk.
            endIndex = 99999;
            StartCoroutine(GetRankingFromServer(onceGetCount));
        }
    }

    /// <summary>
    /// Requests ranks from offset 0, fills the own row, then initialises the list with the rows. A
    /// failed request hides the popup and leaves the list uninitialised.
    /// </summary>
    IEnumerator GetRankingFromServer(int limit)
    {
        List<EventRankListItemData> datas = new List<EventRankListItemData>();
        if (isTest)
        {
            // Waits for UserDataManager to become idle so that a request already in flight
            // finishes first.
            while (UserDataManager.instance.IsBusy)
            {
                yield return null;
            }
            foreach (var item in GetTestData(onceGetCount, 0))
            {
                datas.Add(new EventRankListItemData(item));
            }

            myRank.SetData(datas[1], 0);
            if(eventInfo != null && eventInfo.current_ranking_category == 2)
            {
                myRank.ChangeToHighScoreIcon();
            }
        }
        else
        {
            // 取得第一組要顯示的資料清單
            // index 代表 要求的ranking list位於最前端的排名
            int packetNumber = -1;
            // Sends the request, then polls IsBusy every frame; PacketSuccession reports whether
            // this packet succeeded.
            if(isEventRanking)
            {
                packetNumber = UserDataManager.instance.RequestEventRankingList(0, limit, eventInfo.id, current_schedule_id);
            }
            else
            {
                packetNumber = UserDataManager.instance.RequestHighScoreRankingList(0, limit);
            }
            while (UserDataManager.instance.IsBusy)
            {
                yield return null;
            }
            if (!HTTP.PacketSuccession(packetNumber))
            {
                Hide();
                yield break;
            }
            foreach (var item in GetRanking())
            {
                datas.Add(new EventRankListItemData(item));
            }

            // 更新自己的排名資料
            RankingFriend myData = GetMyRanking();
            if (myData != null)
            {
                myRank.SetData(new EventRankListItemData(myData), 0);
            }
        }

        // 是否為高分排行
        bool isShowHighIcon = false;
        // High-score icons are used in high-score mode, or for an event whose
        // current_ranking_category is 2.
        if (!isEventRanking || (eventInfo != null && eventInfo.current_ranking_category == 2))
        {
            isShowHighIcon = true;
            myRank.ChangeToHighScoreIcon();
        }
        eventRankList.Init(datas, isShowHighIcon, OnClickItem);
    }

    /// <summary>
    /// Fetches one chunk from offset and appends it to the list; the callback runs when the load
    /// completes or the request fails, but not when the popup is already closed.
    /// </summary>
    IEnumerator GetDataFromServer(int offset, int limit, NoParameterDel onServerCallback)
    {
        List<RankingFriend> datas = new List<RankingFriend>();
        if (isTest)
        {
            // The delay makes test paging behave like a slow server response.
            yield return new WaitForSeconds(1.2f);
            if(IsAlreadyColse())
            {
                yield break;
            }
            datas = GetTestData(limit, offset);
        }
        else
        {
            // 取得該offset開始的資料
            int packetNumber = -1;
            if (isEventRanking)
            {
                packetNumber = UserDataManager.instance.RequestEventRankingList(offset, limit, eventInfo.id, current_schedule_id);
            }
            else
            {
                packetNumber = UserDataManager.instance.RequestHighScoreRankingList(offset, limit);
            }
            while (UserDataManager.instance.IsBusy)
            {
                yield return null;
            }
            // On failure the callback still runs while the popup is open, so the loading animation
            // stops and the page buttons come back.
            if (!HTTP.PacketSuccession(packetNumber))
            {
                if (onServerCallback != null && !IsAlreadyColse())
                {
                    onServerCallback();
                }
                yield break;
            }
            // Once the popup is closed, stop without the callback, since the list and buttons may
            // be gone.
            if(IsAlreadyColse())
            {
                yield break;
            }
            datas = GetRanking();
        }

        // 轉換成List物件
        List<EventRankListItemData> newDatas = new List<EventRankListItemData>();
        foreach (var item in datas)
        {
            newDatas.Add(new EventRankListItemData(item));
        }

        // 根據資料清單的多寡，去修改列表的狀態
        if (newDatas.Count > 0)
        {
            eventRankList.AddDatas(newDatas);
        }
        else if (newDatas.Count < limit)
        {
            eventRankList.IsAlreadyGetAllData = true;
        }

        if (onServerCallback != null)
        {
            onServerCallback();
        }
    }

    #region 頁面分頁相關按鈕切換
    /// <summary>
    /// Splits event_opt on ':' into cut-off ranks and skips parts that are not numbers. For
    /// example, "100:500:1000" gives buttons btn00 for 0–100, btn01 for 100–500 and btn02 for
    /// 500–1000. With no event info or no numbers, it logs an error and creates no buttons.
    /// </summary>
    private void SetPageButton()
    {
        // 生成分頁按鈕
        object dataobj = ApiDataManager.instance.GetApiData(ApiDataEnum.EVENT_INFO);
        if (dataobj == null || ((List<EventInfo>)dataobj).Count == 0)
        {
            Debug.LogError("eventDataList is null !!");
            return;
        }
        eventInfo = ((List<EventInfo>)dataobj)[0];
        List<int> cutOffList = new List<int>();
        // 解析 cut off 資料
        string[] cutInfos = eventInfo.event_opt.Split(':');
        int number = 0;
        foreach (var cut in cutInfos)
        {
            if (int.TryParse(cut, out number))
            {
                cutOffList.Add(number);
            }
        }
        if (cutOffList.Count == 0)
        {
            Debug.LogError("EventInfo.event_opt is null !!!");
            return;
        }
        startIndex = 0;
        // The first page window is set at once so the fetch in Init uses it; the buttons are built
        // 0.3 s later through AutoTimer, after which btn00 is marked as selected.
        endIndex = cutOffList[0];
        StaticMonoBehaviour<AutoTimer>.instance.AddDelay(0.3f, ()=>{
            for (int i = 0; i < cutOffList.Count; i++)
            {
                string btnName = "btn0" + i.ToString();
                // These locals shadow the fields and only feed each button's tag.
                int startIndex = 0;
                if (i > 0)
                {
                    startIndex = cutOffList[i - 1];
                }
                int endIndex = cutOffList[i];

                CreateNewButton(btnName, startIndex, endIndex, OnClickPageButton);
            }
            selectBtnName = "btn00";
            ChangeBtnImage(selectBtnName);
        });
    }

    /// <summary>
    /// Rank window stored in each page button's Tag and read back by OnClickPageButton.
    /// </summary>
    private class btnParameter
    {
        public int StartIndex;
        public int EndIndex;
    }

    /// <summary>
    /// Clones btnPage under the same parent with the same position and scale, labels it with the
    /// end rank and registers it in pageBtns.
    /// </summary>
    private void CreateNewButton(string btnName, int startIndex, int endIndex, OnEffectButtonClick onClick)
    {
        GameObject go = Object.Instantiate(btnPage.gameObject);
        go.name = btnName;
        go.transform.position = btnPage.transform.position;
        go.transform.parent = btnPage.transform.parent;
        go.transform.localScale = btnPage.transform.localScale;
        go.SetActive(true);
        EffectButton btn = go.GetComponent<EffectButton>();
        // 指定範圍
        btn.Tag = new btnParameter() { StartIndex = startIndex, EndIndex = endIndex };
        Helper.FindChild<Text>(btn, "Text").text = endIndex.ToString() + "位まで";
        
        btn.OnEBClickWhenEffectOver = onClick;
        pageBtns.Add(btn);
    }

    /// <summary>
    /// Turns a list row into a friend-search result and opens the add-friend confirmation popup;
    /// the row is refreshed when that popup closes.
    /// </summary>
    private void OnClickItem(EventRankListItem item)
    {
        EventRankListItemData itemData = item.Data as EventRankListItemData;
        Dictionary<string, object> data = new Dictionary<string, object>();
        FriendSearchResult result = itemData.ToFriendSearchResult();
        // IsCanAddFriend shows its own error popup, so nothing more is needed here.
        if (!IsCanAddFriend(result.user_id))
        {
            return;
        }
        data["info_user_searched"] = result;
        data["confirm"] = false;

        UIManager.ShowPopup("PopupFriendSearch_Confirmation", data, (ddata) =>
       {
           if (item != null)
           {
               item.UpdateUI();
           }
       });
    }

    /// <summary>
    /// Switches to the clicked page's window and loads its first chunk. For example, window 0–10
    /// gives offset 0 and limit 10, while window 100–500 gives offset 100 and limit 30.
    /// </summary>
    private void OnClickPageButton(EffectButton btn)
    {
        var btnParam = (btn.Tag as btnParameter);
        startIndex = btnParam.StartIndex;
        endIndex = btnParam.EndIndex;
        selectBtnName = btn.gameObject.name;
        
        // 變更底色
        int offset = startIndex;
        int limit = onceGetCount;
        if(offset + limit > endIndex)
        {
            limit = endIndex - startIndex;
        }
        // Resetting the all-loaded flag and clearing rows before the fetch removes the previous
        // page's rows and lets paging start again; the buttons stay disabled until the callback.
        eventRankList.IsAlreadyGetAllData = false;
        eventRankList.ClearAll();
        HideAllPageButton(true);
        StartCoroutine(GetDataFromServer(offset, limit, () => {
            eventRankList.SetLoadingAni(false);
            HideAllPageButton(false);
        }));
    }

    /// <summary>
    /// Same steps as the button overload, with the window and the selected button name passed in
    /// directly.
    /// </summary>
    private void OnClickPageButton(int startIndex, int endIndex, string selectBtnName)
    {
        this.startIndex = startIndex;
        this.endIndex = endIndex;
        this.selectBtnName = selectBtnName;

        // 變更底色
        int offset = this.startIndex;
        int limit = onceGetCount;
        if (offset + limit > this.endIndex)
        {
            limit = this.endIndex - this.startIndex;
        }
        eventRankList.IsAlreadyGetAllData = false;
        eventRankList.ClearAll();
        HideAllPageButton(true);
        StartCoroutine(GetDataFromServer(offset, limit, () => {
            eventRankList.SetLoadingAni(false);
            HideAllPageButton(false);
        }));
    }

    /// <summary>
    /// Builds count fake rows with ids, and ranks equal to ids, from startIndex upward; score is id
    /// × 999. For example, count 30 and startIndex 30 give ids 30 to 59.
    /// </summary>
    List<RankingFriend> GetTestData(int count, int startIndex)
    {
        List<RankingFriend> rank = new List<RankingFriend>();

        for (var i = 0; i < count; i++)
        {
            RankingFriend f = new RankingFriend();
            f.user_id = startIndex + i;
            f.name = "USE - " + f.user_id;
            f.rank = f.user_id;
            f.score = (f.user_id * 999);
            f.front_chara_id = 10;

            rank.Add(f);
        }

        return rank;
    }
    #endregion

    #region 列表滾動偵測相關
    /// <summary>
    /// Loads the next chunk after the rows already shown, capped at endIndex. For example, with
    /// window 100–200 and 90 rows the offset is 190 and the limit is trimmed from 30 to 10; with
    /// 100 rows the offset is 200, the limit is 0 and paging stops.
    /// </summary>
    void OnOverListEnd()
    {
        if (eventRankList.IsAlreadyGetAllData)
        {
            return;
        }
        // A scroll during a running load is ignored, so chunks are never requested twice.
        if (!eventRankList.IsInLoading)
        {
            int offset = startIndex + eventRankList.DataCount;
            int limit = onceGetCount;
            if(offset + limit > endIndex)
            {
                limit = endIndex - offset;
            }
            if (offset > endIndex || limit <= 0)
            {
                // 表示已經抓到目標排名資料底下了
                eventRankList.IsAlreadyGetAllData = true;
                return;
            }
            // The loading animation and disabled buttons last until the fetch callback clears
            // both.
            eventRankList.SetLoadingAni(true);
            HideAllPageButton(true);
            StartCoroutine(GetDataFromServer(offset, limit, () => {
                eventRankList.SetLoadingAni(false);
                HideAllPageButton(false);
            }));
        }
    }

    void OnReachListEnd()
    {
        if (eventRankList.IsAlreadyGetAllData)
        {
            return;
        }
    }

    /// <summary>
    /// Unity's overloaded == makes this == null true for a destroyed component; an inactive popup
    /// also counts as closed.
    /// </summary>
    bool IsAlreadyColse()
    {
        if(this == null || gameObject == null || !gameObject.activeSelf)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// SetButtonActive receives the inverse of isHide.
    /// </summary>
    void HideAllPageButton(bool isHide)
    {
        foreach (var btn in pageBtns)
        {
            btn.SetButtonActive(!isHide);
        }
        // 一定要去改填色顏色，因為所有的btn都會被hide，當他再被activeSelf時，會應用原始的顏色狀態，導致底色會誤以為是未被選擇的
        ChangeBtnImage(selectBtnName);
    }
    #endregion

    /// <summary>
    /// Runs three checks in order, each with its own popup: the player is not selecting themself,
    /// the friend list has room, and the player is not already a friend.
    /// </summary>
    private bool IsCanAddFriend(int user_id)
    {
        UserDataProxy userData = UserDataManager.instance.Proxy;
        // The id is compared as a string against UserInfoData.user_id.
        if (user_id.ToString() == userData.UserInfoData.user_id)
        {
            Helper.ShowPopupCommon("登録失敗", "あなた自身です", null);
            return false;
        }

        // For example, with max_friend 50 a RankingFriend count of 51 is rejected, while a count
        // of 50 passes because 50 <= 49 is false.
        if (userData.UserInfoData.max_friend <= userData.RankingFriend.Count - 1)
        {
            Helper.ShowPopupCommon("登録失敗", "これ以上フレンドは登録できません", null);
            return false;
        }

        foreach (var f in userData.RankingFriend)
        {
            if (f.user_id == user_id)
            {
                Helper.ShowPopupCommon("登録済みです", "このプレイヤーはフレンドに登録済みです", null);
                return false;
            }
        }

        return true;
    }

    #region 頁面按鈕底色設定
    /// <summary>
    /// The button whose GameObject name matches is given btnDisable; all others get btnNormal.
    /// </summary>
    void ChangeBtnImage(string selectBtnName)
    {
        foreach (var item in pageBtns)
        {
            if (item.gameObject.name == selectBtnName)
            {
                item.GetComponent<Image>().sprite = btnDisable;
            }
            else
            {
                item.GetComponent<Image>().sprite = btnNormal;
            }
        }
    }
    #endregion

    #region 取得排行榜資料
    // 在新寫法中，我將slot排行榜資訊和高分排行榜資訊
    // 都放在ApiData.RankingFriend中
    List<RankingFriend> GetRanking()
    {
        // Both modes read lists that the last request stored on the Proxy, so this must only run
        // after IsBusy clears.
        if (isEventRanking)
        {
            return UserDataManager.instance.Proxy.EventRanking;
        }
        else
        {
            return UserDataManager.instance.Proxy.HighScoreRanking;
        }
    }

    RankingFriend GetMyRanking()
    {
        // Event mode resolves the player's row through ToRankingFriend; high-score mode reads it
        // from the Proxy directly.
        if (isEventRanking)
        {
            return ToRankingFriend(UserDataManager.instance.Proxy.MyEventRanks);
        }
        else
        {
            return UserDataManager.instance.Proxy.MyHighScoreRanking;
        }
    }
    #endregion

    public override void Hide()
    {
        base.Hide();
        // For 0.3 s after hiding, each page button's scale is lerped 40% per update toward a flat
        // y of 0; destroyed buttons are skipped.
        StaticMonoBehaviour<AutoTimer>.instance.AddUpdate(.3f, () => {
            foreach (EffectButton btn in pageBtns)
            {
                if(btn == null || btn.transform == null)
                {
                    continue;
                }
                btn.transform.localScale = Vector3.Lerp(btn.transform.localScale, new Vector3(1f, 0f, 1f), .4f);
            }
        });
    }

    #region slot event新寫法
    // 因為api回傳的data結構為dictionary，key是event id
    // 目前slot event只會有一組，所以可以用EventInfo轉為RankingFriend來取代
    private RankingFriend ToRankingFriend(List<MyEventRanks> myEventRanks)
    {
        // Returns an empty row when there is no eventInfo or no entry has the current schedule_id;
        // a matching entry is also cached in myEventRanks.
        if(eventInfo == null)
        {
            return new RankingFriend();
        }
        foreach (var item in myEventRanks)
        {
            if (item.info.schedule_id == current_schedule_id)
            {
                this.myEventRanks = item;
                return item.my;
            }
        }
        return new RankingFriend();
    }
    #endregion
}
