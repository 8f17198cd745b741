/*
 * Keeps one ad manager alive across scenes; it starts the analytics, ad and attribution SDKs,
 * loads ads in a timed sequence, and shows them on request. Each show method records the ad kind
 * and sets showingAds, then either calls the SDK or reports failure at once. The display listeners
 * registered in setCallbacks later pause or resume music and report the outcome through the static
 * events. Reward outcomes go to the trial-level or revive event, picked by the stored reward type,
 * while video and interstitial ads share one event. Focus callbacks catch an ad that ends with no
 * hide callback and count it as a failure.
 */
using UnityEngine;
using System.Collections;
using System.Timers;
using Heyzap;

public class AdsManagement : MonoBehaviour
{

    /// <summary>
    /// Raised with the outcome of a reward ad shown for RewardType.TrialLevel.
    /// </summary>
    public delegate void AdsActionTrialLevel(CallBackResult result);
    public static event AdsActionTrialLevel DoTrialLevel;

    /// <summary>
    /// Raised with the outcome of a reward ad shown for RewardType.PlayerRevive.
    /// </summary>
    public delegate void AdsActionPlayerRevive(CallBackResult result);
    public static event AdsActionPlayerRevive DoPlayerRevive;

    /// <summary>
    /// Raised for both video and interstitial ads, so a handler can't tell which kind finished.
    /// </summary>
    public delegate void AdsActionVideoComplete(CallBackResult result);
    public static event AdsActionVideoComplete DoAdsVideoComplete;

    /// <summary>
    /// Shared instance, set by the first Awake.
    /// </summary>
    public static AdsManagement adsManagement;

    /// <summary>
    /// True from any show call until the outcome coroutine has raised its event; OnApplicationFocus
    /// acts only while it is set.
    /// </summary>
    public bool showingAds = false;

    #region Private var
    /// <summary>
    /// Kept from the last showRewardAd call; it picks which reward event waitAdsRewardComplete
    /// raises.
    /// </summary>
    private RewardType rewardType;

    /// <summary>
    /// Tells checkIfAdsFail which completion path to take when focus returns with no hide callback.
    /// </summary>
    private ShowAdsType showAdsType;

    /// <summary>
    /// Set by the cross-promo load and fail events, and checked by showAlvaraCrossPromo.
    /// </summary>
    private bool isAlvaraCrossPromoAvailable = false;

    /// <summary>
    /// Set when focus is lost during an ad and cleared by any hide callback; if it is still set one
    /// second after focus returns, the ad counts as failed.
    /// </summary>
    private bool appNotFocusWhileShowAds = false;

    #endregion

    #region Unity Function

    void Awake()
    {
        // The first instance survives scene loads and becomes the shared one; any later copy
        // destroys its own GameObject.
        if (adsManagement == null)
        {
            DontDestroyOnLoad(gameObject);
            adsManagement = this;
        }
        else if (adsManagement != this)
        {
            Destroy(gameObject);
        }
    }

    // Use this for initialization
    void Start()
    {
        KHD.FlurryAnalytics.Instance.StartSession("YOUR_FLURRY_API_KEY", "YOUR_FLURRY_SECONDARY_KEY", false);

        // Automatic fetching is off, so ads load only through the fetch methods below.
        HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_DISABLE_AUTOMATIC_FETCHING);
        setCallbacks();

        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID("YOUR_APPSFLYER_APP_ID");
        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");

