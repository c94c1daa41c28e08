/*
 * Sends gameplay and purchase events to analytics services through one shared instance that is
 * created on first use. Most Track methods build a dictionary keyed by looked-up strings and pass
 * it to SendEvent. SendEvent forwards to Unity Analytics custom events only while
 * ConfigData.Current exists and its ReferralMinStep is nonzero. TrackRevenue, TrackTransaction and
 * the Adjust calls in TrackDuration and TrackWaitDuration skip that check. The session methods
 * share _sessionStart, so StartSessionTimer must run before TrackSessionDuration or
 * TrackSessionTime. Duration-based events reduce a TimeSpan to a coarse label through
 * GetDayBucket.
 */
using System;
using System.Collections.Generic;
using com.adjust.sdk;
using Mineria.Data;

public sealed class AnalyticsTracker : DisposableObject
{
    /// <summary>
    /// Value of Unity's realtimeSinceStartup, in seconds, taken by StartSessionTimer. It stays 0
    /// until then, so elapsed readings taken earlier count from app start.
    /// </summary>
    private float _sessionStart;
    private static object _syncRoot = new object();
    private static AnalyticsTracker _instance = null;

    /// <summary>
    /// Checks twice. The unlocked null test skips the lock once the instance exists. The second
    /// test, inside the lock, stops two threads that both passed the first test from each creating
    /// an instance.
    /// </summary>
    public static AnalyticsTracker GetInstance()
    {
        if (_instance == null)
        {
            lock (_syncRoot)
            {
                if (_instance == null)
                {
                    _instance = new AnalyticsTracker();
                }
            }
        }
        return _instance;
    }

    protected override void _DisposeInternal()
    {
    }

