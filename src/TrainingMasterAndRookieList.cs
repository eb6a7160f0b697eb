/*
 * Builds one scrolling list of training-relation rows. AddData records an entry and instantiates a
 * row prefab under content, wiring in the click delegates that Init stored. Reset removes the
 * displayed children. CreateTextLimitRookie appends a line that counts the free rookie slots out
 * of five.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TrainingMasterAndRookieList : MonoBehaviour
{


    private const string MASTER_AND_ROOKIE_ITEM = "Prefabs/UI/Widget/MasterAndRookieItem";
    private const string TEXT_LIMIT_ROOKIE = "Prefabs/UI/Widget/TextLimitRookie";

    [SerializeField]
    protected GameObject content;

    protected Text txt;

    public float itemHeight;

    private TrainingMasterAndRookieListItem.OnClickDel onItemClick = null;
    private TrainingMasterAndRookieListItem.OnClickDel onButtonClick = null;

    protected List<TrainingMasterAndRookieListItemData> datas = new List<TrainingMasterAndRookieListItemData>();
    protected List<TrainingMasterAndRookieListItem> items = new List<TrainingMasterAndRookieListItem>();

    public List<TrainingMasterAndRookieListItemData> Datas { get { return datas; } }
    public List<TrainingMasterAndRookieListItem> Items { get { return items; } }

    public virtual void Init(TrainingMasterAndRookieListItem.OnClickDel onItemClick = null, TrainingMasterAndRookieListItem.OnClickDel onButtonClick = null)
    {
        this.onItemClick = onItemClick;
        this.onButtonClick = onButtonClick;
        // Each Init starts with empty lists, so Datas is empty again. Rows built earlier keep the
        // delegates they were given.
        datas = new List<TrainingMasterAndRookieListItemData>();
        items = new List<TrainingMasterAndRookieListItem>();


    }

    public void AddData(TrainingMasterAndRookieListItemData data)
    {
        datas.Add(data);
        CreateItem(data);
    }

    protected virtual TrainingMasterAndRookieListItem CreateItem(TrainingMasterAndRookieListItemData data) 
    {
        TrainingMasterAndRookieListItem item = null;

        item = ResourceManager.LoadPrefab(MASTER_AND_ROOKIE_ITEM).GetComponent<TrainingMasterAndRookieListItem>();
        UIUtil.AddChild(content, item.gameObject);

        item.SetData(data);

        item.gameObject.SetActive(true);

        // The delegates are read when the row is built, so Init must come before AddData for
        // clicks to reach the handlers. Adding a null delegate leaves the row's delegate
        // unchanged.
        item.onItemClick += onItemClick;
        item.onButtonClick += onButtonClick;
        items.Add(item);

        return item;
    }


    public void Reset()
    {
        // Walks the children from last to first. Destroy takes effect at the end of the frame, so
        // childCount does not shrink during the loop. The slot-count line is removed too, since it
        // is also a child of content.
        for (int i = content.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(content.transform.GetChild(i).gameObject);
        }
    }

    public void CreateTextLimitRookie()
    {
        // With 3 entries, limitcount is 2 and the line says two more can be registered; with 5 or
        // more entries no line is added.
        int limitcount = 5 - datas.Count;

        if (limitcount > 0)
        {
            var text = ResourceManager.LoadPrefab(TEXT_LIMIT_ROOKIE).GetComponent<Text>();
            UIUtil.AddChild(content, text.gameObject);
            text.text = "あと " + limitcount + "人弟子登録ができます";

            // Only the newest line is kept here; earlier ones stay under content until Reset.
            txt = text;
        }

    }
}
