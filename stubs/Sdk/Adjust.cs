// Stand-in for the Adjust analytics SDK (namespace com.adjust.sdk): events are recorded, nothing is sent.
using System.Collections.Generic;

namespace com.adjust.sdk
{
    public sealed class AdjustEvent
    {
        public readonly string EventToken;
        public double? Revenue;
        public string Currency;

        public AdjustEvent(string eventToken)
        {
            EventToken = eventToken;
        }

        public void setRevenue(double amount, string currency)
        {
            Revenue = amount;
            Currency = currency;
        }
    }

    public static class Adjust
    {
        public static readonly List<AdjustEvent> Tracked = new List<AdjustEvent>();

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            lock (Tracked)
            {
                Tracked.Add(adjustEvent);
            }
        }
    }
}
