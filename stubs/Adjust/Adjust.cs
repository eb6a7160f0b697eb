// Stands in for the Adjust SDK's tracking calls (com.adjust.sdk.Adjust, AdjustEvent) that
// AdjustEventManager makes: the events are kept in a list and sent nowhere.
using System.Collections.Generic;

namespace com.adjust.sdk
{
	public class AdjustEvent
	{
		public string eventToken;
		public double revenue;
		public string currency;

		public AdjustEvent(string eventToken)
		{
			this.eventToken = eventToken;
		}

		public void setRevenue(double amount, string currency)
		{
			revenue = amount;
			this.currency = currency;
		}
	}

	public class Adjust
	{
		public static readonly List<AdjustEvent> Tracked = new List<AdjustEvent>();

		public static void trackEvent(AdjustEvent adjustEvent)
		{
			Tracked.Add(adjustEvent);
		}
	}
}
