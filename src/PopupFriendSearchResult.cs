/*
 * Shows one page of users in a popup, either friend-search results or the player's followers,
 * depending on the mode passed to Init, and lets the player open an add-friend confirmation for a
 * listed user. Init picks the mode and page size and starts one of two request coroutines. Each
 * coroutine fetches one page with an offset of m_Page times m_LimitDraw, stores the list in m_Fsr
 * and rebuilds the rows through CreateListResultFriendSearch. OnClickNext and OnClickPrevious move
 * m_Page and start the same coroutine again. A row's click leads to OnClickList, and a completed
 * add comes back through CallBackAfterAddFriend.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using ApiData;

public class PopupFriendSearchResult : UIPopup
{
    [SerializeField]
    private GameObject m_ListContentResultSearch;
    [SerializeField]
    private Text m_TextTitle;
    [SerializeField]
    private Text m_TextBody;

    [SerializeField]
    private Button m_BtnNext;
    [SerializeField]
    private Button m_BtnPrev;

    [SerializeField]
    private GameObject m_ObjBtnNext;
    [SerializeField]
    private GameObject m_ObjBtnPrev;

    [SerializeField]
    private Button m_BtnReturn;

    [SerializeField]
    private NumberManager m_NumPageTotal;

    [SerializeField]
    private NumberManager m_NumPageNow;

    /// <summary>
    /// Holds the current page's entries; row i of the list is built from m_Fsr[i], and the click
    /// handlers use the same index.
    /// </summary>
    private List<FriendSearchResult> m_Fsr;

    private string m_Id;

    /// <summary>
    /// Decides which request runs, which title and page size are used, and whether the follower
    /// icon can appear on rows.
    /// </summary>
    private TYPE_LIST_FRIEND mode;

    private int m_Page; //現在のページ
    /// <summary>
    /// Used as the zero-based index of the last page rather than a count, so the page display adds
    /// one to it.
    /// </summary>
    private int m_PageTotal; //ページ総数
    private int m_LimitDraw; //ページ毎に描画する数
    private int m_Total; //総アイテム数

	public override void Init(Dictionary<string, object> _Data, Action<object> _CallBackOnDone)
	{
        Debug.Log("************************************************** PopupFriendSearchResult.Init()");

        m_Page = 0;

        // モード取得.
        this.mode = (TYPE_LIST_FRIEND)int.Parse( (string)_Data["type"] );

        if( this.mode == TYPE_LIST_FRIEND.SEARCH_FRIEND )
        {
            this.m_TextTitle.text = "フレンド検索結果";
            //描画数取得
            m_LimitDraw = 
                StaticMonoBehaviour<MasterDataManager>.instance.GetGlobalData().limit_draw_search_friend;
        }
        else
        {
            this.m_TextTitle.text = "フォロワーリスト";
            //描画数取得
            m_LimitDraw = 
                StaticMonoBehaviour<MasterDataManager>.instance.GetGlobalData().limit_draw_follower;
        }

        Debug.Log("***** m_LimitDraw : " + m_LimitDraw );

        // A zero limit would make the page arithmetic divide by zero and every request offset 0,
        // so a non-positive master value is replaced by 100.
        if( m_LimitDraw <= 0 )
        {
            m_LimitDraw = 100; // とりあえず100.
            Debug.Log("***** corrected m_LimitDraw : " + m_LimitDraw );
        }
        
        if( this.mode == TYPE_LIST_FRIEND.SEARCH_FRIEND )
        {
            // The "id" entry is read only in search mode; the follower request does not take it.
            m_Id = (string)_Data["id"];
            StartCoroutine( ExecSeacrchFriend() );
        }
        else
        {
            StartCoroutine( ExecSeacrchFollower() );
        }
        
        // Page controls start hidden at page 1 of 1; a coroutine shows them once a first-page
        // response reports more than one page.
        m_BtnPrev.interactable = false;

        m_ObjBtnNext.SetActive( false );
        m_ObjBtnPrev.SetActive( false );

        m_NumPageTotal.Value = 1;
        m_NumPageNow.Value = 1;

		base.Init( _Data, _CallBackOnDone );

        m_Data["confirm"] = false;
	}
	
	protected override void OnInitialized()
    {
		if( m_Data == null ) {
			Hide();
			return;
		}
	}

    #region Button

    public void OnNO()
    {
        UIManager.ConnectionWait( false );
        Hide();
    }

    #endregion

    #region API

    private IEnumerator ExecSeacrchFriend()
    {
        Debug.Log("************************************************** PopupFriendSearchResult.ExecSeacrchFriend() --- m_Page : " + m_Page + " / m_LimitDraw : " + m_LimitDraw );

        // The connection-wait overlay is cleared on each exit path: by OnClickReturn on failure,
        // in the empty branch, or at the end of CreateListResultFriendSearch.
        UIManager.ConnectionWait( true );

        // The offset skips earlier pages: with m_LimitDraw 100 and m_Page 2, the request asks for
        // 100 entries starting at 200.
        int packetNumber = StaticMonoBehaviour<UserDataManager>.instance.RequestSearchFriend(
            m_Id,
            m_LimitDraw, 
            m_Page * m_LimitDraw );

        // Polls the busy flag once per frame, then uses packetNumber to check whether this request
        // succeeded.
        while( StaticMonoBehaviour<UserDataManager>.instance.IsBusy )
        {
            yield return null;
        }

        // On a failed request the popup closes and control goes back through OnClickReturn.
        if( !HTTP.PacketSuccession( packetNumber ) )
        {
            OnClickReturn();
            yield break;
        }

        if(StaticMonoBehaviour<UserDataManager>.instance.Proxy.FriendSearchResult.Count <= 0)
        {
            UIManager.ConnectionWait( false );
            m_TextBody.text = "検索内容に該当するユーザーが\n存在しません";
        }
        else
        {
            m_Fsr = StaticMonoBehaviour<UserDataManager>.instance.Proxy.FriendSearchResult;

            m_Total = StaticMonoBehaviour<UserDataManager>.instance.Proxy.FriendSearchResultCount;
            // Gives the last zero-based page index: 250 items at 100 per page gives 250/100 = 2
            // (pages 0 to 2), while 200 items divides evenly and gives 200/100 - 1 = 1 (pages 0
            // and 1).
            m_PageTotal = ( m_Total % m_LimitDraw == 0 ) ? m_Total / m_LimitDraw - 1 : m_Total / m_LimitDraw;
            // Only the first page's response shows the buttons; Next becomes pressable, and Prev
            // keeps the non-interactable state set in Init.
            if( m_Page == 0 && m_PageTotal > 0 )
            {
                //前行ける数より多かったら次行くボタンを有効化
                m_ObjBtnPrev.SetActive( true );
                m_ObjBtnNext.SetActive( true );
                m_BtnNext.interactable = true;
            }

            m_NumPageTotal.Value = m_PageTotal + 1;

            CreateListResultFriendSearch();
        }
    }

    #endregion

    private IEnumerator ExecSeacrchFollower()
    {
        Debug.Log("************************************************** PopupFriendSearchResult.ExecSeacrchFollower() --- m_Page : " + m_Page + " / m_LimitDraw : " + m_LimitDraw );

        UIManager.ConnectionWait( true );

        int packetNumber = StaticMonoBehaviour<UserDataManager>.instance.RequestListFollower(
            m_LimitDraw, 
            m_Page * m_LimitDraw );

        while( StaticMonoBehaviour<UserDataManager>.instance.IsBusy )
        {
            yield return null;
        }

        if( !HTTP.PacketSuccession( packetNumber ) )
        {
            OnClickReturn();
            yield break;
        }

        // Same flow as the friend search, using the follower list, the follower total and the
        // follower message.
        if(StaticMonoBehaviour<UserDataManager>.instance.Proxy.ListFollower.Count <= 0)
        {
            UIManager.ConnectionWait( false );
            m_TextBody.text = "まだフォロワーがいません";
        }
        else
        {
            m_Fsr = StaticMonoBehaviour<UserDataManager>.instance.Proxy.ListFollower;

            m_Total = StaticMonoBehaviour<UserDataManager>.instance.Proxy.FollowerCount;
            m_PageTotal = ( m_Total % m_LimitDraw == 0 ) ? m_Total / m_LimitDraw - 1 : m_Total / m_LimitDraw;
            if( m_Page == 0 && m_PageTotal > 0 )
            {
                //前行ける数より多かったら次行くボタンを有効化
                m_ObjBtnPrev.SetActive( true );
                m_ObjBtnNext.SetActive( true );
                m_BtnNext.interactable = true;
            }

            m_NumPageTotal.Value = m_PageTotal + 1;

            CreateListResultFriendSearch();
        }
    }

    public void CreateListResultFriendSearch()
    {
        // Removes the previous page's rows before the new ones are added.
        foreach( Transform eachChild in m_ListContentResultSearch.transform )
        {
            Destroy( eachChild.gameObject );
        }

        for( int i = 0; i < m_Fsr.Count; i++ )
        {
            GameObject obj = ResourceManager.LoadPrefab( "Prefabs/UI/ListPart_Friend2" );
            // Naming the row by user_id lets CallBackAfterAddFriend find this row again after an
            // add.
            obj.name = m_Fsr[i].user_id.ToString();

            obj.transform.FindChild("name").GetComponent<Text>().text = m_Fsr[i].name;

            // The thumbnail is set only for a positive character id; otherwise the prefab's icon
            // is left as it is.
            if( 0 < m_Fsr[i].front_chara_id )
            {
                StaticMonoBehaviour<ResourceManager>.instance.SetupFrontThumbnailById(
                    m_Fsr[i].front_chara_id,
                    (m_Fsr[i].evolution > 0),
                    obj.transform.FindChild("icon").GetComponent<Image>() );
            }

            obj.transform.SetParent( m_ListContentResultSearch.transform );
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;

            obj.transform.FindChild("score").GetComponent<NumberManager>().Value = m_Fsr[i].high_score;
            obj.transform.FindChild("levelChara").GetComponent<LevelStarWidget>().Active( true ).Setup( m_Fsr[i].front_chara_level );
            obj.transform.FindChild("levelPlayer/LevelNum").GetComponent<NumberManager>().Value = m_Fsr[i].level;

            // All three status icons are hidden first, and the checks below turn on only the ones
            // that apply.
            obj.transform.FindChild("iconYou").gameObject.SetActive(false);
            obj.transform.FindChild("iconFollower").gameObject.SetActive(false);
            obj.transform.FindChild("iconFollowed").gameObject.SetActive(false);
            
            DateTime dt_now;
            DateTime login_date;
            TimeSpan span;

            // Both times must match the format exactly, or ParseExact throws; using the server's
            // time keeps the elapsed time independent of the device clock.
            dt_now = DateTime.ParseExact( StaticMonoBehaviour<UserDataManager>.instance.Proxy.DateTimeFromServer, "yyyy-MM-dd HH:mm:ss", null );
            login_date = DateTime.ParseExact( m_Fsr[i].login_date, "yyyy-MM-dd HH:mm:ss", null );

            span = dt_now - login_date;

            // Tiers go from largest to smallest: 40 days gives the one-month text, 10 days the
            // seven-day text, 3 days "3日前", 5 hours "5時間前", and 20 minutes "20分間前".
            if( 30 <= span.Days )
            {
                obj.transform.FindChild("login/text").GetComponent<Text>().text = "1ヶ月以上前";
            }
            else if( 7 <= span.Days )
            {
                obj.transform.FindChild("login/text").GetComponent<Text>().text = "7日以上前";
            }
            else if( 1 <= span.Days )
            {
                obj.transform.FindChild("login/text").GetComponent<Text>().text = span.Days + "日前";
            }
            else if( 1 <= span.Hours )
            {
                obj.transform.FindChild("login/text").GetComponent<Text>().text = span.Hours + "時間前";
            }
            else
            {
                obj.transform.FindChild("login/text").GetComponent<Text>().text = span.Minutes + "分間前";
            }

            // The player's own user_id is stored as a string and parsed for the comparison; the
            // own row gets its button disabled so it cannot be added.
            if( m_Fsr[i].user_id == int.Parse(StaticMonoBehaviour<UserDataManager>.instance.Proxy.UserInfoData.user_id) )
            {
                // あなたです.
                obj.transform.FindChild("iconYou").gameObject.SetActive(true);
                obj.GetComponent<Button>().enabled = false;
            }
            else
            {
                // The follower icon can appear only in search mode.
                if( this.mode == TYPE_LIST_FRIEND.SEARCH_FRIEND )
                {
                    if( m_Fsr[i].follower ) // フォロワーなら.
                    {
                        obj.transform.FindChild("iconFollower").gameObject.SetActive(true);
                    }
                }

                // Rows already being followed have their button disabled; all other rows get a
                // click handler.
                if( m_Fsr[i].following ) // フォロー中なら.
                {
                    obj.transform.FindChild("iconFollowed").gameObject.SetActive(true);
                    obj.GetComponent<Button>().enabled = false;
                }
                else
                {
                    SetButtonConfirm(obj, i);
                }
            }
        }

        UIManager.ConnectionWait( false );
    }

    /// <summary>
    /// The index is a parameter of this call, so each row's listener keeps its own value rather
    /// than the loop variable.
    /// </summary>
    private void SetButtonConfirm(GameObject obj, int index)
    {
        obj.GetComponent<Button>().onClick.AddListener(
            () =>
            {
                OnClickList( index );
            }
        );
    }

    public void OnClickList( int index )
    {
        Debug.Log("-------------------------------------------------- PopupFriendSearchResult.OnClickList(index : " + index + ")");
        Debug.Log( "***** RankingFriend count(+self) : " + StaticMonoBehaviour<UserDataManager>.instance.Proxy.RankingFriend.Count );

        Dictionary<string, object> dict = new Dictionary<string, object>();

        // The friend count is taken as the ranking count minus one: with max_friend 20 and 21
        // ranking entries, 20 <= 20 and the "full" notice is shown instead of the confirmation.
        if( StaticMonoBehaviour<UserDataManager>.instance.Proxy.UserInfoData.max_friend <= StaticMonoBehaviour<UserDataManager>.instance.Proxy.RankingFriend.Count - 1 )
        {
            dict["title"] = "フレンド登録";
            dict["message"] = "フレンドがいっぱいです";
            dict["type"] = 0;
            UIManager.ShowPopup("PopupCommon", dict, null);
        }
        else
        {
            // The chosen entry is handed to the confirmation popup, and its callback marks this
            // row as followed.
            dict["info_user_searched"] = m_Fsr[index];
            UIManager.ShowPopup("PopupFriendSearch_Confirmation", dict,
                ( object data ) =>
                {
                    CallBackAfterAddFriend( m_Fsr[index].user_id );
                });
        }
    }

    public void OnClickNext()
    {
        Debug.Log("-------------------------------------------------- PopupFriendSearchResult.OnClickNext() --- m_Page : " + m_Page + " / m_PageTotal : " + m_PageTotal );

        // Moves forward only while a later page exists: with m_PageTotal 2, a press on page 1 goes
        // to page 2 and then disables Next.
        if( m_Page + 1 <= m_PageTotal )
        {
            m_Page++;
            m_NumPageNow.Value = m_Page + 1;

            if( m_PageTotal <= m_Page )
            {
                //次のページがなければ
                m_BtnNext.interactable = false;
            }
            if( m_Page > 0 )
            {
                //一つ前のページがあればボタンを押せるように
                m_BtnPrev.interactable = true;
            }

            if( this.mode == TYPE_LIST_FRIEND.SEARCH_FRIEND )
            {
                StartCoroutine( ExecSeacrchFriend() );
            }
            else
            {
                StartCoroutine( ExecSeacrchFollower() );
            }
        }
    }

    public void OnClickPrevious()
    {
        Debug.Log("-------------------------------------------------- PopupFriendSearchResult.OnClickPrevious() --- m_Page : " + m_Page + " / m_PageTotal : " + m_PageTotal );

        // Moves back only above page 0; reaching page 0 disables Prev, and any page before the
        // last re-enables Next.
        if( m_Page - 1 >= 0 )
        {
            m_Page--;
            m_NumPageNow.Value = m_Page + 1;
            if( m_Page <= 0 )
            {
                //前のページが無ければボタン押せなく
                m_BtnPrev.interactable = false;
            }
            if( m_Page < m_PageTotal )
            {
                //次のページがあればボタン押せるように
                m_BtnNext.interactable = true;
            }

            if( this.mode == TYPE_LIST_FRIEND.SEARCH_FRIEND )
            {
                StartCoroutine( ExecSeacrchFriend() );
            }
            else
            {
                StartCoroutine( ExecSeacrchFollower() );
            }
        }
    }

    public void OnClickReturn()
    {
        UIManager.ConnectionWait( false );
        // Hands control to UIManager's friend-search handler before this popup hides.
        UIManager.OnButtonSearchFriend( null );
        Hide();
    }

    public void CallBackAfterAddFriend( int id )
    {
        // Records in the popup data that a friend was added.
        m_Data["AddNewFriend"] = 1;

        Debug.Log("-------------------------------------------------- PopupFriendSearchResult.CallBackAfterAddFriend(id : " + id + ")");

        // The row is found by the user_id name given in CreateListResultFriendSearch, so only a
        // row on the current page gets the followed icon and a disabled button.
        if( m_ListContentResultSearch.transform.FindChild(id.ToString()) != null &&  m_ListContentResultSearch.transform.FindChild( id.ToString() ).gameObject )
        {
            m_ListContentResultSearch.transform.FindChild( id.ToString() + "/iconFollowed").gameObject.SetActive( true );
            m_ListContentResultSearch.transform.FindChild( id.ToString() ).GetComponent<Button>().enabled = false;
        }
    }
}
