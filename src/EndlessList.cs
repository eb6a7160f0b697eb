/*
 * Shows a vertical list using a pool of at most onePageCount + 1 item objects, while the full data
 * list may be longer. Drags set an inertia value that Update decays by Resistance each frame and
 * turns into one distance applied to every item through PBLIUpdate. CheckOut asks items whether
 * the list has passed its ends. That stops inertia heading further out and, once the drag ends,
 * pushes items back by Rebound each frame. Init must run before data is added, since it measures
 * item height from the prefab.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class EndlessList : MonoBehaviour, IEndDragHandler, IEventSystemHandler, IBeginDragHandler, IPointerDownHandler, IDragHandler
{
	public delegate void OnItemCreateDel(EndlessListItem newItem);

	protected List< EndlessListItemData > datas = new List< EndlessListItemData >();
	protected List< EndlessListItem > items = new List< EndlessListItem >();

	/// <summary>
	/// 一页显示多少个
	/// </summary>
	public int onePageCount = 6;
	public float Resistance = 10;

	/// <summary>
	/// Multiplies each drag event's vertical pixel delta into inertia.
	/// </summary>
	public float ScrollSensitivity = 80;

	public float MaxInertia = 1400;
	public float MaxOutDis = 80;

	/// <summary>
	/// Distance moved per frame while pulling an overscrolled list back.
	/// </summary>
	public float Rebound = 5;

	[SerializeField]
	protected GameObject itemPrefab;

	protected float itemHeight;
	private float viewportHeight;
	protected float nowInertia;
	
	private EndlessListItem.OnClickDel onClick;
	private EndlessListItem.OnLongTapDel onLongTap;
	public EndlessListItem.OnItemDataSwitchDel OnLastItemDataSet;
	public OnItemCreateDel OnItemCreate;

	[SerializeField]
	private RectTransform content;

	public List< EndlessListItemData > Datas
	{
		get
		{
			return datas;
		}
	}

	public List< EndlessListItem > Items
	{
		get
		{
			return items;
		}
	}

	public RectTransform Content
	{
		get
		{
			return content;
		}
	}

	public virtual void Init (EndlessListItem.OnClickDel onClick)
	{
		this.onClick = onClick;

		itemHeight = itemPrefab.GetComponent< RectTransform > ().rect.height;
		// For example, 6 per page with 100-unit items gives 600.
		viewportHeight = onePageCount * itemHeight;
	}

	public void AddLongTapEvent (EndlessListItem.OnLongTapDel onLongTap)
	{
		this.onLongTap = onLongTap;
	}

	/// <summary>
	/// Creates items until the pool reaches onePageCount + 1; after that it rebinds items to the
	/// first data entries and puts them back at the top.
	/// </summary>
	public void AddData (EndlessListItemData data)
	{
		datas.Add (data);

		if (datas.Count <= onePageCount + 1) {
			CreateItem (data);
		}
		else
		{
			ResetAllItemPosAndData ();
		}

		nowInertia = 0;
	}

	/// <summary>
	/// Adds the data without resetting UI.(新Item会在竖直y轴方向，紧跟上一个Item)
	/// </summary>
	public void AddDataWithoutResetUI (EndlessListItemData data)
	{
		datas.Add (data);
		
		if (datas.Count <= onePageCount + 1) {
			CreateItem (data);
		}

		nowInertia = 0;
	}

	/// <summary>
	/// Ignores a bad index or an empty pool. If data becomes shorter than the pool, items are
	/// rebound in order and the surplus destroyed; otherwise the list resets to the top.
	/// </summary>
	public void RemoveData (int dataIndex)
	{
		if (dataIndex < 0 || dataIndex >= datas.Count || items.Count == 0) {
			return;
		}

		datas.RemoveAt (dataIndex);

		if (datas.Count < items.Count) {
			for (int i = 0; i < items.Count; i ++)
			{
				if (i < datas.Count) {
					items[i].SetData (datas[i], i);
				}
				else
				{
					Destroy (items[i].gameObject);
					items[i] = null;

					items.RemoveAt (i);
					// Keeps the index in step after RemoveAt; with 7 items and 6 data entries,
					// items 0 to 5 are rebound and item 6 destroyed.
					i --;
				}
			}
		}
		else
		{
			ResetAllItemPosAndData ();
		}
	}

	/// <summary>
	/// Assumes the data was already appended, so the new item takes index datas.Count - 1;
	/// OnItemCreate runs before SetData.
	/// </summary>
	protected virtual EndlessListItem CreateItem (EndlessListItemData data)
	{
		EndlessListItem newItem = null;
		
		newItem = GameObject.Instantiate (itemPrefab).GetComponent< EndlessListItem > ();
		newItem.Init ();
		
		if (OnItemCreate != null)
		{
			OnItemCreate (newItem);
		}
		
		newItem.SetData (data, datas.Count - 1);
		newItem.transform.SetParent (itemPrefab.transform.parent);
		newItem.transform.localPosition = itemPrefab.transform.localPosition;
		newItem.transform.localScale = Vector3.one;
		newItem.gameObject.SetActive (true);

		newItem.OnClick += onClick;

		newItem.OnLongTap += onLongTap;
		
		RectTransform rtf = newItem.GetComponent< RectTransform > ();
		Vector2 newPos = rtf.anchoredPosition;
		// Stacks each item below the previous one; with 100-unit items the third sits at y = -200.
		newPos.y = -items.Count * itemHeight;
		rtf.anchoredPosition = newPos;
		
		items.Add (newItem);
		return newItem;
	}

	public void RefreshAllItem ()
	{
		foreach (EndlessListItem item in items)
		{
			item.SetData (item.Data, item.DataIndex);
		}
	}

	protected virtual void Update ()
	{
		if (datas.Count == 0) {
			return;
		}

		float updateDis = 0;

		if (Mathf.Abs (nowInertia) > 0.0001f) {
			float abs = Mathf.Abs (nowInertia);
			// Resistance is subtracted each frame regardless of frame time; the magnitude stops
			// at zero rather than flipping sign.
			abs = Mathf.Max (0f, abs - Resistance);
			nowInertia = abs * GetSign (nowInertia);
			// For example, inertia 1400 with Resistance 10 becomes 1390 and moves 22.24 units at a
			// deltaTime of 0.016.
			updateDis = nowInertia * Time.deltaTime;
		}
		else
		{
			nowInertia = 0;
		}

		// UpOut cancels positive movement and DownOut negative movement, so the list may pass an
		// end by up to MaxOutDis but not further.
		EndlessListItem.OutStatus os = CheckOut (MaxOutDis);

		if (os != EndlessListItem.OutStatus.None)
		{
			if (os == EndlessListItem.OutStatus.UpOut)
			{
				if (updateDis > 0)
				{
					updateDis = 0;
					nowInertia = 0;
				}
			}
			else if (os == EndlessListItem.OutStatus.DownOut)
			{
				if (updateDis < 0)
				{
					updateDis = 0;
					nowInertia = 0;
				}
			}
		}

		if (!isInDrag) {
			// Uses the tighter limit of 11 rather than MaxOutDis, so after release the list is
			// pulled back even from a small overshoot.
			os = CheckOut (11);
			if (os != EndlessListItem.OutStatus.None)
			{
				ReboundUpdate (os);
			}
		}

		if (updateDis != 0f)
		{
			for (int i = 0; i < items.Count; i ++)
			{
				items[i].PBLIUpdate (updateDis, viewportHeight, onePageCount, datas);
			}
		}
	}

	/// <summary>
	/// Stops inertia and moves all items by Rebound toward the inside, once per frame until
	/// CheckOut reports no overshoot.
	/// </summary>
	protected virtual void ReboundUpdate (EndlessListItem.OutStatus os)
	{
		nowInertia = 0;
		if (os == EndlessListItem.OutStatus.UpOut) {
			for (int i = 0; i < items.Count; i ++)
			{
				items[i].PBLIUpdate (-Rebound, viewportHeight, onePageCount, datas);
			}
		}
		else
		{
			for (int i = 0; i < items.Count; i ++)
			{
				items[i].PBLIUpdate (Rebound, viewportHeight, onePageCount, datas);
			}
		}
	}

	/// <summary>
	/// Short lists use a test that takes item height into account; the first item reporting an
	/// overshoot decides the result.
	/// </summary>
	protected virtual EndlessListItem.OutStatus CheckOut (float outLimitDis)
	{
		EndlessListItem.OutStatus os = EndlessListItem.OutStatus.None;

		if (datas.Count < onePageCount + 1) {
			for (int i = 0; i < items.Count; i ++)
			{
				os = items [i].IsOut_ItemLessThenOnePage (outLimitDis, viewportHeight, datas.Count, itemHeight);
				if (os != EndlessListItem.OutStatus.None) {
					break;
				}
			}
		} else {
			for (int i = 0; i < items.Count; i ++)
			{
				os = items[i].IsOut (outLimitDis, viewportHeight, onePageCount, datas.Count);
				if (os != EndlessListItem.OutStatus.None)
				{
					break;
				}
			}
		}

		return os;
	}

	protected Vector2 lastPos;
	private float downTime;
	protected bool isInDrag;

	public void OnBeginDrag (PointerEventData eventData)
	{
		lastPos = eventData.position;
		isInDrag = true;
	}

	public void OnEndDrag (PointerEventData eventData)
	{
		if (nowInertia > MaxInertia) {
			nowInertia = MaxInertia;
		}
		if (nowInertia < -MaxInertia) {
			nowInertia = -MaxInertia;
		}
		isInDrag = false;
	}

	public virtual void OnDrag (PointerEventData eventData)
	{
		// The division and multiplication by Screen.height cancel, so inertia is the pixel delta
		// times ScrollSensitivity; 5 pixels at 80 gives 400, clamped to plus or minus MaxInertia.
		nowInertia = (eventData.position.y - lastPos.y) / Screen.height;
		nowInertia *= Screen.height;
		nowInertia *= ScrollSensitivity;

		if (nowInertia > MaxInertia) {
			nowInertia = MaxInertia;
		}
		if (nowInertia < -MaxInertia) {
			nowInertia = -MaxInertia;
		}

		lastPos = eventData.position;
	}

	public void OnPointerDown (PointerEventData eventData)
	{
		// A press stops any scroll in progress.
		nowInertia = 0;
	}

	protected float GetSign (float f)
	{
		if (f > 0) {
			return 1;
		}
		if (f < 0)
		{
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// Callers reach this only when there are at least as many data entries as items, so datas[i]
	/// exists for every item.
	/// </summary>
	public virtual void ResetAllItemPosAndData ()
	{
		nowInertia = 0;

		for (int i = 0; i < items.Count; i ++)
		{
			items [i].SetData (datas [i], i);
			items[i].RectTransform.anchoredPosition = new Vector2 (items[i].RectTransform.anchoredPosition.x, -i * itemHeight);
		}
	}
	
	public void ClearAllItem()
	{
		for (int i = 0; i < items.Count; i ++)
		{
			if (items[i] != null)
			{
				Destroy (items[i].gameObject);
				items[i] = null;
			}
		}
		
		datas.Clear ();
		items.Clear ();
	}

	/// <summary>
	/// Returns a copy ordered from highest world y to lowest; the Items list keeps its order.
	/// </summary>
	public List<EndlessListItem> GetItemsSortByY()
	{
		List<EndlessListItem> items = new List<EndlessListItem>(Items);

		items.Sort(new EndlessListItemSort());

		return items;
	}

	private class EndlessListItemSort : IComparer<EndlessListItem>
	{
		public int Compare(EndlessListItem x, EndlessListItem y)
		{
			return (int)(y.transform.position.y - x.transform.position.y);
		}
	}
}
