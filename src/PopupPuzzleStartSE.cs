 /*
  * Shows the popup for an event boss before a challenge: the title built from the enemy name, a
  * clear condition chosen by the target type, a live countdown to the event's end and a downloaded
  * banner. Init finds the event entry by the enemy's advent_id, and VisibleTimeData parses the end
  * time and raises the in-progress flag. Update refreshes the countdown every frame. Once the end
  * time passes, Update clears the flag and disables OK, and OnOK only changes scene while the flag
  * is set. The banner loads in a coroutine, and OnFinal destroys the sprite it created.
  */
 using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// 強敵出現中共通ポップアップ.
/// Popup puzzle start se.
/// </summary>
public class PopupPuzzleStartSE : UIPopup
{
    #region Delegated
    private NoParameterDel onChangeScene = null;
    private NoParameterDel onClickClose = null;
    #endregion

    #region Color
    /// <summary>
    /// The values 0–5 match the leading digit of a target string read in GetNameBlockColor.
    /// </summary>
    enum COLOR_BLOCK
    {
        RED,//赤
        CYAN,//水色
        YELLOW,//黄色
        BLUE,//青
        GREEN,//緑
        PURPLE,//紫
    };
    #endregion
    
    #region SerializeField
    [SerializeField]
    EffectButton btnOk;
    
    [SerializeField]
    EffectButton btnNO;

    [SerializeField]
    private UnityEngine.UI.Image m_ImgBanner;

    [SerializeField]
    private UnityEngine.UI.Text m_Title;

    [SerializeField]
    private UnityEngine.UI.Text m_TimeRemain;

    [SerializeField]
    private UnityEngine.UI.Text m_TxtCondClear;
    #endregion

    #region Private member
    private DownLoadImageData m_DownLoadImageData;
    private bool m_FlagInAppearStrongEnemy;
    private System.DateTime m_TimeEndStrongEnemy;
    private System.TimeSpan m_SpanRemainTimeStrongEnemy;
    private int m_Order;
    private ApiData.AdventInfo m_AdventInfo;
    private Sprite[] m_SpriteElement = new Sprite[6];
    #endregion

    #region Public
    public override void Init(Dictionary<string , object> _Data , System.Action<object> _CallBackOnDone)
    {
        base.Init(_Data, _CallBackOnDone);

        ApiData.EnemyList enemy = (ApiData.EnemyList)_Data["data"];

        onClickClose = Helper.GetFromDic<NoParameterDel>(_Data, "onClickClose");
        onChangeScene = Helper.GetFromDic<NoParameterDel>(_Data, "onChangeScene");

        // A matching event entry must exist. FindIndex returns -1 otherwise, and the list indexer
        // on the next line throws.
        int nIndex = StaticMonoBehaviour<UserDataManager>.instance.Proxy.AdventInfoList.FindIndex(x => x.id == enemy.advent_id);
        m_AdventInfo = StaticMonoBehaviour<UserDataManager>.instance.Proxy.AdventInfoList[nIndex];
        VisibleTimeData();

        m_Title.text = "【" + enemy.name + "】クリア条件";
        // Card targets list blocks to clear, and Score targets show a score goal. Skill and Combo
        // show fixed words, and any other type shows "none set".
        switch(enemy.target_type)
        {
        case (int)GameConstData.BOSS_TARGET_TYPE.Card:
            m_TxtCondClear.text = SelectCondClearDescription(enemy);
            break;
        case (int)GameConstData.BOSS_TARGET_TYPE.Score:
            m_TxtCondClear.text = SelectScoreDescription(enemy);
            break;
        case (int)GameConstData.BOSS_TARGET_TYPE.Skill:
            m_TxtCondClear.text = "スキル";
            break;
        case (int)GameConstData.BOSS_TARGET_TYPE.Combo:
            m_TxtCondClear.text = "コンボ";
            break;
        default :
            m_TxtCondClear.text = "設定なし";
            break;
        }

        StartCoroutine(setBanner());
    }

    void VisibleTimeData(){
        m_FlagInAppearStrongEnemy = true;
        //残り時間
        System.DateTime now = System.DateTime.Now;
        // end_date must match this exact pattern or ParseExact throws FormatException. The result
        // is compared with local DateTime.Now.
        m_TimeEndStrongEnemy = System.DateTime.ParseExact(m_AdventInfo.end_date, "yyyy-MM-dd HH:mm:ss", null);
        Debug.Log(string.Format("***** now : {0} / m_TimeEndStrongEnemy : {1}", now, m_TimeEndStrongEnemy));
        m_SpanRemainTimeStrongEnemy = m_TimeEndStrongEnemy - now;
        // Whole days fold into the hours, so 1 day 3:05:09 displays as "あと27:05:09".
        m_TimeRemain.text = "あと" + string.Format("{0:00}:{1:00}:{2:00}", (m_SpanRemainTimeStrongEnemy.Days * 24 + m_SpanRemainTimeStrongEnemy.Hours), m_SpanRemainTimeStrongEnemy.Minutes, m_SpanRemainTimeStrongEnemy.Seconds);
    }

