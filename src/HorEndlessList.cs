/*
 * Horizontal version of EndlessList. Each frame Update decays the drag inertia into a move
 * distance and, when not looping, blocks movement past the first or last entry and pulls the rows
 * back. It then lets each item move and recycle itself across viewportWidth. OnDrag sets the
 * inertia from pointer motion, and CreateItem lays new items out left to right.
 */
using UnityEngine;
using MasterData;

public class HorEndlessList : EndlessList
{
    float itemWidth;
    float viewportWidth;
    public bool IsLoop;

    public override void Init(EndlessListItem.OnClickDel onClick)
    {
        base.Init(onClick);

        itemWidth = itemPrefab.GetComponent<RectTransform>().rect.width;
        // The page width is derived from the prefab; width 200 and onePageCount 4 give 800.
        viewportWidth = onePageCount * itemWidth;
    }

    public override void ResetAllItemPosAndData()
    {
        nowInertia = 0;
        for (int i = 0; i < items.Count; i++)
        {
            // Binds items[i] to datas[i], so datas needs at least as many entries as items.
            items[i].SetData(datas[i], i);
            items[i].RectTransform.anchoredPosition = new Vector2(i * itemWidth, 0);
        }
    }

    protected override void Update()
    {
        if (datas.Count == 0)
        {
            return;
        }

        // Fewer entries than a page cannot scroll, so nothing moves.
        if (datas.Count < onePageCount)
        {
            return;
        }
        float moveDis = 0;
        // inertia move
        if (Mathf.Abs(nowInertia) > 0.0001f)
        {
            float d = Mathf.Abs(nowInertia);
            // Inertia loses Resistance each frame until zero; 500 with Resistance 20 becomes 480,
            // and a 0.016 second frame moves 7.68.
            d = Mathf.Max(0f, d - Resistance);

            nowInertia = d * GetSign(nowInertia);
            moveDis = nowInertia * Time.deltaTime;
        }
        else
        {
            nowInertia = 0;
        }

        if (!IsLoop)
        {
            // 慣性による移動で限界ゾーン超える時はストップさせる
            EndlessListItem.OutStatus isOut = CheckOut(MaxOutDis);
            if (isOut != EndlessListItem.OutStatus.None)
            {
                // Out on the first-entry side only stops movement further the same way; dragging
                // back is still allowed.
                if (isOut == EndlessListItem.OutStatus.UpOut && moveDis > 0)
                {
                    moveDis = 0;
                    nowInertia = 0;
                }
                else if (isOut == EndlessListItem.OutStatus.DownOut && moveDis < 0)
                {
                    moveDis = 0;
                    nowInertia = 0;
                }
            }

            // ドラッグ中じゃない時はゆり戻し
            if (!isInDrag)
            {
                // When not dragging, a smaller 11 unit margin triggers the pull-back.
                EndlessListItem.OutStatus isOut2 = CheckOut(11f);
                if (isOut2 != EndlessListItem.OutStatus.None)
                {
                    ReboundUpdate(isOut2);
                }
            }
        }

        if (moveDis != 0)
        {
            int tempOnePage = onePageCount;
            //表示するアイテムの数が一画面内におさまっている時は表示する数を減らして位置調整
            if (Items.Count <= tempOnePage)
            {
                // With no more items than a page, recycling jumps by the item count; 4 items and
                // onePageCount 4 give tempOnePage 3, so a jump of 4 indices.
                tempOnePage = Items.Count - 1;
            }
            for (int i = 0; i < items.Count; i++)
            {
                items[i].PBLIUpdate(moveDis, viewportWidth, tempOnePage, datas);
            }
        }
    }

    public override void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Dividing and then multiplying by Screen.height leaves the pointer's X change times
        // ScrollSensitivity; 30 pixels with sensitivity 2 give 60, clamped to ±MaxInertia.
        nowInertia = (eventData.position.x - lastPos.x) / Screen.height;
        nowInertia *= Screen.height;
        nowInertia *= ScrollSensitivity;

        // InertiaがMaxInertiaを超える場合は強制的にMaxInertiaにする
        if (nowInertia > MaxInertia)
        {
            nowInertia = MaxInertia;
        }
        if (nowInertia < -MaxInertia)
        {
            nowInertia = -MaxInertia;
        }

        lastPos = eventData.position;
    }

    protected override EndlessListItem.OutStatus CheckOut(float outLimitDis)
    {
        EndlessListItem.OutStatus isOut = EndlessListItem.OutStatus.None;
        // With at most one page of entries, out is measured against fixed slots, not data indices.
        if (datas.Count < onePageCount + 1)
        {
            for (int i = 0; i < items.Count; i++)
            {
                isOut = items[i].IsOut_ItemLessThenOnePage(outLimitDis, viewportWidth, datas.Count, itemWidth);
                if (isOut != EndlessListItem.OutStatus.None) break;
            }
        }
        else
        {
            for (int i = 0; i < items.Count; i++)
            {
                isOut = items[i].IsOut(outLimitDis, viewportWidth, onePageCount, datas.Count);
                if (isOut != EndlessListItem.OutStatus.None) break;
            }
        }
        return isOut;
    }

    protected override EndlessListItem CreateItem(EndlessListItemData data)
    {
        EndlessListItem item = base.CreateItem(data);

        RectTransform rTransform = item.GetComponent<RectTransform>();
        Vector2 pos = rTransform.anchoredPosition;
        // The new item goes in slot items.Count - 1, at that slot times itemWidth.
        pos.x = (items.Count - 1) * itemWidth;
        pos.y = 0;
        rTransform.anchoredPosition = pos;

        (item as HorEndlessListItem).IsLoop = IsLoop;
        return item;
    }
}
