/*
 * Wraps an SEndlessList to show event ranking rows with a loading indicator at the list end. Init
 * stores the rows and click handler, hooks item creation and end-reached callbacks, fills the list
 * and stops the indicator. When the list end is reached the indicator is shown, unless
 * IsAlreadyGetAllData is set, and items report recycled indices through OnLastItemReach so the
 * caller can fetch and AddDatas more rows. SetLoadingAni(true) then runs the animation and blocks
 * list input and clicks until it is called with false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EventRankList : MonoBehaviour
{
    public delegate void OnClickDel(EventRankListItem item);
    [SerializeField]
    SEndlessList endlessList;
    [SerializeField]
    GameObject loading;
    Animator loadingAni;

    List<EventRankListItemData> datas;
    OnClickDel onItemClick;
    /// <summary>
    /// Forwarded from each item's OnLastItemDataSet, which OnItemCreate wires up.
    /// </summary>
    public EndlessListItem.OnItemDataSwitchDel OnLastItemReach;
    public bool IsAlreadyGetAllData;
    bool isShowHighIcon;

    public int DataCount { get { return endlessList.DataCount; } }
    public NoParameterDel OnOverListEnd { set { endlessList.OnOverListEnd = value; } }
    public bool IsInLoading { get; private set; }

    public void Init(List<EventRankListItemData> datas, bool isShowHighIcon, OnClickDel onItemClick)
    {
        this.isShowHighIcon = isShowHighIcon;
        this.datas = datas;
        this.onItemClick = onItemClick;
        endlessList.Init(OnClickItem);
        endlessList.OnItemCreate = OnItemCreate;
        endlessList.OnReachListEnd = OnReachListEnd;

        // The Animator must sit on a child named "ConnectionWait" under loading.
        loadingAni =  Helper.FindChild<Animator>(loading, "ConnectionWait");
        SetDataToList();
        SetLoadingAni(false);
    }

    public IEnumerator UpdateAllItemUI()
    {
        // Refreshes rows in the order GetItemsSortByY returns, waiting 0.01 seconds between rows,
        // so it must run as a coroutine.
        var items = endlessList.GetItemsSortByY();
        foreach (EventRankListItem item in items)
        {
            EventRankListItemData eData = item.Data as EventRankListItemData;
            item.UpdateUI(eData.Ranking, eData.EventCoin, eData.Name, eData.FrontCharaID, eData.IsFrontEvolution, eData.RankingFriend.user_id);
            yield return new WaitForSeconds(0.01f);
        }
    }

    void OnClickItem(EndlessListItem item)
    {
        if (IsInLoading) return;

        if (onItemClick != null)
        { onItemClick(item as EventRankListItem); }
    }

    public void AddDatas(List<EventRankListItemData> datas)
    {
        // List<T> is not covariant, so the rows are copied into a base-typed list before being
        // appended.
        List<EndlessListItemData> d = new List<EndlessListItemData>();
        foreach (EventRankListItemData i in datas)
        {
            d.Add(i);
        }
        endlessList.AddDataAtTheEnd(d);
    }

    public void SetLoadingAni(bool enable)
    {
        if (enable)
        {
            loadingAni.speed = 1;
        }
        else
        {
            loadingAni.speed = 0;
            loading.SetActive(false);
        }

        IsInLoading = enable;
        endlessList.ForbidInput(enable);

    }

    public void ClearAll()
    {
        endlessList.ClearAllItem();
        // Puts the indicator at a fixed world position with its animation running while the list
        // is empty.
        loading.transform.position = new Vector3(-5, 4, 0);
        loading.SetActive(true);
        loadingAni.speed = 1;
    }

    void SetDataToList()
    {
        endlessList.ClearAllItem();
        foreach (EventRankListItemData item in datas)
        {
            endlessList.AddDataWithoutResetUI(item);
        }
        endlessList.ResetAllItemPosAndData();
    }

    private void OnItemCreate(EndlessListItem newItem)
    {
        if (isShowHighIcon) 
        {
            (newItem as EventRankListItem).ChangeToHighScoreIcon();
        }
        newItem.OnLastItemDataSet = OnLastItemDataSet;
    }

    private void OnLastItemDataSet(int dataIndex)
    {
        if (OnLastItemReach != null)
        {
            OnLastItemReach(dataIndex);
        }
    }

    private void OnReachListEnd(Vector3 pos)
    {
        if (IsInLoading) return;

        loading.SetActive(!IsAlreadyGetAllData);
        // The indicator appears frozen at the list end; only SetLoadingAni(true) restarts it.
        loadingAni.speed = 0;
        // A zero position means leave the indicator where it is.
        if (pos != Vector3.zero)
        {
            loading.transform.position = pos;
        }
    }
}
