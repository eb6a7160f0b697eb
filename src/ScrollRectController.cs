/*
 * Snap scrolling for a horizontal grid inside a viewport. Begin and end drag events set
 * isInPlayerDrag. After release, Update waits 0.1 s near the edges or autoAlignDelay elsewhere,
 * picks a target with SetTargetScrollPos, then moves the grid's anchored x toward targetScrollPos
 * each frame. OnScrollChange clamps the position while scrolling, and SetCenterIndex sets the
 * target straight from an item index. Cell width, row count and viewport width are read once in
 * Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScrollRectController : MonoBehaviour, IEndDragHandler, IBeginDragHandler {
    [SerializeField]
    private RectTransform gridLayoutGroup;
    [SerializeField]
    private RectTransform viewport;

    public bool isInPlayerDrag = false;

    public float autoAlignMoveLerp = 0.3f;
    public float autoAlignDelay = 0.3f;
    float targetScrollPos;

    /// <summary>
    /// 500 is used only until Start replaces it with the real viewport width.
    /// </summary>
    private float viewportWidth = 500f;
    private float itemWidth;
    float nowDelay;

    int lineCount;

    // Use this for initialization
    void Start() {
        itemWidth = this.gridLayoutGroup.GetComponent<GridLayoutGroup>().cellSize.x;
        lineCount = this.gridLayoutGroup.GetComponent<GridLayoutGroup>().constraintCount;

        viewportWidth = this.viewport.rect.width;
    }

    // Update is called once per frame
    void Update() {
        if (!isInPlayerDrag) {
            if (nowDelay > 0) {
                nowDelay -= Time.deltaTime;
                if (nowDelay <= 0) {
                    SetTargetScrollPos();
                }

                return;
            }


            // Each frame covers a fixed share of the remaining distance, so the speed depends on
            // frame rate. With 0.3 and 100 px left, the next frame is 70 px away.
            float x = Mathf.Lerp(gridLayoutGroup.anchoredPosition.x, targetScrollPos, autoAlignMoveLerp);
            this.gridLayoutGroup.anchoredPosition = new Vector2(x, this.gridLayoutGroup.anchoredPosition.y);

        }
    }

    public void SetCenterIndex(int index) {
        if (index < 0) {
            index = 0;
        }

        if (index >= this.gridLayoutGroup.childCount) {
            index = this.gridLayoutGroup.childCount -1;
        }

        //2列の場合は小数扱いする
        if (this.lineCount > 1) {
            // With two or more rows, the index is halved into a column. Example: index 5 gives
            // column 2.
            index = (int)(index / 2f);
        }

        // Example: itemWidth 100 and column 2 give 100 + 50 - 200 = -50.
        this.targetScrollPos = itemWidth + itemWidth * 0.5f - index * itemWidth;
    }

    public void OnEndDrag(PointerEventData eventData) {
        isInPlayerDrag = false;

        if (this.IsNeedAlignImmediate()) {
            nowDelay = 0.1f;
        } else {
            nowDelay = autoAlignDelay;
        }
    }

    public void OnBeginDrag(PointerEventData eventData) {
        isInPlayerDrag = true;
    }

    void SetTargetScrollPos() {
        // zeroPosX is the offset that centres the first item. Example: viewport 500 and item 100
        // give 200. The left limit is -(gridWidth - viewport + zeroPosX).
        var zeroPosX = (this.viewportWidth * 0.5f) - (this.itemWidth * 0.5f );

        Vector2 pos = this.gridLayoutGroup.anchoredPosition;

        float moveRange = this.gridLayoutGroup.rect.width - this.viewportWidth  + zeroPosX;
        var leftLimit = -moveRange;
        var rightLimit =  zeroPosX;

        if (pos.x < leftLimit) {
            this.targetScrollPos = leftLimit;
            return;
        } else if (pos.x > rightLimit) {
            this.targetScrollPos = rightLimit;
            return;
        }

        // The position snaps to the nearest half-item offset. Example: item 100 at x = -130 gives
        // -180/100 = -1.8, which rounds to -2, and the target becomes -200 + 50 = -150. Math.Round
        // sends exact .5 values to the even integer.
        pos.x = pos.x - (this.itemWidth * 0.5f);
        int newIndex = (int)System.Math.Round((pos.x / itemWidth), 0);

        this.targetScrollPos = newIndex * itemWidth;
        this.targetScrollPos += itemWidth * 0.5f;

        if (this.targetScrollPos < leftLimit) {
            this.targetScrollPos = leftLimit;
        } else if (this.targetScrollPos > rightLimit) {
            this.targetScrollPos = rightLimit;
        }
    }

    void Limit() {
        // Limit allows overscroll of two item widths on each side, wider than the snap limits.
        // IsNeedAlignImmediate uses 1.5 widths.
        float moveRange = this.gridLayoutGroup.rect.width - this.viewportWidth + (this.itemWidth * 2);
        float zeroPosX = this.itemWidth * 2;

        Vector2 pos = this.gridLayoutGroup.anchoredPosition;

        if (pos.x < -moveRange) {
            pos.x = -moveRange;
        } else if (pos.x > zeroPosX) {
            pos.x = zeroPosX;
        }

        this.gridLayoutGroup.anchoredPosition = pos;
    }

    public void OnScrollChange() {
        Limit();
    }

    private bool IsNeedAlignImmediate() {
        var pos = this.gridLayoutGroup.anchoredPosition;
        float moveRange = this.gridLayoutGroup.rect.width - this.viewportWidth + (this.itemWidth * 1.5f);
        float zeroPosX = this.itemWidth * 1.5f;


        if (pos.x <= -moveRange || pos.x >= zeroPosX) {
            return true;
        }
        return false;
    }
}
