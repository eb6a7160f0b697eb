/*
 * Lists the diamond-to-coin exchange offers and starts a purchase from them. Init starts a
 * coroutine that requests the list under a connection-wait overlay and then builds one row per
 * offer. A buy button checks the total diamonds against the price. If there are enough, it opens
 * the confirmation popup with the offer's id, price and amount. If not, it offers to open the
 * diamond shop. Coin and diamond status displays are cloned when the popup opens and removed in
 * Hide.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PopupCoinExchange : UIPopup
{
    [SerializeField] private Text m_lblTitle = null;
    [SerializeField] GameObject m_ScrollViewContent = null;

    List<ApiData.PaymentListCoin> m_ListPaymentCoin = null;

    //================================================================================
    //  初期化
    //================================================================================
    public override void Init(Dictionary<string, object> _Data, Action<object> _CallBackOnDone)
    {
        base.Init(_Data, _CallBackOnDone);

        this.m_lblTitle.text = "コイン交換";

        StartCoroutine(RequestListCoin());
    }

    private IEnumerator RequestListCoin()
    {
        // The overlay is turned off in createListPayment on success, or by Hide on failure.
        UIManager.ConnectionWait(true);

        int packetNumber = UserDataManager.instance.RequestListExchangeCoin();

        while (UserDataManager.instance.IsBusy){ yield return new WaitForSeconds(1); }

        yield return new WaitForEndOfFrame();

        // A failed request closes the popup, and Hide also clears the connection wait.
        if (!HTTP.PacketSuccession(packetNumber)){
            this.Hide();
            yield break;
        }
        this.createListPayment();
    }

	private void createListPayment()
	{
        UIManager.ConnectionWait(false);

		this.m_ListPaymentCoin = UserDataManager.instance.Proxy.ListPaymentCoin;

		// Each offer fills one prefab row with the price in diamonds, the coin amount and the info
		// text. The row's name is set to the offer id.
		for (int i = 0; i < this.m_ListPaymentCoin.Count; i++)
		{
            GameObject l_PrefabCharaSet = ResourceManager.LoadPrefab("Prefabs/UI/ListPart_coin");
            l_PrefabCharaSet.transform.FindChild("price/value").GetComponent<NumberManager>().Value = this.m_ListPaymentCoin[i].coin;
            l_PrefabCharaSet.transform.FindChild("Coins/value").GetComponent<NumberManager>().Value = this.m_ListPaymentCoin[i].obj_value;
            l_PrefabCharaSet.transform.FindChild("Coins/info").GetComponent<Text>().text = this.m_ListPaymentCoin[i].info;

            l_PrefabCharaSet.transform.SetParent(m_ScrollViewContent.transform);
            l_PrefabCharaSet.transform.localScale = Vector3.one;
            l_PrefabCharaSet.name = this.m_ListPaymentCoin[i].id.ToString();

            // Copies the loop index into a fresh local so that each button's listener keeps its
            // own row index. All lambdas would otherwise share the single loop variable i.
            string id = i.ToString();
            l_PrefabCharaSet.transform.FindChild("btnBuy").GetComponent<EffectButton>().onClickWhenEffectOver.AddListener(()=>{ this.CheckDiamond( id ); });

            // The sale icon is shown only for sale_type 1, and only if the row has a
            // "Coins/iconSale" child.
            if ( 0 < this.m_ListPaymentCoin[i].sale_type && this.m_ListPaymentCoin[i].sale_type == 1 &&
                ( l_PrefabCharaSet.transform.FindChild(("Coins/iconSale")) != null && l_PrefabCharaSet.transform.FindChild(("Coins/iconSale"))) ){

				l_PrefabCharaSet.transform.FindChild("Coins/iconSale").gameObject.SetActive(true);
            }
        }
	}

    protected override void OnInitialized()
    {
        if (m_Data == null)
        {
            Hide();
            return;
        }

        // Coin and diamond status displays are cloned for the duration of the popup. Hide removes
        // all of them.
        StaticMonoBehaviour<StatusHandler>.instance.CloneStatus(StatusHandler.STATUS.Coin, -1);
        StaticMonoBehaviour<StatusHandler>.instance.CloneStatus(StatusHandler.STATUS.Diamond, -1);
    }

	public override void Hide()
	{
        UIManager.ConnectionWait(false);
        StaticMonoBehaviour<StatusHandler>.instance.RemoveStatus(StatusHandler.STATUS.ALL);
        base.Hide();
    }

	public void OnOK()
	{
		Hide();
    }

    /// <summary>
    /// id is a list position, not an offer id. The price is compared with paid plus free diamonds,
    /// so with 30 + 20 diamonds an offer costing 50 passes. The offer id is then handed to OnBuy.
    /// </summary>
    public void CheckDiamond( string id ){
		Debug.Log( "-------------------------------------------------- PopupCoinExchange.CheckDiamond(id : " + id + ")" );
		Debug.Log ("---------- now have diamond : " + ( UserDataManager.instance.Proxy.UserInfoData.diamond + UserDataManager.instance.Proxy.UserInfoData.free_diamond) +
			" / need : " + this.m_ListPaymentCoin [int.Parse (id)].coin);

        if ( this.m_ListPaymentCoin[int.Parse(id)].coin <= ( UserDataManager.instance.Proxy.UserInfoData.diamond + UserDataManager.instance.Proxy.UserInfoData.free_diamond ) ) {
            this.OnBuy(this.m_ListPaymentCoin[int.Parse(id)].id.ToString());
        } else { this.NotEnoughDiamond(); }
    }

    /// <summary>
    /// Looks up the offer by its id to fill the price and amount that
    /// PopupCoinExchange_Confirmation reads from its payload.
    /// </summary>
    public void OnBuy( string id )
    {
		Debug.Log("-------------------------------------------------- PopupCoinExchange.OnBuy(id : " + id + ")");

		Dictionary<string, object> data = new Dictionary<string, object>();
		data ["id"] = id.ToString();

		for ( int i = 0 ; i < this.m_ListPaymentCoin.Count ; i ++ ){
			if ( this.m_ListPaymentCoin[i].id == int.Parse(id) ){
				data ["price"] = this.m_ListPaymentCoin[i].coin;
				data ["num_get"] = this.m_ListPaymentCoin[i].obj_value;
			}
		}

		UIManager.ShowPopup("PopupCoinExchange_Confirmation", data, null);
	}

    //================================================================================
    //  ダイヤ不足
    //================================================================================
    public void NotEnoughDiamond()
    {
		Debug.Log("-------------------------------------------------- PopupCoinExchange.NotEnoughDiamond()");
        Dictionary<string, object> popupData = new Dictionary<string, object>();
        popupData.Add("title", "ダイヤ不足");
        popupData.Add("message", "ダイヤが足りません\n購入しますか？");
		// Type 1 selects the confirm layout of PopupCommon, whose enum lists ALERT, CONFIRM,
		// CRITICAL and CONFIRM_NOCLOSE in that order.
		popupData.Add("type", 1 );

        UIManager.ShowPopup("PopupCommon", popupData, (object data) =>
        {
            // Only an explicit confirm value of true from the common popup leads on to the diamond
            // shop, opened after a 0.5 second Invoke delay.
            if (data != null && ((Dictionary<string, object>)data).ContainsKey("confirm") && ((bool)((Dictionary<string, object>)data)["confirm"]))
            {
				Invoke("OpenMenuBuyDiamond", 0.5f);
			}
        });
    }

	public void OpenMenuBuyDiamond()
	{
		UIManager.OpenMenuBuyDiamond (null);
	}
}
