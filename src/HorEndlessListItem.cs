/*
 * Horizontal list row that recycles itself across the viewport and reports overscroll. In loop
 * mode it skips range checks, so UpdateData wraps indices and the list scrolls around endlessly.
 */
using UnityEngine;
using System.Collections.Generic;

public class HorEndlessListItem : EndlessListItem
{
    [HideInInspector]
    public bool IsLoop;

    public override void PBLIUpdate(float moveDis, float viewportWidth, int onePageCount, List<EndlessListItemData> allDatas)
    {
        if (moveDis == 0) return;

        float x = RectTransform.anchoredPosition.x;
        // Past the right edge, the item jumps left by viewportWidth plus its width and takes the
        // entry onePageCount + 1 earlier; with 10 entries, onePageCount 4 and loop on, index 1
        // becomes 6.
        if (x > viewportWidth)
        {
            int newIndex = dataIndex - (onePageCount + 1);
            if (!IsIndexOut(newIndex, allDatas.Count) || IsLoop)
            {
                x += -(viewportWidth + RectTransform.rect.width);
                UpdateData(allDatas, newIndex);
            }
        }
        else if (x < -RectTransform.rect.width)
        {
            int newIndex = dataIndex + (onePageCount + 1);
            if (!IsIndexOut(newIndex, allDatas.Count) || IsLoop)
            {
                x += viewportWidth + RectTransform.rect.width;
                UpdateData(allDatas, newIndex);
            }
        }
        RectTransform.anchoredPosition = new Vector2(x + moveDis, anchoredPosition.y);
    }

    public override OutStatus IsOut_ItemLessThenOnePage(float outLimitDis, float viewportWidth, int allDatasCount, float itemWidth)
    {
        float x = RectTransform.anchoredPosition.x;
        float viewportRight = itemWidth * allDatasCount;

        // With viewport 800, width 200 and limit 11, UpOut starts beyond x 611 and DownOut below
        // -11.
        if (x < -outLimitDis)
        {
            return OutStatus.DownOut;
        }
        else if (x > (viewportWidth - (RectTransform.rect.width - outLimitDis)))
        {
            return OutStatus.UpOut;
        }

        return OutStatus.None;
    }

    public override OutStatus IsOut(float outLimitDis, float viewportWidth, int onePageCount, int allDatasCount)
    {
        float x = RectTransform.anchoredPosition.x;
        int leftDataIndex = dataIndex - 1;

        // Only the row for the first entry can report UpOut, when pulled right beyond outLimitDis.
        if (IsIndexOut(leftDataIndex, allDatasCount))
        {
            if (x > outLimitDis)
            {
                return OutStatus.UpOut;
            }
        }

        int rightDataIndex = dataIndex + 1;
        // Only the row for the last entry can report DownOut, when its right edge is more than
        // outLimitDis left of the viewport's right edge.
        if (IsIndexOut(rightDataIndex, allDatasCount))
        {
            if (x < (viewportWidth - (outLimitDis + RectTransform.rect.width)))
            {
                return OutStatus.DownOut;
            }
        }

        return OutStatus.None;
    }
}