    string SelectCondClearDescription(ApiData.EnemyList data){
        string condClear = string.Empty;
        if (!string.IsNullOrEmpty(data.target_1)) {
            // A target whose first digit is 3, with a count of 20, reads "青ブロックx20個消去". Later
            // targets go on new lines, so an empty target_1 with a set target_2 makes the text
            // start with a newline.
            condClear = GetNameBlockColor(data.target_1) + "x" + data.target_value_1 + "個消去";
        }
        if (!string.IsNullOrEmpty(data.target_2)) {
            condClear = condClear + "\n" + GetNameBlockColor(data.target_2) + "x" + data.target_value_2 + "個消去";
        }
        if (!string.IsNullOrEmpty(data.target_3)) {
            condClear = condClear + "\n" + GetNameBlockColor(data.target_3) + "x" + data.target_value_3 + "個消去";
        }
        return condClear;
    }

    string SelectScoreDescription(ApiData.EnemyList data){
        MasterData.EnemyMaster enemyMaster = StaticMonoBehaviour<MasterDataManager>.instance.GetEnemyById(data.enemy_id);
        if (enemyMaster == null) { return string.Empty; }
        // The enemy's hp value is shown as the score to reach. With no enemy master entry, the
        // condition text is empty.
        return "スコア" + enemyMaster.hp + "達成";
    }

    IEnumerator setBanner() {
        // バナー画像を取得
        m_DownLoadImageData = null;
        string fileName = string.Format(ApiData.AdventInfo.BANNER_FILE_NAME, m_AdventInfo.id, string.Format("{0:D2}", m_AdventInfo.title_img_ver));
        m_DownLoadImageData = ImageDownLoader.download(fileName, "img");

        // Polls once per frame until the download reports finished. This loop has no timeout.
        while (m_DownLoadImageData.IsFinish == false)
        {
            yield return null;
        }

        if (m_DownLoadImageData.ImageTexture != null)
        {
            // The banner is replaced only when a texture arrived; otherwise the Image keeps its
            // previous sprite.
            m_ImgBanner.sprite = m_DownLoadImageData.convertSprite();
        }
        m_DownLoadImageData.clear();
        m_DownLoadImageData=null;
    }

    void Update (){
        if(m_FlagInAppearStrongEnemy){ //HOTFIX 終了直後に該当ポップアップを表示した時に、残り時間のチェックを行わず挑戦出来てしまう為修正
            // Reaching the end time stops further updates, because the flag is cleared, and it
            // also makes OnOK ignore taps.
            if(m_TimeEndStrongEnemy <= System.DateTime.Now){
                m_FlagInAppearStrongEnemy = false;
                btnOk.enabled = false;
                m_TimeRemain.text = "あと00:00:00";
            }else{
                m_SpanRemainTimeStrongEnemy = m_TimeEndStrongEnemy - System.DateTime.Now;
                m_TimeRemain.text = "あと" + string.Format("{0:00}:{1:00}:{2:00}", (m_SpanRemainTimeStrongEnemy.Days * 24 + m_SpanRemainTimeStrongEnemy.Hours), m_SpanRemainTimeStrongEnemy.Minutes, m_SpanRemainTimeStrongEnemy.Seconds);
            }
        }
    }

    protected override void OnFinal()
    {
        // ダウンロードしたバナー画像をリソースから消す
        Destroy(m_ImgBanner.sprite);
        // Clearing the reference after Destroy stops the Image from holding the destroyed sprite.
        m_ImgBanner.sprite = null;

        base.OnFinal();
    }

    public void OnClose() {
        Hide();

        if(onClickClose != null) {
            onClickClose();
        }
    }
    /// <summary>
    /// Raises the OK event.
    /// </summary>
    public void OnOK()
    {
        btnOk.enabled = false;
        // A challenge only starts while the event is still running, as tracked by Update.
        if (m_FlagInAppearStrongEnemy)
        {
            if(onChangeScene != null ) {
                onChangeScene();
            }
        }
    }
    #endregion

    #region private method
    string GetNameBlockColor(string str )
    {
        // The first character must be a digit or int.Parse throws. The digits 6–9 fall to "？？？".
        int color = int.Parse(str.Substring(0,1));//スタッツの1桁目が属性にあたる
        Debug.Log(string.Format("***** color : {0}", color));
        switch (color)
        {
        case (int)COLOR_BLOCK.RED:
            return "赤ブロック";
        case (int)COLOR_BLOCK.CYAN:
            return "水色ブロック";
        case (int)COLOR_BLOCK.YELLOW:
            return "黄色ブロック";
        case (int)COLOR_BLOCK.BLUE:
            return "青ブロック";
        case (int)COLOR_BLOCK.GREEN:
            return "緑ブロック";
        case (int)COLOR_BLOCK.PURPLE:
            return "紫ブロック";
        default:
            return "？？？";
        }
    }
    #endregion
}
