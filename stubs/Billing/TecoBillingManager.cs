// Stands in for the store billing library (TecoBillingManager with its InitResult, ProductResult,
// PurchaseResult and ReceiptInfo; ConsumeResult is the game's own class) that PurchaseManager calls.
// No store is reached and nothing is paid: every purchase fails with NOT_PAID. Only a test's own call
// to PayNextPurchase() makes the next purchase succeed; its receipt is the store's purchase data (JSON)
// signed as the store signs it (HMAC-SHA256 under STORE_KEY, which the game server stand-in checks).
// A paid purchase stays with the store (in this process's memory, not in a file a device could hold)
// until it is consumed; init reports those as not yet reflected. Each call answers its callback at
// once.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class TecoBillingManager
{
	public const int OK = 0;
	/// <summary>Nothing was paid (there is no store here).</summary>
	public const int NOT_PAID = -1008;
	/// <summary>A consume of a purchase the device does not hold.</summary>
	public const int INVALID_CONSUMPTION = -1010;
	public const string ALREADY_STARTED = "instance already exists";
	/// <summary>The store's signing key; the game server stand-in verifies receipts with the same key.</summary>
	public const string STORE_KEY = "store-stand-in-signing-key";

	static TecoBillingManager s_Instance;
	bool m_Started;
	bool m_PayNext;
	readonly List<ReceiptInfo> m_Owned = new List<ReceiptInfo>();

	public static TecoBillingManager GetInstance()
	{
		if (s_Instance == null) s_Instance = new TecoBillingManager();
		return s_Instance;
	}

	/// <summary>For tests only: the next purchase is paid.</summary>
	public static void PayNextPurchase()
	{
		GetInstance().m_PayNext = true;
	}

	public void init(bool debug, string publicKey, Action<InitResult> callback)
	{
		bool first = !m_Started;
		m_Started = true;
		callback(new InitResult(first, first ? "" : ALREADY_STARTED, OK, m_Owned.Count > 0, new List<ReceiptInfo>(m_Owned)));
	}

	public void getProductList(List<string> productIds, Action<ProductResult> callback)
	{
		callback(new ProductResult(true, OK));
	}

	public void purchase(string productId, Action<PurchaseResult> callback)
	{
		if (!m_PayNext)
		{
			callback(new PurchaseResult(false, NOT_PAID, null, productId, null));
			return;
		}
		m_PayNext = false;
		long time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		string receipt = MiniJSON.Json.Serialize(new Dictionary<string, object>
		{
			{ "orderId", "GPA." + Guid.NewGuid().ToString("N") }, { "packageName", Application.bundleIdentifier },
			{ "productId", productId }, { "purchaseTime", time }, { "purchaseState", 0 }, { "purchaseToken", Guid.NewGuid().ToString("N") },
		});
		var info = new ReceiptInfo(receipt, Sign(receipt), productId, time.ToString());
		m_Owned.Add(info);
		callback(new PurchaseResult(true, OK, receipt, productId, info.getSignatureAndroid()));
	}

	public void consume(string receipt, Action<ConsumeResult> callback)
	{
		ReceiptInfo info = m_Owned.Find(r => r.getReceipt() == receipt);
		if (info == null)
		{
			callback(new ConsumeResult(false, "not owned", INVALID_CONSUMPTION, receipt, null, null, null));
			return;
		}
		m_Owned.Remove(info);
		callback(new ConsumeResult(true, "", OK, receipt, info.getProductId(), info.getDate(), info.getSignatureAndroid()));
	}

	/// <summary>Forgets every purchase not yet consumed.</summary>
	public void allReceiptDelete()
	{
		m_Owned.Clear();
	}

	static string Sign(string data)
	{
		using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(STORE_KEY)))
		{
			return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(data)));
		}
	}
}

public class InitResult
{
	readonly bool isSuccess, unReflectionFlag;
	readonly string message;
	readonly int code;
	readonly List<ReceiptInfo> receiptInfoList;

	public InitResult(bool isSuccess, string message, int code, bool unReflectionFlag, List<ReceiptInfo> receiptInfoList)
	{
		this.isSuccess = isSuccess; this.message = message; this.code = code;
		this.unReflectionFlag = unReflectionFlag; this.receiptInfoList = receiptInfoList;
	}

	public bool getIsSuccess() { return isSuccess; }
	public string getMessage() { return message; }
	public int getCode() { return code; }
	/// <summary>Whether paid purchases are kept on the device that were never consumed.</summary>
	public bool getUnReflectionFlag() { return unReflectionFlag; }
	public List<ReceiptInfo> getReceiptInfoList() { return receiptInfoList; }
}

public class ProductResult
{
	readonly bool isSuccess;
	readonly int code;

	public ProductResult(bool isSuccess, int code)
	{
		this.isSuccess = isSuccess; this.code = code;
	}

	public bool getIsSuccess() { return isSuccess; }
	public int getCode() { return code; }
}

public class PurchaseResult
{
	readonly bool isSuccess;
	readonly int code;
	readonly string receipt, productId, signature;

	public PurchaseResult(bool isSuccess, int code, string receipt, string productId, string signature)
	{
		this.isSuccess = isSuccess; this.code = code; this.receipt = receipt; this.productId = productId; this.signature = signature;
	}

	public bool getIsSuccess() { return isSuccess; }
	public int getCode() { return code; }
	public string getReceipt() { return receipt; }
	public string getProductId() { return productId; }
	public string getSignature() { return signature; }
}

/// <summary>A paid purchase kept on the device.</summary>
public class ReceiptInfo
{
	readonly string receipt, signature, productId, date;

	public ReceiptInfo(string receipt, string signature, string productId, string date)
	{
		this.receipt = receipt; this.signature = signature; this.productId = productId; this.date = date;
	}

	public string getReceipt() { return receipt; }
	public string getSignatureAndroid() { return signature; }
	public string getProductId() { return productId; }
	public string getDate() { return date; }
}