    private void SendEvent(string eventName, IDictionary<string, object> parameters)
    {
        // Custom events go out only when a config is loaded and its ReferralMinStep is nonzero.
        // Otherwise the event is dropped with nothing stored for later.
        if (ConfigData.Current != null && ConfigData.Current.ReferralMinStep != 0)
        {
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, parameters);
        }
    }

    public void TrackToggle(bool enabled, int value)
    {
        string eventName = MessageFactory.LookupString(1648912787);
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(MessageFactory.LookupString(1648912768), enabled);
        parameters.Add(MessageFactory.LookupString(1648912817), value);
        SendEvent(eventName, parameters);
    }

    /// <summary>
    /// Reports to AppsFlyer and Adjust directly, without the SendEvent gate. The AppsFlyer
    /// dictionary holds only strings, so quantity and price are turned into text here, with price
    /// formatted by a looked-up format string. The last entry is a fixed pair of looked-up strings.
    /// </summary>
    public void TrackRevenue(string productId, int quantity, string currency, float price)
    {
        Dictionary<string, string> values = new Dictionary<string, string>();
        values.Add(MessageFactory.LookupString(1648912829), productId);
        values.Add(MessageFactory.LookupString(1648912723), quantity.ToString());
        values.Add(MessageFactory.LookupString(1648912711), currency);
        values.Add(MessageFactory.LookupString(1648912761), price.ToString(MessageFactory.LookupString(1648912744)));
        values.Add(MessageFactory.LookupString(1648912659), MessageFactory.LookupString(1648904903));
        AppsFlyer.trackRichEvent(MessageFactory.LookupString(1648912645), values);
        // The Adjust event carries the raw float price as revenue, together with the same currency
        // code.
        AdjustEvent adjustEvent = new AdjustEvent(MessageFactory.LookupString(1648912695));
        adjustEvent.setRevenue(price, currency);
        Adjust.trackEvent(adjustEvent);
    }

    /// <summary>
    /// Passes straight through to Unity Analytics, with no config gate.
    /// </summary>
    public void TrackTransaction(string productId, decimal amount, string currency, string receipt, string signature)
    {
        UnityEngine.Analytics.Analytics.Transaction(productId, amount, currency, receipt, signature);
    }

    public void TrackPurchase(string productId, string currency, decimal price, long count, TimeSpan sinceStart, bool isFirst)
    {
        string eventName = MessageFactory.LookupString(1648912674);
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(MessageFactory.LookupString(1648912592), productId);
        parameters.Add(MessageFactory.LookupString(1648912607), currency);
        parameters.Add(MessageFactory.LookupString(1648912591), price);
        // Count is sent as text: a looked-up prefix joined to the number, so 3 becomes that prefix
        // followed by "3".
        parameters.Add(MessageFactory.LookupString(1648912635), MessageFactory.LookupString(1648912621) + count);
        // Time since start is reported as a coarse day label, not as raw time.
        parameters.Add(MessageFactory.LookupString(1648912536), GetDayBucket(sinceStart));
        parameters.Add(MessageFactory.LookupString(1648912524), isFirst);
        SendEvent(eventName, parameters);
    }

    /// <summary>
    /// Reports the seconds elapsed since StartSessionTimer. TrackSessionTime computes the same
    /// value but sends it under a different event name.
    /// </summary>
    public void TrackSessionDuration()
    {
        string eventName = MessageFactory.LookupString(1648912544);
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(MessageFactory.LookupString(1648912465), UnityEngine.Time.realtimeSinceStartup - _sessionStart);
        SendEvent(eventName, parameters);
    }

    public void StartSessionTimer()
    {
        _sessionStart = UnityEngine.Time.realtimeSinceStartup;
    }

    public void TrackSessionTime()
    {
        string eventName = MessageFactory.LookupString(1648912474);
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(MessageFactory.LookupString(1648912465), UnityEngine.Time.realtimeSinceStartup - _sessionStart);
        SendEvent(eventName, parameters);
    }

    public void TrackDurationWithCount(long count, TimeSpan duration)
    {
        string eventName = MessageFactory.LookupString(1648912635);
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        // Uses the same count prefix and the same day label as TrackPurchase, under its own
        // parameter key.
        parameters.Add(MessageFactory.LookupString(1648912454), MessageFactory.LookupString(1648912621) + count);
        parameters.Add(MessageFactory.LookupString(1648912536), GetDayBucket(duration));
        SendEvent(eventName, parameters);
    }

    public void TrackCountAndName(int count, string name)
    {
        // Builds the same two parameters as TrackEntry; the two methods differ only in event name.
        string eventName = MessageFactory.LookupString(1648912498);
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(MessageFactory.LookupString(1648912480), MessageFactory.LookupString(1648912493) + count);
        parameters.Add(MessageFactory.LookupString(1648912409), name);
        SendEvent(eventName, parameters);
    }

    public void TrackEntry(int count, string name)
    {
        string eventName = MessageFactory.LookupString(1648912386);
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(MessageFactory.LookupString(1648912480), MessageFactory.LookupString(1648912493) + count);
        parameters.Add(MessageFactory.LookupString(1648912409), name);
        SendEvent(eventName, parameters);
    }

    public void TrackAmount(long amount)
    {
        string eventName = MessageFactory.LookupString(1648912432);
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(MessageFactory.LookupString(1648912817), amount);
        SendEvent(eventName, parameters);
    }

    public void TrackDuration(TimeSpan duration)
    {
        string eventName = MessageFactory.LookupString(1648912447);
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(MessageFactory.LookupString(1648912536), GetDayBucket(duration));
        SendEvent(eventName, parameters);
        // Also fires an Adjust event, which is sent even when SendEvent drops the custom event.
        // TrackWaitDuration does the same with its own event names.
        AdjustEvent adjustEvent = new AdjustEvent(MessageFactory.LookupString(1648912430));
        Adjust.trackEvent(adjustEvent);
    }

    public void TrackWaitDuration(TimeSpan duration)
    {
        string eventName = MessageFactory.LookupString(1648913373);
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(MessageFactory.LookupString(1648912536), GetDayBucket(duration));
        SendEvent(eventName, parameters);
        AdjustEvent adjustEvent = new AdjustEvent(MessageFactory.LookupString(1648913354));
        Adjust.trackEvent(adjustEvent);
    }

    /// <summary>
    /// Under 7 whole days gives the day count followed by a looked-up suffix. 7 to 13 days gives
    /// one fixed label, 14 to 30 another, and over 30 a last one. TimeSpan.Days truncates, so 6
    /// days 23 hours gives the "6" label and 13 days 23 hours falls in the 7 to 13 bucket. A
    /// negative span gives a zero or negative count label.
    /// </summary>
    private string GetDayBucket(TimeSpan duration)
    {
        string bucket;
        int days = duration.Days;
        if (days < 7)
        {
            bucket = days + MessageFactory.LookupString(1648913401);
        }
        else if (days < 14)
        {
            bucket = MessageFactory.LookupString(1648913381);
        }
        else if (days <= 30)
        {
            bucket = MessageFactory.LookupString(1648913301);
        }
        else
        {
            bucket = MessageFactory.LookupString(1648913284);
        }
        return bucket;
    }

    public void TrackMetrics(double first, double second, double third)
    {
        string eventName = MessageFactory.LookupString(1648913333);
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(MessageFactory.LookupString(1648913315), first);
        parameters.Add(MessageFactory.LookupString(1648913326), second);
        parameters.Add(MessageFactory.LookupString(1648913245), third);
        SendEvent(eventName, parameters);
    }

    public void TrackCount(int count)
    {
        string eventName = MessageFactory.LookupString(1648913227);
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        // Count is prefixed with a different looked-up string than the one used by the purchase
        // events.
        parameters.Add(MessageFactory.LookupString(1648913272), MessageFactory.LookupString(1648913252) + count);
        SendEvent(eventName, parameters);
    }
}
