/*
 * Confirms a single heart-for-diamond exchange and, once the purchase is made, shows the totals
 * from before and after it. Init receives the id, price and num_get values that
 * PopupHeartsExchange.OnBuy puts in its dictionary. OnYES then runs ExecBuy, which records the
 * player's totals, sends the exchange request and refetches user info until that succeeds. It then
 * hands both sets of totals to m_Result.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ポップアップ：ハート交換確認画面
/// </summary>
public class PopupHeartExchangeConfirm : UIPopup {
  [SerializeField] NumberManager m_Price;      // 購入に必要な金額
  [SerializeField] NumberManager m_Heart;      // ハートの増加量
  [SerializeField] EffectButton m_BtnYes;
  [SerializeField] EffectButton m_BtnNo;

  public GameObject[] m_HideObjectsOnSuccess;
  public HeartResult m_Result;

  string payment_id;

  public override void Init( Dictionary<string, object> _Data, System.Action<object> _CallBackOnDone )
	{
	  base.Init( _Data,_CallBackOnDone );
	  // All three keys must be present. Price and num_get go through ToString and int.Parse, so
	  // they may arrive as an int or a string: 120 and "120" both give 120.
	  payment_id = _Data["id"].ToString();
	  m_Price.Value = int.Parse(_Data["price"].ToString());
	  m_Heart.Value = int.Parse(_Data["num_get"].ToString());
  }

	protected override void OnInitialized()
	{
    if( m_Data == null ) {
      this.Hide();
      return;
    }
	}

  /// <summary>
  /// OKボタンを押した時のCallback
  /// </summary>
  public void OnOK()
  {
    Hide();
  }

	public void OnYES()
	{
		StartCoroutine( ExecBuy() );
	}

	public void OnNO()
  {
    Hide();
  }
  private IEnumerator ExecBuy()
  {
	// Both buttons are disabled first, so a second tap cannot start another exchange while this
	// coroutine runs.
	m_BtnYes.enabled = false;
	m_BtnNo.enabled = false;

	ApiData.UserInfo temp = StaticMonoBehaviour<UserDataManager>.instance.Proxy.UserInfoData;
	// Paid and free diamonds are counted together, and so are regular and extra hearts; heart 3
	// and ext_heart 5 give a heartBefore of 8.
	int diamondBefore = temp.diamond + temp.free_diamond;
	int heartBefore = temp.heart + temp.ext_heart;
	Debug.Log("********** diamondBefore : " + diamondBefore + " / heartBefore : " + heartBefore);

	Debug.Log("-------------------------------------------------- PopupHeartExchangeConfirm.ExecBuy() --- payment_id : " + payment_id);

	int packetOner = StaticMonoBehaviour<UserDataManager>.instance.RequestExecExchangeByDiamond(payment_id);
	while(StaticMonoBehaviour<UserDataManager>.instance.IsBusy) 
	{
	  yield return null;
	}

	if (!HTTP.PacketSuccession(packetOner))
	{
	  yield return null;
	}

	// ユーザ情報の再取得
	var packet = StaticMonoBehaviour<UserDataManager>.instance.FetchUserInfo();
   	// Retries the user-info fetch until it succeeds, polling once a second while it is busy. A
   	// forced packet ends the coroutine without updating the header or showing the result.
   	while( !packet.isSucceeded )
	{
	  while( packet.isBusy )
	  {
		// 通信待機中
		yield return new WaitForSeconds( 1f );
	  }
	  yield return new WaitForEndOfFrame();

	  if( packet.isForced )
	  {
		yield break;
	  }

	  if( !packet.isSucceeded )
	  {
		packet = StaticMonoBehaviour<UserDataManager>.instance.FetchUserInfo();
	  }
	}

	// メニューボタンなどが更新されているかもしれないので、共通ヘッダーを更新
	UIManager.UpdateHeaderMenu();

	if (m_HideObjectsOnSuccess != null)
	    foreach (var go in m_HideObjectsOnSuccess)
		go.SetActive(false);

	ApiData.UserInfo temp2 = StaticMonoBehaviour<UserDataManager>.instance.Proxy.UserInfoData;
	int diamondAfter = temp2.diamond + temp2.free_diamond;
	int heartAfter = temp2.heart + temp2.ext_heart;
	Debug.Log("********** diamondAfter : " + diamondAfter + " / heartAfter : " + heartAfter);

	var dic = new Dictionary<string, object>();
	dic["Before"] = heartBefore;
	dic["After"] = heartAfter;
	dic["BeforeDia"] = diamondBefore;
	dic["AfterDia"] = diamondAfter;
	m_Result.Init(dic, null);
	m_Result.gameObject.SetActive(true);

	// The recovery sound plays only while ext_heart is below 99.
	if (StaticMonoBehaviour<UserDataManager>.instance.Proxy.UserInfoData.ext_heart < 99)
	  AudioManager.PlayEffect(AudioConstants.SE(SE.HEART_RECOVER));
  }
}
