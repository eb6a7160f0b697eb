/*
 * Runs the gacha (lottery) scene. OnStart builds the screen, fetches the gacha list and one
 * event-point record per distinct event id, marks the scene READY and starts CreateListGacha.
 * CreateListGacha groups list entries by group_id into one button per group, downloads button and
 * banner images one at a time, then calls CreateNotice to lay out a four-slot banner carousel.
 * Update scrolls the carousel through a small state machine driven by m_Time, m_StepScrollBanner
 * and m_DirectionBanner, which the cursor buttons and swipes also set. A click on a banner or
 * button opens a purchase popup, whose callback runs ProcGacha to execute the draw and switch
 * scenes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class Gacha : SceneBase {
  //--------------------
  // 定義
  //--------------------
  private const float TIME_NO_PROC = -999f;
  /// <summary>
  /// m_Time counts seconds upward from 0; once it passes this value Update starts a scroll, so an
  /// idle carousel advances roughly every five seconds.
  /// </summary>
  private const float TIME_CHECK_START_ANIME = 5f;
  /// <summary>
  /// Spacing between carousel slots: banners sit at x = -420, 0, 420 and 840, and a banner pushed
  /// past ±420 is recycled.
  /// </summary>
  private const float NEED_MOVE_W = 420f;
  /// <summary>
  /// Horizontal step per frame while scrolling; 7 frames × 60 = 420, exactly one slot.
  /// </summary>
  private const float MOVE_W_1PROC = 60f;
  /// <summary>
  /// Number of movement frames in one scroll (see MOVE_W_1PROC).
  /// </summary>
  private const int FRAME_END_ANIME = 7;

  //--------------------
  // メンバー
  //--------------------
  GameObject m_ListGacha;
  /// <summary>
  /// One entry per gacha group, keyed by group_id as a string, holding every list entry that shares
  /// that group.
  /// </summary>
  Dictionary<string, GachaItem> m_gachaItem;   // ガチャ情報
  /// <summary>
  /// Button object of each enabled group, keyed like m_gachaItem, so the step-image pass can
  /// replace its sprite later.
  /// </summary>
  Dictionary<string, GameObject> m_gachaBtn;
  /// <summary>
  /// Scratch reference reused by CreateListGacha and OnClickBanner; it holds no state between calls
  /// that matters.
  /// </summary>
  GachaItem m_Item;
  /// <summary>
  /// Reused position vector; OnStart changes y briefly and resets it to 0, because new buttons are
  /// placed with it.
  /// </summary>
  Vector3 m_Vec3Pos = new Vector3(0f, 0f, 0f);
  /// <summary>
  /// Reused scale vector; CreateListGacha sets it to 0.9, and it stays at that value for the rest
  /// of the scene.
  /// </summary>
  Vector3 m_Vec3Scale = new Vector3(1f, 1f, 1f);
  GameObject m_baseNotice;                // ガチャ告知全体オブジェクト格納用
  /// <summary>
  /// Carousel slots. With more than one banner all four are filled. With a single banner only index
  /// 0 is used.
  /// </summary>
  GameObject[] m_ObjNotice = new GameObject[4];           // ガチャ告知を格納配列
  
  int m_DirectionBanner;   // バナースクロールの方向（0:左方向、1:右方向）
  /// <summary>
  /// Resets to 0 after each completed 7-frame move.
  /// </summary>
  int m_CntAnimeBanner;    // バナースクロールアニメーションのフレームカウンタ

  Camera m_Camera;
  Vector3 m_Vec3;
  Collider2D m_C2d;
  /// <summary>
  /// Event point per event_id string. It stays null when no list entry has event_id of 1 or more.
  /// </summary>
  Dictionary<string, ApiData.EventPoint> m_EventPoint;
  /// <summary>
  /// Downloaded banner sprites, keyed by the banner's article_url.
  /// </summary>
  Dictionary<string, Sprite> m_BannerGacha;
  /// <summary>
  /// Same keys as m_BannerGacha, mapped to the banner's article value, which is passed to
  /// OnClickBanner as the group id.
  /// </summary>
  Dictionary<string, string> m_BannerGachaId;
  DownLoadImageData m_DownLoadImageData;
  /// <summary>
  /// Keys of m_BannerGacha in enumeration order. This is the carousel's cycle order, and banner
  /// objects are named with these keys so their place in the cycle can be found.
  /// </summary>
  string[] m_NameFileNoticeSprite;
  /// <summary>
  /// Stays false until CreateListGacha has finished; OnClickBanner ignores clicks until then.
  /// </summary>
  bool m_FinishCreateList;
  GameObject m_Popup;
  /// <summary>
  /// Scroll timer. While it equals TIME_NO_PROC, Update does nothing.
  /// </summary>
  float m_Time = TIME_NO_PROC;
  /// <summary>
  /// -1 while there is no scrolling carousel, 0 while banners move, and 1 for the recycling frame.
  /// </summary>
  int m_StepScrollBanner = -1;

  // static private
  private static Gacha m_Instance;
  
  // プロパティ
  public static Gacha instance{
    get{ return m_Instance; }
  }

  // UniyScriptインターフェース
  void OnDestroy() {
    // 画像読み込み開放
    if (m_BannerGacha != null) {
      // Sprites in m_BannerGacha were created at runtime by convertSprite, so they are destroyed
      // here explicitly.
      foreach (var item in m_BannerGacha){
        Destroy(item.Value);
      }
    }

    // The array exists only after CreateNotice has run.
    if (m_NameFileNoticeSprite != null) {
      // With two or more banners, all four slots hold a banner whose sprite is released.
      if (1 < m_NameFileNoticeSprite.Length) {
        for (int i = 0; i < m_ObjNotice.Length; i++) {
          Destroy(m_ObjNotice[i].GetComponent<Image>().sprite);
          m_ObjNotice[i].GetComponent<Image>().sprite = null;
        }
      } else if (m_ObjNotice[0] != null) {
        Destroy(m_ObjNotice[0].GetComponent<Image>().sprite);
        m_ObjNotice[0].GetComponent<Image>().sprite = null;
      }
    }

    // The method to be unsubscribed
    Lean.Touch.LeanTouch.OnFingerSwipe -= OnFingerSwipe;

    // Clears the static accessor so nothing reaches this scene after it is destroyed.
    m_Instance = null;
  }

  void Awake() {
    m_Instance = this;
    // The start sequence is handed to SceneBase through m_SceneStart rather than started here.
    m_SceneStart = OnStart();
  }

  IEnumerator OnStart() {
    // Shows the wait indicator. It is hidden on either failure return below, or at the end of
    // CreateListGacha.
    UIManager.ConnectionWait(true);

    AudioManager.PlayStream(0, AudioConstants.BGM(BGM.MAIN));

    MaxTrasitionWaitTime = 8f;

    // The method to be subscribed

    Lean.Touch.LeanTouch.OnFingerSwipe += OnFingerSwipe;

    // ワールドカメラ保持
    m_Camera = GameObject.Find("SceneCamera").GetComponent<Camera>();

    // シェアボタン表示
    UIManager.DrawShareMenu(true, true, true);

    GameObject objGacha = ResourceManager.LoadPrefab("Prefabs/UI/Gacha/contentGacha");
    objGacha.transform.SetParent(GameObject.Find("Canvas").transform);
    objGacha.transform.localPosition = this.m_Vec3Pos;
    objGacha.transform.localScale = this.m_Vec3Scale;
    // The back button returns to the main scene. The result-view controls in the shared prefab are
    // hidden on this screen.
    objGacha.transform.FindChild("btnBack").GetComponent<EffectButton>().onClickWhenEffectOver.AddListener(()=>{this.OnBtnBack();});
    objGacha.transform.FindChild("btnReturn").gameObject.SetActive(false);
    objGacha.transform.FindChild("btnRetry").gameObject.SetActive(false);
    objGacha.transform.FindChild("listCharResult").gameObject.SetActive(false);

    // ***** ガチャ情報取得 *****
    HTTPPacket packet_gacha = StaticMonoBehaviour<UserDataManager>.instance.RequestListGacha();
    // Waits one frame at a time until the request completes.
    while(StaticMonoBehaviour<UserDataManager>.instance.IsBusy){ yield return null; }

    // On a failed list request the scene still becomes READY, but no list or carousel is built and
    // m_State stays READY with an empty screen.
    if(!HTTP.PacketSuccession(packet_gacha.packetNumber)){
      UIManager.ConnectionWait(false);
      m_State = SCENE_STATE.READY;
      yield break;
    }

    m_EventPoint = null;
    if(0 < StaticMonoBehaviour<UserDataManager>.instance.Proxy.ListGacha.Count){
      foreach (ApiData.GachaList data in StaticMonoBehaviour<UserDataManager>.instance.Proxy.ListGacha){
                Debug.Log("*** data.event_id : " + data.event_id);
        // Requests the event point once per distinct event_id of 1 or more; the ContainsKey check
        // skips ids already fetched.
        if(1 <= data.event_id && (m_EventPoint == null || !m_EventPoint.ContainsKey(data.event_id+""))){
                    Debug.Log("!!! get event point !!!");
          if(m_EventPoint == null){
            m_EventPoint = new Dictionary<string, ApiData.EventPoint>();
          }

          // Event-point requests run one after another, each waiting until the manager is no
          // longer busy.
          int packetNumber = StaticMonoBehaviour<ApiDataManager>.instance.RequestEventPoint(data.event_id);
          while(StaticMonoBehaviour<ApiDataManager>.instance.IsBusy){ yield return null; }

          if(!HTTP.PacketSuccession(packetNumber)){
            UIManager.ConnectionWait(false);
            m_State = SCENE_STATE.READY;
            yield break;
          }

          // The fetched result is read back from the manager's shared slot, so it must be taken
          // before the next request overwrites it.
          ApiData.EventPoint point = (ApiData.EventPoint)StaticMonoBehaviour<ApiDataManager>.instance.GetApiData(ApiDataEnum.EVENT_POINT);
          m_EventPoint.Add(data.event_id + "", point);
        }
      }
    }

        if(m_EventPoint != null){
            Debug.Log("***** m_EventPoint.Count : " + m_EventPoint.Count);
        }

    // ***** バナー生成 *****
    m_baseNotice = objGacha.transform.FindChild("noticeGacha/areaBanner").gameObject;
    objGacha.transform.FindChild("noticeGacha/cursorLeft").GetComponent<Button>().onClick.AddListener(()=>{this.OnCursorLeft();});
    objGacha.transform.FindChild("noticeGacha/cursorRight").GetComponent<Button>().onClick.AddListener(()=>{this.OnCursorRight();});
    objGacha.transform.FindChild("btnEvent").GetComponent<EffectButton>().onClickWhenEffectOver.AddListener(()=>{UIManager.OnButtonEvent();});
    objGacha.transform.FindChild("btnHistoryGacha").GetComponent<EffectButton>().onClickWhenEffectOver.AddListener(()=>{UIManager.ViewHistory(TYPE_HISTORY.GACHA);});

    // ***** ガチャ一覧ボタン生成 *****
    m_ListGacha = ResourceManager.LoadPrefab("Prefabs/UI/Gacha/listGacha");
    m_ListGacha.transform.SetParent(objGacha.transform);
    // The list is placed 170 units down, then y is put back to 0 because the same vector positions
    // each button inside the list.
    m_Vec3Pos.y = -170f;
    m_ListGacha.transform.localPosition = this.m_Vec3Pos;
    m_ListGacha.transform.localScale = this.m_Vec3Scale;
    m_Vec3Pos.y = 0f;
    // Fixes the list's draw order among the prefab's children.
    m_ListGacha.transform.SetSiblingIndex(2);

    m_BannerGacha = new Dictionary<string, Sprite>();
    m_BannerGachaId = new Dictionary<string, string>();


        // Popup root used by OnClickBanner to detect an already open gacha popup; m_Popup stays
        // null if it is not found.
        if(GameObject.Find("UIManager(Clone)/Root/Popup") != null && GameObject.Find("UIManager(Clone)/Root/Popup")){
            m_Popup = GameObject.Find("UIManager(Clone)/Root/Popup").gameObject;
        }


    // READY is set before the list exists; the list is built in a separate coroutine, and clicks
    // are held back by m_FinishCreateList.
    m_State = SCENE_STATE.READY;

    StartCoroutine(CreateListGacha());
  }

  /// <summary>
  /// Hit-tests the swipe's start point, converted to world space through the scene camera, against
  /// 2D colliders.
  /// </summary>
  void OnFingerSwipe(Lean.Touch.LeanFinger finger) {
    // ガチャバナーのスクロールをタップ入力で実行
    m_C2d = Physics2D.OverlapPoint(m_Camera.ScreenToWorldPoint(new Vector3(finger.StartScreenPosition.x, finger.StartScreenPosition.y, 0)));
    // Acts only when the swipe started on the noticeGacha collider, the carousel scrolls (step ≥
    // 0), and the horizontal travel exceeds 50 pixels.
    if(m_C2d != null && m_C2d.transform.gameObject.name == "noticeGacha" && 
      0 <= m_StepScrollBanner && 50 < Math.Abs(finger.LastScreenPosition.x - finger.StartScreenPosition.x)){
      // A rightward drag (for example start x 100, end x 200) calls OnCursorRight so the banners
      // follow the finger.
      if(finger.StartScreenPosition.x < finger.LastScreenPosition.x){
        // 左スクロール
        OnCursorRight();
      }else{
        // 右スクロール
        OnCursorLeft();
      }
    }
  }

  /// <summary>
  /// Banner carousel state machine: wait until m_Time passes 5, move every slot for 7 frames (case
  /// 0), then recycle the banner that left the visible range (case 1) and restart the timer.
  /// </summary>
  void Update() {
    // バナースクロールアニメーション
    if (TIME_NO_PROC < this.m_Time) {
      // Cursor calls set m_Time to 10, so a manual scroll starts on the next frame without
      // waiting.
      if (TIME_CHECK_START_ANIME < this.m_Time) {
        // スクロールを開始する
        switch (m_StepScrollBanner) {
          // Each frame shifts all four slots by 60 units left (direction 0) or right (direction
          // 1).
          case 0: {
            // 左に移動する
            float moveW = -60f;   // 移動量
            if (m_DirectionBanner == 1) {
              // 右に移動する
              moveW = MOVE_W_1PROC;
            }

            m_CntAnimeBanner++;

            // Every slot must hold a banner here, which CreateNotice guarantees whenever the step
            // is 0 or more.
            for (int i = 0; i < m_ObjNotice.Length; i++) {
              // 座標を取得
              m_Vec3 = m_ObjNotice[i].transform.localPosition;
              // オブジェクトを移動する
              m_Vec3.x += moveW;
              // 座標セット
              this.m_ObjNotice[i].transform.localPosition = this.m_Vec3;
            }

              // After 7 frames each banner has moved exactly one slot (420 units).
              if (FRAME_END_ANIME <= m_CntAnimeBanner) {
                m_CntAnimeBanner = 0;
                m_StepScrollBanner++;
              }
          }
          break;

          // After a left move the slots sit at -840, -420, 0 and 420, so the one at -840 is
          // destroyed. After a right move they sit at -420, 0, 420 and 840, so the one at 840 is
          // destroyed.
          case 1: {
            int DelNum = -1;
            for (int i = 0; i < m_ObjNotice.Length; i++) {
              // 座標を取得
              m_Vec3 = m_ObjNotice[i].transform.localPosition;

              if ((m_DirectionBanner == 1 && NEED_MOVE_W < m_Vec3.x)         // 右移動完了
                || (m_DirectionBanner == 0 && m_Vec3.x < -NEED_MOVE_W)) {   // 左移動完了
                // オブジェクト破棄
                Destroy(m_ObjNotice[i]);
                m_ObjNotice[i] = null;
                DelNum = i;
              }
            }

            // DelNum stays -1 when no banner passed the bound, and then nothing is respawned.
            if(0 <= DelNum){
              // 右側にあるバナーの次のバナーを右端に生成する
              for (int i = 0; i < m_ObjNotice.Length; i++) {
                if (i != DelNum) {
                  // 座標を取得
                  m_Vec3 = m_ObjNotice[i].transform.localPosition;
                  // In the four-slot layout the only remaining banner with x above 0 is the one at
                  // 420, and the new banner follows it in the cycle.
                  if (0 < m_Vec3.x) {
                    int NextIndex = 0;
                    // Finds that banner's name in the cycle and takes the next one, wrapping
                    // around. For example, with names [A, B, C] and C at 420, index 0 (A) is
                    // chosen.
                    for (int j = 0; j < m_NameFileNoticeSprite.Length; j++) {
                      if (m_NameFileNoticeSprite[j] == m_ObjNotice[i].name) {
                        if (m_NameFileNoticeSprite.Length - 1 <= j) {
                          NextIndex = 0;
                        } else {
                          NextIndex = j + 1;
                        }
                        break;
                      }
                    }

                    m_ObjNotice[DelNum] = ResourceManager.LoadPrefab("Prefabs/UI/Gacha/bannerNoticeGacha");
                    m_ObjNotice[DelNum].name = m_NameFileNoticeSprite[NextIndex];
                    m_ObjNotice[DelNum].transform.SetParent(this.m_baseNotice.transform);
                    // The replacement goes to 840, one slot right of 420, which restores the
                    // four-slot layout.
                    m_ObjNotice[DelNum].transform.localPosition = new Vector3(NEED_MOVE_W * 2f, 0f, 0f);
                    m_ObjNotice[DelNum].transform.localScale = new Vector3(0.86f, 0.86f, 0.86f);
                    m_ObjNotice[DelNum].GetComponent<Image>().sprite = m_BannerGacha[m_NameFileNoticeSprite[NextIndex]];
                    SetButton(m_ObjNotice[DelNum].gameObject, m_BannerGachaId[m_NameFileNoticeSprite[NextIndex]]);
                  }
                }
              }
            }


            // Direction returns to left, so automatic scrolling always moves left. The timer
            // restarts from 0 for the next five-second wait.
            m_DirectionBanner = 0;
            m_Time = 0f;
            m_StepScrollBanner = 0;
          }
          break;
        }
      } else {
        // Counts real time toward the next automatic scroll.
        m_Time += Time.deltaTime;
      }
    }
  }

  //--------
  // 操作系
  // --バナーボタン操作
  public void OnBtnBack() {
    // Hides any wait indicator before leaving for the main scene.
    UIManager.ConnectionWait(false);
    SceneDirector.instance.NextScene (Scenes.MAIN, null);
  }

  public void OnCursorLeft() {
    // Ignored while a scroll is running (m_Time ≥ 5). Otherwise the timer jumps past the threshold
    // and the next frame scrolls left, because the direction is 0 between scrolls.
    if (this.m_Time < TIME_CHECK_START_ANIME) {
      this.m_Time = TIME_CHECK_START_ANIME + 5f;
    }
  }

  public void OnCursorRight() {
    // Requires a scrolling carousel. Before the timer is set, the banner at 840 is moved to -840
    // and given the previous name in the cycle, so a rightward move shows it.
    if (this.m_Time < TIME_CHECK_START_ANIME && 0 <= m_StepScrollBanner) {
      string BackFindName = string.Empty;
      int BackNum = -1;
      // In the layout -420, 0, 420, 840, BackFindName ends as the name of the banner at -420 and
      // BackNum as the slot at 840.
      for (int i = 0; i < m_ObjNotice.Length; i++) {
        if (m_ObjNotice[i].transform.localPosition.x < 0f) {
          BackFindName = m_ObjNotice[i].name;
        }

        if (NEED_MOVE_W < m_ObjNotice[i].transform.localPosition.x) {
          BackNum = i;
        }
      }

      this.m_Vec3 = this.m_ObjNotice[BackNum].transform.localPosition;
      // Keeps the old y and z but places the banner two slots left, at -840.
      this.m_Vec3.x = -NEED_MOVE_W * 2f;

      // The slot is replaced by a fresh prefab instead of moved, so no click listener from its
      // previous banner carries over.
      Destroy(m_ObjNotice[BackNum].gameObject);
      this.m_ObjNotice[BackNum] = ResourceManager.LoadPrefab("Prefabs/UI/Gacha/bannerNoticeGacha");
      this.m_ObjNotice[BackNum].transform.SetParent(this.m_baseNotice.transform);
      this.m_ObjNotice[BackNum].transform.localPosition = this.m_Vec3;
      this.m_ObjNotice[BackNum].transform.localScale = new Vector3(0.86f, 0.86f, 0.86f);
      int NextIndex = -1;
      // Picks the name before the leftmost visible banner, wrapping to the end. With [A, B, C] and
      // A at -420, index -1 wraps to 2 (C).
      for (int i = 0; i < m_NameFileNoticeSprite.Length; i++) {
        if (m_NameFileNoticeSprite[i] == BackFindName) {
          if (i - 1 < 0) {
            NextIndex = m_NameFileNoticeSprite.Length - 1;
          } else {
            NextIndex = i - 1;
          }
          break;
        }
      }

      this.m_ObjNotice[BackNum].GetComponent<Image>().sprite = this.m_BannerGacha[this.m_NameFileNoticeSprite[NextIndex]];
      SetButton(this.m_ObjNotice[BackNum].gameObject, this.m_BannerGachaId[this.m_NameFileNoticeSprite[NextIndex]]);

      // The name must match the cycle entry so later next/previous lookups find it.
      this.m_ObjNotice[BackNum].name = this.m_NameFileNoticeSprite[NextIndex];

      // A value past 5 starts the move on the next Update, and direction 1 makes it move right.
      this.m_Time = 10f;
      this.m_DirectionBanner = 1;
    }
  }

  /// <summary>
  /// Builds the carousel from the banners collected in m_BannerGacha. Two or more banners fill all
  /// four slots and start the timer. Exactly one is shown alone at the centre with the cursors
  /// hidden. None leaves the carousel empty and m_StepScrollBanner at -1.
  /// </summary>
  void CreateNotice() {
    // ***** バナー画像制御 *****
    m_NameFileNoticeSprite = new string[m_BannerGacha.Count];
    

    int Num = 0;
    foreach (string Key in m_BannerGacha.Keys) {
      m_NameFileNoticeSprite[Num] = Key;
      Num++;
    }

    // Filling starts at slot 1, so slots 1 to 3 take names 0, 1 and 2, and slot 0 (x = -420) takes
    // the last name. With [A, B, C] the result is C at -420, A at 0, B at 420 and C at 840.
    int SetNum = 1;             // バナー配置数初期値
    int SetBtnNoticeNum = 0;    // ボタン構成する数字初期値
    if (1 < m_NameFileNoticeSprite.Length) {
      for (int i = 0; i < m_ObjNotice.Length; i++) {
        if (m_ObjNotice.Length <= SetNum) {
          SetNum = 0;
          SetBtnNoticeNum = m_NameFileNoticeSprite.Length - 1;
        }
        m_ObjNotice[SetNum] = ResourceManager.LoadPrefab("Prefabs/UI/Gacha/bannerNoticeGacha");

        m_ObjNotice[SetNum].transform.SetParent(this.m_baseNotice.transform);
        // x = -420 + 420 × slot gives 0, 420 and 840 for slots 1 to 3, and -420 for slot 0.
        m_ObjNotice[SetNum].transform.localPosition = new Vector3(-NEED_MOVE_W + (NEED_MOVE_W * SetNum), 0f, 0f);
        m_ObjNotice[SetNum].transform.localScale = new Vector3(0.86f, 0.86f, 0.86f);
        m_ObjNotice[SetNum].name = m_NameFileNoticeSprite[SetBtnNoticeNum];

        m_ObjNotice[SetNum].GetComponent<Image>().sprite = m_BannerGacha[m_NameFileNoticeSprite[SetBtnNoticeNum]];
        SetButton(m_ObjNotice[SetNum].gameObject, m_BannerGachaId[m_NameFileNoticeSprite[SetBtnNoticeNum]]);

        SetNum++;
        SetBtnNoticeNum++;
        if (m_NameFileNoticeSprite.Length <= SetBtnNoticeNum) {
          SetBtnNoticeNum = 0;
        }
      }

      // Starts automatic scrolling; the first move happens about five seconds later.
      m_Time = 0f;
      m_StepScrollBanner = 0;
    } else {
      // A single banner never scrolls, because m_StepScrollBanner stays -1, which also makes
      // swipes and right-cursor calls do nothing.
      if (m_NameFileNoticeSprite.Length == 1) {
        m_baseNotice.transform.parent.gameObject.transform.FindChild("cursorLeft").gameObject.SetActive(false);
        m_baseNotice.transform.parent.gameObject.transform.FindChild("cursorRight").gameObject.SetActive(false);

        m_ObjNotice[0] = ResourceManager.LoadPrefab("Prefabs/UI/Gacha/bannerNoticeGacha");

        m_ObjNotice[0].transform.SetParent(m_baseNotice.transform);
        m_ObjNotice[0].transform.localPosition = Vector3.zero;      // new Vector3(0f, 0f, 0f);
        m_ObjNotice[0].transform.localScale = new Vector3(0.86f, 0.86f, 0.86f);
        m_ObjNotice[0].name = m_NameFileNoticeSprite[SetBtnNoticeNum];

        m_ObjNotice[0].GetComponent<Image>().sprite = m_BannerGacha[m_NameFileNoticeSprite[SetBtnNoticeNum]];
        SetButton(m_ObjNotice[0].gameObject, m_BannerGachaId[m_NameFileNoticeSprite[SetBtnNoticeNum]]);
      }
    }
  }

  /// <summary>
  /// Builds the gacha button list and then the carousel. Enabled entries are handled first, one
  /// button per group. Then a step image is tried for groups with a positive step, and greyed
  /// buttons are added for groups that have only disabled entries. Finally the category-21 banners
  /// are downloaded, and only then are clicks enabled and the tutorial checked.
  /// </summary>
  IEnumerator CreateListGacha() {
    // ***** ガチャ一覧ボタン生成 *****
    m_gachaItem = new Dictionary<string, GachaItem>();
    m_gachaBtn  = new Dictionary<string, GameObject>();


    foreach (ApiData.GachaList data in StaticMonoBehaviour<UserDataManager>.instance.Proxy.ListGacha){

      // Only enabled entries create clickable buttons in this pass.
      if(data.enabled == 1){
        // 公開状態
        // 回数制限がある場合は制限回数を実行可能回数に設定する
        if(0 < data.limit){
          // num_do is overwritten on the shared list entry itself, and OnClickBanner later reads
          // it as the remaining count.
          data.num_do = data.limit;
        }else{
          data.num_do = 0;
        }

        Debug.Log("***** data.num_do : " + data.num_do);


        // Later entries of the same group only join its member list; the group's button and image
        // come from its first enabled entry.
        if(m_gachaItem.ContainsKey(data.group_id + "")){
          m_Item = m_gachaItem[data.group_id + ""];
          m_Item.m_Member.Add(data);
          m_gachaItem[data.group_id + ""] = m_Item;

                    Debug.Log("***** gacha " + data.group_id + " / " + data.id + " step : " + data.step);
                    // The group's step comes from its first member with a positive step when the
                    // earlier members had none.
                    if(m_gachaItem[data.group_id + ""].m_Step <= 0 && 0 < data.step){
                        Debug.Log("!!step set!!");
                        m_gachaItem[data.group_id + ""].m_Step = data.step;
                    }
        }else{
          m_Item = new GachaItem();
          m_Item.m_GachaGroupId = data.group_id;
          m_Item.m_BannerVersion = data.pickup;
          m_Item.m_Member.Add(data);
                    m_Item.m_Step = data.step;
                    Debug.Log("***** gacha " + data.group_id + " / " + data.id + " step : " + data.step);

          m_gachaItem.Add(data.group_id + "", m_Item);

          GameObject go2 = ResourceManager.LoadPrefab("Prefabs/UI/Gacha/btnGacha");
          go2.transform.SetParent(m_ListGacha.transform.FindChild("Viewport/Content"));
          go2.transform.localPosition = this.m_Vec3Pos;
          // This changes the shared scale vector, so the button is shown at 0.9.
          m_Vec3Scale.x = m_Vec3Scale.y = m_Vec3Scale.z = 0.9f;
          go2.transform.localScale = this.m_Vec3Scale;

          go2.name = data.group_id.ToString();

          string button_group_id = data.group_id.ToString();
          // The button click opens the purchase popup for this group id.
          SetButton(go2.GetComponent<EffectButton>(), button_group_id);


          // ***** ボタン用画像取得 *****
          m_DownLoadImageData = null;
          // The image name is built as "button_gacha_<group>_<pickup>.png". Each download is
          // awaited before the next button is built.
          m_DownLoadImageData = ImageDownLoader.download("button_gacha_" + m_Item.m_GachaGroupId + "_" + m_Item.m_BannerVersion + ".png", "img");
          while(!m_DownLoadImageData.IsFinish)yield return null;

          // With no image the button falls back to text: the gacha name and the end time.
          if(m_DownLoadImageData.ImageTexture != null){
            go2.GetComponent<Image>().sprite = m_DownLoadImageData.convertSprite();
          }else{
            // ***** 画像が取得出来ない時の処理 *****
            go2.transform.FindChild("name").GetComponent<Text>().text = data.name;
            // to_date must match this exact format, or ParseExact throws. Hour and minute are
            // zero-padded, so 9 and 5 show as "09:05", while month and day are not padded.
            System.DateTime dt = System.DateTime.ParseExact(data.to_date, "yyyy-MM-dd HH:mm:ss", null);
            go2.transform.FindChild("endDate").GetComponent<Text>().text = "開催期間:"+ dt.Year +"/"+ dt.Month +"/"+ dt.Day +" "+ string.Format("{0:D2}", dt.Hour) +":"+ string.Format("{0:D2}", dt.Minute) +"まで";
          }

          // Releases the downloader state before the field is reused for the next download.
          m_DownLoadImageData.clear();
          m_DownLoadImageData = null;

          // 該当ガチャのラインナップ一覧へのアクセス文生成


          string urlButton = data.id.ToString();
          // The lineup button passes the first enabled member's id, not the group id.
          SetButtonAppear(go2.transform.FindChild("btnLineup").GetComponent<EffectButton>(), urlButton);

          m_gachaBtn.Add(data.group_id.ToString(), go2);
        }


      }
    }

        Debug.Log("-------------------------------------------------- for step");
        // Second pass: a group with a positive step tries "..._step<n>.png". When that image
        // exists it replaces the button sprite and blanks the fallback texts; when it is missing,
        // the earlier look is kept.
        foreach(var g_key in m_gachaItem.Keys){
            Debug.Log("***** group : " + g_key);
            if(0 < m_gachaItem[g_key].m_Step){
                Debug.Log("!! step " + m_gachaItem[g_key].m_Step + " !!");
              // stepガチャは上書き
                m_DownLoadImageData = null;
                m_DownLoadImageData = ImageDownLoader.download("button_gacha_" + m_gachaItem[g_key].m_GachaGroupId + "_" + m_gachaItem[g_key].m_BannerVersion + "_step" + m_gachaItem[g_key].m_Step + ".png", "img");
                while(!m_DownLoadImageData.IsFinish)yield return null;

                if(m_DownLoadImageData.ImageTexture != null){
                    // Every group in m_gachaItem at this point has a button in m_gachaBtn, since
                    // only enabled groups have been added so far.
                    m_gachaBtn[m_gachaItem[g_key].m_GachaGroupId + ""].GetComponent<Image>().sprite = m_DownLoadImageData.convertSprite();
                    m_gachaBtn[m_gachaItem[g_key].m_GachaGroupId + ""].transform.FindChild("name").GetComponent<Text>().text = string.Empty;
                    m_gachaBtn[m_gachaItem[g_key].m_GachaGroupId + ""].transform.FindChild("endDate").GetComponent<Text>().text = string.Empty;
                }

                m_DownLoadImageData.clear();
                m_DownLoadImageData = null;
            }
        }
        Debug.Log("--------------------------------------------------");


    // Disabled entries add a button only for a group with no enabled entry and no earlier disabled
    // one.
    foreach (ApiData.GachaList data in StaticMonoBehaviour<UserDataManager>.instance.Proxy.ListGacha){

      if(data.enabled == 0){
        // 非公開状態
        if(!m_gachaItem.ContainsKey(data.group_id + "")){
          m_Item = new GachaItem();
          m_Item.m_GachaGroupId = data.group_id;
          m_Item.m_BannerVersion = data.pickup;
          m_Item.m_Member.Add(data);


          m_gachaItem.Add(data.group_id + "", m_Item);

          GameObject go2 = ResourceManager.LoadPrefab("Prefabs/UI/Gacha/btnGacha");

          go2.transform.SetParent(m_ListGacha.transform.FindChild("Viewport/Content"));
          go2.transform.localPosition = this.m_Vec3Pos;
          m_Vec3Scale.x = m_Vec3Scale.y = m_Vec3Scale.z = 0.9f;
          go2.transform.localScale = this.m_Vec3Scale;
          go2.name = data.group_id.ToString();
          // The button and its lineup button are disabled and no click listener is attached; the
          // image uses the "_off.png" variant.
          go2.GetComponent<EffectButton>().enabled = false;


          // ***** ボタン用画像取得 *****
          m_DownLoadImageData = null;
          m_DownLoadImageData = ImageDownLoader.download("button_gacha_"+ m_Item.m_GachaGroupId +"_"+ m_Item.m_BannerVersion +"_off.png", "img");
          while(!m_DownLoadImageData.IsFinish)yield return null;

          if(m_DownLoadImageData.ImageTexture != null){
            go2.GetComponent<Image>().sprite = m_DownLoadImageData.convertSprite();
          }else{
            // ***** 画像が取得出来ない時の処理 *****
            go2.transform.FindChild("name").GetComponent<Text>().text = data.name;
            System.DateTime dt = System.DateTime.ParseExact(data.to_date, "yyyy-MM-dd HH:mm:ss", null);

            go2.transform.FindChild("endDate").GetComponent<Text>().text = "開催期間:"+ dt.Year +"/"+ dt.Month +"/"+ dt.Day +" "+ string.Format("{0:D2}", dt.Hour) +":"+ string.Format("{0:D2}", dt.Minute) +"まで";
          }

          m_DownLoadImageData.clear();
          m_DownLoadImageData = null;

          go2.transform.FindChild("btnLineup").GetComponent<EffectButton>().enabled = false;
        }
      }
    }


    // ***** ガチャ告知表示 *****
    if (StaticMonoBehaviour<ApiDataManager>.instance.GetApiData(ApiDataEnum.BANNER) != null) {
      Debug.Log("-------------------------------------------------- Collect PickUp Banner");
            List<ApiData.News> bannerData = (List<ApiData.News>)StaticMonoBehaviour<ApiDataManager>.instance.GetApiData(ApiDataEnum.BANNER);
            foreach(var banner in bannerData){
                if(banner.category_id != 21){
                    continue;
                }

                string url = banner.article_url;
                Debug.Log("*** url : " + url);
                Debug.Log("*** gacha group id : " + banner.article);

                DownLoadImageData downLoadImageData = ImageDownLoader.download(url, "img");
                while(!downLoadImageData.IsFinish) yield return 0f;

                if (downLoadImageData.ImageTexture != null){
                    // Assigning through the indexer means a repeated URL overwrites the earlier
                    // entry instead of throwing.
                    m_BannerGacha[banner.article_url] = downLoadImageData.convertSprite();
                    m_BannerGachaId[banner.article_url] = banner.article;
                }
            }
      Debug.Log("--------------------------------------------------");
    }

    // The carousel is built only after every banner download has finished.
    CreateNotice();

    // ローディング表示を非表示に
    UIManager.ConnectionWait(false);

    // From here on, OnClickBanner accepts clicks.
    m_FinishCreateList = true;

    TutorialCheck();
  }




  /// <summary>
  /// The list button calls OnClickBanner with its group id once its click effect has finished.
  /// </summary>
  void SetButton(EffectButton btn, string id) {
    //ターゲットイベントを処理します
    btn.onClickWhenEffectOver.AddListener(()=>
    {
      OnClickBanner(id);
    });
  }

  void SetButton(GameObject btn, string id) {
    //ターゲットイベントを処理します
        Debug.Log("SetButton --- id : " + id);

    // A banner with a null or empty id gets no listener and stays unclickable.
    if(id != string.Empty && id != null){
      btn.GetComponent<Button>().onClick.AddListener(()=>
      {
        OnClickBanner(id);
      });
    }
  }

  /// <summary>
  /// The lineup button opens the lineup web page for the given id.
  /// </summary>
  void SetButtonAppear(EffectButton btn, string id) {
    //ターゲットイベントを処理します
    btn.onClickWhenEffectOver.AddListener(()=>
    {
      OnClickListAppear(id);
    });
  }

  /// <summary>
  /// Opens a web view popup whose URL comes from GlobalSettings.GachaPage for the given id.
  /// </summary>
  public void OnClickListAppear(string id_group_gacha){
    Debug.Log("-------------------------------------------------- Gacha.OnClickListAppear(id_group_gacha : " + id_group_gacha + ")");

    Dictionary<string, object> dic = new Dictionary<string, object>();
    dic["title"] = "キャラ排出リスト";
    dic["url"] = GlobalSettings.GachaPage(id_group_gacha + string.Empty);;

    UIManager.ShowPopup("PopupWebview", dic, null);
  }

  public void OnClickBanner(string id_group_gacha){
        // A child of the popup root whose name contains "PopupGacha" (which also matches
        // PopupGacha1 and PopupGacha2) means a purchase popup is open, so a second one is not
        // stacked.
        foreach(Transform child in m_Popup.transform){
            if(child.gameObject.name.Contains("PopupGacha")){
                return;
            }
        }

    if(m_FinishCreateList){
      Debug.Log("-------------------------------------------------- Gacha.OnClickBanner(id_group_gacha : " + id_group_gacha + ")");

      // Ids with no matching group, such as a banner pointing at a gacha missing from the list,
      // are ignored.
      if(m_gachaItem.ContainsKey(id_group_gacha)){
        m_Item = m_gachaItem[id_group_gacha];

        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic["title"] = m_Item.m_Member[0].name;
        // Every value starts at -1, and a key that no member fills keeps -1, which the check
        // further down also relies on.
        dic["have_coin"] = -1;
        dic["have_diamond"] = -1;
        dic["have_diamond_bought"] = -1;
        dic["have_event_point"] = -1;
        // The limit and remaining count come from the group's first member only, and are 0 when it
        // has no limit.
        if(0 < m_Item.m_Member[0].limit){
          dic["limit"] = m_Item.m_Member[0].limit;
          dic["num_do"] = m_Item.m_Member[0].num_do;
        }else{
          dic["limit"] = 0;
          dic["num_do"] = 0;
        }

        dic["id_one"] = -1;
        dic["need_one"] = -1;
                dic["num_one_step"] = -1;
                dic["num_one_step_max"] = -1;
        dic["one_appeal"] = -1;
        dic["id_ten"] = -1;
        dic["need_ten"] = -1;
                dic["num_ten_step"] = -1;
                dic["num_ten_step_max"] = -1;
        dic["ten_appeal"] = -1;

        dic["id_one2"] = -1;
        dic["need_one2"] = -1;
                dic["num_one2_step"] = -1;
                dic["num_one2_step_max"] = -1;
        dic["one2_appeal"] = -1;
        dic["id_ten2"] = -1;
        dic["need_ten2"] = -1;
                dic["num_ten2_step"] = -1;
                dic["num_ten2_step_max"] = -1;
        dic["ten2_appeal"] = -1;

        // Each member fills the owned-currency field for its payment_id. 1001 gives coin, 1002
        // diamond plus free_diamond, 1004 diamond only, and 1003 the event point for the member's
        // event_id, or 0 when that point was not fetched.
        for (int i = 0; i < m_Item.m_Member.Count; i++){
          if(m_Item.m_Member[i].payment_id == 1001){
            dic["have_coin"] = StaticMonoBehaviour<UserDataManager>.instance.Proxy.UserInfoData.coin;
          }else
           if(m_Item.m_Member[i].payment_id == 1002){
            dic["have_diamond"] = StaticMonoBehaviour<UserDataManager>.instance.Proxy.UserInfoData.diamond + StaticMonoBehaviour<UserDataManager>.instance.Proxy.UserInfoData.free_diamond;
          }else
            if(m_Item.m_Member[i].payment_id == 1004){
            dic["have_diamond_bought"] = StaticMonoBehaviour<UserDataManager>.instance.Proxy.UserInfoData.diamond;
          }else if(m_Item.m_Member[i].payment_id == 1003){
            if(m_EventPoint != null && 0 < m_EventPoint.Count){
              if(m_EventPoint.ContainsKey(m_Item.m_Member[i].event_id+"")){
                dic["have_event_point"] = m_EventPoint[m_Item.m_Member[i].event_id+""].event_point;
              }else{
                dic["have_event_point"] = 0;
              }
            }else{
              dic["have_event_point"] = 0;
            }
          }

          // num 1 fills the "one" fields and any other num fills the "ten" fields; payment_id 1002
          // goes to the "2" variants. A later member with the same combination overwrites an
          // earlier one, and the step is copied only for type 11.
          if(m_Item.m_Member[i].num == 1){
            if(m_Item.m_Member[i].payment_id != 1002){
              dic["id_one"] = m_Item.m_Member[i].id;
              dic["need_one"] = m_Item.m_Member[i].payment_num;
                          if(m_Item.m_Member[i].type == 11){
                            dic["num_one_step"] = m_Item.m_Member[i].step;
                          }
                          dic["num_one_step_max"] = m_Item.m_Member[i].max_step;

              dic["one_appeal"] = m_Item.m_Member[i].appeal_id;
            }else{
              dic["id_one2"] = m_Item.m_Member[i].id;
              dic["need_one2"] = m_Item.m_Member[i].payment_num;
                          if(m_Item.m_Member[i].type == 11){
                            dic["num_one2_step"] = m_Item.m_Member[i].step;
                          }
                          dic["num_one2_step_max"] = m_Item.m_Member[i].max_step;

              dic["one2_appeal"] = m_Item.m_Member[i].appeal_id;
            }
          }else{
            if(m_Item.m_Member[i].payment_id != 1002){
              dic["id_ten"] = m_Item.m_Member[i].id;
              dic["need_ten"] = m_Item.m_Member[i].payment_num;
                          if(m_Item.m_Member[i].type == 11){
                            dic["num_ten_step"] = m_Item.m_Member[i].step;
                          }
                          dic["num_ten_step_max"] = m_Item.m_Member[i].max_step;

              dic["ten_appeal"] = m_Item.m_Member[i].appeal_id;
            }else{
              dic["id_ten2"] = m_Item.m_Member[i].id;
              dic["need_ten2"] = m_Item.m_Member[i].payment_num;
                          if(m_Item.m_Member[i].type == 11){
                            dic["num_ten2_step"] = m_Item.m_Member[i].step;
                          }
                          dic["num_ten2_step_max"] = m_Item.m_Member[i].max_step;

              dic["ten2_appeal"] = m_Item.m_Member[i].appeal_id;
            }
          }
        }

        // The group id must parse as an int, or int.Parse throws here.
        StaticMonoBehaviour<UserDataManager>.instance.Proxy.GachaGroupId = int.Parse(id_group_gacha);

        // PopupGacha2 is chosen when the group has a single draw both with and without payment
        // 1002. Otherwise a limited group gets PopupGacha1 and any other group gets PopupGacha.
        // Each popup reports back through ExecGacha.
        if(dic["id_one"].ToString() != "-1" && dic["id_one2"].ToString() != "-1"){
          UIManager.ShowPopup("PopupGacha2", dic, (data)=>{ExecGacha((Dictionary<string, object>)data);});
        }else if(0 < m_Item.m_Member[0].limit){
          UIManager.ShowPopup("PopupGacha1", dic, (data)=>{ExecGacha((Dictionary<string, object>)data);});
        }else{
          UIManager.ShowPopup("PopupGacha", dic, (data)=>{ExecGacha((Dictionary<string, object>)data);});
        }
      }
    }
  }

  public void ExecGacha(Dictionary<string, object> data) {
    Debug.Log("-------------------------------------------------- Gacha.ExecGacha(Dictionary<string, object> data)");

    // Only a popup result carrying "exec" starts a draw; its value is used as the gacha id.
    if (data.ContainsKey("exec")) {
      StartCoroutine(ProcGacha(Convert.ToString(data["exec"])));
    }

  }

  /// <summary>
  /// Sends the draw request, waits for it, and on success switches to the gacha effect scene. On
  /// failure it stays on this screen.
  /// </summary>
  IEnumerator ProcGacha(string id_gacha) {
    Debug.Log("-------------------------------------------------- Gacha.ProcGacha(id_gacha : " + id_gacha + ")");

    // ガチャを回す実行
    int packetNumber = StaticMonoBehaviour<UserDataManager>.instance.RequestExecGacha(id_gacha);
    // Polls once per second until the request manager is idle.
    while(StaticMonoBehaviour<UserDataManager>.instance.IsBusy){ yield return new WaitForSeconds(1f); }

    yield return new WaitForEndOfFrame ();   // 反映を待つ

    // On failure the scene is left unchanged and the user stays on the list.
    if(!HTTP.PacketSuccession(packetNumber)){
      yield break;
    }

    // ガチャ演出ページへ遷移
    SceneDirector.instance.NextScene(Scenes.GACHA_EFFECT, null);
  }

  /// <summary>
  /// Shows the tutorial pages {15, 16} only when the PlayerPrefs flag is 0, then stores 1, so later
  /// visits skip it.
  /// </summary>
  void TutorialCheck() {
    int cnt = PlayerPrefs.GetInt("firstInGacha_Tutorial", 0);
    if (cnt == 0) {
      PopupTutorial.Show(null, new int[]{15, 16});
      PlayerPrefs.SetInt("firstInGacha_Tutorial", 1);
    }
  }
}
