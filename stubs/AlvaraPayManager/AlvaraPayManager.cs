// Stand-in for the studio's payment plug-in (a billing service): its results come only as these
// events, and nothing here raises them, so nothing is ever paid through it.
using System;

public static class AlvaraPayManager
{
    public static event Action<CallBackResult> AlvaraPayUnlockKey;
    public static event Action<CallBackResult> AlvaraPayRemoveAds;
}
