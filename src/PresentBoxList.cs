/*
 * Shows the present box as a scrolling list that switches between unreceived and received
 * presents, and sends receive requests through PresentBoxListScene. The scene hands over a shared
 * dictionary of PresentBoxListItemData keyed by int. SetIconSprite attaches sprites to each entry,
 * and SetDataToList clears and refills the EndlessList with the entries that match the current
 * view. Receiving one present or all of them goes through scene callbacks that, on success,
 * refresh the rows and the unreceived count, and for a single present also open a result popup.
 * PresentBoxListItemData wraps the server PresentData and tracks the NEW mark in PlayerPrefs, and
 * PresentBoxListItem draws one row in its received or unreceived look.
 */
using UnityEngine;
using UnityEngine.UI;
using ApiData;
using System.Collections.Generic;
using MasterData;

public class PresentBoxList : MonoBehaviour
{
    [SerializeField]
    private EndlessList endlessList;
    [SerializeField]
    private GameObject btnGetAll;
    [SerializeField]
    private Text txtCount;
    [SerializeField]
    private Image btnGot;
    [SerializeField]
    private Text txtTop;
    public Sprite CategoryIcon_System;
    public Sprite CategoryIcon_User;
    public Sprite CategoryIcon_Reward;
    public Sprite ItemIcon_Coin;
    public Sprite ItemIcon_Heart;
    public Sprite ItemIcon_Diamond;
    public Sprite ItemIcon_Character;
    public Sprite ItemIcon_Item1;
    public Sprite ItemIcon_Item2;
    public Sprite ItemIcon_Item3;
    public Sprite ItemIcon_Item4;
    public Sprite ItemIcon_Item5;
    public Sprite ItemIcon_Item6;
    public Sprite btnGotImage_Got;
    public Sprite btnGotImage_NotGet;

    /// <summary>
    /// Shared with the scene through Init; filtering by view happens in SetDataToList and leaves
    /// this dictionary untouched.
    /// </summary>
    private Dictionary<int, PresentBoxListItemData> datas;
    private PresentBoxListScene presentBoxListScene;

    /// <summary>
    /// True while the unreceived list is shown and false for the received list; the view starts on
    /// unreceived.
    /// </summary>
    private bool IsShowNotGetData = true;
    private bool isFirstOpenGotList = true;// 受取済みボタンをタップしたら、受取済みリストを取得する。（1回目のみ）
    private float topTextHeight = 38;// 上の注意テキストの高さ

    private void Start()
    {
        // Outside this test scene nothing happens here and the owning scene must call Init. In the
        // test scene the list runs on test data with no scene, so the handlers that need the scene
        // return early.
        if (Application.loadedLevelName == "WWTest_Scene")
        {
            datas = PresentBoxListScene.GetTestDatas();
            SetIconSprite(datas);
            Init(ref datas, null);
        }
    }
    /// <summary>
    /// The dictionary is kept by reference, so later changes to its entries appear on the next
    /// SetDataToList; Init must run before any button handler.
    /// </summary>
    public void Init(ref Dictionary<int, PresentBoxListItemData> datas, PresentBoxListScene presentBoxListScene)
    {
        this.presentBoxListScene = presentBoxListScene;
        this.datas = datas;

        endlessList.Init(OnClickItem_Get);
        
        btnGetAll.SetActive(IsShowNotGetData);

        SetDataToList();
    }

    #region button event

