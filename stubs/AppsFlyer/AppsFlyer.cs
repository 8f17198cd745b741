// Stand-in for the AppsFlyer SDK (an analytics service): it records its keys and the start of
// tracking.
using UnityEngine;

public static class AppsFlyer
{
    public static string devKey, appId;
    public static bool started;

    public static void setAppsFlyerKey(string key) { devKey = key; }
    public static void setAppID(string id) { appId = id; }

    public static void init(string key)
    {
        started = true;
        Debug.Log("AppsFlyer tracking started");
    }
}
