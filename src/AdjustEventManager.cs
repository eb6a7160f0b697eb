/*
 * Sends analytics events to the Adjust SDK by token. An overload also attaches a purchase amount
 * in yen.
 */
using UnityEngine;
using com.adjust.sdk;

public class AdjustEventManager
{

    public static string EVENT_FINISH_TUTRIAL = "ADJUST_EVENT_TOKEN_TUTORIAL"; // チュートリアル完了時
    public static string EVENT_PURCHASE = "ADJUST_EVENT_TOKEN_PURCHASE"; // 課金アイテム購入時

    public AdjustEventManager()
    {
    }

	/// <summary>
	/// Tracks an event with no revenue attached. The token is passed straight to AdjustEvent, for
	/// example one of the two constants above.
	/// </summary>
	public static void AdjustTrackEvent(string token)
	{
		Debug.Log("-------------------------------------------------- AdjustTrackEvent.AdjustTrackEvent(token : " + token + ")");
		com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent(token));
	}

	//支払い金額を計測
	public static void AdjustTrackEvent(string token , int price)
	{
		Debug.Log("-------------------------------------------------- AdjustTrackEvent.AdjustTrackEvent(token : " + token + " / price : " + price + ")");
		com.adjust.sdk.AdjustEvent eventObj = new com.adjust.sdk.AdjustEvent(token);
		// The int price is recorded as revenue in JPY, so 480 is sent as 480 yen.
		eventObj.setRevenue(price,"JPY");
		com.adjust.sdk.Adjust.trackEvent(eventObj);
	}
}