    public void OnClick_Back()
    {
        if (presentBoxListScene != null)
            presentBoxListScene.BackToMenu();
    }
    /// <summary>
    /// 未受け取りリストと受け取り済みリストの切り替え
    /// </summary>
    public void OnClick_ShowChangeDataType()
    {
        IsShowNotGetData = !IsShowNotGetData;

        btnGot.sprite = IsShowNotGetData ? btnGotImage_Got : btnGotImage_NotGet;
        // The count badge is hidden in the received view; in the unreceived view SetDataToList may
        // also hide it when the count is zero.
        txtCount.transform.parent.gameObject.SetActive(IsShowNotGetData ? true : false);

        // Only the first switch to the received view asks the scene for received presents and
        // rebuilds in that callback; later switches, and any switch without a scene, rebuild at
        // once from the entries already held.
        if (!IsShowNotGetData && isFirstOpenGotList && presentBoxListScene != null)// 受取済みボタンをタップしたら、受取済みリストを取得する。（1回目のみ）
        {
            isFirstOpenGotList = false;
            presentBoxListScene.GetPresentReceivedList(() =>
            {
                btnGetAll.SetActive(IsShowNotGetData);
                SetDataToList();
            });
        }
        else
        {
            btnGetAll.SetActive(IsShowNotGetData);
            SetDataToList();
        }
    }
    /// <summary>
    /// 全部受け取り済みにする（未受取のデータだけ）
    /// </summary>
    public void OnClick_GetAll()
    {
        // The count label serves as the guard, so it must be current before this handler runs.
        if (presentBoxListScene == null || txtCount.text == "0")
            return;

        presentBoxListScene.GetAllNotGetPresent((bool isSuccess, List<PresentReceive> prResult) =>
        {
            if (isSuccess)
            {
                // On success the list is rebuilt first, then RefreshNotGetCount overwrites the
                // label with the unreceived total across all entries; on failure nothing changes.
                SetDataToList();
                RefreshNotGetCount();
                AudioManager.PlayEffect(AudioConstants.SE(SE.ITEM_GET_JG), 1.0f, 128);
            }
        });
    }
    #endregion

    public void ShowTopText(bool isShow)
    {
        txtTop.transform.parent.gameObject.SetActive(isShow);
        if (isShow)
        {
            // Shifts the list content down by topTextHeight (38) so the notice does not cover the
            // first row.
            endlessList.Content.anchoredPosition = new Vector2(0, -topTextHeight);
        }
        else
        {
            endlessList.Content.anchoredPosition = Vector2.zero;
        }
    }

    /// <summary>
    /// 受け取りボタンを押す
    /// </summary>
    /// <param name="item"></param>
    private void OnClickItem_Get(EndlessListItem item)
    {
        if (presentBoxListScene == null)
            return;

        PresentBoxListItem pItem = item as PresentBoxListItem;
        PresentBoxListItemData pListItemData = (PresentBoxListItemData)pItem.Data;

        // Heart presents are checked locally first; if receiving would pass the limit, a popup is
        // shown and no request is sent.
        if (IsOverHeartLimit(pListItemData))
        {
            Helper.ShowPopupCommon("プレゼント受取", "ハートはこれ以上持つことができません", null);
            return;
        }

        presentBoxListScene.GetOneNotGetPresent(pListItemData, new PresentGetCallbackDel((bool isSuccess, List<PresentReceive> prResult) =>
        {
            if (isSuccess)
            {
                // Redraws this row with its same data so it takes the received look straight away,
                // then updates the count.
                pItem.SetData(pItem.Data, pItem.DataIndex);
                RefreshNotGetCount();

                PresentBoxListItemData pbliData = (PresentBoxListItemData)item.Data;
                Dictionary<string, object> popData = new Dictionary<string, object>();
                popData["comment"] = pbliData.txtContent;
                popData["count"] = pbliData.Count;
                popData["icon"] = pbliData.ItemIcon;
                ItemIcon itemIcon = (ItemIcon)pbliData.PresentData.obj.obj_kind;
                // Character presents look up the name and the Chara object in the server result by
                // present ID. For other kinds charaName and charaID are empty strings, so charaID
                // holds an int or a string depending on the kind.
                if (itemIcon == ItemIcon.KIND_CHARACTER)
                {
                    ApiData.Chara chara;
                    popData["charaName"] = GetCharaName(pbliData.ID, out chara, prResult);
                    popData["charaID"] = chara.chara_id;
                    popData["chara"] = chara;
                }
                else
                {
                    popData["charaName"] = string.Empty;
                    popData["charaID"] = string.Empty;
                }
                popData["itemIcon"] = itemIcon;
                popData["time"] = pbliData.txtTime;
                popData["itemID"] = pbliData.PresentData.obj.obj_id;

                UIManager.ShowPopup("PopupGetPresent", popData, null);

                // Rebuilding afterwards drops the received present from the unreceived view.
                SetDataToList();
            }
        }));
    }

