/*
 * Extends EndlessList so that data can be appended at the bottom and callbacks fire when the user
 * pulls past the end. Appended data goes in without a UI reset and is then laid out once, with the
 * pooled item views filled from near the old end. Each frame during a drag, Update checks two
 * overshoot distances and raises OnOverListEnd or OnReachListEnd. A rebound past that end also
 * raises OnReachListEnd. ForbidInput stops all of this by skipping the base update.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Secondly endless list.
/// </summary>
public class SEndlessList: EndlessList
{
    public NoParameterDel OnOverListEnd;
    public Vector3ParameterDel OnReachListEnd;

    private bool isForbid = false;

    /// <summary>
    /// DataCount
    /// </summary>
    /// <value>The count of the data.</value>
    public int DataCount
    {
        get
        {
            return this.datas.Count;
        }
    }

    /// <summary>
    /// Init the specified onClick.
    /// </summary>
    /// <param name="onClick">On click.</param>
    public override void Init(EndlessListItem.OnClickDel onClick)
    {
        base.Init(onClick);
        // The overshoot limit equals one item height. Update's first check uses this value minus
        // 2.
        this.MaxOutDis = this.itemHeight;
    }

    /// <summary>
    /// Adds the data at the end
    /// </summary>
    public void AddDataAtTheEnd(List<EndlessListItemData> datas)
    {
        // An empty batch returns before inertia is reset or any item moves.
        if(datas.Count == 0)
        {
            return;
        }

        int lastDataCount = this.datas.Count;
        for(int i=0; i<datas.Count; i++)
        {
            this.AddDataWithoutResetUI(datas[i]);
        }
        ResetAllItemPosAfterAddData(lastDataCount);
    }

    /// <summary>
    /// Resets all item pos after add data.
    /// </summary>
    public void ResetAllItemPosAfterAddData(int lastDataCount)
    {
        this.nowInertia = 0;

        // The visible window starts one page before the old end. With 20 old entries and a page of
        // 6, the start is 15, so items show data 15, 16 and so on. A short list clamps the start
        // to 0.
        int itemStartIndex = lastDataCount + 1 - this.onePageCount;
        if(itemStartIndex < 0)
        {
            itemStartIndex = 0;
        }

        for(int i=0; i<this.items.Count; i++)
        {
            // Once the data runs out, the remaining item views keep their old data and positions.
            if(itemStartIndex >= this.datas.Count)
            {
                return;
            }
            this.items[i].SetData(this.datas[itemStartIndex], itemStartIndex);
            itemStartIndex++; 
            // Item i sits at y = -i * itemHeight, which stacks the views downward from the top
            // without gaps.
            this.items[i].RectTransform.anchoredPosition = new Vector2(this.items[i].RectTransform.anchoredPosition.x, -i*this.itemHeight);
        }
    }

    /// <summary>
    /// Forbids the input.
    /// </summary>
    /// <param name="isForbid">If set to <c>true</c> is forbid.</param>
    public void ForbidInput(bool isForbid)
    {
        this.isForbid = isForbid;
        this.nowInertia = 0;
    }

    protected override void Update()
    {
        // While input is forbidden, the base update does not run, so dragging and inertia stop
        // along with the end callbacks.
        if(this.isForbid)
        {
            return;
        }
        base.Update();

        if(this.isInDrag)
        {
            // The two thresholds are checked separately, so one frame can raise both events. The
            // first uses MaxOutDis - 2 and the second uses a fixed 11.
            EndlessListItem.OutStatus os1 = this.CheckOut(this.MaxOutDis - 2);
            if(os1 == EndlessListItem.OutStatus.UpOut)
            {
                if(OnOverListEnd != null)
                    OnOverListEnd();
            }

            EndlessListItem.OutStatus os2 = this.CheckOut(10 + 1);
            if(os2 == EndlessListItem.OutStatus.UpOut)
            {
                if(OnReachListEnd != null)
                    OnReachListEnd(this.GetBottomItemPos());
            }
        }
    }

    protected override void ReboundUpdate(EndlessListItem.OutStatus os)
    {
        base.ReboundUpdate(os);

        // A rebound toward the same end reports the bottom item position, just as a drag does.
        if(os == EndlessListItem.OutStatus.UpOut)
        {
            if(OnReachListEnd != null)
                OnReachListEnd(this.GetBottomItemPos());
        }
    }

    private Vector3 GetBottomItemPos()
    {
        // Picks the item with the lowest world y. It reads items[0] first, so the item list must
        // not be empty.
        Vector3 bottomItemVecPos = this.items[0].transform.position;
        foreach(EndlessListItem item in this.items)
        {
            if(item.transform.position.y < bottomItemVecPos.y)
            {
                bottomItemVecPos = item.transform.position;
            }
        }
        
        return bottomItemVecPos;
    }
}
