/*
 * Lists diamond packages from the server and runs the in-app purchase for the one the user picks.
 * Init starts RequestListPayment, which loads the server list, starts billing and either recovers
 * pending receipts through confirmNotReceivedDiamond and RequestNotReceivedDiamond, or looks up
 * store products and builds one row per package. Each row's buy button calls OnBuy with its row
 * index. OnBuy checks the paid-diamond cap, stores payment_id and price, and starts ExecBuy, which
 * buys, sends the receipt, refreshes user info, consumes the item and shows the result. All
 * coroutines wait by polling busy flags rather than by callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ApiData;
using TapjoyUnity;

/// <summary>
/// ダイヤ購入ポップアップクラス.
/// </summary>
public class PopupDiamondBuy : UIPopup
{
	[SerializeField] private Text m_lblTitle;
	[SerializeField] private GameObject m_ScrollViewContent;

	[SerializeField] private Button m_TokuteiSyotorihiki;
	[SerializeField] private Button m_SikinKessaiho;

	/// <summary>
	/// Server package list; row i in the scroll view and the index passed to OnBuy both point at
	/// entry i here.
	/// </summary>
	private List<PaymentListDiamond> m_ListPaymentDiamond;
	private const string base64EncodedPublicKey = "YOUR_BILLING_PUBLIC_KEY";

	HTTPPacket m_Packet;

	/// <summary>
	/// Store product ids in the same order as m_ListPaymentDiamond, passed to getProductList.
	/// </summary>
	private List<string> m_ListProductId = new List<string>();

	/// <summary>
	/// Set by OnBuy to the chosen product_id and read by ExecBuy for itemPurchase.
	/// </summary>
	private string payment_id;

	/// <summary>
	/// Price of the chosen package, set by OnBuy and sent with both purchase tracking events in
	/// ExecBuy.
	/// </summary>
	private int price;

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="_Data">Data.</param>
	/// <param name="_CallBackOnDone">Call back on done.</param>
	public override void Init(Dictionary<string, object> _Data, System.Action<object> _CallBackOnDone)
	{
		base.Init(_Data, _CallBackOnDone);
		m_lblTitle.text = "ダイヤ購入";

		// The scroll view stays empty until this coroutine finishes; every failure path inside it
		// calls Hide instead.
		StartCoroutine(RequestListPayment());
	}

	/// <summary>
	/// ダイヤ個数一覧リクエスト
	/// </summary>
	/// <returns>The list payment.</returns>
	IEnumerator RequestListPayment()
	{
		// The wait overlay is cleared by createListPayment, confirmNotReceivedDiamond or Hide,
		// depending on which path the coroutine takes.
		UIManager.ConnectionWait(true);

		gameObject.transform.FindChild("Background/btnHistoryPayment").GetComponent<EffectButton>().onClickWhenEffectOver.AddListener(() => {
			UIManager.ViewHistory(TYPE_HISTORY.PAYMENT);
		});

        // Polls the manager once a second, then waits for the end of frame before checking the
        // packet's result by its number.
        var _packetNumber = UserDataManager.instance.RequestListBuyDiamond();
        while (StaticMonoBehaviour<UserDataManager>.instance.IsBusy)
        {
            yield return new WaitForSeconds(1f);
        }
        yield return new WaitForEndOfFrame();
        if (!HTTP.PacketSuccession(_packetNumber))
        {
            Hide();
            yield break;
        }

		m_ListPaymentDiamond = UserDataManager.instance.Proxy.ListPaymentDiamond;

		// Rebuilt from scratch so that a later run, started after receipt recovery, does not
		// append duplicate ids.
		m_ListProductId = new List<string>();
		for (int i = 0; i < m_ListPaymentDiamond.Count; i++) {
			m_ListProductId.Add(m_ListPaymentDiamond[i].product_id);
		}

		PurchaseManager.instance.billingStart(true, base64EncodedPublicKey);
		while (PurchaseManager.instance.IsBusy) {
			yield return null;
		}
        // The message "instance already exists" is treated as a successful start, so billing can
        // be started again when this coroutine reruns after recovery.
        if (PurchaseManager.instance.m_InitResult.getIsSuccess() || PurchaseManager.instance.m_InitResult.getMessage() == "instance already exists")
        {
			Debug.Log("PurchaseManager.instance.m_InitResult.getUnReflectionFlag() : " + PurchaseManager.instance.m_InitResult.getUnReflectionFlag());
			// When pending purchases are flagged, list building stops here.
			// RequestNotReceivedDiamond restarts this coroutine once the receipts have been
			// delivered.
			if (PurchaseManager.instance.m_InitResult.getUnReflectionFlag())
			{
				Debug.Log("PurchaseManager.instance.m_InitResult.getUnReflectionFlag() : " + PurchaseManager.instance.m_InitResult.getUnReflectionFlag());
				confirmNotReceivedDiamond ();
				yield break;
			}
		}
        else
        {
			Dictionary<string, object> dict = new Dictionary<string, object>() {
				{ "title", "エラー:" + PurchaseManager.instance.m_InitResult.getCode() },
				{ "message", "初期化に失敗しました" },
				{ "type", 0 },
			};
			UIManager.ShowPopup("PopupCommon", dict, null);
			Hide();
			yield break;
		}

		// Fetches store product data for the server ids. Rows are built only if this lookup
		// succeeds.
		PurchaseManager.instance.getProductList(m_ListProductId);
		while (PurchaseManager.instance.IsBusy) {
			yield return null;
		}

		Debug.Log("PurchaseManager.instance.m_ProductResult.getIsSuccess() : " + PurchaseManager.instance.m_ProductResult.getIsSuccess());

		if(PurchaseManager.instance.m_ProductResult.getIsSuccess()) {
			createListPayment();
		}
        else
        {
			Dictionary<string, object> dict = new Dictionary<string, object>() {
				{ "title", "エラー:" + PurchaseManager.instance.m_ProductResult.getCode() },
				{ "message", "購入リストの取得に失敗しました" },
				{ "type", 0 },
			};
			UIManager.ShowPopup("PopupCommon", dict, null);
			Hide();
			yield break;

		}
	}

	/// <summary>
	/// 購入リスト生成
	/// </summary>
	private void createListPayment() {
		// The new rows are added after any children already under the scroll content.
		UIManager.ConnectionWait(false);
		for(int i = 0; i < m_ListPaymentDiamond.Count; i++)
        {
			GameObject listPart = ResourceManager.LoadPrefab("Prefabs/UI/ListPart_Diamond");
			listPart.transform.FindChild("price/value").GetComponent<NumberManager >().Value = m_ListPaymentDiamond [i].price;
			listPart.transform.FindChild("Diamonds/value").GetComponent<NumberManager>().Value = m_ListPaymentDiamond[i].coin;
			listPart.transform.FindChild("Diamonds/info").GetComponent<Text>().text = m_ListPaymentDiamond [i].info;

			listPart.transform.SetParent(m_ScrollViewContent.transform);
			// SetParent keeps the world transform by default, which can change the local scale, so
			// it is reset to one here.
			listPart.transform.localScale = Vector3.one;

			listPart.name = m_ListPaymentDiamond [i].id.ToString();

			// Copies the index into a local declared inside the loop, so each closure keeps its
			// own value. Capturing i would share one variable across iterations, and every button
			// would then see the final count.
			string id = i.ToString();
			listPart.transform.FindChild("btnBuy").GetComponent<EffectButton>().onClickWhenEffectOver.AddListener(() => {
				OnBuy(id);
			});

			// Sale type 1 shows the sale icon, but only if the prefab has one.
			if (m_ListPaymentDiamond[i].sale_type > 0 && m_ListPaymentDiamond[i].sale_type == 1) {
				//PickUP
				if (listPart.transform.FindChild("Diamonds/iconSale") != null && listPart.transform.FindChild("Diamonds/iconSale")) {
					listPart.transform.FindChild("Diamonds/iconSale").gameObject.SetActive (true);
				}
			}
		}
	}

	/// <summary>
	/// 初期化後
	/// </summary>
	protected override void OnInitialized()
	{
		if(m_Data == null) { Hide(); return; }

		// Hide removes the status that is cloned here.
		StatusHandler.instance.CloneStatus(StatusHandler.STATUS.Diamond, -1);
	}

	/// <summary>
	/// 非表示
	/// </summary>
	public override void Hide()
	{
		// Any failure path that calls Hide also drops the wait overlay and the cloned diamond
		// status.
		UIManager.ConnectionWait(false);
		StatusHandler.instance.RemoveStatus(StatusHandler.STATUS.Diamond);
		base.Hide();
	}

	/// <summary>
	/// ダイヤ購入押下時
	/// </summary>
	public void OnBuy(string id) {
		
		// id is the row index as a string, parsed again each time it is used.
		Debug.Log ("-------------------------------------------------- PopupDiamondBuy.OnBuy(id : " + id + ") --- product id : " + m_ListPaymentDiamond[int.Parse(id)].product_id);
		payment_id = m_ListPaymentDiamond [int.Parse (id)].product_id;
		price = m_ListPaymentDiamond [int.Parse (id)].price;
		Debug.Log("***** price : " + price);
		//　有償ダイヤ上限チェック
		if (UserDataManager.instance.Proxy.UserInfoData.diamond + m_ListPaymentDiamond[int.Parse (id)].coin > MasterDataManager.instance.GetGlobalData ().limit_buy_diamond) {
			Dictionary<string, object> dict = new Dictionary<string, object>() {
				{ "title", "有償ダイヤ所持上限" },
				{ "message", "有償ダイヤの所持上限を\n超えてしまうため\n購入できません"},
				{ "type", 0 },
			};
			Hide();
			UIManager.ShowPopup("PopupCommon", dict, null);
			Hide ();
			return;
		}else{
			// ExecBuy reads payment_id and price, which were just set above.
			StartCoroutine (ExecBuy());
		}
	}

	/// <summary>
	/// 購入実行
	/// </summary>
	/// <returns>The buy.</returns>
	IEnumerator ExecBuy() {
		UIManager.ConnectionWait(true);
		//disable Btns
		foreach (Transform t in m_ScrollViewContent.transform){
			if (t.FindChild("btnBuy") != null && t.FindChild("btnBuy")){
				t.FindChild("btnBuy").GetComponent<EffectButton>().enabled = false;
			}
		}

		var userInfo = UserDataManager.instance.Proxy.UserInfoData;
		// The total includes free diamonds and is shown as "Before" in PopupDiamondResult.
		var diamondBefore = userInfo.diamond + userInfo.free_diamond;

		Debug.Log("-------------------------------------------------- PopupDiamondBuy.ExecBuy()");

		PurchaseManager.instance.itemPurchase(payment_id);
		while (PurchaseManager.instance.IsBusy) {
			yield return null;
		}
		Debug.Log("------------------------------ finish");
		if (!PurchaseManager.instance.m_PurchaseResult.getIsSuccess()) {
			//エラー時処理
			Debug.Log("------------------------------ failed!!");
			UIManager.ConnectionWait(false);
			Dictionary<string, object> dict = new Dictionary<string, object>();
			// Code -1005 shows the cancel dialog and leaves this popup open. Any other code also
			// closes it.
			if (PurchaseManager.instance.m_PurchaseResult.getCode () == -1005) {
				dict.Add("title", "キャンセル");
				dict.Add("message", "キャンセルしました");
			} else {
				dict.Add("title", "エラー:" + PurchaseManager.instance.m_PurchaseResult.getCode());
				dict.Add("message", "購入処理に失敗しました");
				Hide ();
			}
			dict ["type"] = 0;
			UIManager.ShowPopup("PopupCommon", dict, null);
			yield break;
		}
		//adjust用計測　購入成功時
		Debug.Log("------------------------------ successed!!");
		// Tracked as soon as the store reports success, before the server has seen the receipt.
		AdjustEventManager.AdjustTrackEvent(AdjustEventManager.EVENT_PURCHASE, price);
			
		//レシートを送信
		Debug.Log("------------------------------ Android RequestExecBuy");
		m_Packet = UserDataManager.instance.RequestExecBuy(
			PurchaseManager.instance.m_PurchaseResult.getReceipt(),
			PurchaseManager.instance.m_PurchaseResult.getSignature()
		);

		while (m_Packet.isBusy) {
			yield return new WaitForSeconds (1);
		}
		yield return new WaitForEndOfFrame ();
		// On server failure the coroutine returns before itemConsume, so the store purchase is
		// left unconsumed.
		if (!m_Packet.isSucceeded) {
			UIManager.ConnectionWait (false);
			Hide ();
			yield break;
		} 

		//情報を取得
		HTTPPacket packet = UserDataManager.instance.FetchUserInfo ();
		// Retries FetchUserInfo with no attempt limit until it succeeds. The coroutine stops if
		// the packet is marked forced.
		while (!packet.isSucceeded) {
			while (packet.isBusy) {
				yield return new WaitForSeconds (1);
			}
			yield return new WaitForEndOfFrame ();
			if (packet.isForced) {
				yield break;
			}
			else if (!packet.isSucceeded) {
				packet = UserDataManager.instance.FetchUserInfo();
				continue;
			}
			else {
				break;
			}
		}

		//Consume
		Debug.Log ("------------------------------ Consume");
		// Consumption happens only after the server accepted the receipt and user info was
		// refreshed.
		PurchaseManager.instance.itemConsume(PurchaseManager.instance.m_PurchaseResult);
		while (PurchaseManager.instance.IsBusy) {
			yield return null;
		}

		if (PurchaseManager.instance.m_ConsumeResult.getIsSuccess()) {
			//Tapjoy用計測 購入完了時
			Tapjoy.TrackPurchase(PurchaseManager.instance.m_PurchaseResult.getProductId(), "JPY", (double)price, null);
			UIManager.ConnectionWait(false);
			foreach (Transform t in m_ScrollViewContent.transform){
				if (t.FindChild("btnBuy") != null && t.FindChild("btnBuy")){
					t.FindChild("btnBuy").GetComponent<EffectButton>().enabled = true;
				}
			}

			// Reread after the refresh, so the difference from diamondBefore reflects what the
			// server granted.
			userInfo = UserDataManager.instance.Proxy.UserInfoData;
			var diamondAfter = userInfo.diamond + userInfo.free_diamond;

			UIManager.UpdateHeaderMenu();

			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict["Before"] = diamondBefore;
			dict["After"] = diamondAfter;

			AudioManager.PlayEffect(AudioConstants.SE(SE.BUY_DIAMOND));
			// PopupDiamondResult reads the "Before" and "After" keys set above.
			UIManager.ShowPopup("PopupDiamondResult", dict);

		}
		else {
			Dictionary<string, object> dict = new Dictionary<string, object>() {
				{ "title", "エラー:" + PurchaseManager.instance.m_ConsumeResult.getCode() },
				{ "message", "購入完了処理に失敗しました" },
				{ "type", 0 },
			};
			// A consume failure closes the popup, and the buy buttons stay disabled.
			Hide ();
			UIManager.ShowPopup("PopupCommon", dict, null);
		}
	}

	//レシートやり取り中断のリトライ
	public void confirmNotReceivedDiamond() {
		// The list popup stays open behind this dialog. Recovery starts only when the dialog
		// reports that it is done.
		UIManager.ConnectionWait(false);
		Dictionary<string, object> dict = new Dictionary<string, object>(){
			{"title", "ダイヤ受け取り"},
			{"message", "受け取り未完了の\nダイヤがある可能性があります\nサーバに問い合わせを行います"},
			{"type", 0}
		};
		UIManager.ShowPopup("PopupCommon", dict, (object data) =>{
			StartCoroutine(RequestNotReceivedDiamond());
		});
	}

	/// <summary>
	/// 受け取りできていないダイヤをサーバにリクエスト
	/// </summary>
	/// <returns>The not received diamond.</returns>
	IEnumerator RequestNotReceivedDiamond(){
		UIManager.ConnectionWait(true);

		// Uses the pending receipts captured when billing was started in RequestListPayment.
		List<ReceiptInfo> receiptList = PurchaseManager.instance.m_InitResult.getReceiptInfoList();
		Debug.Log("********** not receive item count : " + receiptList.Count);

		for (int i = 0; i < receiptList.Count; ++i) {

			m_Packet = UserDataManager.instance.RequestExecBuy(
				receiptList [i].getReceipt (), receiptList [i].getSignatureAndroid ());

			while(m_Packet.isBusy){
				yield return new WaitForSeconds (1);
			}
			yield return new WaitForEndOfFrame ();

			//消費するやつ
			PurchaseManager.instance.itemConsume(receiptList [i]);

			while (PurchaseManager.instance.IsBusy) {
				yield return null;
			}
			// Any server failure ends the loop, so the remaining receipts are not sent in this
			// run.
			if (!m_Packet.isSucceeded) {
				var error_code = HTTP.GetStatus((string)m_Packet.response);
				//　清算済みの場合
				if(error_code == 50502L){
					//端末データ全削除
					TecoBillingManager.GetInstance().allReceiptDelete();
					UIManager.UpdateHeaderMenu();
					Dictionary<string, object> dict_err = new Dictionary<string, object>() {
						{ "title", "ダイヤ受け取り確認:" + error_code },
						{ "message", "受取完了済であることを確認しました\nダイヤの数に問題がありましたら\n上記コードとレシート情報を添付して\nお問い合わせください" },
						{ "type", 0 },
					};
					Hide();
					UIManager.ShowPopup("PopupCommon", dict_err, null);
				}

				UIManager.ConnectionWait (false);
				Hide ();
				yield break;
			}
		}

		//情報を取得
		HTTPPacket packet = UserDataManager.instance.FetchUserInfo();
		// Same unlimited refresh retry as in ExecBuy.
		while (!packet.isSucceeded) {
			while (packet.isBusy) {
				yield return new WaitForSeconds (1);
			}
			yield return new WaitForEndOfFrame ();
			if (packet.isForced) {
				yield break;
			}
			else if (!packet.isSucceeded) {
				packet = UserDataManager.instance.FetchUserInfo();
				continue;
			}
			else {
				break;
			}
		}

		UIManager.ConnectionWait(false);
		UIManager.UpdateHeaderMenu();
		Dictionary<string, object> dict = new Dictionary<string, object>() {
			{ "title", "ダイヤ受け取り" },
			{ "message", "ダイヤの受け取りが完了しました" },
		};
		// After confirmation, RequestListPayment reruns to restart billing and build the package
		// list.
		UIManager.ShowPopup("PopupBuyComplete", dict, (object data) =>{
			StartCoroutine(RequestListPayment());
		});
	}

	/// <summary>
	/// 特定商取引元押下時
	/// </summary>
	public void OnTokuteiShotorihiki()
	{
		Debug.Log ("-------------------------------------------------- PopupDiamondBuy.OnTokuteiShotorihiki()");

		Dictionary<string, object> dict = new Dictionary<string, object>(){
			{"title", "特定商取引法の表記"},
			{"url", GlobalSettings.ConstPage("transactions_android", string.Empty)},
		};
		UIManager.ShowPopup("PopupWebview", dict, null);
	}
	/// <summary>
	/// 資金決済法押下時
	/// </summary>
	public void OnSikinKessaiho(){
		Debug.Log ("-------------------------------------------------- PopupDiamondBuy.OnSikinKessaiho()");

		Dictionary<string, object> dict = new Dictionary<string, object>(){
			{"title", "資金決済法に基づく表示"},
			{"url", GlobalSettings.ConstPage("settlement", UserDataManager.instance.Proxy.UserInfoData.crypted_user_id)},
		};
		UIManager.ShowPopup("PopupWebview", dict, null);
	}
}