    /// <summary>
    /// 各データのアイコンをスプライに置き換える
    /// </summary>
    /// <param name="datas"></param>
    public void SetIconSprite(Dictionary<int, PresentBoxListItemData> datas)
    {
        // Sets sprites from kind and obj_kind; kinds with no case, and item ids outside 1 to 6,
        // leave the entry's sprite as it was.
        foreach (KeyValuePair<int, PresentBoxListItemData> data in datas)
        {
            switch ((CategoryIcon)data.Value.PresentData.kind)
            {
                case CategoryIcon.TYPE_SYSTEM:
                    data.Value.CategoryIcon = CategoryIcon_System;
                    break;
                case CategoryIcon.TYPE_USER:
                    data.Value.CategoryIcon = CategoryIcon_User;
                    break;
                case CategoryIcon.TYPE_REWARD:
                    data.Value.CategoryIcon = CategoryIcon_Reward;
                    break;
            }
            switch ((ItemIcon)data.Value.PresentData.obj.obj_kind)
            {
                case ItemIcon.KIND_COIN:
                    data.Value.ItemIcon = ItemIcon_Coin;
                    break;
                case ItemIcon.KIND_HEART:
                    data.Value.ItemIcon = ItemIcon_Heart;
                    break;
                case ItemIcon.KIND_DIAMOND:
                    data.Value.ItemIcon = ItemIcon_Diamond;
                    break;
                case ItemIcon.KIND_CHARACTER:
                    data.Value.ItemIcon = ItemIcon_Character;
                    break;
                case ItemIcon.KIND_ITEM:
                    switch (data.Value.PresentData.obj.obj_id)
                    {
                        case 1:
                            data.Value.ItemIcon = ItemIcon_Item1;
                            break;
                        case 2:
                            data.Value.ItemIcon = ItemIcon_Item2;
                            break;
                        case 3:
                            data.Value.ItemIcon = ItemIcon_Item3;
                            break;
                        case 4:
                            data.Value.ItemIcon = ItemIcon_Item4;
                            break;
                        case 5:
                            data.Value.ItemIcon = ItemIcon_Item5;
                            break;
                        case 6:
                            data.Value.ItemIcon = ItemIcon_Item6;
                            break;
                    }
                    break;
            }
        }
    }
    /// <summary>
    /// リストにデータを流し込む
    /// </summary>
    private void SetDataToList()
    {
        endlessList.ClearAllItem();

        int count = 0;
        foreach (KeyValuePair<int, PresentBoxListItemData> dataPair in datas)
        {
            if (dataPair.Value == null)
            {
                Debug.LogError("PresentBoxList -> SetDataToList(...) data is null...");
                continue;
            }
            // In the unreceived view CheckIsNew runs for each listed entry, so a present counts as
            // new only the first time it is ever listed; the received view never changes IsNew.
            if (IsShowNotGetData && !dataPair.Value.IsGot)
            {
                dataPair.Value.IsNew = PresentBoxListItemData.CheckIsNew(dataPair.Value.ID);
                this.endlessList.AddData(dataPair.Value);
                count++;
            }
            else if (!IsShowNotGetData && dataPair.Value.IsGot)
            {
                this.endlessList.AddData(dataPair.Value);
                count++;
            }
        }
        // The label shows how many rows the current view holds, and in the unreceived view the
        // badge hides when that number is 0.
        this.txtCount.text = count.ToString();
        if (IsShowNotGetData)
        {
            txtCount.transform.parent.gameObject.SetActive(count == 0 ? false : true);
        }
    }
    /// <summary>
    /// 未取得のプレゼント数を更新する
    /// </summary>
    private void RefreshNotGetCount()
    {
        // Counts unreceived entries across the whole dictionary, whichever view is showing.
        int count = 0;
        foreach (KeyValuePair<int, PresentBoxListItemData> data in datas)
        {
            if (!data.Value.IsGot)
                count++;
        }
        txtCount.text = count.ToString();
    }

