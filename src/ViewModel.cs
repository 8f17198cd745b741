/*
 * Drives the menus and in-game panels of several UI canvases: the same component sits on the
 * level, settings, stats, rate, complete, main and pause canvases, and Awake, Start, Update and
 * OnDestroy branch on which canvas it is attached to, matched by reference or by name. During
 * play, pausing leads to a ResumeAfterTime countdown and then a WarmupTimeScale ramp back to full
 * speed. A death leads to a revive countdown, then either a rewarded ad and RevivePlayer or the
 * game-over panel. The coroutine handles, the game-over flag and the Android back-key state are
 * static, so every instance shares them, and whichever canvas last set androidBackType decides
 * what the back key does next. Settings and progress are read from and written to
 * DataManagement.dataManagement, and the ad and purchase callbacks are subscribed in Start and
 * removed in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.SceneManagement;
using Prime31.TransitionKit;
using NAsoft_EasyFlow;
using System.IO;
using LitJson;

/// <summary>
/// One component shared by several canvases; which of the fields below are assigned depends on the
/// canvas the instance is attached to, so a method that reads a private panel reference only works
/// on the canvas whose Awake branch looked it up.
/// </summary>
public class ViewModel : MonoBehaviour
{
    // Main menu group
    public GameObject uiCamera;
    /// <summary>
    /// Scene-assigned panels and controls, wired in the Inspector; the pause, game-over, revive and
    /// resume objects are used by the in-game canvases, the rest by the level-select scene.
    /// </summary>
    public GameObject pauseBackground;
    public GameObject gameOverBackground;
    public GameObject resumeProgress;
    public GameObject reviveBackground;
    public GameObject reviveProgress;
    public GameObject pauseButton;
    public GameObject levelCanvas;
    public GameObject settingsCanvas;
    public GameObject statsCanvas;
    public GameObject rateCanvas;
    public GameObject completeCanvas;
    public GameObject ToggleMusic;
    public GameObject ToggleSound;
    public GameObject ToggleiCloud;
    public GameObject ToggleReplay;
    public GameObject CrystalText;
    public Button gameCenterButton;
    public Button googleGameButton;
    public Button everyplayButton;

    /// <summary>
    /// Private panel references found by child name in Awake; each stays null on any canvas whose
    /// Awake branch does not assign it.
    /// </summary>
    private GameObject settingsBackground;
    private GameObject languageBackground;
    private GameObject creditBackground;
    private GameObject resetBackground;
    private GameObject resetMenu;
    private GameObject statsBackground;
    private GameObject rateMenu;
    private GameObject unlockBackground;
    private GameObject unlockMenu;

    /// <summary>
    /// The cover carousel and its collider, used to find the current cover index and to block taps
    /// on covers while the unlock popup is open.
    /// </summary>
    private GameObject easyFlowCollider;
    private EasyFlow easyflow;

    /// <summary>
    /// Found by name in Start only when the complete screen is being shown, then stopped or
    /// restored when that screen is closed; either may be absent from the scene.
    /// </summary>
    private GameObject fireworks;
    private GameObject snowflake;

    /// <summary>
    /// Static so the main and pause canvases see the same handles; a non-null showReviveRoutine
    /// means the revive countdown is running, and Button_Pause_Clicked refuses to pause while it
    /// does.
    /// </summary>
    private static Coroutine showReviveRoutine;
    private static Coroutine warmupRoutine;
    private static Coroutine resumeRoutine;
    /// <summary>
    /// Set as soon as a game-over is scheduled so a pause request during the game-over delay is
    /// ignored; each Start resets it to false.
    /// </summary>
    private static bool showGameOver;

	/// <summary>
	/// Set when the achievements UI is opened, so the next focus return on the level canvas
	/// re-checks the social login once.
	/// </summary>
	private bool showAchievement;

    /// <summary>
    /// Shared state for the Android back key: each menu that opens or closes sets it, and Update on
    /// each canvas only acts when this value matches the canvas it is on.
    /// </summary>
    private static AndroidBackType androidBackType;

    #region UnityObjectsFunctions

    /// <summary>
    /// Looks up only the child panels the current canvas needs, found by child name, so renaming a
    /// child in the scene makes the matching Find return null and the following .gameObject throw.
    /// </summary>
    public void Awake()
    {   // Awake function is run before Start function, is more suitable for references declaration
        if (gameObject == levelCanvas)
        {
            settingsBackground = settingsCanvas.transform.Find("Background").gameObject;
            languageBackground = settingsCanvas.transform.Find("BackgroundLang").gameObject;
            creditBackground = settingsCanvas.transform.Find("BackgroundCredit").gameObject;
            statsBackground = statsCanvas.transform.Find("Background").gameObject;
            rateMenu = rateCanvas.transform.Find("BackgroundRate").transform.Find("MenuFrame").gameObject;
            // The EasyFlow carousel is reached through the HorizontalScrollSnap's EasyFlowPanel;
            // its currentIndex later selects the cover for trial play, rate and unlock.
            easyflow = levelCanvas.transform.Find("Horizontal Scroll Snap").gameObject.GetComponent<HorizontalScrollSnap>().EasyFlowPanel.GetComponent<EasyFlow>();
            easyFlowCollider = easyflow.transform.Find("Collider").gameObject;
            unlockBackground = levelCanvas.transform.Find("BackgroundUnlock").gameObject;
            unlockMenu = unlockBackground.transform.Find("MenuFrame").gameObject;
        }
        else if (gameObject == settingsCanvas)
        {
            settingsBackground = settingsCanvas.transform.Find("Background").gameObject;
            languageBackground = settingsCanvas.transform.Find("BackgroundLang").gameObject;
            creditBackground = settingsCanvas.transform.Find("BackgroundCredit").gameObject;
            resetBackground = settingsCanvas.transform.Find("BackgroundReset").gameObject;
            resetMenu = resetBackground.transform.Find("MenuFrame").gameObject;
            // The preload panel and the language panel are turned on here and turned off again by
            // Start about one frame later (0.016 s realtime), so they are active only briefly at
            // load.
            settingsCanvas.transform.Find("BackgroundPreload").gameObject.SetActive(true);
            languageBackground.SetActive(true);
        }
        else if (gameObject == statsCanvas)
        {
            statsBackground = statsCanvas.transform.Find("Background").gameObject;
            // Enabled here and disabled by Start about one frame later, like the settings preload
            // panels.
            statsBackground.SetActive(true);
        }
        else if (gameObject == rateCanvas)
        {
            rateMenu = rateCanvas.transform.Find("BackgroundRate").transform.Find("MenuFrame").gameObject;
            easyflow = levelCanvas.transform.Find("Horizontal Scroll Snap").gameObject.GetComponent<HorizontalScrollSnap>().EasyFlowPanel.GetComponent<EasyFlow>();
        }
        else if (gameObject == completeCanvas)
        {
            easyflow = levelCanvas.transform.Find("Horizontal Scroll Snap").gameObject.GetComponent<HorizontalScrollSnap>().EasyFlowPanel.GetComponent<EasyFlow>();
        }
    }

    /// <summary>
    /// Fills UI values from saved data and wires event handlers, again by canvas; the branches run
    /// after every Awake in the scene, so references found in Awake are ready here.
    /// </summary>
    public void Start()
    {   // Start function is called after Awake function is run
        if (gameObject == levelCanvas)
        {   // This scene has HorizontalScrollSnap component, call Start function only after it was initiated
            // Each toggle shows "on" when the matching setting is not muted or disabled, the
            // inverse of the stored flag; the Toggle_*_Changed handlers invert it back when
            // saving.
            ToggleMusic.GetComponent<Toggle>().isOn = DataManagement.dataManagement.musicMute ? false : true;
            ToggleSound.GetComponent<Toggle>().isOn = DataManagement.dataManagement.soundMute ? false : true;
            ToggleiCloud.GetComponent<Toggle>().isOn = DataManagement.dataManagement.saveInLocal ? false : true;
            ToggleReplay.GetComponent<Toggle>().isOn = DataManagement.dataManagement.disableReplay ? false : true;
            // Sums the collected coins over the first totalLevel entries, e.g. 3, 0 and 5 for
            // three levels shows 8.
            int totalCoin = 0;
            for (int i = 0; i < DataManagement.totalLevel; i++)
            {
                totalCoin += DataManagement.dataManagement.totalCoins[i];
            }
            CrystalText.GetComponent<Text>().text = totalCoin.ToString();
            // Update second button in social achievement
            if (everyplayButton)
            {
                // The replay button is shown only where the Everyplay recorder reports support.
                everyplayButton.gameObject.SetActive(Everyplay.IsSupported());
            }
            // The Game Center button is always hidden here; the Google button's sprite reflects
            // whether the social user is signed in.
            gameCenterButton.gameObject.SetActive(false);
            if (Social.localUser.authenticated)
            {
                googleGameButton.gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("ggsButton");
            }
            else
            {
                googleGameButton.gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("ggsSigninButton");
            }
            // For a Simplified Chinese system language, the Twitter and Facebook buttons are
            // hidden and the Weibo button is shown.
            if (Application.systemLanguage == SystemLanguage.ChineseSimplified)
            {
                levelCanvas.transform.Find("TwitterButton").gameObject.SetActive(false);
                levelCanvas.transform.Find("FacebookButton").gameObject.SetActive(false);
                levelCanvas.transform.Find("WeiboButton").gameObject.SetActive(true);
            }
        }
        else if (gameObject == completeCanvas)
        {   // This scene has HorizontalScrollSnap component, call Start function only after it was initiated
            // gameComplete is consumed here and cleared at once, so returning to this scene later
            // shows the level canvas instead of the complete screen again.
            if (DataManagement.dataManagement.gameComplete)
            {
                DataManagement.dataManagement.gameComplete = false;
                levelCanvas.SetActive(false);
                completeCanvas.SetActive(true);

                fireworks = GameObject.Find("Fireworks");
                if (fireworks)
                {
                    fireworks.GetComponent<ParticleSystem>().Play();
                }
                snowflake = GameObject.Find("Snowflake");
                if (snowflake)
                {
                    snowflake.SetActive(false);
                }

                Transform foreground = completeCanvas.transform.GetChild(0);
                GameObject completeText = foreground.transform.Find("Text").gameObject;
                GameObject levelText = foreground.transform.Find("LevelText").gameObject;
                GameObject attemptText = foreground.transform.Find("AttemptText").gameObject;
                GameObject jumpText = foreground.transform.Find("JumpText").gameObject;

                completeText.GetComponent<Text>().text = DataManagement.dataManagement.languageManager.GetString("Well Done!");
                levelText.GetComponent<Text>().text = DataManagement.dataManagement.languageManager.GetString("Level ") + DataManagement.dataManagement.currentLevel.ToString();
                attemptText.GetComponent<Text>().text = DataManagement.dataManagement.languageManager.GetString("Total Attempts: ") + DataManagement.dataManagement.currentAttempt.ToString();
                jumpText.GetComponent<Text>().text = DataManagement.dataManagement.languageManager.GetString("Total Jumps: ") + DataManagement.dataManagement.currentJump.ToString();

                // Display current level total coin
                GameObject crystalText = foreground.transform.Find("CrystalText").gameObject;
                // For levels 1, 5 and 12 the crystal counter is hidden; for any other level it
                // reads as collected over a fixed 6, e.g. 4 collected shows "4/6".
                if (DataManagement.dataManagement.currentLevel == 1 ||
                    DataManagement.dataManagement.currentLevel == 5 ||
                    DataManagement.dataManagement.currentLevel == 12)
                {
                    crystalText.SetActive(false);
                }
                else
                {
                    crystalText.GetComponent<Text>().text = DataManagement.dataManagement.currentCoin.ToString() + "/" + "6";
                }
                // The back key on this screen moves on to the level view, and ads are preloaded
                // for what follows.
                androidBackType = AndroidBackType.Complete;
                AdsManagement.adsManagement.fetchInterstitialAds();
                AdsManagement.adsManagement.fetchRewardAds();
            }
            else
            {
                // Without a fresh completion, the level view is shown and the back key quits the
                // app.
                levelCanvas.SetActive(true);
                completeCanvas.SetActive(false);
                androidBackType = AndroidBackType.Level;
            }
        }
        else if (gameObject == settingsCanvas)
        {
            // These locals shadow the Inspector fields of the same name for the rest of this
            // branch.
            GameObject ToggleiCloud = settingsBackground.transform.Find("ToggleiCloud").gameObject;
            GameObject ToggleReplay = settingsBackground.transform.Find("ToggleReplay").gameObject;
            GameObject LanguageButton = settingsBackground.transform.Find("LanguageButton").gameObject;
            GameObject ResetButton = settingsBackground.transform.Find("ResetButton").gameObject;
            GameObject RemoveAdsButton = settingsBackground.transform.Find("RemoveAdsButton").gameObject;
            GameObject RestorePurchaseButton = settingsBackground.transform.Find("RestorePurchaseButton").gameObject;

            // Remove ToggleiCloud and RestorePurchaseButton
            ToggleiCloud.gameObject.SetActive(false);
            // The two hidden controls leave a gap, so the items below are moved up one slot in a
            // chain.
            RestorePurchaseButton.gameObject.SetActive(false);

            // Adjust element position
            RemoveAdsButton.transform.localPosition = ResetButton.transform.localPosition;
            // Order matters: each control takes the position the one above it still holds, e.g.
            // RemoveAds moves to Reset's slot before Reset itself moves up to Language's slot;
            // reversing the order would stack controls on one position.
            ResetButton.transform.localPosition = LanguageButton.transform.localPosition;
            LanguageButton.transform.localPosition = ToggleReplay.transform.localPosition;
            ToggleReplay.transform.localPosition = ToggleiCloud.transform.localPosition;

            // Started by name so they can be stopped by name; each hides its panel after about one
            // frame.
            StartCoroutine("DisableAfterTime", languageBackground);
            StartCoroutine("DisableAfterTime", settingsCanvas.transform.Find("BackgroundPreload").gameObject);
        }
        else if (gameObject == statsCanvas)
        {
            StartCoroutine("DisableAfterTime", statsBackground);
        }
        else if (gameObject.name == "Main Canvas")
        {
            // Entering a new game scene clears the static coroutine handles, which may still point
            // at coroutines from the previous scene, and the back key starts in the Playing state.
            showReviveRoutine = null;
            warmupRoutine = null;
            resumeRoutine = null;
            androidBackType = AndroidBackType.Playing;
        }

        // Subscriptions here are mirrored exactly by OnDestroy, so any canvas condition changed
        // here has to change there too.
        if (gameObject.name == "Pause Canvas" || gameObject == levelCanvas)
        {
            Purchaser.OnRemoveAds += OnRemoveAds;
            if (gameObject == levelCanvas)
            {
                AdsManagement.DoTrialLevel += DoTrialLevel;
            }
            if (gameObject.name == "Pause Canvas")
            {
                // Watch rewarded video add in pause menu
                AdsManagement.DoPlayerRevive += DoPlayerRevive;
                AdsManagement.DoAdsVideoComplete += DoAdsVideoComplete;

                // In trial play, the pause panel's restart button and the game-over and revive
                // panels' next buttons are hidden.
                if (DataManagement.dataManagement.trialPlay)
                {
                    GameObject RestartButton = pauseBackground.transform.Find("RestartButton").gameObject;
                    RestartButton.SetActive(false);
                    GameObject NextButton = gameOverBackground.transform.Find("NextButton").gameObject;
                    NextButton.SetActive(false);
                    NextButton = reviveBackground.transform.Find("NextButton").gameObject;
                    NextButton.SetActive(false);
                }
            }
        }
        // Runs for every canvas, so any scene load clears a game-over flag left from the previous
        // scene.
        showGameOver = false;
    }

    /// <summary>
    /// Removes the handlers added in Start under the same canvas conditions, so the static events
    /// stop calling into a destroyed canvas.
    /// </summary>
    private void OnDestroy()
    {
        if (gameObject.name == "Pause Canvas" || gameObject == levelCanvas)
        {
            Purchaser.OnRemoveAds -= OnRemoveAds;
            if (gameObject == levelCanvas)
            {
                AdsManagement.DoTrialLevel -= DoTrialLevel;
            }
            if (gameObject.name == "Pause Canvas")
            {
                AdsManagement.DoPlayerRevive -= DoPlayerRevive;
                AdsManagement.DoAdsVideoComplete -= DoAdsVideoComplete;
            }
        }
    }

    /// <summary>
    /// Joystick buttons toggle pause on the main canvas, and the Android back key is routed by the
    /// shared androidBackType.
    /// </summary>
    private void Update()
    {
        if (gameObject.name == "Main Canvas")
        {
            if (Input.GetKeyDown(KeyCode.JoystickButton15)
                || Input.GetKeyDown(KeyCode.JoystickButton0))
            {
                // A time scale of exactly zero means the game is paused, since only
                // Button_Pause_Clicked and Button_BackToLevel_Clicked set it to zero.
                if (Time.timeScale == 0f)
                {
                    Button_Resume_Clicked();
                }
                else
                {
                    Button_Pause_Clicked();
                }
            }
        }

        // Every canvas receives the same key press; the name check in each case makes only the
        // canvas that owns the current state respond, e.g. Stats only acts on "Stats Canvas".
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            switch (androidBackType)
            {
                case AndroidBackType.Settings:
                    if (gameObject.name == "Settings Canvas")
                    {
                        Button_SettingsBack_Clicked();
                    }
                    break;
                case AndroidBackType.Language:
                    if (gameObject.name == "Settings Canvas")
                    {
                        Button_LanguageBack_Clicked();
                    }
                    break;
                case AndroidBackType.Credit:
                    if (gameObject.name == "Settings Canvas")
                    {
                        Button_CreditBack_Clicked();
                    }
                    break;
                case AndroidBackType.Stats:
                    if (gameObject.name == "Stats Canvas")
                    {
                        Button_StatsBack_Clicked();
                    }
                    break;
                case AndroidBackType.Complete:
                    if (gameObject.name == "Complete Canvas")
                    {
                        Button_NextLevel_Clicked();
                    }
                    break;
                case AndroidBackType.Pause:
                    if (gameObject.name == "Main Canvas")
                    {
                        Button_Resume_Clicked();
                    }
                    break;
                case AndroidBackType.Level:
                    if (gameObject.name == "Level Canvas")
                    {
                        // Back on the level view quits the application.
                        Application.Quit();
                    }
                    break;
                case AndroidBackType.GameOver:
                    if (gameObject.name == "Main Canvas")
                    {
                        Button_BackToLevel_Clicked();
                    }
                    break;
                case AndroidBackType.Playing:
                    if (gameObject.name == "Main Canvas")
                    {
                        Button_Pause_Clicked();
                    }
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Hides the given object after 0.016 s of real time, about one frame at 60 fps, regardless of
    /// Time.timeScale; the parameter shadows the component's own gameObject property.
    /// </summary>
    private IEnumerator DisableAfterTime(GameObject gameObject)
    {
        yield return new WaitForSecondsRealtime(0.016f);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Pauses or holds the game when focus is lost, except while an ad is showing, and on the level
    /// canvas re-checks the social login after the achievements UI returns.
    /// </summary>
    private void OnApplicationFocus(bool hasFocus)
    {
        // With firstTimePlay set, losing focus during play always goes through
        // Button_Pause_Clicked, which still ignores the request while the start timer is above
        // 0.35 s or a revive or game-over is active.
        if (!hasFocus && gameObject.name == "Main Canvas" && !AdsManagement.adsManagement.showingAds && DataManagement.dataManagement.firstTimePlay)
        {
            Button_Pause_Clicked();
        }
        else if (hasFocus && gameObject == levelCanvas)
        {
            // Handle google social (long running achievement process)
            if (showAchievement)
            {
                showAchievement = false;    // Prevent loop
                Debug.Log("showAchievement on focus Before " + Social.localUser.authenticated);
                StartCoroutine(CheckSocialLogin());
            }
        }
        else if (!hasFocus && gameObject.name == "Main Canvas" && !AdsManagement.adsManagement.showingAds && !DataManagement.dataManagement.firstTimePlay)
        {
            // Without firstTimePlay, losing focus while the start countdown is still running
            // pushes the timer to float.MaxValue so the run does not begin in the background;
            // otherwise the game pauses normally.
            if (PlayerMove.startWaitTimer > 0f)
            {
                PlayerMove.startWaitTimer = float.MaxValue;
            }
            else
            {
                Button_Pause_Clicked();
            }
        }
        else if (hasFocus && gameObject.name == "Main Canvas" && !AdsManagement.adsManagement.showingAds && !DataManagement.dataManagement.firstTimePlay && PlayerMove.startWaitTimer > 0f)
        {
            // On regaining focus, a held start countdown is restarted at one second, e.g. MaxValue
            // becomes 1 f.
            PlayerMove.startWaitTimer = 1f;
        }
    }

    /// <summary>
    /// Waits 1.5 s of real time after focus returns so the social login state can settle, then, if
    /// the user is no longer signed in, records the logout, saves it and shows the sign-in sprite.
    /// </summary>
    private IEnumerator CheckSocialLogin()
    {
        yield return new WaitForSecondsRealtime(1.5f);
        Debug.Log("showAchievement on focus After " + Social.localUser.authenticated);
        if (!Social.localUser.authenticated)
        {
            DataManagement.dataManagement.socialLogout = !Social.localUser.authenticated;
            DataManagement.dataManagement.SaveLocal();
            googleGameButton.gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("ggsSigninButton");
        }
    }

    #endregion

    #region AdsListenerFunctions

    // After revive video ads
    private void DoAdsVideoComplete(CallBackResult result)
    {
        // Called when a rewarded video finishes; resetting the start timer to 1 s gives the player
        // a short lead-in before play resumes.
        PlayerMove.startWaitTimer = 1f;
    }

    // After trial level video ads: opens the current cover's level in trial play
    private void DoTrialLevel(CallBackResult result)
    {
        // Any other result leaves the level screen unchanged; on success the level at the
        // carousel's current index is opened with the trial flag true.
        if (result == CallBackResult.successful)
        {
            ClickCover_Callback.OpenLevel(easyflow.currentIndex, true);
        }
    }

    // After removing ads
    private void OnRemoveAds(CallBackResult result)
    {
        // Hides the purchase buttons only when the purchase succeeded and removeAds is now set;
        // the Pause Canvas hides its game-over button, while the level canvas hides the settings
        // buttons.
        if (result == CallBackResult.successful)
        {
            if (DataManagement.dataManagement.removeAds)
            {
                if (gameObject.name == "Pause Canvas")
                {
                    GameObject RemoveAdsButton = gameOverBackground.transform.Find("RemoveAdsButton").gameObject;
                    RemoveAdsButton.SetActive(false);
                }
                else if (gameObject == levelCanvas)
                {
                    GameObject RemoveAdsButton = settingsBackground.transform.Find("RemoveAdsButton").gameObject;
                    RemoveAdsButton.SetActive(false);
                    GameObject RestorePurchaseButton = settingsBackground.transform.Find("RestorePurchaseButton").gameObject;
                    RestorePurchaseButton.SetActive(false);
                }
            }
        }
    }
    #endregion

    #region AndroidButtonFunctions

    // After main game revive video ads
    private void DoPlayerRevive(CallBackResult result)
    {
        // Called by the ad manager after the revive video.
        if (result == CallBackResult.successful)
        {
            RevivePlayer();
        }
        else
        {
            // Any result other than successful goes straight to game over, with no extra delay.
            StartCoroutine(ShowGameOverAfterTime(0f));
        }
    }

    /// <summary>
    /// Stops the revive countdown before showing the ad, so the countdown cannot reach game-over
    /// while the ad plays; the ad's callback, DoPlayerRevive, then revives or ends the game.
    /// </summary>
    public void Button_Revive_Clicked()
    {
        if (showReviveRoutine != null)
        {
            StopCoroutine(showReviveRoutine);
            showReviveRoutine = null;
        }

        reviveBackground.SetActive(false);

        if (Everyplay.IsRecording())
        {
            Everyplay.PauseRecording();
        }

        // Pausing recording here lets ResumeAfterTime resume it later if the revive succeeds.
        AdsManagement.adsManagement.showRewardAd(RewardType.PlayerRevive);
    }

    /// <summary>
    /// Marks the run as revived, resets the player's collision and controls, and starts a 3 s
    /// resume countdown while the start timer holds the player still.
    /// </summary>
    public void RevivePlayer()
    {
        DataManagement.dataManagement.gameRevived = true;
        // 3.15 s is a little longer than the 3 s resume countdown below plus its 0.15 s lead, so
        // the player does not start moving before the countdown ends.
        PlayerMove.startWaitTimer = 3.15f;  // This time design by trial and error. Act as capture time for summoning stone by tweening. because TweenerCore<>.onComplete always null before
        PlayerCollision playerCollision = PlayerCollision.player.GetComponent<PlayerCollision>();
        playerCollision.PlayerRevive();
        PlayerControls playerControls = PlayerCollision.player.GetComponent<PlayerControls>();
        playerControls.PlayerRevive();

        resumeProgress.SetActive(true);
        resumeRoutine = StartCoroutine("ResumeAfterTime", 3f);
    }

    /// <summary>
    /// Cancels a speed warm-up still in progress, restoring full time scale at once, then starts
    /// the 2 s revive offer and preloads ads.
    /// </summary>
    public void ShowRevive()
    {
        if (warmupRoutine != null)
        {
            StopCoroutine(warmupRoutine);
            warmupRoutine = null;
            Time.timeScale = 1f;
        }

        // The handle is stored so Button_Revive_Clicked can stop the countdown and
        // Button_Pause_Clicked can refuse to pause while it runs.
        showReviveRoutine = StartCoroutine("ShowReviveForTime", 2f);
        AdsManagement.adsManagement.fetchInterstitialAds();
        AdsManagement.adsManagement.fetchRewardAds();
    }

    /// <summary>
    /// After 0.5 s of real time, pops up the revive panel with a full bar, waits 0.2 s, then drains
    /// the bar over duration using unscaled time, e.g. after 1 s of 2 s the fill is 0.5; if the bar
    /// empties without a tap, the panel closes and game-over follows with no extra delay.
    /// </summary>
    private IEnumerator ShowReviveForTime(float duration)
    {
        yield return new WaitForSecondsRealtime(0.5f);

        uiCamera.SetActive(true);
        reviveBackground.SetActive(true);
        reviveProgress.GetComponent<Image>().fillAmount = 1f;
        Animator anim = reviveBackground.GetComponent<Animator>();
        anim.Play("MenuPopup");

        yield return new WaitForSecondsRealtime(0.2f);
        float elapsed = 0f;
        // The loop runs until elapsed exceeds duration, so the last frame can push the fill
        // slightly below zero before the panel is hidden.
        while (elapsed <= duration)
        {
            elapsed += Time.unscaledDeltaTime;
            reviveProgress.GetComponent<Image>().fillAmount = 1f - elapsed / duration;
            yield return null;
        }
        reviveBackground.SetActive(false);
        StartCoroutine(ShowGameOverAfterTime(0f));
        showReviveRoutine = null;
    }

    /// <summary>
    /// Game-over from a death that skips the revive offer, shown after 0.7 s.
    /// </summary>
    public void ShowGameOver()
    {
        StartCoroutine(ShowGameOverAfterTime(0.7f));
    }

    /// <summary>
    /// Sets showGameOver first so pauses are blocked during the delay, stops any recording, then
    /// after the delay shows the game-over panel with this run's stats.
    /// </summary>
    IEnumerator ShowGameOverAfterTime(float duration)
    {
        showGameOver = true;

        if (Everyplay.IsPaused() || Everyplay.IsRecording())
        {
            Everyplay.StopRecording();
        }

        yield return new WaitForSecondsRealtime(duration);

        // From now on the back key returns to level select.
        androidBackType = AndroidBackType.GameOver;
        uiCamera.SetActive(true);
        reviveBackground.SetActive(false);
        gameOverBackground.SetActive(true);
        resumeProgress.SetActive(false);
        pauseButton.SetActive(false);
        PlayerControls.PauseAudioRunStep();


        GameObject Text = gameOverBackground.transform.Find("Text").gameObject;
        GameObject AttemptText = gameOverBackground.transform.Find("AttemptText").gameObject;
        GameObject JumpText = gameOverBackground.transform.Find("JumpText").gameObject;

        Text.GetComponent<UnityEngine.UI.Text>().text = DataManagement.dataManagement.languageManager.GetString("Game Over");
        AttemptText.GetComponent<UnityEngine.UI.Text>().text = DataManagement.dataManagement.languageManager.GetString("Total Attempts: ") + DataManagement.dataManagement.currentAttempt.ToString();
        JumpText.GetComponent<UnityEngine.UI.Text>().text = DataManagement.dataManagement.languageManager.GetString("Total Jumps: ") + DataManagement.dataManagement.currentJump.ToString();
        GameObject ProgressText = gameOverBackground.transform.Find("ProgressText").gameObject;
        // Progress is a 0..1 fraction shown as a rounded percent, e.g. 0.456 shows "46%";
        // Mathf.RoundToInt rounds an exact half to the even number, so 0.125 shows "12%".
        ProgressText.GetComponent<UnityEngine.UI.Text>().text =  Mathf.RoundToInt(DataManagement.dataManagement.currentProgress * 100).ToString() + "%";

        // The remove-ads offer is hidden once ads are removed or when in-app purchase is
        // unavailable.
        if (DataManagement.dataManagement.removeAds || !DataManagement.dataManagement.IAPAvailable)
        {
            GameObject RemoveAdsButton = gameOverBackground.transform.Find("RemoveAdsButton").gameObject;
            RemoveAdsButton.SetActive(false);
        }

        Animator anim = gameOverBackground.GetComponent<Animator>();
        anim.Play("MenuPopup");
        AdsManagement.adsManagement.fetchInterstitialAds();
        AdsManagement.adsManagement.fetchRewardAds();
    }

    /// <summary>
    /// Freezes time, cancels any resume or warm-up in progress and shows the pause panel with the
    /// current stats.
    /// </summary>
    public void Button_Pause_Clicked()
    {
        // Add more delay after start action complete. if not the character will play start again because pause-resume function also play the audio. also for prevent run option when show ads
        // Add condition for prevent multiple call, but the revive routine seems to be never null
        if (PlayerMove.startWaitTimer <= 0.35f && !showGameOver && showReviveRoutine == null)
        {
            // gamePaused is cleared again only at the end of ResumeAfterTime.
            DataManagement.dataManagement.gamePaused = true;
            if (resumeRoutine != null)
            {
                StopCoroutine(resumeRoutine);
                resumeRoutine = null;
            }
            if (warmupRoutine != null)
            {
                StopCoroutine(warmupRoutine);
                warmupRoutine = null;
            }

            if (Everyplay.IsRecording())
            {
                Everyplay.PauseRecording();
            }

            androidBackType = AndroidBackType.Pause;
            // A zero time scale freezes scaled time; the menus and countdowns below all wait on
            // real or unscaled time, so they still run.
            Time.timeScale = 0f;

            uiCamera.SetActive(true);
            pauseBackground.SetActive(true);
            resumeProgress.SetActive(false);
            pauseButton.SetActive(false);
            PlayerControls.PauseAudioRunStep();

            GameObject ToggleMusic = pauseBackground.transform.Find("ToggleMusic").gameObject;
            GameObject ToggleSound = pauseBackground.transform.Find("ToggleSound").gameObject;
            // The pause panel's toggles are synced from saved settings each time it opens, in case
            // they were changed elsewhere.
            ToggleMusic.GetComponent<Toggle>().isOn = DataManagement.dataManagement.musicMute ? false : true;
            ToggleSound.GetComponent<Toggle>().isOn = DataManagement.dataManagement.soundMute? false : true;

            GameObject Text = pauseBackground.transform.Find("Text").gameObject;
            GameObject AttemptText = pauseBackground.transform.Find("AttemptText").gameObject;
            GameObject JumpText = pauseBackground.transform.Find("JumpText").gameObject;

            Text.GetComponent<UnityEngine.UI.Text>().text = DataManagement.dataManagement.languageManager.GetString("Game Paused");
            AttemptText.GetComponent<UnityEngine.UI.Text>().text = DataManagement.dataManagement.languageManager.GetString("Total Attempts: ") + DataManagement.dataManagement.currentAttempt.ToString();
            JumpText.GetComponent<UnityEngine.UI.Text>().text = DataManagement.dataManagement.languageManager.GetString("Total Jumps: ") + DataManagement.dataManagement.currentJump.ToString();
            GameObject ProgressText = pauseBackground.transform.Find("ProgressText").gameObject;
            ProgressText.GetComponent<UnityEngine.UI.Text>().text = Mathf.RoundToInt(DataManagement.dataManagement.currentProgress * 100).ToString() + "%";

            Animator anim = pauseBackground.GetComponent<Animator>();
            anim.Play("MenuPopup");
            AdsManagement.adsManagement.fetchInterstitialAds();
            AdsManagement.adsManagement.fetchRewardAds();
        }
    }

    /// <summary>
    /// Closes the pause panel and starts a 2 s resume countdown; play resumes only when the
    /// countdown ends.
    /// </summary>
    public void Button_Resume_Clicked()
    {
        androidBackType = AndroidBackType.None;
        Animator anim = pauseBackground.GetComponent<Animator>();
        anim.Play("MenuClose");
        // After 0.35 s the pause panel is hidden and resumeProgress is shown as the countdown bar.
        GameObject[] gameObject = { pauseBackground, resumeProgress };
        StartCoroutine(CloseMenuAfterTime(gameObject, null));

        // A second press stops the first countdown, so the pause can still stop the one kept.
        if (resumeRoutine != null)
        {
            StopCoroutine(resumeRoutine);
        }
        resumeRoutine = StartCoroutine("ResumeAfterTime", 2f);
    }

    /// <summary>
    /// Fills the progress bar from 0 to 1 over duration using unscaled time, e.g. at 1 s of 2 s the
    /// fill is 0.5, then unpauses at one-tenth speed, starts the warm-up ramp and restores audio,
    /// the pause button and recording.
    /// </summary>
    private IEnumerator ResumeAfterTime(float duration)
    {
        resumeProgress.GetComponent<Image>().fillAmount = 0f;
        // The fill is reset before the short wait so the bar never shows a value left over from an
        // earlier countdown.
        yield return new WaitForSecondsRealtime(0.15f);

        float elapsed = 0f;
        while (elapsed <= duration)
        {
            elapsed += Time.unscaledDeltaTime;
            resumeProgress.GetComponent<Image>().fillAmount = elapsed / duration;

            yield return null;
        }

        DataManagement.dataManagement.gamePaused = false;
        // Play restarts at 10% speed rather than full speed; WarmupTimeScale raises it from here.
        Time.timeScale = 0.1f;
        warmupRoutine = StartCoroutine("WarmupTimeScale", 2f);

        PlayerControls.ResumeAudioRunStep();
        PlayerCollision.ResumeAudio();
        uiCamera.SetActive(false);
        resumeProgress.SetActive(false);
        pauseButton.SetActive(true);
        if (Everyplay.IsPaused())
        {
            Everyplay.ResumeRecording();
        }
        resumeRoutine = null;
    }

    /// <summary>
    /// Raises time scale linearly from 0.1 to 1 over duration in real time, e.g. 1 s into 2 s gives
    /// 0.55, then sets exactly 1 and clears its handle; the back key returns to the Playing state
    /// as the ramp starts.
    /// </summary>
    private IEnumerator WarmupTimeScale(float duration)
    {
        androidBackType = AndroidBackType.Playing;
        float elapsed = 0f;
        while (elapsed <= duration)
        {
            elapsed += Time.unscaledDeltaTime;
            // elapsed can pass duration on the last frame, so the scale may briefly go slightly
            // above 1 before the line after the loop sets it to exactly 1.
            Time.timeScale = elapsed / duration * 0.9f + 0.1f;

            yield return null;
        }
        Time.timeScale = 1f;
        warmupRoutine = null;
    }

    /// <summary>
    /// Stops recording and saves, then reloads the current level with a 0.3 s fade to black; when
    /// no network is reported, only the save happens.
    /// </summary>
    public void Button_Restart_Clicked()
    {
        if (Everyplay.IsPaused() || Everyplay.IsRecording())
        {
            Everyplay.StopRecording();
        }
        DataManagement.dataManagement.SaveData();

        if (InternetChecker.CheckNetworkAvailable())
        {
            FadeTransition transition = new FadeTransition
            {
                nextScene = DataManagement.dataManagement.currentLevel,
                duration = 0.3f,
                fadeToColor = Color.black
            };
            // The pause panel's restart comes with time frozen, so the fade runs on unscaled time.
            TransitionKit.instance.useUnscaledDeltaTime = true;
            TransitionKit.instance.transitionWithDelegate(transition);
        }
    }

    /// <summary>
    /// Stops recording, marks firstTimePlay, saves, exits the game state, then freezes time and
    /// fades to black over 0.3 s into scene index 0.
    /// </summary>
    public void Button_BackToLevel_Clicked()
    {
        if (Everyplay.IsPaused() || Everyplay.IsRecording())
        {
            Everyplay.StopRecording();
        }
        DataManagement.dataManagement.firstTimePlay = true;
        DataManagement.dataManagement.SaveData();
        DataManagement.dataManagement.ExitGame();
        Time.timeScale = 0f;

        FadeTransition transition = new FadeTransition
        {
            nextScene = 0,
            duration = 0.3f,
            fadeToColor = Color.black
        };
        // Time was just set to zero, so the fade has to use unscaled time or it would never
        // progress.
        TransitionKit.instance.useUnscaledDeltaTime = true;
        TransitionKit.instance.transitionWithDelegate(transition);
    }

    /// <summary>
    /// Shows the rate canvas over the level canvas, which is hidden.
    /// </summary>
    public void Rate_Popup()
    {
        rateCanvas.SetActive(true);
        Animator anim = rateMenu.GetComponent<Animator>();
        anim.Play("MenuPopup");
        levelCanvas.SetActive(false);
    }

    /// <summary>
    /// Closes the popup, records that the player chose to review, saves it and opens the store
    /// page.
    /// </summary>
    public void Button_Rate_Yes_Clicked()
    {
        Button_Rate_No_Clicked();    // Can direct close popup or delay one frame for animation can be finished

        DataManagement.dataManagement.playerReview = true;
        DataManagement.dataManagement.SaveLocal();

        Application.OpenURL("market://details?id=com.example.crystalrectrun");
    }

    /// <summary>
    /// Plays the close animation; after 0.35 s the rate canvas is hidden and the level canvas shown
    /// again.
    /// </summary>
    public void Button_Rate_No_Clicked()
    {
        Animator anim = rateMenu.GetComponent<Animator>();
        anim.Play("MenuClose");

        GameObject[] gameObject = { rateCanvas, levelCanvas };
        // The current cover is passed along as the object to select; the same lookup appears in
        // the unlock and next-level closes.
        Cover cover = easyflow.coverList[easyflow.currentIndex];
        StartCoroutine(CloseMenuAfterTime(gameObject, cover.gameObject));
    }

    /// <summary>
    /// Tries the Facebook app's profile link first, then the web page when less than one second of
    /// level time has passed between the two calls.
    /// </summary>
    public void Button_Facebook_Clicked()
    {
        float startTime = Time.timeSinceLevelLoad;
        Application.OpenURL("fb://profile/000000000000000");
        if (Time.timeSinceLevelLoad - startTime <= 1)
        {
            Application.OpenURL("https://www.facebook.com/examplestudio/");
        }
    }

    public void Button_Twitter_Clicked()
    {
        Application.OpenURL("https://twitter.com/examplestudio");
    }

    public void Button_Weibo_Clicked()
    {
        Application.OpenURL("http://weibo.com/examplestudio");
    }

    /// <summary>
    /// The ad wrappers below only forward to the ads manager, so they can be bound to buttons in
    /// the scene.
    /// </summary>
    public void showAlvaraCrossPromo()
    {
        AdsManagement.adsManagement.showAlvaraCrossPromo();
    }

    public void fetchVideoAds()
    {
        AdsManagement.adsManagement.fetchVideoAds();
    }

    public void fetchRewardAds()
    {
        AdsManagement.adsManagement.fetchRewardAds();
    }

    public void showVideoAds()
    {
        AdsManagement.adsManagement.showVideoAds();
    }

    public void showInterstitialAd()
    {
        AdsManagement.adsManagement.showInterstitialAd();
    }

    /// <summary>
    /// A reward ad requested with RewardType.Unknown rather than a revive or trial reward.
    /// </summary>
    public void showRewardAd()
    {
        AdsManagement.adsManagement.showRewardAd(RewardType.Unknown);
    }

    public void showMediationTest()
    {
        AdsManagement.adsManagement.ShowMediation();
    }

    /// <summary>
    /// Opens settings over a hidden level canvas, hiding the remove-ads and restore buttons when
    /// ads are already removed or purchases are unavailable.
    /// </summary>
    public void Button_Settings_Clicked()
    {
        androidBackType = AndroidBackType.Settings;
        settingsBackground.SetActive(true);

        if (DataManagement.dataManagement.removeAds || !DataManagement.dataManagement.IAPAvailable)
        {
            GameObject RemoveAdsButton = settingsBackground.transform.Find("RemoveAdsButton").gameObject;
            RemoveAdsButton.SetActive(false);
            GameObject RestorePurchaseButton = settingsBackground.transform.Find("RestorePurchaseButton").gameObject;
            RestorePurchaseButton.SetActive(false);
        }

        Animator anim = settingsBackground.GetComponent<Animator>();
        anim.Play("MenuPopup");
        levelCanvas.SetActive(false);
    }

    /// <summary>
    /// Returns to the level view: after 0.35 s settings is hidden and the level canvas shown.
    /// </summary>
    public void Button_SettingsBack_Clicked()
    {
        androidBackType = AndroidBackType.Level;
        Animator anim = settingsBackground.GetComponent<Animator>();
        anim.Play("MenuClose");
        GameObject[] gameObject = { settingsBackground, levelCanvas };
        StartCoroutine(CloseMenuAfterTime(gameObject, levelCanvas.transform.Find("SettingsButton").gameObject));
    }

    /// <summary>
    /// Opens the language panel in place of settings; back returns to settings.
    /// </summary>
    public void Button_Language_Clicked()
    {
        androidBackType = AndroidBackType.Language;
        languageBackground.SetActive(true);
        Animator anim = languageBackground.GetComponent<Animator>();
        anim.Play("MenuPopup");
        settingsBackground.SetActive(false);
    }

    public void Button_LanguageBack_Clicked()
    {
        androidBackType = AndroidBackType.Settings;
        Animator anim = languageBackground.GetComponent<Animator>();
        anim.Play("MenuClose");
        GameObject[] gameObject = { languageBackground, settingsBackground };
        StartCoroutine(CloseMenuAfterTime(gameObject, settingsBackground.transform.Find("LanguageButton").gameObject));
    }

    /// <summary>
    /// Opens the credits panel in place of settings; back returns to settings.
    /// </summary>
    public void Button_Credit_Clicked()
    {
        androidBackType = AndroidBackType.Credit;
        creditBackground.SetActive(true);
        Animator anim = creditBackground.GetComponent<Animator>();
        anim.Play("MenuPopup");
        settingsBackground.SetActive(false);
    }

    public void Button_CreditBack_Clicked()
    {
        androidBackType = AndroidBackType.Settings;
        Animator anim = creditBackground.GetComponent<Animator>();
        anim.Play("MenuClose");
        GameObject[] gameObject = { creditBackground, settingsBackground };
        StartCoroutine(CloseMenuAfterTime(gameObject, settingsBackground.transform.Find("BackButton").gameObject));
    }

    /// <summary>
    /// The reset confirmation is a popup over settings, which stays visible beneath it.
    /// </summary>
    public void Button_Reset_Progress_Clicked()
    {
        resetBackground.SetActive(true);
        Animator anim = resetMenu.GetComponent<Animator>();
        anim.Play("MenuPopup");
    }

    /// <summary>
    /// Resets progress and then closes the popup through the same path as cancel.
    /// </summary>
    public void Button_Confirm_Reset_Clicked()
    {
        DataManagement.dataManagement.ResetProgress();
        Button_Cancel_Reset_Clicked();
    }
    /// <summary>
    /// The second entry is null, so nothing is re-enabled; settings was never hidden.
    /// </summary>
    public void Button_Cancel_Reset_Clicked()
    {
        Animator anim = resetMenu.GetComponent<Animator>();
        anim.Play("MenuClose");
        GameObject[] gameObject = { resetBackground, null};
        StartCoroutine(CloseMenuAfterTime(gameObject, settingsBackground.transform.Find("ResetButton").gameObject));
    }

    /// <summary>
    /// The toggle shows "on" for sound playing, so the stored mute flag is its inverse; the three
    /// handlers below follow the same rule.
    /// </summary>
    public void Toggle_Music_Changed(bool newValue)
    {
        DataManagement.dataManagement.MuteMusic(!newValue);
    }

    public void Toggle_Sound_Changed(bool newValue)
    {
        DataManagement.dataManagement.MuteSound(!newValue);
    }

    /// <summary>
    /// Turning the cloud toggle on clears saveInLocal, and the change is saved at once.
    /// </summary>
    public void Toggle_iCloud_Changed(bool newValue)
    {
        DataManagement.dataManagement.saveInLocal = !newValue;
        DataManagement.dataManagement.SaveLocal();
    }

    public void Toggle_Replay_Changed(bool newValue)
    {
        DataManagement.dataManagement.disableReplay = !newValue;
        DataManagement.dataManagement.SaveLocal();
    }

    /// <summary>
    /// Opens the unlock popup and disables the carousel collider so covers cannot be tapped behind
    /// it; closing re-enables it.
    /// </summary>
    public void Button_UnlockKey_Clicked()
    {
        unlockBackground.SetActive(true);
        Animator anim = unlockMenu.GetComponent<Animator>();
        anim.Play("MenuPopup");
        easyFlowCollider.SetActive(false);
    }

    /// <summary>
    /// The popup is closed before the ad; a successful trial ad reaches DoTrialLevel, which opens
    /// the level in trial mode.
    /// </summary>
    public void Button_Unlock_Trial_Clicked()
    {
        Button_Unlock_No_Clicked();
        AdsManagement.adsManagement.showRewardAd(RewardType.TrialLevel);
    }

    /// <summary>
    /// The popup is closed before the purchase starts; the outcome arrives through the Purchaser
    /// callbacks.
    /// </summary>
    public void Button_Unlock_Yes_Clicked()
    {
        Button_Unlock_No_Clicked();
        Purchaser.purchaser.BuyConsumable();
    }

    public void Button_Unlock_No_Clicked()
    {
        Animator anim = unlockMenu.GetComponent<Animator>();
        anim.Play("MenuClose");
        GameObject[] gameObject = { unlockBackground, easyFlowCollider};
        Cover cover = easyflow.coverList[easyflow.currentIndex];
        StartCoroutine(CloseMenuAfterTime(gameObject, cover.gameObject));
    }

    public void Button_RemoveAds_Clicked()
    {
        Purchaser.purchaser.BuyRemoveAds();
    }

    public void Button_RestorePurchase_Clicked()
    {
        Purchaser.purchaser.RestorePurchases();
    }

    /// <summary>
    /// Closes the complete screen, shows the level canvas, and stops the fireworks and brings back
    /// the snowflake effect that Start turned off.
    /// </summary>
    public void Button_NextLevel_Clicked()
    {
        androidBackType = AndroidBackType.Level;
        Animator anim = completeCanvas.transform.Find("Background").GetComponent<Animator>();
        anim.Play("MenuClose");
        GameObject[] gameObject = { completeCanvas, levelCanvas };
        Cover cover = easyflow.coverList[easyflow.currentIndex];
        StartCoroutine(CloseMenuAfterTime(gameObject, cover.gameObject));
        // fireworks is looked up only in the complete branch of Start, the path that shows this
        // screen, and a scene may have none.
        if (fireworks)
        {
            fireworks.GetComponent<ParticleSystem>().Stop();
            fireworks.SetActive(false);
        }
        if (snowflake)
        {
            snowflake.SetActive(true);
        }
    }

    /// <summary>
    /// When signed in, opens the achievements UI and sets showAchievement so the login is
    /// re-checked on focus return; otherwise starts sign-in.
    /// </summary>
    public void Button_GameCenter_Clicked()
    {
        if (Social.localUser.authenticated)
        {
            showAchievement = true;
            Social.ShowAchievementsUI();
        }
        else
        {
            DataManagement.dataManagement.SocialAuthentication();
        }
    }

    public void Button_Everyplay_Clicked()
    {
        Everyplay.Show();
    }

    /// <summary>
    /// Opens stats over a hidden level canvas; back closes it with the same 0.35 s delay as the
    /// other menus.
    /// </summary>
    public void Button_Stats_Clicked()
    {
        androidBackType = AndroidBackType.Stats;
        statsBackground.SetActive(true);
        Animator anim = statsBackground.GetComponent<Animator>();
        anim.Play("MenuPopup");
        levelCanvas.SetActive(false);
    }

    public void Button_StatsBack_Clicked()
    {
        androidBackType = AndroidBackType.Level;
        Animator anim = statsBackground.GetComponent<Animator>();
        anim.Play("MenuClose");
        GameObject[] gameObject = { statsBackground, levelCanvas };
        StartCoroutine(CloseMenuAfterTime(gameObject, levelCanvas.transform.Find("StatsButton").gameObject));
    }

    /// <summary>
    /// Waits 0.35 s of real time so the close animation can play even when paused, then hides the
    /// first object and shows the second if it is not null.
    /// </summary>
    IEnumerator CloseMenuAfterTime(GameObject[] gameObject, GameObject selectedObject) 
    {
        yield return new WaitForSecondsRealtime(0.35f);
        gameObject[0].SetActive(false);
        if (gameObject[1])
        {
            gameObject[1].SetActive(true);
        }
    }

    // Share last play replay or screenshot
    public void Button_Share_Clicked()
    {
        // Use menu position for detect fromLevel or fromGame
        if (gameOverBackground == null
            && Everyplay.IsRecordingSupported()
            && !DataManagement.dataManagement.disableReplay
            && DataManagement.dataManagement.currentLevel != 1
            && DataManagement.dataManagement.currentLevel != 5
            && DataManagement.dataManagement.currentLevel != 12)
        {
            string path = GetVideoPath();
            gameObject.GetComponent<NativeShare>().ShareVideoWithText(path, "Level " + DataManagement.dataManagement.currentLevel.ToString() + " Replay");
        }
        else
        {
            // Any other case shares a screenshot with no text.
            gameObject.GetComponent<NativeShare>().ShareScreenshotWithText(string.Empty);
        }
    }

    public void Button_Replay_Clicked()
    {
        Everyplay.PlayLastRecording();
    }

    // From level to play area button
    public void Button_Play_Clicked()
    {
        // Screen 1 of the scroll snap is the play area and screen 0 the level area.
        HorizontalScrollSnap target = FindObjectOfType<HorizontalScrollSnap>();
        target.GoToScreen(1);
    }

    // From play area to level area button
    public void Button_BackToGame_Clicked()
    {
        HorizontalScrollSnap target = FindObjectOfType<HorizontalScrollSnap>();
        target.GoToScreen(0);
    }

    private static string GetVideoPath()
    {
        string dataPath = new DirectoryInfo(Application.temporaryCachePath).FullName;
        string tempPath = dataPath + "/sessions";
        // The folder appears with the first recording.
        if (!Directory.Exists(tempPath))
        {
            return string.Empty;
        }
        // The recursive search picks up files in any session subfolder; the loop keeps only the
        // first file returned, in whatever order the file system lists them.
        FileInfo[] info = new DirectoryInfo(tempPath).GetFiles("*.mp4", SearchOption.AllDirectories);
        string path = string.Empty;
        foreach (FileInfo f in info)
        {
            path = "file://" + f.FullName;
            break;
        }
        return path;
    }

    #endregion
}
