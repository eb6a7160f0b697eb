/*
 * Shows a filter popup with three groups of image toggles: rarity, element and character. Init
 * receives three string-to-string dictionaries keyed by slot index, where "0" means off and "1"
 * on. It greys off slots and adds "1" for missing keys. Each tap flips one entry and its colour
 * and marks a change. The dictionaries are the same objects passed in, so the caller sees the
 * edits, and OnOK sets exec to "1" and resets sort and order only when some toggle was tapped.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Popup sort.
/// </summary>
public class PopupSort : UIPopup {

    #region Status
    private System.Type m_Type;
    #endregion

    #region SerializeField

    // TitleLable
    [SerializeField]
    private Text m_TitleLable = null;

    [SerializeField]
    private GameObject m_Alert = null;
    // Image List
    [SerializeField]
    private Image[] m_ImgRare = null;
    [SerializeField]
    private Image[] m_ImgElement = null;
    [SerializeField]
    private Image[] m_ImgCharacter = null;
    #endregion
    #region Private member

    /// <summary>
    /// Set by any tap, even one later tapped back, so it records that the user touched a filter,
    /// not that the result differs.
    /// </summary>
    private bool m_FlagExec = false;

    private Dictionary<string, string> m_FilterRare = new Dictionary<string, string>();
    private Dictionary<string, string> m_FilterElement = new Dictionary<string, string>();
    private Dictionary<string, string> m_FilterCharacter = new Dictionary<string, string>();

    /// <summary>
    /// White marks an enabled slot and half-brightness grey a disabled one.
    /// </summary>
    private UnityEngine.Color m_ColorWhite = new UnityEngine.Color(1.0f , 1.0f , 1.0f , 1.0f );
    private UnityEngine.Color m_ColorGray = new UnityEngine.Color(0.5f, 0.5f, 0.5f, 1.0f);
    #endregion

    #region Public Method

    /// <summary>
    /// Init the specified _Data and _CallBackOnDone.
    /// </summary>
    /// <param name="_Data">Data.</param>
    /// <param name="_CallBackOnDone">Call back on done.</param>
    public override void Init(Dictionary<string , object> _Data , System.Action<object> _CallBackOnDone) {
        // With null data the popup returns before base.Init and stays uninitialised.
        if( _Data == null ) return ;

        Setup();
        // フィルター設定
        m_FilterRare = (Dictionary<string, string>)_Data["rare"];
        m_FilterElement = (Dictionary<string, string>)_Data["element"];
        m_FilterCharacter = (Dictionary<string, string>)_Data["character"];

        MapUserSelectionFilter(m_ImgRare, m_FilterRare);
        MapUserSelectionFilter(m_ImgElement, m_FilterElement);
        MapUserSelectionFilter(m_ImgCharacter, m_FilterCharacter);

        // The default "0" lets a close without OK, or OK without taps, report that nothing
        // changed.
        _Data["exec"] = "0";

        base.Init(_Data, _CallBackOnDone);
    }

    #region Private member
    // キャラ要素画像の設定
    private void Setup(){
        // Character slots 1–5 get thumbnails for ids 1–5, and slot 0 is left untouched, so the
        // array needs at least six images.
        StaticMonoBehaviour<ResourceManager>.instance.SetupFrontThumbnailById(1, false, m_ImgCharacter[1]);
        StaticMonoBehaviour<ResourceManager>.instance.SetupFrontThumbnailById(2, false, m_ImgCharacter[2]);
        StaticMonoBehaviour<ResourceManager>.instance.SetupFrontThumbnailById(3, false, m_ImgCharacter[3]);
        StaticMonoBehaviour<ResourceManager>.instance.SetupFrontThumbnailById(4, false, m_ImgCharacter[4]);
        StaticMonoBehaviour<ResourceManager>.instance.SetupFrontThumbnailById(5, false, m_ImgCharacter[5]);
    }
    // Dictionaryに設定されているデータをユーザー選択フィルター画像に割り振る
    private void MapUserSelectionFilter(Image[] loopItems, Dictionary<string, string> dic) {
        string offView = "0";
        string alwaysView = "1";
        for (int i = 0; i < loopItems.Length; i++) {
            // Only "0" greys an image. Other values keep the colour set in the scene, and a
            // missing key is stored as "1".
            if (dic.ContainsKey(i.ToString())) {
                if (dic[i.ToString()] == offView) {
                    loopItems[i].color = m_ColorGray;
                }
            } else {
                dic.Add(i.ToString(), alwaysView);
            }
        }
    }
    // ユーザー選択フィルターの状態を更新する
    private void SetUserSelectionFilter(Image[] viewItem, Dictionary<string, string> dic, int indexNum) {
        m_FlagExec = true;

        string offView = "0";
        string alwaysView = "1";

        string keyIndex = indexNum.ToString();
        string value = string.Empty;
        // A missing key leaves value null, which is treated as on, so the first tap turns that
        // slot off.
        dic.TryGetValue(keyIndex, out value);
        if (string.IsNullOrEmpty(value)) {
            dic.Add(keyIndex, offView);
            viewItem[indexNum].color = m_ColorGray;
        } else {
            // "0" flips to "1" (white), and any other value flips to "0" (grey). For example, a
            // "1" becomes "0" and greys the image.
            if (value == offView) {
                dic[keyIndex] = alwaysView;
                viewItem[indexNum].color = m_ColorWhite;
            } else {
                dic[keyIndex] = offView;
                viewItem[indexNum].color = m_ColorGray;
            }
        }
    }
    #endregion
    /// <summary>
    /// Raises the OK event.
    /// </summary>
    public void OnOK()	{
        if (m_FlagExec) {
            m_Data["exec"] = "1";
            m_Data["sort"] = 0.ToString();
            m_Data["order"] = 0.ToString();
        }
        Hide();
    }

    /// <summary>
    /// Raises the rare event.
    /// </summary>
    /// <param name="num">Number.</param>
    public void OnRare(int num) {
        // num must be a valid index into the matching image array. The same holds for OnElement
        // and OnCharacter.
        SetUserSelectionFilter(m_ImgRare, m_FilterRare, num);
    }
    public void OnElement(int num) {
        SetUserSelectionFilter(m_ImgElement, m_FilterElement, num);
    }
    public void OnCharacter(int num) {
        SetUserSelectionFilter(m_ImgCharacter, m_FilterCharacter, num);
    }
    #endregion

}
