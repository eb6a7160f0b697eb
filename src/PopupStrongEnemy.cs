/*
 * Shows one time-limited strong-enemy event, picked by the "index" entry of the popup data from
 * UserDataManager's AdventInfoList. Init works out the time left from the event's end_date and
 * fills the grid with one AdventItem per enemy, each wired to OnClickPlay. It also sets the party
 * button and starts setData to download the banner. While the countdown flag is set, Update
 * refreshes the remaining time each frame and disables every enemy item once the end time passes.
 * OnClickPlay either starts the puzzle at once or first shows an intimidation popup, and OnRule
 * and OnReward open web pages built from the first enemy's advent_id.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PopupStrongEnemy : UIPopup
{
    [SerializeField]
    private GameObject m_CloseBtn;

    // パーティ編成ボタン
    [SerializeField]
    private EffectButton m_BtnParty;

    // バナー画像
    [SerializeField]
    private Image m_ImgBanner;

    // 残り時間テキスト
    [SerializeField]
    private Text m_txtTimeRemain;

    [SerializeField]
    private GameObject m_ObjTimeRemain;


    [SerializeField]
    private GameObject adventItem;


    [SerializeField]
    private Transform parentGrid;

    private DownLoadImageData m_DownLoadImageData;
    /// <summary>
    /// Set only when less than a day remains at Init. It gates the per-frame countdown in Update
    /// and is cleared when the end time is reached, so the enemy items are disabled only once.
    /// </summary>
    private bool m_FlagInAppearStrongEnemy;
    private System.DateTime m_TimeEndStrongEnemy;
    private System.TimeSpan m_SpanRemainTimeStrongEnemy;
    ApiData.AdventInfo m_AdventInfo;

    private List<ApiData.EnemyList> m_EnemyList;
    public override void Init(Dictionary<string, object> _Data, System.Action<object> _CallBackOnDone)
    {
        // With no data the popup returns before base.Init, so nothing is set up.
        if (_Data == null)
        {
            return;
        }

        base.Init(_Data, _CallBackOnDone);

        // 強敵確認   強敵バナー読み込み
        int index = (int)m_Data["index"];
        // The index points into the full AdventInfoList, not into the filtered set of widgets
        // shown by PopupStrongEnemyList.
        m_AdventInfo = UserDataManager.instance.Proxy.AdventInfoList[index];
        if (m_AdventInfo != null)
        {
            Debug.Log("-------------------------------------------------- " + "setting strong enemy");

            // 現在有効なイベントが存在するとき

            // プレイヤーの現在時刻取得
            System.DateTime timeNow = System.DateTime.Now;

            // 残り時間計算をするた終了時刻決定
            m_TimeEndStrongEnemy = System.DateTime.ParseExact(m_AdventInfo.end_date, "yyyy-MM-dd HH:mm:ss", null);
            // The end time above comes from end_date in the fixed yyyy-MM-dd HH:mm:ss form, and
            // ParseExact throws on any other form.
            Debug.Log("***** now : " + timeNow + " / m_TimeEndStrongEnemy : " + m_TimeEndStrongEnemy);

            // 残り時間計算
            m_SpanRemainTimeStrongEnemy = m_TimeEndStrongEnemy - timeNow;

            // 残り時間が２４時間以内の時は、時間を表示し、そうでないときは日数のみを表示
            if (m_SpanRemainTimeStrongEnemy.Days < 1)
            {
                // Days < 1 also holds for an end time already in the past, so the flag is set and
                // the first Update disables the enemy items.
                m_FlagInAppearStrongEnemy = true;
                m_ObjTimeRemain.SetActive(true);
                // Days*24+Hours gives total hours, so 0 days 5 h 3 min 9 s shows as あと05:03:09.
                m_txtTimeRemain.text = "あと" + string.Format("{0:00}:{1:00}:{2:00}", m_SpanRemainTimeStrongEnemy.Days * 24 + m_SpanRemainTimeStrongEnemy.Hours, m_SpanRemainTimeStrongEnemy.Minutes, m_SpanRemainTimeStrongEnemy.Seconds);
                // A span past the end has negative parts, and a negative Seconds value replaces
                // the countdown with the ended text.
                if (m_SpanRemainTimeStrongEnemy.Seconds < 0)
                {
                    m_txtTimeRemain.text = "終了しました";
                }
            }
            // 敵一括設定
            m_EnemyList = m_AdventInfo.enemy_list;
            // Each enemy gets its own AdventItem instance under parentGrid; passing false to
            // SetParent keeps the prefab's local layout rather than its world position.
            for (int i = 0; i < m_EnemyList.Count; ++i)
            {
                GameObject item = GameObject.Instantiate(adventItem);
                item.transform.SetParent(parentGrid, false);
                item.GetComponent<AdventItem>().Visible(m_EnemyList[i], OnClickPlay);
            }


            // フロントメンバーの編成条件を確認
            if (m_AdventInfo.flag_mult_front > 0)
            {
                // The party button is usable only when flag_mult_front is positive.
                m_BtnParty.enabled = true;
            }
            else
            {
                m_BtnParty.enabled = false;
            }

            Debug.Log("--------------------------------------------------");
        }

        // The banner loads in a coroutine, so the popup shows before the image arrives.
        StartCoroutine(setData());
    }
    protected override void OnFinal()
    {
        // The banner sprite is made by setData through convertSprite, so it is destroyed together
        // with the popup.
        Destroy(m_ImgBanner.sprite);
        m_ImgBanner.sprite = null;
        base.OnFinal();
    }

    public void OnOK()
    {
        Hide();
    }

    public void OnYES()
    {
        Hide();
    }

    public void OnNO()
    {
        Hide();
    }
    void Update()
    {
        if (m_FlagInAppearStrongEnemy)
        {
            // 残り時間計算
            if (m_TimeEndStrongEnemy <= System.DateTime.Now)
            {
                // 終了
                m_FlagInAppearStrongEnemy = false;
                OffBtnPlay();

            }
            else
            {
                // The span is recomputed from the clock each frame, so the countdown does not
                // drift with frame timing.
                m_SpanRemainTimeStrongEnemy = m_TimeEndStrongEnemy - System.DateTime.Now;
                m_txtTimeRemain.text = "あと" + string.Format("{0:00}:{1:00}:{2:00}", m_SpanRemainTimeStrongEnemy.Days * 24 + m_SpanRemainTimeStrongEnemy.Hours, m_SpanRemainTimeStrongEnemy.Minutes, m_SpanRemainTimeStrongEnemy.Seconds);
            }
        }
    }
    /// <summary>
    /// 強敵ポップアップ生成設定
    /// </summary>
    /// <returns></returns>
    IEnumerator setData()
    {
        m_DownLoadImageData = null;
        // BANNER_FILE_NAME is filled with the event id and the image version padded to two digits,
        // so version 3 becomes 03.
        string fileName = string.Format(ApiData.AdventInfo.BANNER_FILE_NAME, m_AdventInfo.id, string.Format("{0:D2}", m_AdventInfo.title_img_ver));
        m_DownLoadImageData = ImageDownLoader.download(fileName, "img");
        // Polls once per frame until the download reports that it has finished.
        while (!m_DownLoadImageData.IsFinish)
        {
            yield return null;
        }
        // If no texture arrived, the banner keeps its current sprite.
        if (m_DownLoadImageData.ImageTexture != null)
        {
            m_ImgBanner.sprite = m_DownLoadImageData.convertSprite();
        }

        // The download data is cleared once the sprite exists, and the field is reset so no
        // reference lingers.
        m_DownLoadImageData.clear();
        m_DownLoadImageData = null;
    }

    public void OnClickParty()
    {
        SceneDirector.instance.NextScene(Scenes.PARTYSELECT);
    }

    public void OnClickPlay(ApiData.EnemyList enemyList)
    {
        Dictionary<string, object> _data = new Dictionary<string, object>();

        // 演出分岐
        if (enemyList.chargeup_list != null && enemyList.chargeup_list.Count > 0){
            // Charge-up takes precedence, so an enemy with both lists gets the CHARGE_UP effect.
            _data["Type"] = IntimidationType.CHARGE_UP;
        }
        else if (enemyList.timeloss_list != null && enemyList.timeloss_list.Count > 0)
        {
            _data["Type"] = IntimidationType.TIME_LOSS;
        }

        if (_data.ContainsKey("Type"))
        {
            _data["EnemyList"] = enemyList;
            // The intimidation popup reports back a dictionary. The puzzle starts only if it holds
            // OnIntimidation set to true, so closing it any other way starts nothing.
            UIManager.ShowPopup("PopupIntimidation", _data, (x) =>
            {
                if (x != null)
                {
                    Dictionary<string, object> dict = (Dictionary<string, object>)x;

                    if (dict.ContainsKey("OnIntimidation"))
                    {
                        // OnIntimidationが押された
                        bool onIntimidation = (bool)dict["OnIntimidation"];
                        if (onIntimidation)
                        {
                            PuzzleDataManager.StartPuzzle(GameType.ADVENT, enemyList);
                        }
                    }
                }
            });
        }
        else
        {
            _data = null;
            // An enemy with neither charge-up nor time-loss entries starts the puzzle at once.
            PuzzleDataManager.StartPuzzle(GameType.ADVENT, enemyList);
        }
    }

    // 強敵ボタンの無効化 残り時間が0以下になった時に呼ばれます
    void OffBtnPlay()
    {
        // Each child of parentGrid is expected to carry an AdventItem, as the ones created in Init
        // do.
        foreach (Transform child in parentGrid)
        {
            child.GetComponent<AdventItem>().Disable();
        }
    }
        
    public void OnRule()
    {
        ShowWebView("game/info/advent_rule?advent_id={0}&user={1}", "ルール");
    }

    public void OnReward()
    {
        ShowWebView("game/info/advent_reward?advent_id={0}&user={1}", "報酬");
    }

    private void ShowWebView(string pageName, string pageTitle)
    {
        string cryptId = UserDataManager.instance.Proxy.UserInfoData.crypted_user_id;

        Dictionary<string, object> _data = new Dictionary<string, object>();
        _data["title"] = pageTitle;
        // The page uses the advent_id of the first enemy, so it needs the enemy list filled by
        // Init with at least one entry. The id becomes a string through concatenation.
        _data["url"] = GlobalSettings.EventPage(m_EnemyList[0].advent_id + string.Empty, cryptId, pageName);

        UIManager.ShowPopup("PopupWebview", _data);
    }
}
