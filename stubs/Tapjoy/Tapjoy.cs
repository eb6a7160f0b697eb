// Stands in for the Tapjoy SDK's purchase tracking (TapjoyUnity.Tapjoy.TrackPurchase) that the diamond
// shop calls after a completed purchase: nothing is kept or sent.
namespace TapjoyUnity
{
	public static class Tapjoy
	{
		public static void TrackPurchase(string productId, string currencyCode, double productPrice, string campaignId)
		{
		}
	}
}
