/*
 * Popup that lists the weekly friend ranking. Init shows the connection wait and starts
 * FetchRankingFriend. That coroutine requests the friend list, polls until UserDataManager is
 * idle, then either closes the popup on a failed packet or builds one row per ranking entry. Hide
 * is refused until the list has been built once. Tapping a row opens friend details, and their
 * callback rebuilds the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupWeeklyRanking : UIPopup {
    private const string FRIEND_LIST_PREFAB = "Prefabs/UI/ListPart_Friend";
    #region エディタ設定項目
    [SerializeField]
    private Transform m_ContentScrollView;
    [SerializeField]
    private GameObject m_NoFriendNotice;
    [SerializeField]
    private NumberManager m_NumFriend;
    #endregion
    #region 内部データ
    private List<ApiData.RankingFriend> m_RankingFriend;
    private bool m_IsSetup;
    private FriendModule m_FriendModule;
    #endregion
    public override void Init(Dictionary<string, object> _Data = null, System.Action<object> _CallBackOnDone = null) {
        base.Init(_Data, _CallBackOnDone);
        m_FriendModule = new FriendModule();
        UIManager.ConnectionWait(true);
        StartCoroutine(FetchRankingFriend());
    }

    /// <summary>
    /// Busy state is checked once per second. One more frame is waited before the packet result is
    /// read.
    /// </summary>
    IEnumerator FetchRankingFriend() {
        int packetNumber = UserDataManager.instance.RequestListFriend();
        while (UserDataManager.instance.IsBusy) {
            yield return new WaitForSeconds(1f);
        }
        yield return new WaitForEndOfFrame();
        // base.Hide is called directly, because the override would ignore the call while m_IsSetup
        // is still false.
        if (!HTTP.PacketSuccession(packetNumber)) {
            UIManager.ConnectionWait(false);
            base.Hide();
            yield break;
        }
        UIManager.ConnectionWait(false);
        SetupFriendList();
    }

    private void SetupFriendList() {
        m_RankingFriend = UserDataManager.instance.Proxy.RankingFriend;
        // Old rows are removed first, so the rebuild after the friend detail closes does not leave
        // duplicates.
        foreach (Transform child in m_ContentScrollView.transform) {
            Destroy(child.gameObject);
        }
        // One entry is left out of the counts. With a single entry the no-friend notice appears
        // and the number shows 0; with 4 entries it shows 3.
        if (0 < m_RankingFriend.Count) {
            m_NoFriendNotice.SetActive(m_RankingFriend.Count == 1);
            m_NumFriend.Value = m_RankingFriend.Count - 1;
            for (int i = 0; i < m_RankingFriend.Count; i++) {
                GameObject obj = ResourceManager.LoadPrefab(FRIEND_LIST_PREFAB) as GameObject;
                obj.name = string.Format("FriendItem:{0}", i);
                obj.transform.FindChild("name").GetComponent<UnityEngine.UI.Text>().text = m_RankingFriend[i].name;
                if (0 < m_RankingFriend[i].front_chara_id) {
                    ResourceManager.instance.SetupFrontThumbnailById(m_RankingFriend[i].front_chara_id, m_RankingFriend[i].front_evolution > 0, obj.transform.FindChild("icon").GetComponent<UnityEngine.UI.Image>());
                }
                // Ranks 1 to 3 are shown by setting the matching rank image to opaque white. Any
                // other rank shows the row position i + 1, not the rank field.
                if (m_RankingFriend[i].rank <= 3) {
                    obj.transform.FindChild("rank/rank" + m_RankingFriend[i].rank).GetComponent<UnityEngine.UI.Image>().color = new Color(1f, 1f, 1f, 1f);
                }
                else {
                    obj.transform.FindChild("rank/rank4/value").GetComponent<NumberManager>().Value = i + 1;
                }
                obj.transform.FindChild("score").GetComponent<NumberManager>().Value = m_RankingFriend[i].score;
                obj.transform.SetParent(this.m_ContentScrollView.transform);
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = Vector3.zero;
                // A copy of i is captured, so each button's listener keeps its own row index
                // instead of the final loop value.
                var index = i;
                obj.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => { onClickFriend(index); });
            }
        }
        // The flag is set even when the list is empty, which lets Hide work from then on.
        m_IsSetup = true;
    }

    public void onClickFriend(int index) {
        m_FriendModule.ShowFriendDetail(index, () => {
            SetupFriendList();
        });
    }

    public override void Hide() {
        if (m_IsSetup) {
            base.Hide();
        }
    }
}
