/*
 * Shows one login bonus entry per popup and chains several entries into a sequence.
 * ShowPopupLoginBonus opens a popup for the head of a list, and Init fills the texts and icons
 * from that LoginBonusData. The callback given to UIManager starts ShowNextPopupLoginBonus, which
 * drops the head after a short delay and then either shows the next entry or calls onAllShowOver.
 * All popups in a chain share one full-screen effect object placed beside the popup. The first
 * Init that does not find it creates it, and only a popup flagged isLastBonus destroys it in
 * OnFinal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// ログインボーナスポップアップ画面クラス.
/// </summary>
public class PopupLoginBonus : UIPopup
{
    /////////////
    // SerializeField

    /// <summary>
    /// 日数表示テキスト
    /// </summary>
    [SerializeField]
    private Text txtDay;
    /// <summary>
    /// タイトルテキスト
    /// </summary>
    [SerializeField]
    private Text txtTitle;
    /// <summary>
    /// アイテムカウントテキスト
    /// </summary>
    [SerializeField]
    private Text txtCount;
    /// <summary>
    /// アイテムカウント次テキスト
    /// </summary>
    [SerializeField]
    private Text txtCountNext;
    /// <summary>
    /// アイテムアイコンサムネイル
    /// </summary>
    [SerializeField]
    private Image icon;
    /// <summary>
    /// アイテムアイコンサムネイル次
    /// </summary>
    [SerializeField]
    private Image iconNext;
    /// <summary>
    /// ボーナスの有効日テキスト
    /// </summary>
    [SerializeField]
    private Text txtPeriod;
    /// <summary>
    /// 特殊ボーナスコンテンツ
    /// </summary>
    [SerializeField]
    private GameObject content_special;
    /// <summary>
    /// 通常ボーナスコンテンツ
    /// </summary>
    [SerializeField]
    private GameObject content_normal;
    /// <summary>
    /// Container for the next-reward preview; Init hides it when data.next.obj_id is 0.
    /// </summary>
    [SerializeField]
    private GameObject next;

    /// <summary>
    /// 各アイテムのアイコン
    /// </summary>
    [SerializeField]
    private Sprite itemIcon_Coin;
    [SerializeField]
    private Sprite itemIcon_Heart;
    [SerializeField]
    private Sprite itemIcon_Diamond;
    [SerializeField]
    private Sprite itemIcon_Char;
    /// <summary>
    /// Sprites for KIND_ITEM rewards, indexed by obj_id - 1 in GetIcon.
    /// </summary>
    [SerializeField]
    private Sprite[] ItemIcons;

    /// <summary>
    /// Set by ShowPopupLoginBonus only after the popup is shown, so Init cannot read it; OnFinal
    /// uses it to decide whether the shared effect is destroyed.
    /// </summary>
    private bool isLastBonus;
    /// <summary>
    /// The shared effect holder that Init finds or creates under the popup's parent.
    /// </summary>
    private GameObject fullScreenEffect;
    private ApiData.LoginBonusData data;


    /////////////
    // Public Methods

    /// <summary>
    /// 初期化.
    /// </summary>
    /// <param name="_Data">craetor request data</param>
    public override void Init(Dictionary<string, object> _Data, System.Action<object> _CallBackOnDone)
    {
        base.Init(_Data, _CallBackOnDone);

        data = Helper.GetFromDic<ApiData.LoginBonusData>(_Data, "data");

        //特殊ボーナスかどうか
        bool isSpecial = data.type != 1;
        // The period shows only when both dates are present, and either one missing blanks it; for
        // type 1 txtPeriod is not touched at all.
        if (isSpecial)
        {
            //開始時間が設定されていないならそもそも日付を表示しない
            if (string.IsNullOrEmpty(data.from_date) || string.IsNullOrEmpty(data.to_date))
            {
                //ボーナス有効日非表示
                txtPeriod.text = string.Empty;
            }
            else
            {
                //ボーナス有効日設定
                string startDate = GetDateString(data.from_date);
                string endDate = GetDateString(data.to_date);
                // Each side reads as yyyy.MM.dd followed by the weekday in parentheses, and the
                // two sides are joined by ~.
                string dateSt = startDate + "~" + endDate;
                txtPeriod.text = "対象期間：" + dateSt;
            }
        }

        //コンテンツ切り替え
        content_special.SetActive(isSpecial ? true : false);
        content_normal.SetActive(isSpecial ? false : true);

        //タイトル
        txtTitle.text = data.title;

        //日付表示
        //初回のみ日数の表示なし
        if (data.days > 0)
        {
            // A positive count shows as e.g. 3 → 3日目, while zero or less leaves the label empty.
            txtDay.text = data.days + "日目";
        }
        else
        {
            txtDay.text = string.Empty;
        }

        //タイプ4・5の場合はcommentを表示
        if (data.type == 4 || data.type == 5)
        {
            // Runs after the day text is set, so for types 4 and 5 the comment replaces the day
            // count.
            txtDay.text = data.comment;
            //配置の都合上サイズ調整
            txtDay.rectTransform.sizeDelta = new Vector2(300, 100);
        }

        //今回アイテムアイコン・数設定
        ItemIcon ii = (ItemIcon)data.now.obj_kind;

        // Non-character rewards get a local sprite and a ×count label, while characters load a
        // thumbnail into icon and show the character's name instead of a count.
        if (ii != ItemIcon.KIND_CHARACTER)
        {
            icon.sprite = GetIcon(ii, data.now.obj_id);
            txtCount.text = "×" + data.now.obj_value;
        }
        else
        {

            MasterData.CharacterMaster cm = MasterDataManager.instance.GetCharaById(data.now.obj_id);

            // Character master type 1 takes the front thumbnail, and any other type takes the
            // character thumbnail.
            if (cm.type == 1)
            {
                ResourceManager.instance.SetupFrontThumbnailById(data.now.obj_id, false, icon);
            }
            else
            {
                ResourceManager.instance.SetupCharacterThumbnailById(data.now.obj_id, icon);
            }

            txtCount.text = cm.name;
        }

        //次回アイテムアイコン・数設定
        if (data.next.obj_id != 0)
        {
            // Shown only for a non-zero obj_id; the else branch hides the preview.
            next.SetActive(true);

            //次回アイテムアイコン・数設定
            ItemIcon ii_next = (ItemIcon)data.next.obj_kind;

            if (ii_next != ItemIcon.KIND_CHARACTER)
            {
                iconNext.sprite = GetIcon(ii_next, data.next.obj_id);
                txtCountNext.text = "×" + data.next.obj_value;
            }
            else
            {
                MasterData.CharacterMaster cm = MasterDataManager.instance.GetCharaById(data.next.obj_id);

                if (cm.type == 1)
                {
                    ResourceManager.instance.SetupFrontThumbnailById(data.next.obj_id, false, iconNext);
                }
                else
                {
                    ResourceManager.instance.SetupCharacterThumbnailById(data.next.obj_id, iconNext);
                }

                // A character as the next reward shows no name, unlike the current reward.
                txtCountNext.text = string.Empty;
            }
        }
        else
        {
            next.SetActive(false);
        }


        // Searches the parent's children for the shared effect, so later popups in the chain reuse
        // it instead of loading another.
        Transform eftTr = transform.parent.FindChild("loginBonusEffect");

        if (eftTr == null)
        {
            // The prefab instance stays inactive while it is placed under a new holder named
            // loginBonusEffect, which the lookup above matches. It is activated once the holder
            // sits under the popup's parent at unit scale.
            GameObject eft = ResourceManager.LoadPrefab("Effects/loginBonusEffect");
            eft.SetActive(false);

            GameObject eftBase = new GameObject("loginBonusEffect");
            eftBase.transform.parent = this.transform.parent;
            eft.transform.parent = eftBase.transform;
            eftBase.transform.localScale = Vector3.one;
            eft.SetActive(true);
            this.fullScreenEffect = eftBase.gameObject;
        }
        else
        {
            this.fullScreenEffect = eftTr.gameObject;
        }

        AudioManager.PlayEffect(AudioConstants.SE (SE.LOGINBONUSPOPUP), 1f, (int)PRIORITY.ON_SPECIALSOUND);
    }

    /////////////
    // SerializeField Methods

    /// <summary>
    /// 閉じるボタン.
    /// </summary>
    public void OnClick_Close()
    {
        this.Hide();
    }

    /////////////
    // Private Methods

    /// <summary>
    /// ログインボーナス画像取得.
    /// </summary>
    /// <param name="ii"></param>
    /// <param name="obj_id"></param>
    /// <returns></returns>
    private Sprite GetIcon(ItemIcon ii, int obj_id)
    {
        // Maps a kind to one of the serialized sprites; unknown kinds give null.
        switch (ii)
        {
            case ItemIcon.KIND_COIN: return itemIcon_Coin;
            case ItemIcon.KIND_HEART: return itemIcon_Heart;
            case ItemIcon.KIND_DIAMOND: return itemIcon_Diamond;
            case ItemIcon.KIND_CHARACTER: return itemIcon_Char;
            // obj_id is 1-based, so obj_id 3 returns ItemIcons[2]; an id larger than the array
            // length gives null.
            case ItemIcon.KIND_ITEM:
                //obj_idはItemMasterの値
                if (ItemIcons != null && ItemIcons.Length >= obj_id)
                {
					return ItemIcons[obj_id - 1];
                }
                else
                {
                    return null;
                }
            default: return null;
        }
    }

    /////////////
    // Static Methods

    /// <summary>
    /// ポップアップ表示.
    /// API_01_06_06ログボレスポンスにポップアップデータが入っていなかったらポップアップは表示しない
    /// </summary>
    /// <param name="loginBonusDatas"></param>
    public static void ShowPopupLoginBonus(List<ApiData.LoginBonusData> loginBonusDatas, NoParameterDel onAllShowOver, MonoBehaviour mono, bool isLastBonus)
    {
        // Only the head is shown here. ShowNextPopupLoginBonus removes entries from this same
        // list, so the caller's list is empty by the end of the chain.
        ApiData.LoginBonusData data = loginBonusDatas[0];
        
        Dictionary<string, object> popupCreateData = new Dictionary<string, object>();
        popupCreateData["data"] = data;

        // The callback restores the header cover and runs the next step on mono, because this
        // static method has no MonoBehaviour of its own to start coroutines.
        var popup = UIManager.ShowPopup("PopupLoginBonus", popupCreateData, data2 =>
        {
            UIManager.OnCoverOnHeader();
            mono.StartCoroutine(ShowNextPopupLoginBonus(loginBonusDatas, onAllShowOver, mono));
        });

        ((PopupLoginBonus)popup).isLastBonus = isLastBonus;
    }

    /// <summary>
    /// 次のポップアップを表示する前に間隔空けるためのコルーチン.
    /// </summary>
    public static System.Collections.IEnumerator ShowNextPopupLoginBonus(List<ApiData.LoginBonusData> loginBonusDatas, NoParameterDel onAllShowOver, MonoBehaviour mono)
    {
        // A 0.2 second gap separates consecutive popups.
        yield return new WaitForSeconds(0.2f);
        loginBonusDatas.RemoveAt(0);
        if (loginBonusDatas.Count > 0)
        {
            // isLastBonus is true when exactly one entry remains. With three entries, two remain
            // after the first closes (false), one remains after the second (true), and after the
            // third the list is empty and onAllShowOver runs.
            PopupLoginBonus.ShowPopupLoginBonus(loginBonusDatas, onAllShowOver, mono, loginBonusDatas.Count == 1 ? true : false);
        }
        else
        {
            if (onAllShowOver != null)
            {
                onAllShowOver();
            }
        }
    }

    /// <summary>
    /// 日程文字列取得.
    /// </summary>
    private static string GetDateString(string data)
    {
        // DateTime.Parse uses the current culture and throws FormatException on text it cannot
        // read.
        System.DateTime st = System.DateTime.Parse(data);
        string result = st.ToString("yyyy.MM.dd");
        // DayOfWeek.ToString gives the English enum name whatever the culture, so the switch
        // covers all seven days.
        string weekday = st.DayOfWeek.ToString();
        switch (weekday)
        {
            case "Monday": result += "(月)"; break;
            case "Tuesday": result += "(火)"; break;
            case "Wednesday": result += "(水)"; break;
            case "Thursday": result += "(木)"; break;
            case "Friday": result += "(金)"; break;
            case "Saturday": result += "(土)"; break;
            case "Sunday": result += "(日)"; break;
        }
        return result;
    }

	protected override void OnFinal()
	{
		base.OnFinal();

		// Only the last popup of a chain removes the shared effect; earlier popups leave it for
		// the next one.
		if (isLastBonus && fullScreenEffect != null)
		{
			GameObject.Destroy(fullScreenEffect);
		}
	}

}
