/*
 * Wraps each billing library call so callers can poll IsBusy. Each call sets the flag, and the
 * library's callback stores the result in the matching property and then clears it. A result stays
 * readable until the next call of the same kind replaces it.
 */
using System.Collections.Generic;

/// <summary>
/// ストア課金のマネージャー
/// 課金ライブラリ(TecoBillingManager)を呼び、各結果を保持する。結果が返るまでIsBusyがtrue
/// </summary>
public class PurchaseManager : StaticMonoBehaviour<PurchaseManager>
{
	public InitResult m_InitResult { get; private set; }
	public ProductResult m_ProductResult { get; private set; }
	public PurchaseResult m_PurchaseResult { get; private set; }
	public ConsumeResult m_ConsumeResult { get; private set; }

	/// <summary>
	/// A single flag covers all four kinds of call.
	/// </summary>
	public bool IsBusy { get; private set; }

	/// <summary>
	/// 課金の初期化（未消費のレシートがあればm_InitResultに入る）
	/// </summary>
	public void billingStart(bool debug, string publicKey)
	{
		IsBusy = true;
		TecoBillingManager.GetInstance().init(debug, publicKey, result => { m_InitResult = result; IsBusy = false; });
	}

	/// <summary>
	/// 商品情報の取得
	/// </summary>
	public void getProductList(List<string> productIds)
	{
		IsBusy = true;
		TecoBillingManager.GetInstance().getProductList(productIds, result => { m_ProductResult = result; IsBusy = false; });
	}

	/// <summary>
	/// 購入
	/// </summary>
	public void itemPurchase(string productId)
	{
		IsBusy = true;
		TecoBillingManager.GetInstance().purchase(productId, result => { m_PurchaseResult = result; IsBusy = false; });
	}

	/// <summary>
	/// 購入したアイテムの消費
	/// </summary>
	public void itemConsume(PurchaseResult purchase)
	{
		Consume(purchase.getReceipt());
	}

	/// <summary>
	/// 未消費のレシートの消費
	/// </summary>
	public void itemConsume(ReceiptInfo receipt)
	{
		Consume(receipt.getReceipt());
	}

	/// <summary>
	/// Both overloads reduce to the receipt string, so a fresh purchase and a leftover receipt from
	/// init are consumed the same way.
	/// </summary>
	void Consume(string receipt)
	{
		IsBusy = true;
		TecoBillingManager.GetInstance().consume(receipt, result => { m_ConsumeResult = result; IsBusy = false; });
	}
}
