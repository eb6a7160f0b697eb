/*
 * Central UI service reached through static methods, all of which go through the single instance
 * stored by Create, so Create must run first. It loads UI prefabs by name from UI_OBJECTS_PATH and
 * places popups under the popup root. Each popup is recorded both by name and in opening order, so
 * ShowPopup refuses a name that is still registered and the Escape key closes the newest popup.
 * The header and footer menus are built on first request under the shared-menu root and then
 * reused. Other members toggle the connection, maintenance and transition objects, switch UI input
 * through the EventSystem, and turn menu buttons into popups or scene changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public sealed class UIManager : MonoBehaviour
{
    // Constants
    private const string UI_MANAGER_PATH = "Prefabs/UIManager";

    private const string SHARE_MENU = "ShareMenu/";
    private const string HEADER = "HeaderMenu";
    private const string FOOTER_SHORTCUT = "FooterShortcut";

    [SerializeField]
    private GameObject m_Popup;
    [SerializeField]
    private GameObject m_Overlay;
    [SerializeField]
    private GameObject m_Transition;
    [SerializeField]
    private GameObject m_ShareMenu;
    [SerializeField]
    private GameObject m_ConnectionBlock;
    [SerializeField]
    private GameObject m_ConnectionWait;
    [SerializeField]
    private UITransition m_DefaultTransition;

    [SerializeField]
    private EventSystem m_EventSystem;


    [SerializeField]
    private GameObject m_MaintenenceImage;

    // Hierarchy
    public string UI_OBJECTS_PATH;
    // Ref
    private static UIManager m_Instance;
    private Dictionary<string, UIBase> m_Caches;
    private Dictionary<string, UIBase> m_Preloads;
    /// <summary>
    /// Open popups keyed by prefab name; this map is what ShowPopup checks and what CountPopup
    /// counts.
    /// </summary>
    private Dictionary<string, UIBase> m_Popups;
    private Dictionary<string, UIBase> m_Overlays;
    private Dictionary<string, UIBase> m_Transitions;
    /// <summary>
    /// Built shared menus, keyed by HEADER or FOOTER_SHORTCUT.
    /// </summary>
    private Dictionary<string, UIBase> m_ShareMenus;
    /// <summary>
    /// Popups in opening order. The last entry is the one Escape hides, and each popup's Order is
    /// its index at the moment it was added.
    /// </summary>
    private List<UIBase> m_PopupOrderList;

    /// <summary>
    /// The manager survives scene loads through DontDestroyOnLoad. Every static member below
    /// dereferences m_Instance, so each one throws until this has run.
    /// </summary>
    public static void Create()
    {
        GameObject go = ResourceManager.LoadPrefab(UI_MANAGER_PATH);
        m_Instance = go.GetComponent<UIManager>();

        DontDestroyOnLoad(go);
    }

    private void Awake()
    {
        InitUIObjects();
    }

    private void InitUIObjects()
    {
        m_Caches = new Dictionary<string, UIBase>();
        m_Preloads = new Dictionary<string, UIBase>();
        m_Popups = new Dictionary<string, UIBase>();
        m_Overlays = new Dictionary<string, UIBase>();
        m_Transitions = new Dictionary<string, UIBase>();
        m_ShareMenus = new Dictionary<string, UIBase>();
        m_PopupOrderList = new List<UIBase>();
    }

    /// <summary>
    /// ポップアップを表示する
    /// </summary>
    /// <param name="PopupName">表示させるポップアップの名前</param>
    /// <param name="Param">パラメータとして渡したいデータ(Dictionary<string, object>形式で)</param>
    /// <param name="Callback">閉じた時に呼ばれるコールバック(引数にparamの内容を返す)</param>
    /// <returns>生成したポップアップオブジェクト</returns>
    public static UIBase ShowPopup(string PopupName, Dictionary<string, object> Param = null, Action<object> Callback = null)
    {
        UIBase uiBase = null;

        // A name still in m_Popups returns null and opens nothing, so a popup cannot be stacked on
        // one of the same name until its reference is removed.
        if (!m_Instance.m_Popups.ContainsKey(PopupName))
        {
            GameObject go = m_Instance.LoadGameObject(PopupName);
            // A prefab that fails to load also makes this return null.
            if (go != null)
            {
                GameObject popup = UIUtil.AddChild(m_Instance.m_Popup, go);
                UIPopup popupScript = popup.GetComponent<UIPopup>();
                // Init runs before registration. A popup without an open clip calls OnInitialized
                // inside this call, while it is not yet in m_Popups or the order list.
                popupScript.Init(Param, Callback);
                if (popupScript.UseBlackSheet) m_Instance.AddBlackSheet(popup);

                UIPopup U = popup.GetComponent<UIPopup>();
                m_Instance.m_PopupOrderList.Add(U);

                m_Instance.m_Popups.Add(PopupName, U);

                // With two popups already in the list, a third is appended at index 2 and gets
                // Order 2.
                U.Order = m_Instance.m_PopupOrderList.Count - 1;
                uiBase = m_Instance.m_Popups[PopupName];
            }
        }

        return uiBase;
    }

    /// <summary>
    /// オーバーレイ(キャラ一覧上でキャラタップして出るような半透明のやつ)を表示する
    /// </summary>
    /// <param name="OverlayName">表示させるオーバーレイの名前</param>
    /// <param name="Param">パラメータとして渡したいデータ(Dictionary<string, object>形式で)</param>
    /// <param name="Callback">閉じた時に呼ばれるコールバック</param>
    /// <returns>生成したオーバーレイオブジェクト</returns>
    public static UIBase ShowOverlay(string OverlayName, Dictionary<string, object> Param = null, Action Callback = null)
    {
        return null;
    }


    public static void Connection(bool flag)
    {
        m_Instance.m_ConnectionBlock.SetActive(flag);
    }

    public static void ConnectionWait(bool flag)
    {
        m_Instance.m_ConnectionWait.SetActive(flag);
    }

    /// <summary>
    /// 上下のメニューを表示、非表示する
    /// 表示非表示は m_ShareMenus[xxx].gameObject.SetActiveを使用する
    /// 非表示にするときは DrawShareMenu(false) だけ呼べば良い
    /// </summary>
    /// <param name="flag">表示するならtrue, 非表示にするならfalse</param>
    /// <param name="isUpdateImmediate">即更新するかどうか</param>
    /// <param name="showFooter">footerを表示させるかどうか(設定した場合、更新された時にも適用されうるので注意)</param>
    public static void DrawShareMenu(bool flag, bool isUpdateImmediate = true, bool showFooter = true)
    {
        // Only showing the menus creates the header; hiding never builds a menu.
        if (flag && !m_Instance.m_ShareMenus.ContainsKey(HEADER))
            m_Instance.CreateHeaderMenu(isUpdateImmediate);

        UIBase targetMenu;
        // Covers every shared menu built so far; the footer is included only after
        // GetFooterShortcut has created it.
        foreach (string key in m_Instance.m_ShareMenus.Keys)
        {
            targetMenu = m_Instance.m_ShareMenus[key];
            targetMenu.gameObject.SetActive(flag);

            if (flag && key.Equals(FOOTER_SHORTCUT))
            {
                // The key already exists at this point, so GetFooterShortcut returns the stored
                // footer and the dictionary is not changed during the loop. showFooter then
                // overrides flag for the footer alone.
                FooterShortcut footer = GetFooterShortcut();
                footer.gameObject.SetActive(showFooter);
            }
        }
    }

    /// <summary>
    /// 上のメニュー更新
    /// </summary>
    public static void UpdateHeaderMenu()
    {
        // On first use the header is refreshed twice, once inside CreateHeaderMenu and once below.
        if (!m_Instance.m_ShareMenus.ContainsKey(HEADER))
            m_Instance.CreateHeaderMenu();
        HeaderMenu targetMenu = (HeaderMenu)m_Instance.m_ShareMenus[HEADER];
        targetMenu.UpdateHeader();
    }

    /// <summary>
    /// 上のメニューをローカル計算で更新
    /// </summary>
    public static void UpdateHeaderMenu_LocalTest()
    {
        // Unlike the neighbouring methods this does not create the header, so the indexer throws
        // KeyNotFoundException if the header has not been built yet.
        HeaderMenu targetMenu = (HeaderMenu)m_Instance.m_ShareMenus[HEADER];
        targetMenu.UpdateHeader_LocalTest();
    }
    /// <summary>
    /// 上のメニューの文字色変更アニメーション
    /// </summary>
    /// <param name="flag"></param>
    public static void ChangeCondAnimeCoin(bool flag)
    {
        if (!m_Instance.m_ShareMenus.ContainsKey(HEADER))
            m_Instance.CreateHeaderMenu();
        HeaderMenu targetMenu = (HeaderMenu)m_Instance.m_ShareMenus[HEADER];
        targetMenu.ChangeCondAnimeCoin(flag);
    }

    /// <summary>
    /// 外したら、最初のポップアップの時に元に戻す
    /// 入ってから出るまで連続でポップアップを開いてる場合は、もとに戻らない
    /// </summary>
    public static void OnCoverOnHeader(bool flag = true)
    {
        // Does nothing until a user exists, the tutorial is finished and master data is ready.
        if (!CryptographicProtection.IsUserCreated()) return;
        if (!UserDataManager.instance.TutorialSystem.IsTutorialDone) return;
        if (!MasterDataManager.instance.IsReady) return;

        // Builds the header if needed, but without the UpdateHeader call that CreateHeaderMenu
        // adds.
        HeaderMenu targetMenu = m_Instance.GetHeaderMenu();
        targetMenu.OnCover(flag);

    }

    public static FooterShortcut GetFooterShortcut()
    {
        if (!m_Instance.m_ShareMenus.ContainsKey(FOOTER_SHORTCUT))
        {
            GameObject go = m_Instance.LoadGameObject(FOOTER_SHORTCUT, SHARE_MENU);
            if (go != null)
            {
                // The offsets passed are 0, -402 (from -1200 + 798) and 0; the header uses 430 in
                // the same position.
                GameObject headerMenu = UIUtil.AddChild(m_Instance.m_ShareMenu, go, 0.0f, -1200f + 798f, 0.0f);
                FooterShortcut U = headerMenu.GetComponent<FooterShortcut>();
                m_Instance.m_ShareMenus.Add(FOOTER_SHORTCUT, U);
                return U;
            }
        }
        else
        {
            // The as cast gives null, rather than throwing, if the stored menu is not a
            // FooterShortcut.
            return m_Instance.m_ShareMenus[FOOTER_SHORTCUT] as FooterShortcut;
        }
        return null;
    }

    public static void UpdateHeaderUseHeart(int num_use = 1)
    {
        // For beginners the header's heart count is left untouched.
        if (UserDataManager.instance.Proxy.UserInfoData.is_beginner)
        {
            return;
        }
        if (!m_Instance.m_ShareMenus.ContainsKey(HEADER))
            m_Instance.CreateHeaderMenu();
        HeaderMenu targetMenu = (HeaderMenu)m_Instance.m_ShareMenus[HEADER];
        targetMenu.UseHeart(num_use);
    }

    public static bool CheckHaveUsableHeart(int num = 1)
    {
        Debug.Log("-------------------------------------------------- UIManager.CheckHaveUsableHeart(num : " + num + ")");

        // The header is built before the beginner check, so a beginner's call also creates it.
        if (!m_Instance.m_ShareMenus.ContainsKey(HEADER))
            m_Instance.CreateHeaderMenu();

        if (UserDataManager.instance.Proxy.UserInfoData.is_beginner)
        {
            return true;
        }

        HeaderMenu targetMenu = (HeaderMenu)m_Instance.m_ShareMenus[HEADER];
        // With 2 regular hearts and 1 extra heart, num 3 is allowed and num 4 is refused.
        if (num <= targetMenu.GetHeart() + targetMenu.GetHeartExt())
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// 外部から、ポップアップを閉じる時に呼ぶ。
    /// UIManagerからのポップアップ閉じは後で呼ばれる
    /// </summary>
    /// <param name="PopupName"></param>
    /// <param name="order"></param>
    public static void RemovePopupReference(string PopupName, int order)
    {
        // Removes the registered popup itself; the stored index is used only when the name is no
        // longer registered.
        if (m_Instance.m_Popups.ContainsKey(PopupName))
            m_Instance.m_PopupOrderList.Remove(m_Instance.m_Popups[PopupName]);
        else if (m_Instance.m_PopupOrderList.Count > order)
            m_Instance.m_PopupOrderList.RemoveAt(order);

        // An empty or unknown name leaves the dictionary unchanged.
        m_Instance.RemoveReference(PopupName, m_Instance.m_Popups);
    }

    private void RemoveReference(string ObjectName, Dictionary<string, UIBase> ReferenceDict)
    {
        if (string.IsNullOrEmpty(ObjectName)) return;
        if (ReferenceDict.ContainsKey(ObjectName))
        {
            ReferenceDict.Remove(ObjectName);
        }
    }

    private GameObject LoadGameObject(string PrefabName, string Type = "")
    {
        // With Type "ShareMenu/" and name "HeaderMenu" the path is UI_OBJECTS_PATH followed by
        // "ShareMenu/HeaderMenu"; popups pass no Type and load directly from UI_OBJECTS_PATH.
        string path = LoadPrefabPath(PrefabName, Type);
        return ResourceManager.LoadPrefab(path);
    }


    private string LoadPrefabPath(string Name, string Type = "")
    {
        // 指定したTypeのフォルダからUIオブジェクトをロードする
        // Name: PopupMissionList
        return m_Instance.UI_OBJECTS_PATH + Type + Name;
    }

    private void AddBlackSheet(GameObject ParentObject)
    {
        // The sheet prefab comes from the same folder as the popups and is parented to the popup
        // it belongs to.
        GameObject blackSheet = LoadGameObject("BlackSheet");
        GameObject blackSheetInstance = UIUtil.AddChildNoDeltaReset(ParentObject, blackSheet, true);
        UIUtil.Backmost(blackSheetInstance);
    }


    /// <summary>
    /// 上メニューの取得、作ってなければnull
    /// </summary>
    /// <returns></returns>
    public static HeaderMenu GetHeaderMenuWithoutCreate()
    {
        if (!m_Instance.m_ShareMenus.ContainsKey(HEADER))
            return null;
        return m_Instance.m_ShareMenus[HEADER] as HeaderMenu;
    }

    private HeaderMenu GetHeaderMenu()
    {
        if (!m_ShareMenus.ContainsKey(HEADER))
        {
            GameObject go = m_Instance.LoadGameObject(HEADER, SHARE_MENU);
            if (go != null)
            {
                GameObject headerMenu = UIUtil.AddChild(m_Instance.m_ShareMenu, go, 0.0f, 430f, 0.0f);
                HeaderMenu U = headerMenu.GetComponent<HeaderMenu>();
                m_ShareMenus.Add(HEADER, U);
                return U;
            }
        }
        else
        {
            return m_ShareMenus[HEADER] as HeaderMenu;
        }
        return null;
    }

    /// <summary>
    /// 上メニュー 無ければ作る
    /// </summary>
    /// <param name="isUpdateImmediate">即アップデートするかどうか</param>
    private void CreateHeaderMenu(bool isUpdateImmediate = true)
    {
        // If the header already exists it is returned as it is, so repeated calls only run
        // UpdateHeader again.
        HeaderMenu U = GetHeaderMenu();

        if (isUpdateImmediate)
            U.UpdateHeader();

    }

    private void HideAllPopup()
    {
        // Hide only starts each close. The names are dropped at once by Clear, so the same popups
        // can be shown again while the old ones are still animating out.
        foreach (UIBase popup in m_Popups.Values)
        {
            // A destroyed Unity object compares equal to null, so popups that are already gone are
            // skipped.
            if (popup != null)
                popup.Hide();
        }
        m_Popups.Clear();
    }

    /// <summary>
    /// m_Popupsのスクリプトにアクセスすると参照エラーが発生するため、
    /// ポップアップを閉じたいときは、UIManager.instance.GetPopup()->instance.Hide()とする
    /// </summary>
    public static void ForceHidePopup()
    {
        m_Instance.HideAllPopup();
    }

    // Input Hook
    private void Update()
    {
        // Android View Cancel Key
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Get Last Popup
            int lastIndex = m_PopupOrderList.Count - 1;
            // Each press hides only the newest popup. It stays in the order list until
            // RemovePopupReference takes it out, and its own Hide ignores a second close that
            // arrives while the first is still running.
            if (lastIndex >= 0)
            {
                UIBase popup = m_PopupOrderList[lastIndex];
                if (popup != null)
                    popup.Hide();
            }
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            SceneDirector.instance.NextScene(Scenes.PARTYSELECT);
        }
    }

    public static int CountPopup()
    {
        return m_Instance.m_Popups.Count;
    }

    public static void OnSceneChange(Scenes targetScene, Action cb)
    {
        // Popups start closing before the transition begins.
        UIManager.m_Instance.HideAllPopup();

        // The share menus are hidden and cb runs from inside the callback given to TransitionIn,
        // so both wait for UITransition to call it.
        m_Instance.m_DefaultTransition.TransitionIn(() =>
        {
            DrawShareMenu(false);
            if (cb != null) cb();
        });
    }

    public static void ShowMaintenence(bool flag)
    {
        m_Instance.m_MaintenenceImage.SetActive(flag);
    }

    public static GameObject GetFadeSheet()
    {
        return m_Instance.m_DefaultTransition.gameObject;
    }

    public static void OnNewScene()
    {
        m_Instance.m_DefaultTransition.TransitionOut();
    }

    public static void OpenMenuBuyDiamond(Action<object> cb = null)
    {
        Debug.Log("-------------------------------------------------- UIManager.OpenMenuBuyDiamond()");

                                
        // Once the age confirmation has been recorded, the store popup opens directly.
        if(CryptographicProtection.IsFinishConfirmAge())
        {
            ShowPopup("PopupDiamondBuy", new Dictionary<string,object>(), cb);
        }
        else
        {
            Dictionary<string,object> confirm_data = new Dictionary<string, object>();
            confirm_data["title"] = "ダイヤ初回購入確認";
            confirm_data["message"] = "あなたのねんれいは20さいいじょうですか";
            confirm_data["type"] = 1;
            confirm_data["txtYes"] = "20歳未満";
            confirm_data["txtNo"] = "20歳以上";
            UIManager.ShowPopup("PopupCommon", confirm_data, 
                                (data) =>
                                {
                                    // The callback receives the same confirm_data dictionary; if
                                    // it holds no "confirm" key, nothing further opens.
                                    if(data != null && ((Dictionary<string, object>)data).ContainsKey("confirm"))
                                    {
                                        // True records the confirmation, so later calls skip this
                                        // prompt, and opens the store; false opens the age popup.
                                        // Both paths pass cb along.
                                        if((bool)((IDictionary)data)["confirm"])
                                        {
                                            CryptographicProtection.CreateFinishConfirmAge();
                                            ShowPopup("PopupDiamondBuy", new Dictionary<string,object>(), cb);
                                        }
                                        else
                                        {
                                            UIManager.ShowPopup("PopupDiamondBuyConfirmAge", new Dictionary<string,object>(), cb);
                                        }
                                    }
                                }
                                );
        }
    }

    public static void OpenMenuExchangeCoin()
    {
        ShowPopup("PopupCoinExchange", new Dictionary<string,object>(), null);
    }

    public static void OpenMenuExchangeHeart()
    {
        ShowPopup("PopupHeartsExchange", new Dictionary<string,object>(), null);
    }
        
    public static void OnButtonEvent()
    {
        ConnectionWait(false);

        Debug.Log("-------------------------------------------------- UIManager.OnButtonEvent()");
        Dictionary<string, object> pop = new Dictionary<string, object>();

        int eventid = 0;
        // cond 0 : no start and be start 
        // cond 1 : before start 
        // cond 2 : on event
        int cond = 0;

        // The stored API data is cast to a list of EventInfo; any other type throws
        // InvalidCastException.
        if (((List<ApiData.EventInfo>)ApiDataManager.instance.GetApiData(ApiDataEnum.EVENT_INFO)).Count > 0)
        {
            // The server time and every event date must match "yyyy-MM-dd HH:mm:ss" exactly, or
            // ParseExact throws FormatException.
            DateTime dtserver = DateTime.ParseExact(UserDataManager.instance.Proxy.DateTimeFromServer, "yyyy-MM-dd HH:mm:ss", null);
            Debug.Log("server time last received : " + dtserver);
            foreach (ApiData.EventInfo e in (List<ApiData.EventInfo>)ApiDataManager.instance.GetApiData(ApiDataEnum.EVENT_INFO))
            {
                Debug.Log("schedule : " + DateTime.ParseExact(e.info_start, "yyyy-MM-dd HH:mm:ss", null) + " -> " + DateTime.ParseExact(e.from_date, "yyyy-MM-dd HH:mm:ss", null) + " -> " + DateTime.ParseExact(e.to_date, "yyyy-MM-dd HH:mm:ss", null) + " -> " + DateTime.ParseExact(e.info_end, "yyyy-MM-dd HH:mm:ss", null));

                // if already setting
                if (cond == 2) { Debug.Log("*** already seted cond 2, break."); break; }
                // eventid is set after the break check, so after a cond 2 match it keeps that
                // event's id.
                eventid = e.id;
                // Both bounds are inclusive. An event that matches neither window leaves cond as
                // the previous event set it: a first event in its info window sets 1, and a second
                // that matches nothing keeps 1 while eventid becomes the second event's id.
                if(DateTime.ParseExact(e.from_date, "yyyy-MM-dd HH:mm:ss", null) <= dtserver && dtserver <= DateTime.ParseExact(e.info_end, "yyyy-MM-dd HH:mm:ss", null)) 
                {
                    cond = 2; 
                }
                else if (DateTime.ParseExact(e.info_start, "yyyy-MM-dd HH:mm:ss", null) <= dtserver && dtserver <= DateTime.ParseExact(e.from_date, "yyyy-MM-dd HH:mm:ss", null)) 
                {
                    cond = 1; 
                }
                Debug.Log("*** set cond : " + cond);
            }
        }
        Debug.Log("***** cond result : " + cond);

        // 0 means no event fell inside either window, so a fixed notice is shown.
        if (cond == 0)
        {
            pop["title"] = "イベント";
            pop["message"] = "近日イベント開催！\nお待ちください！";
            pop["type"] = 0;
            ShowPopup("PopupCommon", pop);
        }
        else if (cond == 1)
        {
            pop["title"] = "お知らせ";
            // The webview URL is built from the user's crypted_user_id.
            pop["url"] = GlobalSettings.EventGateway(UserDataManager.instance.Proxy.UserInfoData.crypted_user_id);
            ShowPopup("PopupWebview", pop);
        }
        else if (cond == 2)
        {
            // The id 101 opens the webview instead of the event scene.
            if (eventid == 101)
            {
                pop["title"] = "お知らせ";
                pop["url"] = GlobalSettings.EventGateway(UserDataManager.instance.Proxy.UserInfoData.crypted_user_id);
                ShowPopup("PopupWebview", pop);
            }
            else
            {
                SceneDirector.instance.NextScene(Scenes.EVENT);
            }
        }
        Debug.Log("--------------------------------------------------");
    }

    public static void OnButtonSearchFriend(Action<object> _CallBackOnDone = null)
    {
        int num_friend = UserDataManager.instance.Proxy.RankingFriend.Count;
        Dictionary<string, object> param = new Dictionary<string, object>();

        if (0 < num_friend)
        {
            // Four ranking entries give num_friend 3; zero entries give 0.
            param["num_friend"] = num_friend - 1;
        }
        else
        {
            param["num_friend"] = 0;
        }

        param["max_friend"] = UserDataManager.instance.Proxy.UserInfoData.max_friend;

        ShowPopup("PopupFriendSearch", param, _CallBackOnDone);
    }

    public static void SetTouch(bool _enabled)
    {
        // Disabling the EventSystem blocks all UI input; UIBase uses this for the length of each
        // clip.
        m_Instance.m_EventSystem.enabled = _enabled;
    }


    public static void ViewHistory(TYPE_HISTORY type)
    {
        Debug.Log("-------------------------------------------------- UIManager.ViewHistory(type : " + type + ")");
        Dictionary<string, object> pop = new Dictionary<string, object>();
        // The enum is stored as its int value in the popup's data dictionary.
        pop["type"] = (int)type;

        ShowPopup("PopupHistory", pop);
    }
}
