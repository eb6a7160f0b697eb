/*
 * Runs the friend scene: a paged list of followers and friends plus search and heart-sending
 * buttons. Awake disables the buttons and stores OnStart as the scene's start coroutine. OnStart
 * loads the user's friend ranking, which enables the buttons, then initialises an empty endless
 * list and fetches the first page. Scrolling past the end pages in more rows through OnOverListEnd
 * until a short page arrives. Every server call follows the same order: request a packet, poll
 * IsBusy, wait for the end of the frame, check HTTP.PacketSuccession, and only then read the
 * result from UserDataManager's Proxy. RankingFriend decides friendship and heart availability,
 * while FollowerAndFriendList fills the rows.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using ApiData;

public class Friend : SceneBase
{
    [SerializeField]
    private Image m_BtnFriendSearch;
    [SerializeField]
    private Image m_BtnSendHeartToAll;
    [SerializeField]
    private FriendEndlessList friendEndlessList;
    [SerializeField]
    private GameObject nonFriendText;
    [SerializeField]
    private EffectButton m_FollowerOnlyButton;

    /// <summary>
    /// When true, GetDataFromServer makes generated rows after a short delay instead of sending
    /// requests.
    /// </summary>
    private bool isTest = false;

    private FriendModule m_FriendModule;
    /// <summary>
    /// Selects the follower-only request instead of the combined follower-and-friend request when
    /// paging.
    /// </summary>
    private bool m_isFollwerOnly = false;
    /// <summary>
    /// Page size for every list request; a page shorter than this marks the list as complete.
    /// </summary>
    private readonly int onceGetCount = 10;

    private void Awake()
    {
        nonFriendText.SetActive(false);
        // Both buttons stay disabled until a successful FetchFollowingFriend enables them.
        m_BtnFriendSearch.enabled = false;
        m_BtnSendHeartToAll.enabled = false;

        m_FriendModule = new FriendModule();
        // The coroutine sets m_State to READY only after both fetches have finished.
        m_SceneStart = OnStart();
    }

    private IEnumerator OnStart()
    {
        UIManager.UpdateHeaderMenu();
        UIManager.DrawShareMenu(true, true, true);

        yield return new WaitForSeconds(0.1f);
        // Fills RankingFriend first, since the button states and IsFriend read it.
        yield return StartCoroutine(FetchFollowingFriend());
        // Starts the list empty; the first page is appended by the next fetch.
        InitFriendEndlessList();
        yield return StartCoroutine(GetDataFromServer(0, onceGetCount));
        m_State = SCENE_STATE.READY;
    }

    public void OnRookie()
    {
        SceneDirector.instance.NextScene(Scenes.TRAINING, null);
    }

    public void ToogleFollowerOnly()
    {
        // Clears the completion flag so paging works again in the new mode.
        friendEndlessList.IsAlreadyGetAllData = false;
        m_isFollwerOnly = !m_isFollwerOnly;
        m_FollowerOnlyButton.ChangeSprite();
        // Reruns the whole start sequence by name, which reinitialises the list with an empty data
        // set and fetches again from offset 0.
        StartCoroutine("OnStart");
    }

    public void OnFriendSearch()
    {
        UIManager.OnButtonSearchFriend((object para) =>
        {
            // A null result returns without refetching anything.
            if (para == null)
            {
                return;
            }
            Dictionary<string, object> _para = para as Dictionary<string, object>;
            // Only the "AddNewFriend" key triggers a ranking refetch followed by a full list
            // rebuild.
            if (_para.ContainsKey("AddNewFriend"))
            {
                StartCoroutine(FetchFollowingFriend(ClearAllAndGetAgain));
            }
        });
    }

    /// <summary>
    /// The default of -1 targets every friend. All rows are set not to show a heart before the
    /// request is sent.
    /// </summary>
    public void OnSendHeartToAllFriends(int frinedId = -1)
    {
        friendEndlessList.SetAllItemIsHeart(false);
        StartCoroutine(SendHeartToFriend(frinedId));
    }

    private IEnumerator SendHeartToFriend(int frinedId, System.Action onFinish = null)
    {
        int packetNumber = UserDataManager.instance.RequestSendHeart(frinedId);

        // 処理終了まで待つ
        while (UserDataManager.instance.IsBusy)
        {
            // Polls once per second until the request finishes.
            yield return new WaitForSeconds(1);
        }

        yield return new WaitForEndOfFrame();

        // 比較して同じ or 進行しているかどうか
        if (!HTTP.PacketSuccession(packetNumber))
        {
            yield break;
        }

        string title = "ハートプレゼント";
        string message = "フレンド全員に\nハートを送りました";
        // A real friend id of 0 or more switches to the single-friend message; -1 keeps the
        // message for all friends.
        if (frinedId > -1)
        {
            message = "ハートを送りました";
        }

        Helper.ShowPopupCommon(title, message, () =>
        {
            // Runs in the popup's callback, so the all-friends button is disabled only after a
            // successful send.
            m_BtnSendHeartToAll.enabled = false;
            if (onFinish != null)
            {
                onFinish();
            }
        });
    }

    private IEnumerator FetchFollowingFriend(System.Action onFetchEnd = null)
    {
        int packetNumber = UserDataManager.instance.RequestListFriend();
        // The wait indicator is turned off on both the failure path and the success path.
        UIManager.ConnectionWait(true);

        // load data
        while (UserDataManager.instance.IsBusy)
        {
            yield return new WaitForSeconds(0.3f);
        }

        // 1frame end wait
        yield return new WaitForEndOfFrame();

        // できないよーの場合後はスルー
        if (!HTTP.PacketSuccession(packetNumber))
        {
            UIManager.ConnectionWait(false);
            yield break;
        }

        // get local data
        var serverData = UserDataManager.instance.Proxy.RankingFriend;

        // UI
        m_BtnFriendSearch.enabled = true;
        // Enabled only if some friend other than the user can still receive a heart.
        m_BtnSendHeartToAll.enabled = IsHeartSendable(serverData);
        
        // ui create
        UIManager.ConnectionWait(false);

        if (onFetchEnd != null)
        {
            // Called only when the request succeeded.
            onFetchEnd();
        }
    }

    /// <summary>
    /// The user's own entry, matched by crypted_user_id, is skipped. The result is true as soon as
    /// another entry has is_heart other than 1: self (0) and A (1) give false, and adding B (0)
    /// gives true. A null or empty list gives false.
    /// </summary>
    public bool IsHeartSendable(List<RankingFriend> datas)
    {
        bool result = false;
        if (datas == null || datas.Count == 0)
        {
            return result;
        }

        foreach (var item in datas)
        {
            if (!UserDataManager.instance.Proxy.UserInfoData.crypted_user_id.Equals(item.crypted_user_id))
            {
                if (item.is_heart != 1)
                {
                    result = true;
                    break;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Appends one page of up to limit entries at offset. In follower-only mode only followers are
    /// requested; otherwise followers and friends together. On a failed request nothing is appended
    /// and onServerCallback is still called.
    /// </summary>
    private IEnumerator GetDataFromServer(int offset, int limit, NoParameterDel onServerCallback = null)
    {
        var newDatas = new List<FriendListItemData>();
        Debug.LogError(string.Format("Follower And Friend  List -> GetDataFromServer() offset :{0} ,limit :{1} \n", offset, limit));
        // 個数指定できない。。
        if (isTest)
        {
            yield return new WaitForSeconds(0.8f);
            m_BtnFriendSearch.enabled = true;
            m_BtnSendHeartToAll.enabled = true;
            // Test rows continue numbering from the current row count.
            newDatas = ToFriendListItemData(GetTestDatas(onceGetCount));
            Debug.LogError(string.Format("Follower And Friend  List ->In Test Get '{0}' datas  \n", onceGetCount));
        }
        else
        {
            int packetNumber = 0;
            // Both request kinds are read back from FollowerAndFriendList below.
            if (!m_isFollwerOnly)
            {
                packetNumber = UserDataManager.instance.RequestFollowerAndFriend(offset, limit);
            }
            else
            {
                packetNumber = UserDataManager.instance.RequestListFollower(offset, limit);
            }

            // load data
            while (UserDataManager.instance.IsBusy)
            {
                yield return new WaitForSeconds(0.3f);
            }

            // 1frame end wait
            yield return new WaitForEndOfFrame();

            // できないよーの場合後はスルー
            if (!HTTP.PacketSuccession(packetNumber))
            {
                Debug.LogError(string.Format("Follower And Friend  List -> Get error ......"));
                if (onServerCallback != null)
                {
                    onServerCallback();
                }
                yield break;
            }
            var serverData = UserDataManager.instance.Proxy.FollowerAndFriendList;
            newDatas = ToFriendListItemData(serverData);
            Debug.LogError(string.Format("Follower And Friend  List -> Get '{0}' datas  from server \n", newDatas.Count));
        }

        if (newDatas.Count > 0)
        {
            friendEndlessList.AddDatas(newDatas);
        }
        // The empty-list text follows the total row count, not just this page.
        var isNoFriend = friendEndlessList.DataCount == 0;
        nonFriendText.SetActive(isNoFriend);

        // With limit 10, a page of 7 rows ends paging. A full page of 10 allows one more request,
        // which may return 0 rows and set the flag then.
        if (newDatas.Count < limit)
        {
            friendEndlessList.IsAlreadyGetAllData = true;
        }
        if (onServerCallback != null) // オンサーバーコールバック
        {
            onServerCallback();
        }
    }

    private void InitFriendEndlessList()
    {
        // Rows start empty; the two delegates route row taps and heart taps back to this scene.
        friendEndlessList.Init(new List<FriendListItemData>(),
            new FriendEndlessList.OnClickDel(OnClickItem),
            new FriendEndlessList.OnClickDel(OnClickHeart)
        );
        friendEndlessList.OnOverListEnd = this.OnOverListEnd;
    }

    private void OnClickItem(FriendListItem item)
    {
        if (item.Data == null)
        {
            return;
        }

        // Rows without a search result are ignored.
        var searchedData = (item.Data as FriendListItemData).FriendSearchResult;
        if (searchedData == null)
        {
            return;
        }

        // Known friends open the detail view. After it closes, the friend list is refetched and
        // the entry is removed if the friendship ended there. Anyone else gets a
        // follow-request confirmation that rebuilds the whole list on confirm.
        if (IsFriend(searchedData))
        {
            m_FriendModule.ShowFriendDetail(searchedData, () =>
            {
                // Refetches RankingFriend after the detail view closes, so IsFriend sees any
                // friendship change made there.
                StartCoroutine(FetchFollowingFriend(() =>
                {
                    if (!IsFriend(searchedData))
                    {
                        friendEndlessList.Remove(searchedData.crypted_user_id);
                    }

                    var isNoFriend = friendEndlessList.DataCount == 0;
                    nonFriendText.SetActive(isNoFriend);
                }));
            });
        }
        else
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            d["info_user_searched"] = searchedData;
            UIManager.ShowPopup("PopupFriendSearch_Confirmation", d, (object x) =>
                {
                    // Only a confirmed popup refetches the ranking and rebuilds the list from the
                    // first page.
                    if ((bool)((Dictionary<string, object>)x)["confirm"])
                    {
                        StartCoroutine(FetchFollowingFriend(ClearAllAndGetAgain));
                    }
                });
        }
    }

    private void OnClickHeart(FriendListItem item)
    {
        var data = (item.Data as FriendListItemData).FriendSearchResult;
        // A heart is sent only while the row's is_heart is true. After success, the flag is
        // cleared, the row is redrawn and the ranking is refetched so the all-friends button state
        // updates.
        if (data.is_heart == true)
        {
            StartCoroutine(SendHeartToFriend(data.user_id, () =>
            {
                Debug.LogError("send heart -> use id : " + data.crypted_user_id);
                data.is_heart = false;
                item.UpdateUI(item.Data as FriendListItemData);
				StartCoroutine(FetchFollowingFriend());
            }));
        }
    }

    private void OnOverListEnd()
    {
        // No further requests once a short page has been received.
        if (friendEndlessList.IsAlreadyGetAllData)
        {
            return;
        }

        if (!friendEndlessList.IsInLoading)
        {
            // The next page starts after the rows already held: with 20 rows, the request uses
            // offset 20 and limit 10.
            var offset = friendEndlessList.DataCount;
            var limit = onceGetCount;

            friendEndlessList.SetLoadingAni(true);
            StartCoroutine(GetDataFromServer(offset, limit, () =>
            {
                // GetDataFromServer calls back on both success and failure, so the loading
                // animation is turned off either way.
                friendEndlessList.SetLoadingAni(false);
            }));
        }
    }
    /// <summary>
    /// Builds count fake results. Ids start at the current row count, so with 10 rows and count 10
    /// the ids are 10 to 19. The remaining fields are random.
    /// </summary>
    List<ApiData.FriendSearchResult> GetTestDatas(int count)
    {
        var dataList = new List<FriendSearchResult>();
        for (int i = 0; i < count; i++)
        {
            dataList.Add(new FriendSearchResult()
            {
                user_id = friendEndlessList.DataCount + i,
                crypted_user_id = (friendEndlessList.DataCount + i).ToString(),
                name = (i).ToString() + "_use name @#",
                login_date = Random.Range(0, 99) + "分前",
                level = friendEndlessList.DataCount + i,
                front_chara_level = Random.Range(0, 99),
                high_score = Random.Range(2340, 23423499),
                follower = Random.Range(0, 10) < 5,
                following = Random.Range(0, 10) < 5,
                is_heart = Random.Range(0, 10) < 5
            });
        }
        return dataList;
    }

    /// <summary>
    /// Wraps each search result in a list row data object, keeping the same order.
    /// </summary>
    List<FriendListItemData> ToFriendListItemData(List<ApiData.FriendSearchResult> list)
    {
        List<FriendListItemData> newList = new List<FriendListItemData>();
        foreach (var item in list)
        {
            newList.Add(new FriendListItemData(item));
        }
        return newList;
    }

    /// <summary>
    /// Matches by crypted_user_id against RankingFriend; a null ranking means no one counts as a
    /// friend.
    /// </summary>
    bool IsFriend(FriendSearchResult data)
    {
        var friendList = UserDataManager.instance.Proxy.RankingFriend;
        if (friendList == null)
        {
            return false;
        }
        foreach (var item in friendList)
        {
            if (item.crypted_user_id == data.crypted_user_id)
            {
                return true;
            }
        }
        return false;
    }

    private void ClearAllAndGetAgain()
    {
        // Empties the rows before reloading from offset 0, so no old entries are duplicated.
        friendEndlessList.ClearAll();
        StartCoroutine(GetDataFromServer(0, onceGetCount));
    }
}
