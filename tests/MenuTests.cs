/*
 * Drives the built menu scene, and the levels it opens, through simulated clicks, key presses,
 * focus changes, collisions and waits. It then checks the scene index, the shared Data fields, the
 * save files and the captured Output. The private helpers below wrap the common gestures: click
 * and wait, the back key, finishing a level, returning to the menu from pause, and reading stats
 * cells. Many tests change state, call Relaunch and assert the same values again, which shows the
 * value was written to disk and not only held in memory. Several assertions sit between two short
 * waits so they catch a delayed transition partway through.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using GooglePlayGames;
using Heyzap;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

/// <summary>The menu scene and the services, run through the built scenes.</summary>
public class MenuTests : GameTest
{
    /// <summary>
    /// Path prefix for children of the settings panel; tests append a child name such as
    /// "ToggleMusic", so the trailing slash is part of the prefix.
    /// </summary>
    const string Settings = "Settings Canvas/Background/";

    /// <summary>
    /// GameObject.Find only returns active objects, so Shown is false both for a missing object and
    /// for an inactive one; this is how the tests tell which panel is visible.
    /// </summary>
    static bool Shown(string path) => GameObject.Find(path) != null;
    /// <summary>
    /// Build index of the active scene; the tests treat 0 as the menu and expect Cover n to load
    /// index n.
    /// </summary>
    static int Scene => SceneManager.GetActiveScene().buildIndex;
    static string GameInfo => Application.persistentDataPath + "/gameInfo.dat";
    /// <summary>
    /// The half-second wait lets a delayed panel switch or scene change finish before the next
    /// assertion.
    /// </summary>
    static void ClickWait(string path) { Click(path); Host.Wait(0.5f); }
    /// <summary>
    /// Escape is the key Unity reports for the Android back button.
    /// </summary>
    static void Back() { Host.KeyDown(KeyCode.Escape); Host.Wait(0.5f); }
    /// <summary>
    /// Colliding the player with the object named THEEND ends the level; the wait lets the return
    /// to the menu start.
    /// </summary>
    static void Finish() { Host.Collide(PlayerCollision.player, Find("THEEND"), Vector3.up); Host.Wait(0.5f); }
    /// <summary>
    /// Waits one second before pressing pause, then leaves for the menu through the pause panel's
    /// menu button.
    /// </summary>
    static void PauseToMenu() { Host.Wait(1f); Click("Main Canvas/PauseButton"); ClickWait("PauseBackground/MenuButton"); }
    /// <summary>
    /// The path below the canvas goes through Transform.Find, which also reaches inactive children,
    /// so cells can be read while the stats panel is hidden.
    /// </summary>
    static string Cell(int row, string cell) =>
        Find("Stats Canvas").transform.Find("Background/Scroll View/Content/Row " + row + "/" + cell).GetComponent<Text>().text;
    /// <summary>
    /// Column order is level, attempts, jumps, coins, completed; the expected arrays in the tests
    /// follow this order.
    /// </summary>
    static string[] Row(int row) =>
        Array.ConvertAll(new[] { "LevelText", "AttemptText", "JumpText", "CoinText", "CompleteText" }, c => Cell(row, c));

    // ---- Open a level ----

    [Fact]
    public void CoverOpensItsLevelAfterFade()
    {
        // A nonzero attempt count lets the assertion below show that clicking a cover resets it to
        // 0.
        Data.currentAttempt = 3;
        // No wait here, so the next checks see only the immediate effects of the click: button
        // sound, save file written, attempt counter cleared.
        Click("Cover 1");
        Assert.True(Find("ButtonSound").GetComponent<AudioSource>().isPlaying);
        Assert.True(File.Exists(GameInfo));
        Assert.Equal(0, Data.currentAttempt);
        // At 0.2 s the menu is still active and by 0.4 s level 1 has loaded, so the scene switch
        // happens between those two points.
        Host.Wait(0.2f);
        Assert.Equal(0, Scene);
        Host.Wait(0.2f);
        Assert.Equal(1, Scene);
        Assert.Equal(1, Data.currentLevel);
        Assert.False(Data.trialPlay);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void LockedCoverOrNoNetworkOpensNothing()
    {
        // On a fresh start only level 1 is open, so the locked second cover loads nothing.
        ClickWait("Cover 2");
        Assert.Equal(0, Scene);
        // With no network even the open cover does nothing, and no gameInfo.dat is written; the
        // reachability check runs before the save that the previous test sees.
        Application.internetReachability = NetworkReachability.NotReachable;
        ClickWait("Cover 1");
        Assert.Equal(0, Scene);
        Assert.False(File.Exists(GameInfo));
    }

    // ---- Unlock by purchase ----

    [Fact]
    public void UnlockDialogAndPaidPurchaseUnlocksNextLevel()
    {
        // While the unlock dialog is open, the EasyFlow collider is inactive; closing the dialog
        // with No restores it.
        Click("UnlockKeyButton");
        Assert.True(Shown("BackgroundUnlock/MenuFrame"));
        Assert.False(Shown("EasyFlow/Collider"));
        ClickWait("BackgroundUnlock/MenuFrame/NoButton");
        Assert.False(Shown("BackgroundUnlock"));
        Assert.True(Shown("EasyFlow/Collider"));

        // Putting the consumable id in paidProducts makes the next purchase succeed; one buy
        // raises levelCompleted from 0 to 1.
        UnityPurchasing.paidProducts.Add(Purchaser.kProductIDConsumable);
        Click("UnlockKeyButton");
        ClickWait("BackgroundUnlock/MenuFrame/BuyButton");
        Assert.False(Shown("BackgroundUnlock"));
        Assert.Equal(1, Data.levelCompleted);
        // After the relaunch the unlock is still there, and the second cover now loads scene 2.
        Relaunch();
        Assert.Equal(1, Data.levelCompleted);
        ClickWait("Cover 2");
        Assert.Equal(2, Scene);
    }

    [Fact]
    public void UnpaidBillingUnlocksNothingAndKeepsAds()
    {
        // With nothing in paidProducts the purchase fails; levelCompleted stays 0 and the failure
        // line names kProductIDConsumableGP.
        Click("UnlockKeyButton");
        ClickWait("BackgroundUnlock/MenuFrame/BuyButton");
        Assert.Equal(0, Data.levelCompleted);
        Assert.Contains("OnPurchaseFailed: FAIL. Product: '" + Purchaser.kProductIDConsumableGP + "'", Output);
        Click("Level Canvas/SettingsButton");
        // The remove-ads purchase also fails here, so removeAds stays false and its button stays
        // visible, both before and after a relaunch.
        Click(Settings + "RemoveAdsButton");
        Assert.False(Data.removeAds);
        Assert.True(Shown(Settings + "RemoveAdsButton"));
        Relaunch();
        Assert.Equal(0, Data.levelCompleted);
        Assert.False(Data.removeAds);
    }

    // ---- Trial by rewarded ad ----

    [Fact]
    public void TrialAdOpensLockedLevelInTrialPlay()
    {
        // Level 3 is locked on a fresh start; the trial button opens it after a rewarded ad, with
        // the scene loaded within 0.8 s and trialPlay set.
        Click("Cover 3");
        Click("UnlockKeyButton");
        Click("BackgroundUnlock/MenuFrame/TrialButton");
        Host.Wait(0.8f);
        Assert.Equal(3, Scene);
        Assert.True(Data.trialPlay);
        Transform pause = Find("Pause Canvas").transform;
        // activeSelf tests each button's own flag, so these checks hold even while the pause,
        // game-over and revive panels themselves are hidden.
        foreach (string button in new[] { "PauseBackground/RestartButton", "GameOverBackground/NextButton", "ReviveBackground/NextButton" })
        {
            Assert.False(pause.Find(button).gameObject.activeSelf);
        }
        // Touches Track1 before finishing; the run still ends in the menu with no logged errors.
        Host.Collide(PlayerCollision.player, Find("Track1"), Vector3.up);
        Finish();
        Assert.Equal(0, Scene);
        Assert.Empty(Host.Errors);
        Relaunch();
        // Starting from 0, finishing the level 3 trial leaves levelCompleted at 2 after the
        // relaunch.
        Assert.Equal(2, Data.levelCompleted);
    }

    [Fact]
    public void AdsNotYetFetchedOpenNoTrialAndShowNoPromo()
    {
        // Relaunch gets no setup action and 0.1f; in the state it leaves, the trial button and the
        // cross-promo call below both do nothing.
        Relaunch(null, 0.1f);
        Click("Cover 3");
        Click("UnlockKeyButton");
        Click("BackgroundUnlock/MenuFrame/TrialButton");
        // Called directly on the ViewModel, because no button is clicked for it here.
        Find("Level Canvas").GetComponent<ViewModel>().showAlvaraCrossPromo();
        Host.Wait(1f);
        Assert.Equal(0, Scene);
        Assert.False(Data.trialPlay);
        // No ad is marked as showing, and Output has no promo line.
        Assert.False(AdsManagement.adsManagement.showingAds);
        Assert.DoesNotContain("Cross promotion shown", Output);
    }

    // ---- Settings ----

    [Fact]
    public void SettingsTogglesSaveAndLayoutMovesUp()
    {
        // Opening settings hides the level canvas; the cloud toggle and restore button are hidden,
        // and remove-ads is shown.
        Click("Level Canvas/SettingsButton");
        Assert.True(Shown("Settings Canvas/Background"));
        Assert.False(Shown("Level Canvas"));
        Assert.False(Shown(Settings + "ToggleiCloud"));
        Assert.False(Shown(Settings + "RestorePurchaseButton"));
        Assert.True(Shown(Settings + "RemoveAdsButton"));
        // Exact y positions of 100, 50, 0 and -100 are asserted, so any change to the settings
        // layout spacing fails this test.
        Assert.Equal(100f, Find(Settings + "ToggleReplay").transform.localPosition.y);
        Assert.Equal(50f, Find(Settings + "LanguageButton").transform.localPosition.y);
        Assert.Equal(0f, Find(Settings + "ResetButton").transform.localPosition.y);
        Assert.Equal(-100f, Find(Settings + "RemoveAdsButton").transform.localPosition.y);

        // One click each; after the relaunch musicMute and soundMute read true and disableReplay
        // reads false.
        Click(Settings + "ToggleMusic");
        Click(Settings + "ToggleSound");
        Click(Settings + "ToggleReplay");
        // The cloud toggle is hidden; its wired method still saves.
        Find("Settings Canvas").GetComponent<ViewModel>().Toggle_iCloud_Changed(false);
        ClickWait(Settings + "BackButton");
        Assert.False(Shown("Settings Canvas/Background"));
        Assert.True(Shown("Level Canvas"));
        Relaunch();
        Assert.True(Data.musicMute);
        Assert.True(Data.soundMute);
        Assert.False(Data.disableReplay);
        Assert.True(Data.saveInLocal);
        // With musicMute true the music toggle loads as off, so the toggle shows whether music
        // plays, not whether it is muted.
        Assert.False(Find("Settings Canvas").transform.Find("Background/ToggleMusic").GetComponent<Toggle>().isOn);
    }

    // ---- Language ----

    [Fact]
    public void LanguageChoiceRetranslatesAndSurvivesRestart()
    {
        // Held before settings opens, because GameObject.Find cannot reach the level canvas once
        // it is hidden.
        GameObject level = Find("Level Canvas");
        Click("Level Canvas/SettingsButton");
        Click(Settings + "LanguageButton");
        Assert.True(Shown("BackgroundLang"));
        Assert.False(Shown("Settings Canvas/Background"));
        Click("BackgroundLang/Spanish");
        // Choosing Spanish retranslates the open panel's back button and the hidden level canvas's
        // play text at once, and uses Arial.
        Assert.Equal("Atrás", TextOf("BackgroundLang/BackButton/Text"));
        Text play = level.transform.Find("PlayButton/Text").GetComponent<Text>();
        Assert.Equal("Jugar", play.text);
        Assert.Equal("Arial", play.font.name);
        // A TextMesh with TextLanguages is built at runtime, and the 0.1 s wait lets the component
        // set up before the language changes.
        TextMesh mesh = new GameObject("3D Text", typeof(TextMesh), typeof(MeshRenderer)).GetComponent<TextMesh>();
        mesh.text = "Play";
        mesh.font = play.font;
        mesh.gameObject.AddComponent<TextLanguages>();
        Host.Wait(0.1f);
        Click("BackgroundLang/Japanese");
        Assert.Equal("プレイ", play.text);
        // After switching to Japanese, the 3D text's renderer uses the new font's material; a font
        // swap without a material swap would fail here.
        Assert.Same(mesh.font.material, mesh.GetComponent<MeshRenderer>().material);
        // Japanese switches the UI font to DroidSansFallback.
        Assert.Equal("DroidSansFallback", play.font.name);
        ClickWait("BackgroundLang/BackButton");
        Assert.False(Shown("BackgroundLang"));
        Assert.True(Shown(Settings + "LanguageButton"));
        Relaunch();
        // The chosen language is saved: after a relaunch the manager reports Japanese and the play
        // text is already translated.
        Assert.Equal(Language.Japanese, Data.languageManager.CurrentLanguage);
        Assert.Equal("プレイ", TextOf("Level Canvas/PlayButton/Text"));
    }

    // ---- Credits ----

    [Fact]
    public void CreditsOpenFromSettingsAndGoBack()
    {
        // The credits panel replaces the settings panel, and its back button brings settings back.
        Click("Level Canvas/SettingsButton");
        Click(Settings + "CreditButton");
        Assert.True(Shown("BackgroundCredit"));
        Assert.False(Shown("Settings Canvas/Background"));
        ClickWait("BackgroundCredit/BackButton");
        Assert.False(Shown("BackgroundCredit"));
        Assert.True(Shown(Settings + "CreditButton"));
    }

    // ---- Reset progress ----

    [Fact]
    public void ResetClearsProgressAndStatsButKeepsLocalSettings()
    {
        // Progress and stats are saved directly, and music is muted through the UI, so the reset
        // below can be checked against both.
        Data.levelCompleted = 3;
        Data.totalAttempts[1] = 7;
        Data.SaveData();
        Click("Level Canvas/SettingsButton");
        Click(Settings + "ToggleMusic");
        Relaunch();
        // Row 2 shows totalAttempts[1], so row n reads index n-1.
        Assert.Equal("7", Cell(2, "AttemptText"));
        Click("Level Canvas/SettingsButton");
        Click(Settings + "ResetButton");
        // No keeps levelCompleted at 3.
        ClickWait("BackgroundReset/MenuFrame/NoButton");
        Assert.False(Shown("BackgroundReset"));
        Assert.Equal(3, Data.levelCompleted);
        Click(Settings + "ResetButton");
        // Yes clears progress at once: levelCompleted is 0 and the stats cell shows "--" with no
        // relaunch.
        ClickWait("BackgroundReset/MenuFrame/YesButton");
        Assert.False(Shown("BackgroundReset"));
        Assert.Equal(0, Data.levelCompleted);
        Assert.Equal("--", Cell(2, "AttemptText"));
        Relaunch();
        Assert.Equal(0, Data.levelCompleted);
        Assert.Equal(0, Data.totalAttempts[1]);
        // The music mute survives the reset, so reset clears progress and stats but not the
        // settings.
        Assert.True(Data.musicMute);
    }

    // ---- Stats ----

    [Fact]
    public void StatsRowsShowEachLevel()
    {
        // With levelCompleted 2, rows 1 to 3 show numbers and row 5 shows "--" in every column
        // except the level number.
        Data.levelCompleted = 2;
        Data.totalAttempts[0] = 4;
        Data.totalJumps[0] = 9;
        Data.totalCompleted[0] = 1;
        Data.totalCoins[1] = 3;
        Data.SaveData();
        Relaunch();
        Click("Level Canvas/StatsButton");
        Assert.True(Shown("Stats Canvas/Background"));
        Assert.False(Shown("Level Canvas"));
        // Row 1 reads index 0: attempts 4, jumps 9, completed 1; its coin cell is "-".
        Assert.Equal(new[] { "1", "4", "9", "-", "1" }, Row(1));
        Assert.Equal("3/6", Cell(2, "CoinText"));
        // Row 3 is the first level not yet completed; it shows zeros and "0/6" coins.
        Assert.Equal(new[] { "3", "0", "0", "0/6", "0" }, Row(3));
        Assert.Equal(new[] { "5", "--", "--", "--", "--" }, Row(5));
        ClickWait("Stats Canvas/Background/BackButton");
        Assert.False(Shown("Stats Canvas/Background"));
        Assert.True(Shown("Level Canvas"));
    }

    // ---- Level complete screen ----

    [Fact]
    public void FinishShowsCompleteScreenThenLevelList()
    {
        Assert.False(Shown("Complete Canvas"));
        Assert.True(Shown("Level Canvas"));
        // Level 2 opens only after level 1 is completed.
        Data.levelCompleted = 1;
        OpenLevel(2);
        Host.Wait(1f);
        // One coin triggered gives "1/6" crystals. No jump is made, so jumps read 0, and this
        // single run counts as one attempt.
        Host.Trigger(PlayerCollision.player, Find("Coin 1"));
        Finish();
        Assert.Equal(0, Scene);
        // Finishing returns to scene 0 but shows the complete canvas instead of the level list,
        // with fireworks playing.
        Assert.False(Shown("Level Canvas"));
        Assert.Equal("Well Done!", TextOf("Complete Canvas/Foreground/Text"));
        Assert.Equal("Level 2", TextOf("Foreground/LevelText"));
        Assert.Equal("Total Attempts: 1", TextOf("Foreground/AttemptText"));
        Assert.Equal("Total Jumps: 0", TextOf("Foreground/JumpText"));
        Assert.Equal("1/6", TextOf("Foreground/CrystalText"));
        Assert.True(Find("Fireworks").GetComponent<ParticleSystem>().isPlaying);
        // Next hides the complete screen and the fireworks and shows the level list.
        ClickWait("Complete Canvas/NextButton");
        Assert.False(Shown("Complete Canvas"));
        Assert.True(Shown("Level Canvas"));
        Assert.False(Shown("Fireworks"));
        Assert.Empty(Host.Errors);
    }

    // ---- Rate ----

    [Fact]
    public void RatePopupOpensStoreAndSavesReview()
    {
        // No closes the rate popup without setting playerReview.
        Click("Level Canvas/RateButton");
        Assert.True(Shown("Rate Canvas/BackgroundRate/MenuFrame"));
        Assert.False(Shown("Level Canvas"));
        ClickWait("Rate Canvas/BackgroundRate/MenuFrame/NoButton");
        Assert.False(Shown("Rate Canvas"));
        Assert.True(Shown("Level Canvas"));
        Assert.False(Data.playerReview);
        Click("Level Canvas/RateButton");
        ClickWait("Rate Canvas/BackgroundRate/MenuFrame/YesButton");
        Assert.Contains("OpenURL: market://details?id=", Output);
        Assert.False(Shown("Rate Canvas"));
        Assert.True(Shown("Level Canvas"));
        Relaunch();
        Assert.True(Data.playerReview);
    }

    // ---- Achievements and sign-in ----

    [Fact]
    public void AchievementsShownWhenSignedInAndLostSignInIsSaved()
    {
        // The sprite name shows the sign-in state: ggsButton when signed in, ggsSigninButton when
        // sign-in is needed.
        Image button = Find("GoogleGameButton").GetComponent<Image>();
        Assert.Equal("ggsButton", button.sprite.name);
        Click("GoogleGameButton");
        Assert.Contains("Achievements UI shown", Output);
        // With sign-in refused, losing and regaining focus changes the button to the sign-in
        // sprite within 1.6 s, and socialLogout is saved.
        PlayGamesPlatform.signInRefused = true;
        Host.Focus(false);
        Host.Focus(true);
        Host.Wait(1.6f);
        Assert.Equal("ggsSigninButton", button.sprite.name);
        Relaunch();
        Assert.True(Data.socialLogout);
        button = Find("GoogleGameButton").GetComponent<Image>();
        Assert.Equal("ggsSigninButton", button.sprite.name);
        // Clicking the sign-in button signs in again, restores the sprite, and clears socialLogout
        // after the next relaunch.
        Click("GoogleGameButton");
        Assert.Equal("ggsButton", button.sprite.name);
        Relaunch();
        Assert.False(Data.socialLogout);
        // The next plain relaunch still shows the signed-in sprite.
        Relaunch(() => PlayGamesPlatform.signInRefused = true); // before any completion: no logout
        Relaunch();
        Assert.Equal("ggsButton", Find("GoogleGameButton").GetComponent<Image>().sprite.name);
    }

    // ---- Links ----

    [Fact]
    public void LinksOpenPagesAndWeiboReplacesThemOnChineseSystem()
    {
        // On the default system language, Weibo is hidden. A Facebook click logs both an app URL
        // and a web page URL.
        Assert.False(Shown("WeiboButton"));
        Click("FacebookButton");
        Click("TwitterButton");
        Assert.Contains("OpenURL: fb://profile/000000000000000", Output);
        Assert.Contains("OpenURL: https://www.facebook.com/examplestudio/", Output);
        Assert.Contains("OpenURL: https://twitter.com/examplestudio", Output);
        // The setup action sets the system language before start; Simplified Chinese hides
        // Facebook and Twitter and shows Weibo.
        Relaunch(() => Application.systemLanguage = SystemLanguage.ChineseSimplified);
        Assert.False(Shown("FacebookButton"));
        Assert.False(Shown("TwitterButton"));
        Click("WeiboButton");
        Assert.Contains("OpenURL: http://weibo.com/examplestudio", Output);
    }

    // ---- Replays and sharing ----

    [Fact]
    public void ReplayButtonsAndShareVideoOrScreenshot()
    {
        Assert.True(Shown("Level Canvas/EveryplayButton"));
        // The replay buttons only log through the recorder here; with replay off, Share sends a
        // screenshot.
        Click("Level Canvas/EveryplayButton");
        Click("Level Canvas/ReplayButton");
        Assert.Contains("Everyplay shown", Output);
        Assert.Contains("Everyplay plays the last recording", Output);
        Click("Level Canvas/ShareButton");
        Assert.Contains("Share screenshot", Output);

        Click("Level Canvas/SettingsButton");
        // Turning the replay toggle on switches Share to sending a video.
        Click(Settings + "ToggleReplay");
        ClickWait(Settings + "BackButton");
        Click("Level Canvas/ShareButton"); // nothing recorded yet: an empty video path
        // The video line is "Share video: <path> \"Level <n> Replay\"". With nothing recorded, the
        // path is empty, so two spaces appear and n is 0.
        Assert.Contains("Share video:  \"Level 0 Replay\"", Output);
        // After finishing level 2, the complete screen's Share sends an .mp4 from a sessions
        // folder, titled "Level 2 Replay".
        Data.levelCompleted = 1;
        OpenLevel(2);
        Host.Wait(1f);
        Finish();
        Assert.Equal(0, Scene);
        Click("Complete Canvas/ShareButton");
        Assert.Matches("Share video: file://.*sessions.*\\.mp4 \"Level 2 Replay\"", Output);
        Assert.Empty(Host.Errors);
    }

    // ---- Play/Back scroll ----

    [Fact]
    public void PlayAndBackMoveTheScrollSnap()
    {
        // Play moves the scroll snap to screen 1, and BackToGame moves it to screen 0.
        HorizontalScrollSnap snap = Find("Horizontal Scroll Snap").GetComponent<HorizontalScrollSnap>();
        Click("Level Canvas/PlayButton");
        Assert.Equal(1, snap.CurrentScreen);
        Click("Level Canvas/BackToGameButton");
        Assert.Equal(0, snap.CurrentScreen);
    }

    // ---- Remove ads and restore ----

    [Fact]
    public void PaidRemoveAdsHidesItsButtonsAndRestoreRunsOnlyOnApple()
    {
        // A paid remove-ads purchase sets removeAds at once and hides its button. After a relaunch
        // the button stays hidden.
        UnityPurchasing.paidProducts.Add(Purchaser.kProductIDRemoveAds);
        Click("Level Canvas/SettingsButton");
        Click(Settings + "RemoveAdsButton");
        Assert.True(Data.removeAds);
        Assert.False(Shown(Settings + "RemoveAdsButton"));
        // The restore button is hidden; its wired method still answers.
        ViewModel settings = Find("Settings Canvas").GetComponent<ViewModel>();
        // On the default Android platform, restore only logs that it is unsupported. Once the
        // platform is IPhonePlayer, restore starts.
        settings.Button_RestorePurchase_Clicked();
        Assert.Contains("RestorePurchases FAIL. Not supported on this platform. Current = Android", Output);
        Application.platform = RuntimePlatform.IPhonePlayer;
        settings.Button_RestorePurchase_Clicked();
        Assert.Contains("RestorePurchases started", Output);
        Relaunch();
        Assert.True(Data.removeAds);
        Click("Level Canvas/SettingsButton");
        Assert.False(Shown(Settings + "RemoveAdsButton"));
    }

    // ---- Android back key ----

    [Fact]
    public void BackKeyWalksBackThroughMenusAndLevel()
    {
        // Back closes the top panel each time: settings, then language and credits back to
        // settings, then settings back to the level list, then stats.
        Click("Level Canvas/SettingsButton");
        Back();
        Assert.True(Shown("Level Canvas"));
        Assert.False(Shown("Settings Canvas/Background"));
        Click("Level Canvas/SettingsButton");
        Click(Settings + "LanguageButton");
        Back();
        Assert.False(Shown("BackgroundLang"));
        Click(Settings + "CreditButton");
        Back();
        Assert.False(Shown("BackgroundCredit"));
        Assert.True(Shown(Settings + "CreditButton"));
        Back();
        Click("Level Canvas/StatsButton");
        Back();
        Assert.False(Shown("Stats Canvas/Background"));
        Assert.True(Shown("Level Canvas"));

        // In a level, Back pauses: timeScale becomes 0 and the pause panel is shown.
        OpenLevel(1);
        Host.Wait(1f);
        Back();
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Shown("PauseBackground"));
        // A second Back resumes. Time runs again within 2.5 s, and by then the pause panel is
        // gone.
        Back();
        Host.Wait(2.5f);
        Assert.False(Shown("PauseBackground"));
        Assert.True(Time.timeScale > 0f);
        // A side hit on the obstacle shows the game-over panel within 3.5 s, and Back there
        // returns to the menu.
        Host.Collide(PlayerCollision.player, Find("Obstacle"), new Vector3(-1, 0, 0));
        Host.Wait(3.5f);
        Assert.True(Shown("GameOverBackground"));
        Back();
        Assert.Equal(0, Scene);

        // Finishing right away shows the complete screen without its crystal line.
        OpenLevel(1);
        Finish();
        Assert.True(Shown("Complete Canvas"));
        Assert.False(Shown("Complete Canvas/Foreground/CrystalText"));
        Back();
        Assert.False(Shown("Complete Canvas"));
        Assert.True(Shown("Level Canvas"));
        // Back on the level list with no panel open asks the app to quit.
        Back();
        Assert.True(Host.QuitRequested);
        Assert.Empty(Host.Errors);
    }

    // ---- Save and load ----

    [Fact]
    public void ProgressSavedOnFocusLossLoadedAtStartAndReloadedFromCloud()
    {
        // Losing focus saves the changed fields, so the relaunch sees them; row 4's jumps come
        // from totalJumps[3].
        Data.levelCompleted = 4;
        Data.totalJumps[3] = 12;
        Data.soundMute = true;
        Host.Focus(false);
        Host.Focus(true);
        Relaunch();
        Assert.Equal(4, Data.levelCompleted);
        Assert.True(Data.soundMute);
        Assert.Equal("12", Cell(4, "JumpText"));

        bool changed = false;
        // The external-change message reloads the saved copy over memory: the unsaved 9 goes back
        // to 4, and OnDataChanged fires.
        DataManagement.OnDataChanged += () => changed = true;
        Data.levelCompleted = 9;
        Data.gameObject.SendMessage("KeyValueStoreDidChangeExternally", "cloud");
        Assert.Equal(4, Data.levelCompleted);
        Assert.True(changed);

        // With saveInLocal set and saved, the same message leaves the in-memory 9 alone and raises
        // no event.
        Data.saveInLocal = true;
        Data.SaveLocal();
        Data.levelCompleted = 9;
        changed = false;
        Data.gameObject.SendMessage("KeyValueStoreDidChangeExternally", "cloud");
        Assert.Equal(9, Data.levelCompleted);
        Assert.False(changed);
    }

    [Fact]
    public void SavesTheBinderRefusesKeepTheDefaultsUntilTheNextSave()
    {
        // Both files are written with collection types; after the relaunch they are ignored
        // without errors, and the fields keep their defaults.
        Write(GameInfo, new Dictionary<string, int> { ["levelCompleted"] = 64 });
        Write(Application.persistentDataPath + "/localData.dat", new List<string> { "removeAds" });
        Relaunch();
        Assert.Empty(Host.Errors);
        Assert.Equal(0, Data.levelCompleted);
        Assert.False(Data.removeAds);
        Data.levelCompleted = 3;
        Data.removeAds = true;
        // Losing focus writes proper saves over those files, so the next relaunch reads 3 and
        // removeAds true.
        Host.Focus(false);
        Relaunch();
        Assert.Equal(3, Data.levelCompleted);
        Assert.True(Data.removeAds);
    }

    /// <summary>
    /// File.Create truncates any file already there, so the serialized object replaces the whole
    /// save.
    /// </summary>
    static void Write(string path, object content)
    {
        using (FileStream file = File.Create(path)) new BinaryFormatter().Serialize(file, content);
    }

    // ---- Music and sound ----

    [Fact]
    public void MusicFollowsScenesAndMutesApply()
    {
        // Index 0 plays music, 1 is muted by the sound toggle, and 2 plays muted when a level
        // ends.
        AudioSource[] audio = Data.GetComponents<AudioSource>();
        Assert.True(audio[0].isPlaying);
        Assert.Equal("Menu Track", audio[0].clip.name);
        Click("Level Canvas/SettingsButton");
        Click(Settings + "ToggleMusic");
        Click(Settings + "ToggleSound");
        Assert.True(audio[0].mute);
        Assert.True(audio[1].mute);
        Assert.True(Find("ButtonSound").GetComponent<AudioSource>().mute);
        ClickWait(Settings + "BackButton");

        OpenLevel(1);
        // The game track name ends in one digit, which the next check relies on.
        string track = audio[0].clip.name;
        Assert.StartsWith("Game Track ", track);
        Assert.True(audio[0].mute);
        Assert.True(Find("ButtonSound").GetComponent<AudioSource>().mute);
        PauseToMenu();
        Assert.Equal("Menu Track", audio[0].clip.name);
        OpenLevel(1);
        // Each level start moves to the next of three game tracks: "Game Track 2" gives 2 % 3 + 1
        // = 3, and "Game Track 3" gives 3 % 3 + 1 = 1.
        Assert.Equal("Game Track " + ((track[track.Length - 1] - '0') % 3 + 1), audio[0].clip.name);
        Finish();
        Assert.Equal("Menu Track", audio[0].clip.name);
        // Finishing switches back to the menu track, and channel 2 plays under the sound mute.
        Assert.True(audio[2].isPlaying && audio[2].mute);
        Assert.Empty(Host.Errors);
    }

    // ---- Ads ----

    [Fact]
    public void AdsFetchedAtStartShownAndReportedThroughEvents()
    {
        Assert.Contains("Heyzap started", Output);
        Assert.True(HZIncentivizedAd.IsAvailable());
        Assert.True(HZInterstitialAd.IsAvailable());
        List<CallBackResult> results = new List<CallBackResult>();
        AdsManagement.DoAdsVideoComplete += r => results.Add(r);
        ViewModel vm = Find("Level Canvas").GetComponent<ViewModel>();
        // The interstitial marks an ad as showing, clears that flag within a second, and is then
        // used up; the music keeps playing.
        vm.showInterstitialAd();
        Assert.True(AdsManagement.adsManagement.showingAds);
        Host.Wait(1f);
        Assert.False(AdsManagement.adsManagement.showingAds);
        Assert.False(HZInterstitialAd.IsAvailable());
        Assert.True(Data.GetComponents<AudioSource>()[0].isPlaying);
        vm.showVideoAds();
        // Across the interstitial and video calls, the event reports exactly successful and then
        // fail, in that order.
        Assert.Equal(new[] { CallBackResult.successful, CallBackResult.fail }, results);
        vm.showAlvaraCrossPromo();
        vm.showMediationTest();
        Assert.Contains("Cross promotion shown", Output);
        Assert.Contains("Heyzap mediation test suite shown", Output);
    }

    [Fact]
    public void AdThatNeverReportsBackAfterFocusReturnsFails()
    {
        List<CallBackResult> results = new List<CallBackResult>();
        AdsManagement.DoAdsVideoComplete += r => results.Add(r);
        AdsManagement.adsManagement.showingAds = true; // an ad on screen whose service never reports
        Host.Focus(false);
        Host.Focus(true);
        // Nothing is reported 0.9 s after focus returns, but fail is reported by 1.2 s, and the
        // showing flag is cleared.
        Host.Wait(0.9f);
        Assert.Empty(results);
        Host.Wait(0.3f);
        Assert.Equal(new[] { CallBackResult.fail }, results);
        Assert.False(AdsManagement.adsManagement.showingAds);
    }

    // ---- Store setup ----

    [Fact]
    public void StoreAvailabilityFollowsInitialization()
    {
        // The store is available after start, and an initialization failure turns IAPAvailable
        // off, which hides the remove-ads button.
        Assert.True(Data.IAPAvailable);
        Purchaser.purchaser.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
        Assert.False(Data.IAPAvailable);
        Click("Level Canvas/SettingsButton");
        Assert.False(Shown(Settings + "RemoveAdsButton"));
    }

    // ---- Scene reload and achievement ids ----

    [Fact]
    public void ResetCurrentSceneReloadsUnlessExitedAndAchievementIdsMap()
    {
        GameObject canvas = Find("Level Canvas");
        // ExitGame called within 0.5 s of a reset request cancels the reload: after 1.5 s the same
        // canvas object is still there.
        Data.ResetCurrentScene();
        Host.Wait(0.5f);
        Data.ExitGame();
        Host.Wait(1.5f);
        Assert.Same(canvas, Find("Level Canvas"));
        // A reset with no exit reloads the menu within 1.5 s, and the canvas becomes a new
        // instance.
        Data.ResetCurrentScene();
        Host.Wait(1.5f);
        Assert.NotSame(canvas, Find("Level Canvas"));
        Assert.Equal(0, Scene);
        // Achievement names map to their GPGSIds constants, and a name with no mapping gives an
        // empty string.
        Assert.Equal(GPGSIds.achievement_complete_lvl_18, Data.GetAchievementString("complete_lvl_18"));
        Assert.Equal(GPGSIds.achievement_collect_90_crystal, Data.GetAchievementString("collect_90_crystal"));
        Assert.Equal("", Data.GetAchievementString("complete_lvl_19"));
        Assert.Empty(Host.Errors);
    }
}
