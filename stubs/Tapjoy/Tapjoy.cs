// Stands in for the Tapjoy SDK's purchase tracking (TapjoyUnity.Tapjoy.TrackPurchase) that the diamond
// shop calls after a completed purchase: the purchases are kept in a list and sent nowhere.
using System.Collections.Generic;

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		/// <summary>Each tracked purchase: product id, currency, price.</summary>
		public static readonly List<string> TrackedPurchases = new List<string>();

		public static void TrackPurchase(string productId, string currencyCode, double productPrice, string campaignId)
		{
			TrackedPurchases.Add(productId + " " + currencyCode + " " + productPrice);
		}
	}
}