        StartCoroutine(fetchAdsAfterTime(0.3f));
    }


    /// <summary>
    /// Losing focus during an ad only sets the flag; regaining focus starts a one-second check,
    /// which a hide callback cancels by clearing the flag first.
    /// </summary>
    void OnApplicationFocus(bool hasFocus)
    {
        if (!hasFocus && showingAds == true)
        {
            appNotFocusWhileShowAds = true;
        }
        else if (hasFocus && showingAds == true)
        {
            StartCoroutine(checkIfAdsFail());
        }
    }

    IEnumerator checkIfAdsFail()
    {
        // Real-time wait, so Time.timeScale doesn't stretch it.
        yield return new WaitForSecondsRealtime(1f);
        if (appNotFocusWhileShowAds)
        {
            appNotFocusWhileShowAds = false;
            // Music is resumed here because no hide callback did it.
            DataManagement.dataManagement.MusicPause(false);
            if (showAdsType == ShowAdsType.VideoAd)
                StartCoroutine(waitAdsVideoComplete(CallBackResult.fail));
            else if (showAdsType == ShowAdsType.InterstitialAd)
                StartCoroutine(waitAdsVideoComplete(CallBackResult.fail));
            else if (showAdsType == ShowAdsType.RewardAd)
                StartCoroutine(waitAdsRewardComplete(CallBackResult.fail));
        }
    }
    

    void OnEnable()
    {
        // Subscribing in OnEnable and unsubscribing in OnDisable stops the plugin's static events
        // from reaching a disabled or destroyed manager.
        AlvaraPromoAndroid.AlvaraPromoImageVideoLoadSuccessEvent += AlvaraPromoImageVideoLoadSuccessEvent;
        AlvaraPromoAndroid.AlvaraPromoFailedEvent += AlvaraPromoFailedEvent;
    }

    void OnDisable()
    {
        AlvaraPromoAndroid.AlvaraPromoImageVideoLoadSuccessEvent -= AlvaraPromoImageVideoLoadSuccessEvent;
        AlvaraPromoAndroid.AlvaraPromoFailedEvent -= AlvaraPromoFailedEvent;
    }

    #endregion

    #region Private func
    
    /// <summary>
    /// With 0.3: reward fetch at 0.3 s, interstitial at 0.6 s, cross-promo init at 0.9 s, in real
    /// time.
    /// </summary>
    IEnumerator fetchAdsAfterTime(float duration)
    {
        yield return new WaitForSecondsRealtime(duration);
        fetchRewardAds();
        yield return new WaitForSecondsRealtime(duration);
        fetchInterstitialAds();
        yield return new WaitForSecondsRealtime(duration);
        InitAlvaRaCrossPromo();
    }

    public void InitAlvaRaCrossPromo()
    {
        AlvaraPromoAndroid.alvaraPromoAndroid.Initiation();
    }

    public void LogEvent(string eventName)
    {
        KHD.FlurryAnalytics.Instance.LogEvent(eventName);
    }

    public void AlvaraPromoImageVideoLoadSuccessEvent(string type)
    {
        isAlvaraCrossPromoAvailable = true;
    }

    public void AlvaraPromoFailedEvent(string error)
    {
        isAlvaraCrossPromoAvailable = false;
    }



    #endregion

    public void ShowMediation()
    {
        HeyzapAds.ShowMediationTestSuite();
    }

    public void showAlvaraCrossPromo()
    {
        // Shows nothing if no promo has loaded or the last load failed, and no event is raised.
        if (isAlvaraCrossPromoAvailable)
        {
            AlvaraPromoAndroid.alvaraPromoAndroid.ShowInterstitialPromo();
        }
    }

    #region Public function

    /// <summary>
    /// The fetch is skipped when an ad is already loaded, so repeated calls send no new request.
    /// </summary>
    public void fetchInterstitialAds()
    {
        if (!HZInterstitialAd.IsAvailable())
        {
            HZInterstitialAd.Fetch();
        }
    }

    /// <summary>
    /// Not part of the startup sequence.
    /// </summary>
    public void fetchVideoAds()
    {
        if (!HZVideoAd.IsAvailable())
        {
            HZVideoAd.Fetch();
        }
    }

    public void fetchRewardAds()
    {
        if (!HZIncentivizedAd.IsAvailable())
        {
            HZIncentivizedAd.Fetch();
        }
    }

    public void showVideoAds()
    {
        // State is set before the availability check, so both the failure path and later callbacks
        // see this ad kind.
        showAdsType = ShowAdsType.VideoAd;
        showingAds = true;
        if (HZVideoAd.IsAvailable())
        {
            HZVideoAd.Show();
        }
        else
        {
            // With no ad ready, failure goes through the same coroutine; fail has no wait before
            // its event, so the event fires inside this StartCoroutine call, before the method
            // returns.
            StartCoroutine(waitAdsVideoComplete(CallBackResult.fail));
        }
    }

    public void showInterstitialAd()
    {
        showAdsType = ShowAdsType.InterstitialAd;
        showingAds = true;
        if (HZInterstitialAd.IsAvailable())
        {
            HZInterstitialAd.Show();
        }
        else
        {
            StartCoroutine(waitAdsVideoComplete(CallBackResult.fail));
        }
    }


    public void showRewardAd(RewardType type)
    {
        showAdsType = ShowAdsType.RewardAd;
        rewardType = type;
        showingAds = true;
        if (HZIncentivizedAd.IsAvailable())
        {
            HZIncentivizedAd.Show();
        }
        else
        {
            StartCoroutine(waitAdsRewardComplete(CallBackResult.fail));
        }
    }

    #endregion

    #region Private func

    /// <summary>
    /// Success waits 0.8 s of real time before the event; failure raises it at once. showingAds is
    /// cleared only after the event, so handlers still see it as true.
    /// </summary>
    IEnumerator waitAdsVideoComplete(CallBackResult result)
    {
        if (result == CallBackResult.successful)
        {
            yield return new WaitForSecondsRealtime(0.8f);
        }
        if (DoAdsVideoComplete != null)
            DoAdsVideoComplete.Invoke(result);
        showingAds = false;
    }

    /// <summary>
    /// Same pattern with a 0.3 s wait; a rewardType other than the two handled raises no event but
    /// still clears showingAds.
    /// </summary>
    IEnumerator waitAdsRewardComplete(CallBackResult result)
    {
        if (result == CallBackResult.successful)
        {
            yield return new WaitForSecondsRealtime(0.3f);
        }
        if (rewardType == RewardType.TrialLevel)
        {
            if (DoTrialLevel != null)
                DoTrialLevel.Invoke(result);
        }
        else if (rewardType == RewardType.PlayerRevive)
        {
            if (DoPlayerRevive != null)
                DoPlayerRevive.Invoke(result);
        }
        showingAds = false;
    }

    void setCallbacks()
    {

        // The SDK reports state as strings: show pauses music; hide resumes it, clears the focus
        // flag and reports success; failed reports failure.
        HZInterstitialAd.AdDisplayListener interstitialListener = delegate (string adState, string tag)
        {
            if (adState.Equals("show"))
            {
                DataManagement.dataManagement.MusicPause(true);
            }
            if (adState.Equals("hide"))
            {
                appNotFocusWhileShowAds = false;
                DataManagement.dataManagement.MusicPause(false);
                StartCoroutine(waitAdsVideoComplete(CallBackResult.successful));
            }
            if (adState.Equals("failed"))
            {
                StartCoroutine(waitAdsVideoComplete(CallBackResult.fail));
            }
        };
        HZInterstitialAd.SetDisplayListener(interstitialListener);

        HZVideoAd.AdDisplayListener videoListener = delegate (string adState, string tag)
        {
            if (adState.Equals("show"))
            {
                DataManagement.dataManagement.MusicPause(true);
            }
            if (adState.Equals("hide"))
            {
                appNotFocusWhileShowAds = false;
                DataManagement.dataManagement.MusicPause(false);
                StartCoroutine(waitAdsVideoComplete(CallBackResult.successful));
            }
            if (adState.Equals("failed"))
            {
                StartCoroutine(waitAdsVideoComplete(CallBackResult.fail));
            }
        };
        HZVideoAd.SetDisplayListener(videoListener);

        // For reward ads, hide only resumes music; the outcome comes from the incentivized result
        // states, so closing the ad is not a success by itself.
        HZIncentivizedAd.AdDisplayListener incentivisedListener = delegate (string adState, string tag)
        {
            if (adState.Equals("show"))
            {
                DataManagement.dataManagement.MusicPause(true);
            }
            if (adState.Equals("hide"))
            {
                appNotFocusWhileShowAds = false;
                DataManagement.dataManagement.MusicPause(false);
            }
            if (adState.Equals("failed"))
            {
                StartCoroutine(waitAdsRewardComplete(CallBackResult.fail));
            }
            if (adState.Equals("incentivized_result_complete"))
            {
                StartCoroutine(waitAdsRewardComplete(CallBackResult.successful));
            }
            else if (adState.Equals("incentivized_result_incomplete"))
            {
                StartCoroutine(waitAdsRewardComplete(CallBackResult.fail));
            }
        };
        HZIncentivizedAd.SetDisplayListener(incentivisedListener);
    }

    #endregion


}
