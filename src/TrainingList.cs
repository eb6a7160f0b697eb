/*
 * Shows two TrainingMasterAndRookieList panels, one for masters and one for rookies, and is driven
 * in a fixed order. Init creates the backing lists and wires both panels to this object's click
 * handlers. AddMasterData and AddRookieData then append each entry to the local list and to the
 * matching panel. SetLimitRookieText runs after all entries are in, to show empty-list messages
 * and the remaining-slot line. Row clicks pass through OnItemClick and OnButtonClick, which drop
 * them while IsInLoading is true and otherwise hand the row to the caller's delegates.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TrainingList : MonoBehaviour
{
    private const int maxRookieCount = 5;


    [SerializeField]
    private Text txtNonMasterList;
    [SerializeField]
    private Text txtNonRookieList;

    [SerializeField]
    private TrainingMasterAndRookieList MasterTrainingList;
    [SerializeField]
    private TrainingMasterAndRookieList RookieTrainingList;
    [SerializeField]
    private ScrollRect RookieList;

    /// <summary>
    /// Null until Init runs, so adding data before Init throws a NullReferenceException.
    /// </summary>
    protected List<TrainingMasterAndRookieListItemData> MDatas;
    protected List<TrainingMasterAndRookieListItemData> RDatas;

    public List<TrainingMasterAndRookieListItemData> MasterDatas { get { return MDatas; } }
    public List<TrainingMasterAndRookieListItemData> RookieDatas { get { return RDatas; } }

    public bool IsInLoading { get; private set; }

    public delegate void OnClickDel(TrainingMasterAndRookieListItem item);
    private OnClickDel onItemClick = null;
    private OnClickDel onButtonClick = null;

    public bool IsAlreadyGetAllData;

    /// <summary>
    /// 初期化.
    /// </summary>
    /// <param name="onItemClick">クリック用</param>
    public void Init(OnClickDel onItemClick, OnClickDel onButtonClick)
    {
        MDatas = new List<TrainingMasterAndRookieListItemData>();
        RDatas = new List<TrainingMasterAndRookieListItemData>();

        txtNonMasterList.gameObject.SetActive(false);
        txtNonRookieList.gameObject.SetActive(false);
        RookieList.vertical = true;
        this.onItemClick = onItemClick;
        this.onButtonClick = onButtonClick;
        // Only rookie rows get an item-click handler. Master rows are given null, so tapping a
        // master row body does nothing and only its button reaches onButtonClick.
        RookieTrainingList.Init(OnItemClick, OnButtonClick);
        MasterTrainingList.Init(null, OnButtonClick);
    }

    public void AddMasterData(TrainingMasterAndRookieListItemData data)
    {
        MDatas.Add(data);
        MasterTrainingList.AddData(data);
    }
    
    public void AddRookieData(TrainingMasterAndRookieListItemData data)
    {
        RDatas.Add(data);
        RookieTrainingList.AddData(data);
    }

    private void OnItemClick(TrainingMasterAndRookieListItem item)
    {
        // A click during loading is discarded, not queued for later.
        if (IsInLoading) return;
        if (onItemClick != null)
        {
            onItemClick(item);
        }
    }

    private void OnButtonClick(TrainingMasterAndRookieListItem item)
    {
        if (IsInLoading) return;
        if (onButtonClick != null)
        {
            onButtonClick(item);
        }
    }

    public void ResetTrainingList()
    {
        MasterTrainingList.Reset();
        RookieTrainingList.Reset();
    }

    public void SetLimitRookieText()
    {
        // The counts come from the panels, which hold the same entries as MDatas and RDatas when
        // rows are added through this class.
        if (MasterTrainingList.Datas.Count == 0)
        {
            txtNonMasterList.gameObject.SetActive(true);
        }

        if (RookieTrainingList.Datas.Count == 0)
        {   
            txtNonRookieList.gameObject.SetActive(true);
            // For users who are not rookies the text keeps whatever it was set to in the scene.
            if (UserDataManager.instance.Proxy.UserInfoData.is_rookie)
            {
                txtNonRookieList.text = "Lv" + UserDataManager.instance.Proxy.UserInfoData.rookie_limit + "以上になると\r\n弟子オファーを出すことができます";
            }
            // Vertical scrolling is turned off for an empty rookie list and is turned back on only
            // by Init.
            RookieList.vertical = false;
        }
        
        // Runs whether or not the rookie list is empty; with zero rookies the added line offers
        // five slots.
        RookieTrainingList.CreateTextLimitRookie();
    }
}
