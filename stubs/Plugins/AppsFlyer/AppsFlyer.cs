// Stand-in for the AppsFlyer analytics SDK, written from the game's calls: it takes the settings and the tracked
// events and sends nothing anywhere.
using System.Collections.Generic;

public static class AppsFlyer
{
    public static void setAppsFlyerKey(string key)
    {
    }

    public static void setAppID(string appID)
    {
    }

    public static void setCustomerUserID(string id)
    {
    }

    public static void setCurrencyCode(string currencyCode)
    {
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
    }
}
