// Stand-in for the AppsFlyer analytics SDK, written from the game's calls: it keeps the settings
// and the tracked events in memory and sends nothing anywhere.
using System.Collections.Generic;

public static class AppsFlyer
{
    public static string AppsFlyerKey { get; private set; }
    public static string AppID { get; private set; }
    public static string CustomerUserID { get; private set; }
    public static string CurrencyCode { get; private set; }

    /// <summary>Events tracked so far: name and values.</summary>
    public static readonly List<KeyValuePair<string, Dictionary<string, string>>> TrackedEvents = new List<KeyValuePair<string, Dictionary<string, string>>>();

    public static void setAppsFlyerKey(string key)
    {
        AppsFlyerKey = key;
    }

    public static void setAppID(string appID)
    {
        AppID = appID;
    }

    public static void setCustomerUserID(string id)
    {
        CustomerUserID = id;
    }

    public static void setCurrencyCode(string currencyCode)
    {
        CurrencyCode = currencyCode;
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        TrackedEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, eventValues));
    }
}
