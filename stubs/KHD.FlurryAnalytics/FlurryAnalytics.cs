// Stand-in for the KHD Flurry analytics plug-in (an analytics service): it records the session
// and the events logged, and prints each.
using System.Collections.Generic;
using UnityEngine;

namespace KHD
{
    public class FlurryAnalytics
    {
        public static FlurryAnalytics Instance = new FlurryAnalytics();

        public List<string> events = new List<string>();
        public string sessionKey;

        public void StartSession(string apiKey, string secondaryKey, bool sendErrors)
        {
            sessionKey = apiKey;
            Debug.Log("Flurry session started");
        }

        public void LogEvent(string eventName)
        {
            events.Add(eventName);
            Debug.Log("Flurry event: " + eventName);
        }
    }
}