    // どのアイコンなのか取得する名前
    public static string ItemIconToName(ItemIcon itemIcon, int obj_id)
    {
        switch (itemIcon)
        {
            case ItemIcon.KIND_COIN:
                return "コイン";
            case ItemIcon.KIND_HEART:
                return "ハート";
            case ItemIcon.KIND_DIAMOND:
                return "ダイヤ";
            case ItemIcon.KIND_CHARACTER:
                return "キャラクター";
            case ItemIcon.KIND_ITEM:
                return GetItemName(obj_id);
            default:
                return "no name ...";
        }
    }
    /// <summary>
    /// Linear search of the item master by id that returns the first match's name, or a placeholder
    /// when nothing matches.
    /// </summary>
    public static string GetItemName(int itemID)
    {
        List<ItemMaster> Items = StaticMonoBehaviour<MasterDataManager>.instance.GetItemMaster();
        foreach (ItemMaster item in Items)
        {
            if (item.id == itemID)
            {
                return item.name;
            }
        }
        return "...";
    }

    /// <summary>
    /// 受取前に現在ハート数が上限超えるかチェック
    /// </summary>
    /// <param name="pData"></param>
    /// <returns></returns>
    public static bool IsOverHeartLimit(PresentBoxListItemData pData)
    {
        // Only heart presents can pass the limit; a missing proxy or missing user info also counts
        // as not over.
        if ((ItemIcon)pData.PresentData.obj.obj_kind != ItemIcon.KIND_HEART ||
            StaticMonoBehaviour<UserDataManager>.instance.Proxy == null ||
            StaticMonoBehaviour<UserDataManager>.instance.Proxy.UserInfoData == null)
        {
            return false;
        }
        
        return IsOverHeartLimit(pData.Count);
    }

    private string GetCharaName(int preseID, out ApiData.Chara chara, List<PresentReceive> prResult)
    {
        chara = null;
        // Takes the Chara from the first receive record whose id equals the present ID; the name
        // is empty when no record matches or the master data has no entry for that chara_id.
        foreach (PresentReceive pReceive in prResult)
        {
            if (pReceive.id == preseID)
            {
                chara = pReceive.chara;
                break;
            }
        }
        MasterData.CharacterMaster charaMaster = null;
        if (chara != null)
        {
            charaMaster = StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById(chara.chara_id);
        }
        return charaMaster == null ? string.Empty : charaMaster.name;
    }

    public static bool IsOverHeartLimit(int newGetCount)
    {
        float stgHeart = StaticMonoBehaviour<UserDataManager>.instance.Proxy.UserInfoData.ext_heart;
        float statusHeart = StaticMonoBehaviour<UserDataManager>.instance.Proxy.UserInfoData.heart;
        // The sum ext_heart + heart + incoming count must not exceed 104: 100 + 3 + 1 = 104 is
        // allowed, while 100 + 3 + 2 = 105 is refused.
        if (stgHeart + statusHeart + newGetCount > 104f)
        {
            return true;
        }
        return false;
    }
}

/// <summary>
/// リストの中のデータ
/// </summary>
public class PresentBoxListItemData : EndlessListItemData
{
    public PresentData PresentData;

