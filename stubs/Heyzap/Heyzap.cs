// Stand-in for the Heyzap ads SDK (an ad service): Fetch loads one ad, Show reports "show", then
// "hide" (a rewarded ad reports "incentivized_result_complete" first) and uses the ad up. Each
// fetch and each show of a loaded ad prints.
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_DISABLE_AUTOMATIC_FETCHING = 1;

        public static void Start(string publisherId, int options)
        {
            Debug.Log("Heyzap started, options " + options);
        }

        public static void ShowMediationTestSuite()
        {
            Debug.Log("Heyzap mediation test suite shown");
        }
    }

    /// <summary>One ad slot: its kind, loaded or not, and the listener its display states go to.</summary>
    class AdSlot
    {
        readonly string kind;
        public bool loaded;
        public System.Action<string, string> listener;

        public AdSlot(string kind) { this.kind = kind; }

        public void Fetch()
        {
            loaded = true;
            Debug.Log("Heyzap " + kind + " ad fetched");
        }

        public void Show(params string[] states)
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("Heyzap " + kind + " ad shown");
            foreach (string state in states)
            {
                if (listener != null) listener(state, "default");
            }
        }
    }

    public static class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string state, string tag);
        static AdSlot slot = new AdSlot("interstitial");
        public static void Fetch() { slot.Fetch(); }
        public static bool IsAvailable() { return slot.loaded; }
        public static void SetDisplayListener(AdDisplayListener listener) { slot.listener = (s, t) => listener(s, t); }
        public static void Show() { slot.Show("show", "hide"); }
    }

    public static class HZVideoAd
    {
        public delegate void AdDisplayListener(string state, string tag);
        static AdSlot slot = new AdSlot("video");
        public static void Fetch() { slot.Fetch(); }
        public static bool IsAvailable() { return slot.loaded; }
        public static void SetDisplayListener(AdDisplayListener listener) { slot.listener = (s, t) => listener(s, t); }
        public static void Show() { slot.Show("show", "hide"); }
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string state, string tag);
        static AdSlot slot = new AdSlot("incentivized");
        public static void Fetch() { slot.Fetch(); }
        public static bool IsAvailable() { return slot.loaded; }
        public static void SetDisplayListener(AdDisplayListener listener) { slot.listener = (s, t) => listener(s, t); }
        public static void Show() { slot.Show("show", "incentivized_result_complete", "hide"); }
    }
}
