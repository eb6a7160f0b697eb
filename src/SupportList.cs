/*
 * Builds a grid of support-character buttons from the list and callbacks given in m_Data.
 * LoadSupportCharas reuses existing row objects by index and clones the prefab for any extra rows.
 * It rebinds each row's tap, long-press and detail handlers, then resizes the grid to fit.
 * ReloadListItem destroys every row and rebuilds the grid from a new list. A tap reports the
 * chosen UserCharacter. A long press and the detail button both report its master_id.
 */
using System;
using System.Collections.Generic;
using ApiData;
using UnityEngine;
using UnityEngine.UI;

public class SupportList : UIWidget
{
    [SerializeField]
    private GameObject m_SupportMemberPrefab;

    [SerializeField]
    private Transform m_ListContentTransform;

    [SerializeField]
    private GridLayoutGroup m_Layout;

    [SerializeField]
    private Sprite[] m_Rarity;
	
	private List<UserCharacter> m_SupportCharaDataList;

    private List<GameObject> m_SupportCharaObjects;

    private Action<UserCharacter> m_OnTapCallback;
    private Action<int> m_OnLongPressed;
    public bool IsSetup
    {
        get;
        private set;
    }

	
    /// <summary>
    /// Inits the with zero parameter
    /// </summary>
    public override void Init(Dictionary<string, object> _Data, System.Action<object> _CallBackOnDone)
    {
        base.Init(_Data, _CallBackOnDone);
        // All three keys must be present with these exact types, or Init throws before any row is
        // built.
        m_SupportCharaDataList = (List<UserCharacter>)m_Data["supportCharas"];
        m_OnTapCallback = (Action<UserCharacter>)m_Data["onTap"];
        m_OnLongPressed = (System.Action<int>)m_Data["onLongPress"];
        m_SupportCharaObjects = new List<GameObject>();
        LoadSupportCharas();
    }

    /// <summary>
    /// サポートキャラをロード
    /// </summary>
    private void LoadSupportCharas()
    {
        // Rows below this index are reused, and rows from this index onward are cloned.
        int _LoadedCharaObjCount = m_SupportCharaObjects.Count;      //로드된 오브젝트 수

        for (int i = 0; i < m_SupportCharaDataList.Count; i++)
        {
            GameObject _SupportCharaObj = null;

            // Instantiate object if we have no obj avaiable
            if (i >= _LoadedCharaObjCount)
            {
                // A clone is activated in case the prefab itself is stored inactive.
                _SupportCharaObj = ResourceManager.ClonePrefabAsChild(m_SupportMemberPrefab, m_ListContentTransform);
                _SupportCharaObj.SetActive(true);
                m_SupportCharaObjects.Add(_SupportCharaObj);
            }
            else
            {
                _SupportCharaObj = m_SupportCharaObjects[i];
            }

            Image _SupportIcon = _SupportCharaObj.GetComponent<Image>();
            // Each row needs children named Rarity, Level_star and btnDetail, or these lookups
            // fail.
            Image _Rarity = _SupportCharaObj.transform.FindChild("Rarity").GetComponent<Image>();
            LevelStarWidget _LevelWidget = _SupportCharaObj.transform.FindChild("Level_star").GetComponent<LevelStarWidget>();
            EffectButton _Button = _SupportCharaObj.transform.FindChild("btnDetail").GetComponent<EffectButton>();
            // Old listeners are removed first, so a reused row does not fire the handlers of its
            // previous data.
            _SupportIcon.GetComponent<LongPressButton>().onClick.RemoveAllListeners();
            _SupportIcon.GetComponent<LongPressButton>().onLongPress.RemoveAllListeners();
            _Button.onClickWhenEffectOver.RemoveAllListeners();
            // The per-iteration copy gives each closure its own index. Capturing i directly would
            // make every handler see the loop variable's final value.
            int _CurrentIndex = i;
            _SupportIcon.GetComponent<LongPressButton>().onClick.AddListener(() => OnTapSupport(_CurrentIndex));
            _SupportIcon.GetComponent<LongPressButton>().onLongPress.AddListener(() => OnLongTap(_CurrentIndex));
            // The detail button and a long press on the icon both lead to OnLongTap.
            _Button.onClickWhenEffectOver.AddListener(() => OnLongTap(_CurrentIndex));
            SetupSupportChara(m_SupportCharaDataList[i].master_id, _SupportIcon, _LevelWidget, _Rarity);
        }

        SetupGridLayout(m_SupportCharaDataList.Count);

        IsSetup = true;
        gameObject.SetActive(true);
    }