    public Sprite CategoryIcon;// 左端カテゴリーアイコン
    public Sprite ItemIcon;// アイテムアイコン
    /// <summary>
    /// Starts true; SetDataToList replaces it with CheckIsNew's result in the unreceived view.
    /// </summary>
    public bool IsNew = true;
    // プレゼントのID
    public int ID { get { return PresentData.id; } }
    // プレゼントのタイトル
    public string txtTitle { get { return this.PresentData.title; } }
    // プレゼントの内容
    public string txtContent { get { return this.PresentData.comment; } }
    // プレゼントの時間
    public string txtTime { get { return System.DateTime.Parse(PresentData.from_date).ToString("MM/dd HH:mm"); } }
    // プレゼントの個数
    public int Count { get { return PresentData.obj.obj_value; } }
    // 受け取り済みかどうか
    public bool IsGot { get { return this.PresentData.status == 0 ? false : true; } }
    /// <summary>
    /// Uses the present ID as this entry's identifier in the list.
    /// </summary>
    public override int GetID()
    {
        return ID;
    }

    /// <summary>
    /// Reads and sets a per-present PlayerPrefs flag. For present 42 the key is presentID42: the
    /// first call finds 0, stores 1 and returns true, and every later call, also in later sessions,
    /// returns false.
    /// </summary>
    public static bool CheckIsNew(int presentID)
    {
        string key = "presentID" + presentID;
        int check = PlayerPrefs.GetInt(key, 0);

        if (check == 0)
        {
            PlayerPrefs.SetInt(key, 1);
            return true;
        }

        return false;
    }
}

public class PresentBoxListItem : EndlessListItem
{
    [SerializeField]
    private Text txtTitle;
    [SerializeField]
    private Text txtTime;
    [SerializeField]
    private Image icon;
    [SerializeField]
    private Image iconSmall;
    [SerializeField]
    private GameObject gotSign;
    [SerializeField]
    private GameObject btnGet;

    [SerializeField]
    private Image bg;
    [SerializeField]
    private GameObject newSign;
    /// <summary>
    /// Tint for the background of received rows; unreceived rows use white.
    /// </summary>
    [SerializeField]
    private Color getColor = new Color(0.95686275f, 0.8509804f, 0.9490196f, 1);
    [SerializeField]
    private Sprite bgSprite_NotGet;
    [SerializeField]
    private Sprite bgSprite_Got;
    /// <summary>
    /// Fixed time-label position for received rows; txtTime_defaultPos, captured in Init, restores
    /// the label for unreceived rows.
    /// </summary>
    private Vector2 txtTime_GotPos = new Vector2(-68f, 65.3f);
    private Vector2 txtTime_defaultPos;

    private PresentBoxListItemData pbliData;
    public override void Init()
    {
        base.Init();
        // Init must run before SetData, because the label's default position is captured here
        // before SetData can move it.
        txtTime_defaultPos = this.txtTime.GetComponent<RectTransform>().anchoredPosition;
        this.gotSign.gameObject.SetActive(false);
        newSign.SetActive(false);
    }
    /// <summary>
    /// SetData can run again on the same row, as OnClickItem_Get does after a receive, so each
    /// branch sets every element it toggles instead of relying on the previous state.
    /// </summary>
    public override void SetData(EndlessListItemData data, int dataIndex)
    {
        base.SetData(data,dataIndex);
        pbliData = (PresentBoxListItemData)data;
        txtTitle.text = pbliData.txtTitle;
        txtTime.text = pbliData.txtTime;
        if (pbliData.IsGot)
        {
            gotSign.gameObject.SetActive(true);
            btnGet.gameObject.SetActive(false);
            txtTime.GetComponent<RectTransform>().anchoredPosition = txtTime_GotPos;

            bg.sprite = bgSprite_Got;
            bg.color = getColor;
            newSign.SetActive(false);
        }
        else
        {
            btnGet.gameObject.SetActive(true);
            gotSign.gameObject.SetActive(false);
            txtTime.GetComponent<RectTransform>().anchoredPosition = txtTime_defaultPos;

            bg.sprite = bgSprite_NotGet;
            bg.color = Color.white;
            newSign.SetActive(pbliData.IsNew ? true : false);
        }
        icon.sprite = pbliData.CategoryIcon;
        iconSmall.sprite = pbliData.ItemIcon;
    }
}
