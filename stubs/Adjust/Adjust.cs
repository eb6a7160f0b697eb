// Stands in for the Adjust SDK's tracking calls (com.adjust.sdk.Adjust, AdjustEvent) that
// AdjustEventManager makes: nothing is kept or sent.
namespace com.adjust.sdk
{
	public class AdjustEvent
	{
		public AdjustEvent(string eventToken)
		{
		}

		public void setRevenue(double amount, string currency)
		{
		}
	}

	public class Adjust
	{
		public static void trackEvent(AdjustEvent adjustEvent)
		{
		}
	}
}
