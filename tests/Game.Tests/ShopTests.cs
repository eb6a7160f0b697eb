using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Shop against the game server and billing stand-ins (the store answers unpaid unless the
/// test pays). The diamond shop runs its own chain: its list, billingStart and getProductList, its
/// rows' buy handler (ExecBuy's purchase, receipt, user info, consume and result), and its recovery
/// of purchases that a stopped game left unconsumed.
/// </summary>
public class ShopTests : PlayerWorld
{
	readonly GameServer.UserState m_User;

	public ShopTests()
	{
		// The store keeps a paid purchase until it is consumed; each test starts with none.
		TecoBillingManager.GetInstance().allReceiptDelete();
		NewDevice();
		m_User = NewPlayer();
	}

	static PurchaseManager Billing { get { return PurchaseManager.instance; } }
	static ApiData.UserInfo Info { get { return UserDataManager.instance.Proxy.UserInfoData; } }

	static void BillingStart()
	{
		Billing.billingStart(true, "");
		Run(() => !Billing.IsBusy);
	}

	/// <summary>The diamond shop, once its list of rows is built.</summary>
	static PopupDiamondBuy OpenShop()
	{
		var shop = (PopupDiamondBuy)UIManager.ShowPopup("PopupDiamondBuy", new Dictionary<string, object>());
		Run(() => Part<Transform>(shop, "m_ScrollViewContent").childCount > 0);
		return shop;
	}

	/// <summary>A purchase in the store alone, as when the game stops before it sends the receipt.</summary>
	static void Purchase(string productId)
	{
		TecoBillingManager.PayNextPurchase();
		Billing.itemPurchase(productId);
		Run(() => !Billing.IsBusy);
	}

	static HTTPPacket SendReceipt()
	{
		return UserDataManager.instance.RequestExecBuy(Billing.m_PurchaseResult.getReceipt(), Billing.m_PurchaseResult.getSignature());
	}

	[Fact]
	public void APaidPurchaseIsVerifiedAddsItsDiamondsAndIsListedInTheHistory()
	{
		int before = Info.diamond + Info.free_diamond;
		PopupDiamondBuy shop = OpenShop();
		TecoBillingManager.PayNextPurchase();
		shop.OnBuy("1");
		Run(() => Find<PopupDiamondResult>() != null);
		Assert.True(Billing.m_ConsumeResult.getIsSuccess());
		Assert.Equal((before + 6).ToString(), Part<Text>(Find<PopupDiamondResult>(), "m_AfterDiamond").text);
		Assert.Equal(6, m_User.Diamond);

		UIManager.ViewHistory(TYPE_HISTORY.PAYMENT);
		Run(() => !UserDataManager.instance.IsBusy);
		Assert.Equal(6, Assert.Single(UserDataManager.instance.Proxy.ListPaymentHistory).num);
	}

	[Fact]
	public void WithoutAPaymentTheStoreSignedNothingIsCredited()
	{
		// Unpaid: not the cancel code (-1005), so ExecBuy shows "エラー:<code>"; nothing is kept.
		OpenShop().OnBuy("0");
		Assert.Equal("エラー:" + TecoBillingManager.NOT_PAID, CommonTitle());
		Find<PopupCommon>().OnOK();
		Run(() => Find<PopupCommon>() == null);
		Assert.Null(Billing.m_PurchaseResult.getReceipt());
		BillingStart();
		Assert.False(Billing.m_InitResult.getUnReflectionFlag());

		// A paid receipt changed after the store signed it is refused.
		string productId = UserDataManager.instance.Proxy.ListPaymentDiamond[0].product_id;
		Purchase(productId);
		UserDataManager.instance.RequestExecBuy(Billing.m_PurchaseResult.getReceipt().Replace(productId, "diamond_050"), Billing.m_PurchaseResult.getSignature());
		Assert.Equal("通信エラー:50501", CommonTitle());
		Assert.Equal(0, m_User.Diamond);
	}

	[Fact]
	public void APurchaseLeftUnconsumedIsCreditedOnceByTheShopsRecovery()
	{
		// Paid, but the game stopped before sending the receipt: the shop's next opening credits it.
		Purchase("diamond_006");
		UIManager.ShowPopup("PopupDiamondBuy", new Dictionary<string, object>());
		Assert.Equal("ダイヤ受け取り", CommonTitle());
		Find<PopupCommon>().OnOK();
		Run(() => Find<PopupBuyComplete>() != null);
		Assert.Equal(6, Info.diamond);

		// Credited, but the game stopped before the consume: the shop's list, rebuilt after the
		// recovery, finds it; sent again it is refused as settled, and the device drops it.
		Purchase("diamond_001");
		Wait(SendReceipt());
		Find<PopupBuyComplete>().OnOK();
		Run(() => CommonTitle() == "ダイヤ受け取り");
		Find<PopupCommon>().OnOK();
		Run(() => CommonTitle() == "通信エラー:50502");
		Find<PopupCommon>().Hide();
		Run(() => CommonTitle() == "ダイヤ受け取り確認:50502");
		Assert.Equal(7, m_User.Diamond);
		BillingStart();
		Assert.False(Billing.m_InitResult.getUnReflectionFlag());
	}

	[Fact]
	public void ACoinExchangeSpendsDiamondsAndOneTheUserCannotPayIsNotSent()
	{
		var exchange = (PopupCoinExchange)UIManager.ShowPopup("PopupCoinExchange", new Dictionary<string, object>());
		Run(() => !UserDataManager.instance.IsBusy);
		Engine.RunFrames(90);
		ApiData.PaymentListCoin offer = UserDataManager.instance.Proxy.ListPaymentCoin[0];
		int diamonds = Info.diamond + Info.free_diamond, coins = Info.coin;
		exchange.CheckDiamond("0");
		var confirm = Find<PopupCoinExchangeConfirm>();
		confirm.OnYES();
		Run(() => !string.IsNullOrEmpty(Part<Text>(confirm.m_Result, "m_AfterCoin").text));
		Assert.Equal(coins + offer.obj_value, m_User.Coin);
		Assert.Equal(diamonds - offer.coin, m_User.FreeDiamond + m_User.Diamond);
		Assert.Equal((diamonds - offer.coin).ToString("n0"), Part<Text>(confirm.m_Result, "m_AfterDiamond").text);

		// The second offer costs 10: with 3 the shop offers diamonds instead and sends nothing.
		m_User.FreeDiamond = 3;
		Wait(UserDataManager.instance.FetchUserInfo());
		exchange.CheckDiamond("1");
		Assert.Equal("ダイヤ不足", CommonTitle());
		Engine.RunFrames(120);
		Assert.Equal(3, m_User.FreeDiamond);
		Assert.Equal(coins + offer.obj_value, m_User.Coin);
	}

	[Fact]
	public void TheAgeIsAskedOnceAndTheAnswerIsKeptOnTheDevice()
	{
		UIManager.OpenMenuBuyDiamond();
		Assert.Equal("ダイヤ初回購入確認", CommonTitle());
		Find<PopupCommon>().OnNO();
		Run(() => Find<PopupDiamondBuyConfirmAge>() != null);
		Find<PopupDiamondBuyConfirmAge>().OnYES();
		Run(() => Find<PopupDiamondBuy>() != null);

		Restart();
		UIManager.OpenMenuBuyDiamond();
		Engine.RunFrames(2);
		Assert.NotNull(Find<PopupDiamondBuy>());
		Assert.Null(Find<PopupCommon>());
	}
}
