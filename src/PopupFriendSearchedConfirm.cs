/*
 * Confirms adding one searched user as a friend, showing the entry passed under
 * "info_user_searched". OnYES sends the add request and then refreshes the friend list. After both
 * succeed it shows a completion notice that receives this popup's callback, and then it hides.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using ApiData;

public class PopupFriendSearchedConfirm : UIPopup
{
    [SerializeField]
    private NumberManager m_ScoreFriend;
    [SerializeField]
    private Text m_NameFriend;
    [SerializeField]
    private Image m_FrontFriend;

    private string payment_id;

    private FriendSearchResult m_Fsr;

	public override void Init (Dictionary<string, object> _Data, Action<object> _CallBackOnDone)
	{
        m_Fsr = (FriendSearchResult)_Data["info_user_searched"];
        m_NameFriend.text = m_Fsr.name;
        m_ScoreFriend.Value = m_Fsr.high_score;

        //フレンドのベストスコアキャラ
        StaticMonoBehaviour<ResourceManager>.instance.SetupFrontThumbnailById(m_Fsr.front_chara_id, m_Fsr.isEvole, m_FrontFriend);
		base.Init( _Data, _CallBackOnDone );

        m_Data["confirm"] = false;
	}
	
	protected override void OnInitialized() {
		if( m_Data == null ) {
			Hide();
			return;
		}
	}

    #region Button

    public void OnOK()
    {
        Hide();
    }

    //真ん中のオブジェクト
    public void OnYES()
    {
        StartCoroutine( ExecAddFriend() );
    }

    //戻る矢印
    public void OnNO()
    {
        // Clears the callback before hiding, unlike OnOK, which hides with it still set.
        m_CallBackOnDone = null;
        Hide();
    }

    #endregion

    #region API

    private IEnumerator ExecAddFriend()
    {
        Debug.Log("-------------------------------------------------- PopupFriendSearchedConfirm.ExecAddFriend()");

        // A failed add or friend-list refresh ends the coroutine with the popup left open.
        int packetNumber = StaticMonoBehaviour<UserDataManager>.instance.RequestAddFriend( m_Fsr.user_id );

        while( StaticMonoBehaviour<UserDataManager>.instance.IsBusy )
        {
            yield return null;
        }

        if( !HTTP.PacketSuccession( packetNumber ) )
        {
            yield break;
        }

        packetNumber = StaticMonoBehaviour<UserDataManager>.instance.RequestListFriend();

        while( StaticMonoBehaviour<UserDataManager>.instance.IsBusy )
        {
            yield return 0;
        }

        if( !HTTP.PacketSuccession( packetNumber ) )
        {
            yield break;
        }

        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict["title"] = "フレンド登録";
        dict["message"] = "フレンド登録が完了しました";
        dict["type"] = 0;
        // The caller's callback goes to the completion notice and is then cleared here.
        UIManager.ShowPopup("PopupCommon", dict, m_CallBackOnDone);

        m_CallBackOnDone = null;
        m_Data["confirm"] = true;
        Hide();

        yield return null;
    }
    #endregion
}
