/*
 * Wraps an SEndlessList to show friend rows with a heart button and a loading indicator at the
 * list end. Init stores the rows and both click handlers, wires each new item's heart click, fills
 * the list and stops the indicator. Remove and SetAllItemIsHeart change the shared data entries
 * and redraw affected rows. While loading, clicks and end-reached handling are ignored and list
 * input is blocked.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendEndlessList : MonoBehaviour
{
    public delegate void OnClickDel(FriendListItem item);
    [SerializeField]
    SEndlessList endlessList;
    [SerializeField]
    GameObject loading;
    Animator loadingAni;

    List<FriendListItemData> datas;
    OnClickDel onItemClick;
    OnClickDel onItemHeartClick;
    public bool IsAlreadyGetAllData;

    public bool IsInLoading { get; private set; }
    public int DataCount { get { return endlessList.DataCount; } }
    public NoParameterDel OnOverListEnd { set { endlessList.OnOverListEnd = value; } }

    public void Init(List<FriendListItemData> datas, OnClickDel onItemClick, OnClickDel onItemHeartClick)
    {
        this.datas = datas;
        this.onItemClick = onItemClick;
        this.onItemHeartClick = onItemHeartClick;
        endlessList.Init(OnClickItem);
        endlessList.OnItemCreate = OnItemCreate;
        endlessList.OnReachListEnd = OnReachListEnd;
        loadingAni = Helper.FindChild<Animator>(loading, "ConnectionWait");

        SetDataToList();
        SetLoadingAni(false);
    }

    public void AddDatas(List<FriendListItemData> datas)
    {
        var d = new List<EndlessListItemData>();
        foreach (var i in datas)
        {
            d.Add(i);
        }
        endlessList.AddDataAtTheEnd(d);
    }

    public void Remove(string crypted_user_id)
    {
        // Matches rows by crypted_user_id.
        for (int i = 0; i < endlessList.Datas.Count; i++)
        {
            FriendListItemData d = endlessList.Datas[i] as FriendListItemData;
            if (d.FriendSearchResult.crypted_user_id == crypted_user_id)
            {
                // A user who still follows back keeps the row, only losing the following and heart
                // flags, and the row is redrawn if it is currently on screen.
                if (d.FriendSearchResult.follower)
                {
                    d.FriendSearchResult.following = false;
                    d.FriendSearchResult.is_heart = false;
                    FriendListItem item = FindItem(d);
                    if (item != null)
                    {
                        item.UpdateUI(d);
                    }
                }
                else
                {
                    // Removing shifts later indices, so the loop stops here.
                    endlessList.RemoveData(i);
                    break;
                }
            }
        }
    }

   
    void OnClickItem(EndlessListItem item)
    {
        if (IsInLoading) return;

        if (onItemClick != null)
        { onItemClick(item as FriendListItem); }
    }

    void OnClickHeartItem(EndlessListItem item)
    {
        if (IsInLoading) return;

        if (onItemHeartClick != null)
        { onItemHeartClick(item as FriendListItem); }
    }
   

    void SetDataToList()
    {
        endlessList.ClearAllItem();
        foreach (FriendListItemData item in datas)
        {
            endlessList.AddDataWithoutResetUI(item);
        }
        endlessList.ResetAllItemPosAndData();
    }

    private void OnItemCreate(EndlessListItem newItem)
    {
        (newItem as FriendListItem).OnItemHeartClick = OnClickHeartItem;
    }

    private void OnReachListEnd(Vector3 pos)
    {
        if (IsInLoading) return;

        loading.SetActive(!IsAlreadyGetAllData);
        loadingAni.speed = 0;
        if (pos != Vector3.zero)
        {
            loading.transform.position = pos;
        }
    }
    #region HELPER_METHOD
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

    public void SetAllItemIsHeart(bool isHeart = false)
    {
        // Changes every data entry, then rebinds all items so visible hearts update.
        foreach (var item in endlessList.Datas)
        {
            (item as FriendListItemData).FriendSearchResult.is_heart = isHeart;
        }
        endlessList.ResetAllItemPosAndData();
    }

    public void ClearAll()
    {
        endlessList.ClearAllItem();
    }

    /// <summary>
    /// Looks only at live recycled items, so a row scrolled out of view gives null.
    /// </summary>
    FriendListItem FindItem(FriendListItemData d)
    {
        foreach (EndlessListItem item in endlessList.Items)
        {
            if ((item.Data as FriendListItemData).FriendSearchResult.crypted_user_id == d.FriendSearchResult.crypted_user_id)
            {
                return item as FriendListItem;
            }
        }

        return null;
    }
    #endregion
}
