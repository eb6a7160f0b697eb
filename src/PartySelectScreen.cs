/*
 * Runs the party-editing screen. On start it takes a cloned snapshot of the user's party and
 * spawns three widgets: a member scroll list, a hidden support list and a party box. It then fills
 * the member list with FRONT-type characters. Tapping a party slot stores its index and switches
 * between the member list and the support list (slot 1), re-sorting through SortModule, which
 * hands its result to AddMemberData or CreateSupportList. Tapping a character in either list
 * passes the stored slot and that character to PartyEditModule, with a callback that refreshes the
 * party box and sets the selection to -1. OnDestroy writes the cached party snapshot back to
 * UserDataManager, and UpdateCache can replace that snapshot first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary
/// パーティー編成用クラス
/// 編成するキャラの情報を追加するクラスになります
/// </summary
public class PartySelectScreen : SceneBase
{
    /// <summary>
    /// Prefab paths loaded through ResourceManager.LoadPrefab; the party box goes under
    /// m_PartyBoxSpawnPoint, while both the member list and the support list go under
    /// m_MemberBoxSpawnPoint.
    /// </summary>
    private const string PARTYBOX_PREFAB = "Prefabs/UI/Widget/PartyBox";
    private const string MEMBER_PREFAB = "Prefabs/UI/Widget/MemberList";
    private const string SUPPORT_PREFAB = "Prefabs/UI/Widget/SupportList";

    [SerializeField]
    private GameObject m_PartyBoxSpawnPoint;
    [SerializeField]
    private GameObject m_MemberBoxSpawnPoint;

    /// <summary>
    /// FRONT means the member list is the visible list and SUB means the support list is;
    /// OnTapPartyMember compares against it to skip repeated switches, and AddMemberData uses it to
    /// pick which list to fill.
    /// </summary>
    private CharacterType m_EditingType;

    /// <summary
    /// 編成用のGameObject
    /// </summary
    private PartyBox m_PartyBox;
    /// <summary
    /// 所持キャラ一覧用のスクロールリストGameObject
    /// </summary
    private HorEndlessList m_MemberList;
    /// <summary
    /// サポートキャラ一覧
    /// </summary
    private SupportList m_SupportList;
    /// <summary
    /// 変更前のパーティ情報
    /// </summary
    /// <remarks
    /// 編成の変更を行った場合編成画面から遷移した際にパーティの情報を取得目的で更新するため
    /// サーバーに送信だけした場合だとローカルと更新する必要はありませんが
    /// ローカルのデータを変更してしまうと字数率快適になるため差し替えを行わいパーティ情報を古くすることで対応している状態となります
    /// </remarks
    private ApiData.UserCharacterSet m_CachedUserParty;

    private SortModule m_SortModule;
    private PartyEditModule m_EditModule;

    /// <summary
    /// 選択中のエディットパーティ部分のIndex
    /// </summary
    private int m_SelectionIndex;


    /// <summary>
    /// The header and share menu are refreshed, and both modules are created before OnStart is
    /// stored in m_SceneStart, so they exist before any tap callback can use them.
    /// </summary>
    private void Awake()
    {
        UIManager.UpdateHeaderMenu();
        UIManager.DrawShareMenu(true, true, true);
        m_SortModule = new SortModule();
        m_EditModule = new PartyEditModule();
        m_SceneStart = OnStart();
    }
    private IEnumerator OnStart()
    {
        // The screen always opens on the FRONT list, matching the member list that is filled a few
        // lines below.
        m_EditingType = CharacterType.FRONT;
        // Snapshot of the party at entry; OnDestroy writes m_CachedUserParty back to
        // UserDataManager unless UpdateCache has replaced it.
        m_CachedUserParty = StaticMonoBehaviour<UserDataManager>.instance.Proxy.UserPartyChara.Clone<ApiData.UserCharacterSet>();

        GameObject memberBoxObj = ResourceManager.LoadPrefab(MEMBER_PREFAB);
        m_MemberList = memberBoxObj.GetComponent<HorEndlessList>();
        UIUtil.AddChildNoDeltaReset(m_MemberBoxSpawnPoint, memberBoxObj);
        // A short tap goes to OnMemberCharaTap, and a long tap goes to OnLongPress with a
        // character ID.
        m_MemberList.Init(OnMemberCharaTap);
        m_MemberList.AddLongTapEvent(OnLongPress);
        AddMemberData(StaticMonoBehaviour<UserDataManager>.instance.GetUserCharacterListByType((int)m_EditingType));

        GameObject supportListObj = ResourceManager.LoadPrefab(SUPPORT_PREFAB);
        // The support list starts inactive and is not initialized; CreateSupportList initializes
        // it on the first switch to slot 1.
        supportListObj.SetActive(false);
        m_SupportList = supportListObj.GetComponent<SupportList>();
        UIUtil.AddChildNoDeltaReset(m_MemberBoxSpawnPoint, supportListObj);

        // 編成ユニット生成
        GameObject partyBoxObj = ResourceManager.LoadPrefab(PARTYBOX_PREFAB);
        m_PartyBox = partyBoxObj.GetComponent<PartyBox>();
        // The party box gets a back-reference to this screen before Init(null) is called.
        m_PartyBox.parentClass = this;
        m_PartyBox.Init(null);

        UIUtil.AddChildNoDeltaReset(m_PartyBoxSpawnPoint, partyBoxObj);

        // READY is set only after all three widgets are created and attached.
        m_State = SCENE_STATE.READY;
        yield return 0;
    }

    public void OnClickSortBtn()
    {
        Action<List<ApiData.UserCharacter>> callback = AddMemberData;

        // The sort result goes to AddMemberData, so it replaces whatever the visible list
        // currently shows.
        m_SortModule.SetupSort(callback, m_EditingType);
    }

    /// <summary
    /// パーティータップ時のコールバック関数
    /// </summary
    /// <param name="index">
    /// タップしたパーティーのIndex
    /// 
    /// Index1がサポートメンバー
    /// Index0,2がメインパーティー
    /// </param
    public void OnTapPartyMember(int index)
    {
        // The index is stored before the mode checks, so a character tap after an early return
        // still edits this slot.
        m_SelectionIndex = index;
        m_PartyBox.SelectPartyMember(index);
        // True only for index 1, the support slot; for example, index 0 or 2 gives 1 or 3 and
        // takes the FRONT branch.
        if (index + 1 == 2)
        {
            if (m_EditingType == CharacterType.SUB)
            {
                return;
            }
            m_EditingType = CharacterType.SUB;
            m_MemberList.gameObject.SetActive(false);
            // If the support list was set up earlier, it is shown again and refilled through
            // AddMemberData, which calls ReloadListItem because the type is now SUB. Otherwise,
            // the first sort result goes to CreateSupportList to run its Init.
            if (m_SupportList.IsSetup)
            {
                m_SupportList.gameObject.SetActive(true);
                m_SortModule.Sort(m_EditingType, AddMemberData);
            }
            else
            {
                m_SortModule.Sort(m_EditingType, CreateSupportList);
            }
        }
        else
        {
            if (m_EditingType == CharacterType.FRONT)
            {
                return;
            }
            m_EditingType = CharacterType.FRONT;
            m_MemberList.gameObject.SetActive(true);
            m_SupportList.gameObject.SetActive(false);
            m_SortModule.Sort(m_EditingType, AddMemberData);
        }
    }
    /// <summary>
    /// Packs the characters and both callbacks into the argument dictionary under "supportCharas",
    /// "onTap" and "onLongPress". The methods are first assigned to typed Action variables, so the
    /// dictionary stores delegates of those exact types.
    /// </summary>
    private void CreateSupportList(List<ApiData.UserCharacter> UserCharas)
    {
        Dictionary<string, object> args = new Dictionary<string, object>();
        args["supportCharas"] = UserCharas;
        Action<ApiData.UserCharacter> callback = OnTapSupportMember;
        args["onTap"] = callback;
        Action<int> del = OnLongPress;
        args["onLongPress"] = del;
        m_SupportList.Init(args);
    }
    /// <summary
    /// パーティに所属していないキャラ一覧をListにオブジェクトを作成して挿入
    /// </summary
    /// <param name="UserCharas">
    /// 取得したキャラの情報
    /// </param
    private void AddMemberData(List<ApiData.UserCharacter> UserCharas)
    {
        // In SUB mode the support list reloads its items. Otherwise the member list is cleared and
        // rebuilt with one item per character, so an empty list leaves it empty.
        if (m_EditingType == CharacterType.SUB)
        {
            m_SupportList.ReloadListItem(UserCharas);
        }
        else
        {
            m_MemberList.ClearAllItem();
            foreach (var CharaData in UserCharas)
            {
                m_MemberList.AddData(new CharaListItemData() { CharaData = CharaData });
            }
        }
    }

    /// <summary
    /// メンバーキャラをタップした際に呼び出されるコールバック
    /// </summary
    /// <param name="memberData"></param
    private void OnMemberCharaTap(EndlessListItem memberData)
    {
        // A negative index means no slot is selected. It becomes -1 after each completed edit, so
        // character taps are ignored until a party slot is tapped again.
        if (m_SelectionIndex < 0)
        {
            return;
        }
        // Both casts assume the tapped item is a CharaListItem holding CharaListItemData; any
        // other type throws InvalidCastException.
        CharaListItem charadata = (CharaListItem)memberData;
        CharaListItemData data = (CharaListItemData)charadata.Data;
        m_EditModule.EditParty(m_SelectionIndex, data.CharaData, () =>
        {
            m_PartyBox.UpdateParty();
            m_SelectionIndex = -1;
        });

    }

    /// <summary
    /// サポートのメンバーキャラをタップした際に呼び出されるコールバック
    /// </summary
    /// <param name="data"></param
    private void OnTapSupportMember(ApiData.UserCharacter data)
    {
        if (m_SelectionIndex < 0)
        {
            return;
        }

        // Same flow as a member tap: the callback refreshes the party box and clears the selection
        // to -1.
        m_EditModule.EditParty(m_SelectionIndex, data, () =>
        {
            m_PartyBox.UpdateParty();
            m_SelectionIndex = -1;
        });
    }

    /// <summary
    /// キャラのロングタップ時に呼ばれるコールバック
    /// </summary
    /// <param name="characterID">
    /// タップしたキャラのID
    /// </param
    public void OnLongPress(int characterID)
    {
        // characterIDを使用してキャラクター画面を表示する
        Dictionary<string, object> data = new Dictionary<string, object>();
        // The character ID is passed to the "CharaWindow" popup under the key "id".
        data["id"] = characterID;
        UIManager.ShowPopup("CharaWindow", data, null);
    }

    /// <summary>
    /// Replaces the snapshot that OnDestroy writes back to UserDataManager.
    /// </summary>
    public void UpdateCache(ApiData.UserCharacterSet data)
    {
        m_CachedUserParty = data;
    }
    public void ResetSelectionIndex()
    {
        // Resets the selection to slot 0 rather than -1, so the next character tap is accepted and
        // edits the first slot.
        m_SelectionIndex = 0;
    }
    public void ReloadMembers()
    {
        // Re-sorts the characters of the current type; AddMemberData then refills whichever list
        // matches m_EditingType.
        m_SortModule.Sort(m_EditingType, AddMemberData);
    }
    void OnDestroy()
    {

        // The write-back is skipped when no UserDataManager instance exists.
        if (StaticMonoBehaviour<UserDataManager>.instance != null)
        {
            StaticMonoBehaviour<UserDataManager>.instance.UpdateUserData(UserDataType.CHARACTER_SET, m_CachedUserParty);
        }

        m_CachedUserParty = null;
        m_SortModule = null;
        m_EditModule = null;

    }
}
