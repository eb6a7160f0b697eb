/*
 * Shows one of two purchase histories, chosen by the type value in the data: 0 builds the gacha
 * history and any other value builds the diamond purchase history. Init sets the title and shows
 * the button that leads to the other history. It then reads the row limit and starts the matching
 * request coroutine. Each coroutine waits for UserDataManager and hides the popup on failure;
 * otherwise it fills m_ScrollViewContent with HistoryItem prefabs. OpenHistory switches views by
 * scheduling the other history and hiding this one.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// ポップアップ：購入履歴
/// </summary>
public class PopupHistory : UIPopup
{
  [SerializeField] Text m_TxtTitle;
  [SerializeField] GameObject m_BtnHistoryGacha;
  [SerializeField] GameObject m_BtnHistoryPayment;
  [SerializeField] GameObject m_ScrollViewContent;

  TYPE_HISTORY m_TypeHistory;
  int m_NumDrawLimit;

  // ガチャ
  List<ApiData.GachaHistory> m_GachaHistory;
  MasterData.CharacterMaster m_Cm;

  // ダイヤ
  List<ApiData.PaymentHistory> m_PaymentHistory;
  
  public override void Init( Dictionary<string, object> _Data, Action<object> _CallBackOnDone )
  {
    m_TypeHistory = (TYPE_HISTORY)_Data["type"];
    if ((int)m_TypeHistory == 0) {
	  m_TxtTitle.text = "ガチャ購入履歴";
	  m_BtnHistoryPayment.SetActive(true);
    } else {
      m_TxtTitle.text = "ダイヤ購入履歴";
	  m_BtnHistoryGacha.SetActive(true);
	}

    base.Init( _Data,_CallBackOnDone );

	// The row limit comes from global master data. A value of zero or below falls back to 30 rows.
	m_NumDrawLimit = StaticMonoBehaviour<MasterDataManager>.instance.GetGlobalData().num_view_history;
	if (m_NumDrawLimit <= 0)
	  m_NumDrawLimit = 30;

	Debug.Log("***** m_NumDrawLimit : " + m_NumDrawLimit);
	
	Debug.Log("***** m_TypeHistory : " + m_TypeHistory);
    if ((int)m_TypeHistory == 0)
	  StartCoroutine(RequestListHistoryGacha());
    else
	  StartCoroutine(RequestListHistoryPayment());

  }

  private IEnumerator RequestListHistoryGacha()
  {
	UIManager.ConnectionWait( true );

	// ガチャ履歴の取得
	int packetNumber = StaticMonoBehaviour<UserDataManager>.instance.RequestListHistoryGacha();
	while( StaticMonoBehaviour<UserDataManager>.instance.IsBusy ) 
	  // 通信待機中
	  yield return new WaitForSeconds( 1f );

	yield return new WaitForEndOfFrame();

	if ( !HTTP.PacketSuccession(packetNumber) ) {
	  this.Hide();
	  yield break;
	}

	createListHistoryGacha();
  }

  private void createListHistoryGacha()
  {
	m_GachaHistory = StaticMonoBehaviour<UserDataManager>.instance.Proxy.ListGachaHistory;
	GameObject itemHis;
	string gachaName = string.Empty;
	string comment = string.Empty;
	string time;
	DateTime dt;

	int icount = 0;

	for (int i = 0; i < m_GachaHistory.Count; i++) 
	{
	  // insert_date must match the format exactly, or ParseExact throws. The cell shows the date
	  // and the time on two lines.
	  dt = DateTime.ParseExact(m_GachaHistory[i].insert_date, "yyyy-MM-dd HH:mm:ss", null);
	  time = dt.ToString("yyyy/MM/dd") + "\n"+ dt.ToString("HH:mm:ss");
	  // Every item row from one draw repeats the draw's name and count as a first line above the
	  // item text.
	  gachaName = m_GachaHistory[i].name + "(" + m_GachaHistory[i].num + "連)\n";
	  for (int j = 0; j < m_GachaHistory[i].item.Count; j++)
	  {
		itemHis = ResourceManager.LoadPrefab("Prefabs/UI/HistoryItem");
		
		// The item kind picks the text. Kind 130 looks up the character name in master data, and
		// kind 150 goes through PresentBoxList.ItemIconToName. For any other kind, comment is not
		// reassigned, so the row reuses the previous item's text, or empty text for the first row.
		if (m_GachaHistory[i].item[j].obj_kind == 130) {
		  m_Cm = StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById(m_GachaHistory[i].item[j].obj_id);
		  comment = m_Cm.name + "獲得！";
		} else if (m_GachaHistory[i].item[j].obj_kind == 100) {
		  comment = "コインx" + m_GachaHistory[i].item[j].obj_value + " 獲得！";
		} else if (m_GachaHistory[i].item[j].obj_kind == 110) {
		  comment = "ハートx" + m_GachaHistory[i].item[j].obj_value + " 獲得！";
		} else if (m_GachaHistory[i].item[j].obj_kind == 120) {
		  comment = "ダイヤx" + m_GachaHistory[i].item[j].obj_value + " 獲得！";
		} else if (m_GachaHistory[i].item[j].obj_kind == 140) {
		  comment = "イベントポイントx" + m_GachaHistory[i].item[j].obj_value + " 獲得！";
		} else if (m_GachaHistory[i].item[j].obj_kind == 150) {
		  comment = PresentBoxList.ItemIconToName((ItemIcon)m_GachaHistory[i].item[j].obj_kind, m_GachaHistory[i].item[j].obj_id) + "x" + m_GachaHistory[i].item[j].obj_value + " 獲得！";
		}

		itemHis.transform.FindChild("txtTime").GetComponent<Text>().text = time;
	    itemHis.transform.FindChild("txtComment").GetComponent<Text>().text = gachaName + comment;
		// Rows are named with the draw id plus the item index, for example 12_0 and 12_1.
		itemHis.name = m_GachaHistory[i].gasha_id.ToString() + "_" + j.ToString();
		itemHis.transform.SetParent(m_ScrollViewContent.transform);
		itemHis.transform.localScale = Vector3.one;
		icount++;
		// The limit counts item rows, not draws. With a limit of 30 and ten items per draw, three
		// draws fill the list, and the outer check below then stops the loop.
		if (icount >= m_NumDrawLimit)
		  break;
	  }

	  if (icount >= m_NumDrawLimit)
		break;
	}

	// The connection-wait indicator is cleared only after the list is built; on failure it is
	// cleared through Hide.
	UIManager.ConnectionWait( false );
  }

  private IEnumerator RequestListHistoryPayment()
  {
	UIManager.ConnectionWait( true );

	// ダイヤ購入履歴の取得
	int packetNumber = StaticMonoBehaviour<UserDataManager>.instance.RequestListBuyDiamondHistory();
	while( StaticMonoBehaviour<UserDataManager>.instance.IsBusy ) 
	  // 通信待機中
	  yield return new WaitForSeconds( 1f );

	yield return new WaitForEndOfFrame();

	if ( !HTTP.PacketSuccession(packetNumber) ) {
	  this.Hide();
	  yield break;
	}

	createListHistoryPayment();
  }

  private void createListHistoryPayment()
  {
	// 課金リストの設定
	m_PaymentHistory = StaticMonoBehaviour<UserDataManager>.instance.Proxy.ListPaymentHistory;
	GameObject itemHis;
	DateTime dt;
	for (int i = 0; i < m_PaymentHistory.Count; i++) 
	{
	  dt = DateTime.ParseExact(m_PaymentHistory[i].insert_date, "yyyy-MM-dd HH:mm:ss", null);
	  itemHis = ResourceManager.LoadPrefab("Prefabs/UI/HistoryItem");
	  itemHis.transform.FindChild("txtTime").GetComponent<Text>().text = dt.ToString("yyyy/MM/dd") + "\n" + dt.ToString("HH:mm:ss");
	  itemHis.transform.FindChild("txtComment").GetComponent<Text>().text = "ダイヤ" + m_PaymentHistory[i].num + "個を購入";
	  itemHis.name = i.ToString();
	  itemHis.transform.SetParent(m_ScrollViewContent.transform);
	  itemHis.transform.localScale = Vector3.one;

	  // The check comes after the row is added, so at most m_NumDrawLimit rows appear. With a
	  // limit of 30, rows 0 to 29 are added and the loop breaks at i 29.
	  if (i + 1 >= m_NumDrawLimit)
		break;
	}

	UIManager.ConnectionWait( false );
  }

  protected override void OnInitialized()
  {
    if( m_Data == null ) {
      this.Hide();
      return;
    }
  }

  public override void Hide()
  {
	UIManager.ConnectionWait( false );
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

  public void OpenHistory()
  {
	if ((int)m_TypeHistory == 0)
	  StaticMonoBehaviour<AutoTimer>.instance.AddDelay( 0.5f, () => {
		  UIManager.ViewHistory(TYPE_HISTORY.PAYMENT);
		});
    else
	  StaticMonoBehaviour<AutoTimer>.instance.AddDelay( 0.5f, () => {
		  UIManager.ViewHistory(TYPE_HISTORY.GACHA);
		});

    Hide();
  }
}
