/*
 * Base row for a recycling scroll list: the owning list moves a fixed set of these items each
 * frame, and an item that scrolls past an edge jumps to the far side and is rebound to the entry
 * one page away. Init must run first, because every position read goes through the RectTransform
 * it caches. IsOut and its one-page variant tell the owner when the list is dragged beyond its
 * first or last entry, so it can stop inertia and pull rows back.
 */
using UnityEngine;
using System.Collections.Generic;
using MasterData;

public class EndlessListItem : MonoBehaviour
{
    public delegate void OnClickDel(EndlessListItem item);
    public OnClickDel OnClick;

    public delegate void OnItemDataSwitchDel(int dataIndex);
    /// <summary>
    /// Raised by the base PBLIUpdate only when an item is recycled forward to a later entry, with
    /// the new index.
    /// </summary>
    public OnItemDataSwitchDel OnLastItemDataSet;

    public enum OutStatus
    {
        None,
        UpOut,
        DownOut,
    }

    public Vector2 anchoredPosition
    {
        get
        {
            return RectTransform.anchoredPosition;
        }
    }
    public RectTransform RectTransform { get; set; }

    public delegate void OnLongTapDel(int index);
    public OnLongTapDel OnLongTap;

    protected int dataIndex;
    public int DataIndex
    {
        get { return dataIndex; }
    }
    public EndlessListItemData Data { get; set; }

    public virtual void Init()
    {
        RectTransform = GetComponent<RectTransform>();
    }

    /// <summary>
    /// Moves the item 99% of the way from its current Y toward targetY in one call and keeps X; Y
    /// -100 with target 0 gives -1.
    /// </summary>
    public void Back(float targetY)
    {
        float x = RectTransform.anchoredPosition.y;
        x = Mathf.Lerp(x, targetY, 0.99f);
        RectTransform.anchoredPosition = new Vector2(anchoredPosition.x, x);
    }

    public virtual OutStatus IsOut_ItemLessThenOnePage(float outLimitDis, float viewportWidth, int allDatasCount, float itemHeight)
    {
        float y = RectTransform.anchoredPosition.y;
        // Y of the last entry's slot when all entries fit on one page; with itemHeight 100 and 3
        // entries it is 200, so Y -230 with outLimitDis 20 reports DownOut.
        float viewportBottom = itemHeight * (allDatasCount - 1);

        if (y - outLimitDis > 0)
        {
            return OutStatus.UpOut;
        }
        else if (y + outLimitDis < -viewportBottom)
        {
            return OutStatus.DownOut;
        }
        return OutStatus.None;
    }

    public virtual OutStatus IsOut(float outLimitDis, float viewportHeight, int onePageCount, int allDatasCount)
    {
        float y = RectTransform.anchoredPosition.y;
        // Past the top only counts as out when the entry it would be recycled to does not exist,
        // so the list has really reached its end.
        if (y - outLimitDis > RectTransform.rect.height)
        {
            if (IsIndexOut(dataIndex + (onePageCount + 1), allDatasCount))
            {
                return OutStatus.UpOut;
            }
        }
        else if (y + outLimitDis < -viewportHeight)
        {
            if (IsIndexOut(dataIndex - (onePageCount + 1), allDatasCount))
            {
                return OutStatus.DownOut;
            }
        }
        return OutStatus.None;
    }

    public virtual void PBLIUpdate(float moveDis, float viewportHeight, int onePageCount, List<EndlessListItemData> allDatas)
    {
        if (moveDis == 0) return;

        float y = RectTransform.anchoredPosition.y;
        // Past the top by its own height, the item jumps below the page by viewportHeight plus its
        // height and takes the entry onePageCount + 1 later; with onePageCount 5, index 2 becomes
        // 8.
        if (y > RectTransform.rect.height)
        {
            if (!IsIndexOut(dataIndex + (onePageCount + 1), allDatas.Count))
            {
                y += -(viewportHeight + RectTransform.rect.height);
                UpdateData(allDatas, dataIndex + (onePageCount + 1));
                if (OnLastItemDataSet != null)
                {
                    OnLastItemDataSet(DataIndex);
                }
            }
        }
        else if (y < -viewportHeight)
        {
            if (!IsIndexOut(dataIndex - (onePageCount + 1), allDatas.Count))
            {
                y += viewportHeight + RectTransform.rect.height;
                UpdateData(allDatas, dataIndex - (onePageCount + 1));
            }
        }
        // The recycle jump is applied first and moveDis added after it, so a recycled item still
        // moves with the others this frame.
        RectTransform.anchoredPosition = new Vector2(anchoredPosition.x, y + moveDis);
    }

    public virtual void SetData(EndlessListItemData data, int dataIndex)
    {
        this.dataIndex = dataIndex;
        Data = data;
    }

    public void UpdateData(List<EndlessListItemData> allDatas, int newDataIndex)
    {
        dataIndex = newDataIndex;

        // One add or subtract wraps the index, so only -Count to 2*Count-1 lands in range; with 10
        // entries, -3 becomes 7 and 12 becomes 2.
        if (DataIndex < 0)
        {
            dataIndex += allDatas.Count;
        }
        else if (DataIndex >= allDatas.Count)
        {
            dataIndex -= allDatas.Count;
        }
        SetData(allDatas[DataIndex], DataIndex);
    }

    public void OnClickItem()
    {
        if (OnClick != null)
        {
            OnClick(this);
        }
    }

    protected bool IsIndexOut(int dataIndex, int allDatasCount)
    {
        if (dataIndex < 0)
        {
            return true;
        }
        if (dataIndex >= allDatasCount)
        {
            return true;
        }
        return false;
    }
}
