// Stand-in for the studio's cross-promotion plug-in (an ad service): Initiation loads the promo
// and reports the load; showing it prints.
using System;
using UnityEngine;

public class AlvaraPromoAndroid
{
    public static AlvaraPromoAndroid alvaraPromoAndroid = new AlvaraPromoAndroid();

    public static event Action<string> AlvaraPromoImageVideoLoadSuccessEvent;
    public static event Action<string> AlvaraPromoFailedEvent;

    bool loaded;

    public void Initiation()
    {
        loaded = true;
        if (AlvaraPromoImageVideoLoadSuccessEvent != null) AlvaraPromoImageVideoLoadSuccessEvent("image");
    }

    public void ShowInterstitialPromo()
    {
        if (!loaded)
        {
            if (AlvaraPromoFailedEvent != null) AlvaraPromoFailedEvent("not loaded");
            return;
        }
        Debug.Log("Cross promotion shown");
    }
}
