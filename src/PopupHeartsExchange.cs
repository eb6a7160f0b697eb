/*
 * Lists the heart exchange offers and sends a tap on one either to the confirmation popup or to a
 * prompt that the player lacks diamonds. Init starts RequestListCoin, which fetches the list
 * through UserDataManager and builds one row per offer. Each row's buy button calls CheckDiamond
 * with that row's list index, and CheckDiamond compares the price with the player's paid plus free
 * diamonds. OnInitialized sets two StatusHandler statuses, and Hide removes them again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// ポップアップ：ハート交換
/// </summary>
public class PopupHeartsExchange : UIPopup
{
  [SerializeField] Text m_lblTitle;
  [SerializeField] GameObject m_ScrollViewContent;
  List<ApiData.PaymentListHeart> m_ListPaymentHeart;

  public override void Init( Dictionary<string, object> _Data, Action<object> _CallBackOnDone )
  {
	base.Init( _Data, _CallBackOnDone );

	m_lblTitle.text = "ハート交換";

	StartCoroutine( RequestListCoin() );
  }

  private IEnumerator RequestListCoin()
  {
	UIManager.ConnectionWait( true );

	// 交換リスト取得
	int packetNumber = StaticMonoBehaviour<UserDataManager>.instance.RequestListExchangeHeart();
	while( StaticMonoBehaviour<UserDataManager>.instance.IsBusy ) 
	  yield return new WaitForSeconds( 1f );

	yield return new WaitForEndOfFrame();

	if ( !HTTP.PacketSuccession(packetNumber) ) {
	  this.Hide();
	  yield break;
	}

	createListPayment();
  }


  private void createListPayment()
  {
	UIManager.ConnectionWait( false );

	m_ListPaymentHeart = StaticMonoBehaviour<UserDataManager>.instance.Proxy.ListPaymentHeart;
	for( int i = 0; i < m_ListPaymentHeart.Count; i++ ) {
	  // Each offer gets a new prefab instance. The price, heart count and info text are found by
	  // child path, so renaming those children in the prefab breaks these lookups.
	  GameObject itemPay = ResourceManager.LoadPrefab( "Prefabs/UI/ListPart_Hearts" );
	  itemPay.transform.FindChild( "price/value").GetComponent<NumberManager>().Value = m_ListPaymentHeart[i].coin;
	  itemPay.transform.FindChild( "Hearts/value" ).GetComponent<NumberManager>().Value = m_ListPaymentHeart[i].obj_value;


	itemPay.transform.FindChild( "Hearts/info" ).GetComponent<Text>().text = m_ListPaymentHeart[i].info;
	itemPay.transform.parent = m_ScrollViewContent.transform;
	itemPay.transform.localScale = Vector3.one;
	// The row is named after the offer id, but the button below is given the list index.
	itemPay.name = m_ListPaymentHeart[i].id.ToString();
	// Copying the index into a string inside the loop body gives each lambda its own value.
	// Capturing i directly would give every button the final value of i, which is past the end of
	// the list.
	string id = i.ToString();
	itemPay.transform.FindChild( "btnBuy" ).GetComponent<EffectButton>().onClickWhenEffectOver.AddListener(() =>
	  {
		CheckDiamond(id);
	  }
	);

	// The sale icon is shown only for sale_type 1, and only when the prefab has that child.
	if (m_ListPaymentHeart[i].sale_type > 0)
	  if (m_ListPaymentHeart[i].sale_type == 1 && itemPay.transform.FindChild("Hearts/iconSale") != null && itemPay.transform.FindChild("Hearts/iconSale"))
		itemPay.transform.FindChild("Hearts/iconSale").gameObject.SetActive(true);
	}
  }

  protected override void OnInitialized()
  {
	if( m_Data == null ) {
	  this.Hide();
	  return;
	}
	// 連打の抑止
	StaticMonoBehaviour<StatusHandler>.instance.CloneStatus( StatusHandler.STATUS.Heart, -1 );
	StaticMonoBehaviour<StatusHandler>.instance.CloneStatus( StatusHandler.STATUS.Diamond, -1 );
  }

	public override void Hide()
	{
		UIManager.ConnectionWait(false);
		// 連打の抑止解除
		StaticMonoBehaviour<StatusHandler>.instance.RemoveStatus( StatusHandler.STATUS.ALL );
		base.Hide();
	}

  /// <summary>
  /// OKボタンを押した時のCallback
  /// </summary>
  public void OnOK()
  {
    Hide();
  }

  public void CheckDiamond(string id)
  {
    Debug.Log("-------------------------------------------------- PopupHeartsExchange.CheckDiamond(id : " + id+ ")");
    ApiData.UserInfo temp = StaticMonoBehaviour<UserDataManager>.instance.Proxy.UserInfoData;
    Debug.Log("---------- now have diamond : " + (temp.diamond + temp.free_diamond) + " / need : " + m_ListPaymentHeart[int.Parse(id)].coin);

    // An equal amount is enough: a price of 50 with 30 paid and 20 free diamonds goes to OnBuy.
    // OnBuy receives the offer id, not the list index.
    if (m_ListPaymentHeart[int.Parse(id)].coin <= temp.diamond + temp.free_diamond)
      OnBuy(m_ListPaymentHeart[int.Parse(id)].id.ToString());
    else
      NotEnoughDiamond();
  }

  public void OnBuy(string id)
  {
    Debug.Log("-------------------------------------------------- PopupHeartExchange.OnBuy(id : " + id + ")");
    var dic = new Dictionary<string, object>();
    dic["id"] = id.ToString();
    // If several offers share the id, the last match supplies price and num_get. If none matches,
    // those keys stay unset.
    for (int i = 0; i < m_ListPaymentHeart.Count; i++)
    {
      if (m_ListPaymentHeart[i].id == int.Parse(id))
      {
        dic["price"] = m_ListPaymentHeart[i].coin;
        dic["num_get"] = m_ListPaymentHeart[i].obj_value;
      }
    }
    // The dictionary keys match what PopupHeartExchangeConfirm.Init reads.
    UIManager.ShowPopup( "PopupHeartsExchange_Confirmation", dic );
  }

  /// <summary>
  /// ダイヤが足りないとき
  /// </summary>
  public void NotEnoughDiamond()
  {
    Debug.Log("-------------------------------------------------- PopupCoinExchange.NotEnoughDiamond()");
    var dic2 = new Dictionary<string, object>();
    dic2["title"] = "ダイヤ不足";
    dic2["message"] = "ダイヤが足りません\n購入しますか？";
    dic2["type"] = 1;
    UIManager.ShowPopup("PopupCommon", dic2, (data) =>
    {
      if (data != null && ((Dictionary<string, object>)data).ContainsKey("confirm") && (bool)(((IDictionary)data)["confirm"]))
      {
        // Invoke looks the method up by its name, so renaming OpenMenuBuyDiamond breaks this call
        // without a compile error. The call runs 0.5 s later, and only when the popup returns
        // confirm set to true.
        this.Invoke("OpenMenuBuyDiamond", 0.5f);
      }
    });
  }

  public void OpenMenuBuyDiamond()
  {
    UIManager.OpenMenuBuyDiamond();
  }
}