    private void SetupGridLayout(int count)
    {
        Vector2 _Size = m_Layout.cellSize;
        Vector2 _Space = m_Layout.spacing;
        // The count splits into columns of two, rounded up: 5 rows need 3 columns. With a cell
        // width of 100 and spacing of 10, the grid becomes 330 wide and is anchored at x = 165.
        int _Rows = count == 1 ? 1 : (count / 2) + (count % 2);
        float _GridWidth = (_Size.x + _Space.x) * _Rows;
        float _AnchorX = _GridWidth * 0.5f;

        Vector2 _GridSize = m_Layout.GetComponent<RectTransform>().sizeDelta;
        _GridSize.x = _GridWidth;
        m_Layout.GetComponent<RectTransform>().sizeDelta = _GridSize;

        Vector2 _GridAnchor = m_Layout.GetComponent<RectTransform>().anchoredPosition;
        _GridAnchor.x = _AnchorX;
        m_Layout.GetComponent<RectTransform>().anchoredPosition = _GridAnchor;
    }

    /// <summary>
    /// サポート子の詳細情報を見る
    /// </summary>
    /// <param name="index">Index.</param>
    private void OnTapSupport(int index)
    {
        if (m_OnTapCallback == null) return;
        
        // The index is captured when the row is bound, so it always refers to the list that was
        // loaded at that time.
        m_OnTapCallback(m_SupportCharaDataList[index]);
    }

    /// <summary>
    /// サポート子キャラ情報
    /// </summary>
    /// <param name="id">Identifier.</param>
    /// <param name="supportIcon">Support icon.</param>
    /// <param name="starWidget">Star widget.</param>
    /// <param name="rarityIcon">Rarity icon.</param>
    private void SetupSupportChara(int id, Image supportIcon, LevelStarWidget starWidget, Image rarityIcon)
    {
        // An id of 0 or below leaves the row's icon, rarity and stars unchanged.
        if (id <= 0) return;

        // キャラ
        StaticMonoBehaviour<ResourceManager>.instance.SetupCharacterThumbnailById(id, supportIcon);

        // レアリティ
        MasterData.CharacterMaster master = StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById(id);
        // The rarity value indexes m_Rarity directly, so the array must cover every rarity in the
        // master data.
        rarityIcon.sprite = m_Rarity[master.rarity];

        // 星
        starWidget.Setup(StaticMonoBehaviour<UserDataManager>.instance.GetUserCharacterByMasterId(id).level);
    }

    /// <summary>
    /// Raises the long tap event.
    /// </summary>
    /// <param name="index">Index.</param>
    private void OnLongTap(int index)
    {
        Debug.LogError("IDS:" + index);
        if(m_OnLongPressed != null)
        {
            // Long presses report the master_id, not the list index that taps use.
            m_OnLongPressed(m_SupportCharaDataList[index].master_id);
        }
    }

    /// <summary>
    /// Reloads the list item.
    /// </summary>
    /// <param name="listData">List data.</param>
    public void ReloadListItem(List<UserCharacter> listData)
    {
        if (m_SupportCharaObjects == null)
            m_SupportCharaObjects = new List<GameObject>();

        // Unity's Destroy is deferred to the end of the frame. The list is still cleared at once,
        // so the rebuild below clones fresh rows for every entry.
        for (int i = 0; i < m_SupportCharaObjects.Count; i++)
        {
            if (m_SupportCharaObjects[i] != null)
            {
                Destroy(m_SupportCharaObjects[i]);
            }
        }

        m_SupportCharaObjects.Clear();

        m_SupportCharaDataList = listData;
        LoadSupportCharas();
    }


}
