/*
 * Builds every object of the menu and of each level in code and hands the builders to Host by
 * build index. Register maps index 0 to BuildMenu and every level index to the same BuildLevel, so
 * all levels share one layout. The helpers Obj, Ui, Label, Btn, Tgl and Sound create objects,
 * parent them and wire listeners. Label and Tgl read the font and button sound that Common stores
 * in static fields, so Common must run in each builder before the first label or toggle. Once the
 * objects exist, each builder copies the shared references into every ViewModel.
 */
using System;
using System.Linq;
using NAsoft_EasyFlow;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityStandardAssets.Utility;

/// <summary>
/// The game's scenes, built in code in place of Unity's scene files: the menu (0) and one generic
/// level layout for build indexes 1..64, with the names, tags, components and fields the scripts
/// look up, and each button wired to the ViewModel instance whose fields its method reads.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Set by Common for the scene being built; every toggle made afterwards is given this source
    /// through Toggle_event_catcher.
    /// </summary>
    static AudioSource buttonSound;
    /// <summary>
    /// Set by Common and used by each Label and by the level title, so it is null until Common has
    /// run.
    /// </summary>
    static Font font;

    public static void Register()
    {
        Host.RegisterScene(0, BuildMenu);
        for (int i = 1; i <= DataManagement.totalLevel; i++) Host.RegisterScene(i, BuildLevel);
    }

    static GameObject Obj(string name, GameObject parent, params Type[] types)
    {
        GameObject go = new GameObject(name, types);
        if (parent != null) go.transform.parent = parent.transform;
        return go;
    }

    static GameObject Ui(string name, GameObject parent, bool active = true, params Type[] types)
    {
        // RectTransform is always the first component, ahead of any requested types.
        GameObject go = Obj(name, parent, new[] { typeof(RectTransform) }.Concat(types).ToArray());
        // An object built inactive, and everything under it, cannot be reached by GameObject.Find,
        // so the click and select commands fail on it until something activates it.
        go.SetActive(active);
        return go;
    }

    static Text Label(string name, GameObject parent, string text, bool translate = true)
    {
        Text label = Ui(name, parent, true, typeof(Text)).GetComponent<Text>();
        label.text = text;
        label.font = font;
        // Translated labels get a TextLanguages component; the builders pass false for counters,
        // stat fields and the language names.
        if (translate) label.gameObject.AddComponent<TextLanguages>();
        return label;
    }

    static GameObject Btn(string name, GameObject parent, UnityAction onClick, string label = null, bool active = true)
    {
        GameObject go = Ui(name, parent, active, typeof(Image), typeof(Button), typeof(ButtonHighlight));
        go.GetComponent<Button>().onClick.AddListener(onClick);
        // With no label the button gets no Text child, as with the rate, share and service buttons
        // here.
        if (label != null) Label("Text", go, label);
        return go;
    }

    static GameObject Tgl(string name, GameObject parent, UnityAction<bool> onChange, string label, float y)
    {
        GameObject go = Ui(name, parent, true, typeof(Toggle), typeof(ButtonHighlight), typeof(Toggle_event_catcher));
        go.transform.localPosition = new Vector3(0, y, 0);
        go.GetComponent<Toggle>().onValueChanged.AddListener(onChange);
        // Reads the static buttonSound, so Common must already have run for this scene.
        go.GetComponent<Toggle_event_catcher>().buttonAudioSource = buttonSound;
        Label("Label", go, label);
        return go;
    }

    static AudioClip Clip(string name, float length) => new AudioClip { name = name, length = length };

    static AudioSource Sound(GameObject go, string clip, float length, bool loop = false)
    {
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = Clip(clip, length);
        source.loop = loop;
        return source;
    }

    static void Common()
    {
        font = new Font { name = "Arial", material = new Material(Shader.Find("GUI/Text Shader")) };
        // Each call makes a new root ButtonSound object, one per built scene.
        buttonSound = Sound(Obj("ButtonSound", null), "Button Click", 0.2f);
    }

    static Mesh Cube()
    {
        Mesh mesh = new Mesh { name = "Cube" };
        // The three low bits of each vertex index pick the corner. For example, i = 5 (binary 101)
        // gives (1,0,1) minus 0.5, that is (0.5,-0.5,0.5), so the cube has side 1 and is centred
        // on the origin.
        mesh.vertices = Enumerable.Range(0, 8).Select(i => new Vector3(i & 1, (i >> 1) & 1, (i >> 2) & 1) - Vector3.one * 0.5f).ToArray();
        // 36 indices make 12 triangles, two for each of the six faces.
        mesh.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
        return mesh;
    }

    static void BuildMenu()
    {
        GameObject dataObject = Obj("DataManagement", null);
        // The three sources are added before the DataManagement component, so they already exist
        // on the object when it is added; only the menu track loops.
        Sound(dataObject, "Menu Track", 0f, true);
        Sound(dataObject, "Level Complete", 1.2f);
        Sound(dataObject, "Complete Jingle", 4f);
        DataManagement data = dataObject.AddComponent<DataManagement>();
        data.gameClip = new[] { Clip("Game Track 1", 0f), Clip("Game Track 2", 0f), Clip("Game Track 3", 0f) };
        data.levelClip = Clip("Menu Track", 0f);
        Obj("AdsManagement", null, typeof(AdsManagement));
        Obj("Purchaser", null, typeof(Purchaser));
        Common();
        Obj("Fireworks", null, typeof(ParticleSystem));

        // One ViewModel per canvas, and each button below is bound to the ViewModel of the canvas
        // it sits on. The rate canvas starts inactive.
        GameObject level = Ui("Level Canvas", null, true, typeof(ViewModel), typeof(NativeShare));
        GameObject settings = Ui("Settings Canvas", null, true, typeof(ViewModel));
        GameObject stats = Ui("Stats Canvas", null, true, typeof(ViewModel));
        GameObject rate = Ui("Rate Canvas", null, false, typeof(ViewModel));
        GameObject complete = Ui("Complete Canvas", null, true, typeof(ViewModel), typeof(NativeShare));
        ViewModel lv = level.GetComponent<ViewModel>(), sv = settings.GetComponent<ViewModel>();
        ViewModel stv = stats.GetComponent<ViewModel>(), cv = complete.GetComponent<ViewModel>(), rv = rate.GetComponent<ViewModel>();

        // Level list
        GameObject snap = Ui("Horizontal Scroll Snap", level, true, typeof(HorizontalScrollSnap));
        GameObject flow = Ui("EasyFlow", snap, true, typeof(EasyFlow), typeof(ClickCover_Callback));
        // The snap is given the cover panel, and each cover click is forwarded to
        // ClickCover_Callback.Callback.
        snap.GetComponent<HorizontalScrollSnap>().EasyFlowPanel = flow;
        EasyFlow easyFlow = flow.GetComponent<EasyFlow>();
        easyFlow.onCoverClicked.AddListener(flow.GetComponent<ClickCover_Callback>().Callback);
        // Collider is created before the covers, so it is the first child of EasyFlow and the
        // covers follow it.
        Ui("Collider", flow);
        for (int i = 1; i <= DataManagement.totalLevel; i++)
        {
            // Covers are added in level order, so coverList[0] belongs to level 1 and
            // coverList[n-1] to level n.
            Cover cover = Ui("Cover " + i, flow, true, typeof(Image), typeof(Cover)).GetComponent<Cover>();
            cover.easyFlow = easyFlow;
            easyFlow.coverList.Add(cover);
        }
        Text crystals = Label("CrystalText", level, "0", false);
        Btn("PlayButton", level, lv.Button_Play_Clicked, "Play");
        Btn("BackToGameButton", level, lv.Button_BackToGame_Clicked, "Back");
        Btn("SettingsButton", level, lv.Button_Settings_Clicked, "Settings");
        Btn("StatsButton", level, lv.Button_Stats_Clicked, "Stats");
        Btn("RateButton", level, lv.Rate_Popup);
        GameObject gameCenter = Btn("GameCenterButton", level, lv.Button_GameCenter_Clicked);
        GameObject googleGame = Btn("GoogleGameButton", level, lv.Button_GameCenter_Clicked);
        GameObject everyplay = Btn("EveryplayButton", level, lv.Button_Everyplay_Clicked, null, false);
        Btn("ReplayButton", level, lv.Button_Replay_Clicked, "Replay");
        Btn("ShareButton", level, lv.Button_Share_Clicked, "Share");
        Btn("FacebookButton", level, lv.Button_Facebook_Clicked);
        Btn("TwitterButton", level, lv.Button_Twitter_Clicked);
        Btn("WeiboButton", level, lv.Button_Weibo_Clicked, null, false);
        Btn("UnlockKeyButton", level, lv.Button_UnlockKey_Clicked);
        // The unlock dialog's frame is itself active but stays hidden, because its
        // BackgroundUnlock parent starts inactive.
        GameObject unlock = Ui("MenuFrame", Ui("BackgroundUnlock", level, false), true, typeof(Animator));
        Label("Text", unlock, "Unlock this level?");
        Btn("BuyButton", unlock, lv.Button_Unlock_Yes_Clicked, "Buy");
        Btn("TrialButton", unlock, lv.Button_Unlock_Trial_Clicked, "Watch Ad");
        Btn("NoButton", unlock, lv.Button_Unlock_No_Clicked, "No");

        // Settings, languages, credits, reset
        GameObject background = Ui("Background", settings, false, typeof(Animator));
        // The four toggles sit 50 apart, from y 200 down to 50.
        GameObject toggleMusic = Tgl("ToggleMusic", background, sv.Toggle_Music_Changed, "Music", 200);
        GameObject toggleSound = Tgl("ToggleSound", background, sv.Toggle_Sound_Changed, "Sound", 150);
        GameObject toggleCloud = Tgl("ToggleiCloud", background, sv.Toggle_iCloud_Changed, "Cloud Save", 100);
        GameObject toggleReplay = Tgl("ToggleReplay", background, sv.Toggle_Replay_Changed, "Replays", 50);
        string[] settingButtons = { "LanguageButton", "CreditButton", "ResetButton", "RemoveAdsButton", "RestorePurchaseButton" };
        UnityAction[] settingActions = { sv.Button_Language_Clicked, sv.Button_Credit_Clicked, sv.Button_Reset_Progress_Clicked, sv.Button_RemoveAds_Clicked, sv.Button_RestorePurchase_Clicked };
        string[] settingLabels = { "Language", "Credits", "Reset Progress", "Remove Ads", "Restore Purchases" };
        // The three arrays are parallel and the loop counts settingButtons, so a shorter action or
        // label array throws. Button i sits at y = -50i, from 0 down to -200.
        for (int i = 0; i < settingButtons.Length; i++)
        {
            Btn(settingButtons[i], background, settingActions[i], settingLabels[i]).transform.localPosition = new Vector3(0, -50 * i, 0);
        }
        Btn("BackButton", background, sv.Button_SettingsBack_Clicked, "Back");
        GameObject languages = Ui("BackgroundLang", settings, false, typeof(Animator), typeof(LanguageMenu));
        // Indexed by the Language value, so the names must keep the enum's order and count, twelve
        // of each.
        string[] names = { "English", "Español", "Nederlands", "Français", "Italiano", "简体中文", "繁體中文", "日本語", "한국어", "Русский", "Türkçe", "Português" };
        foreach (Language language in Enum.GetValues(typeof(Language)))
        {
            // Each button is named after the enum value, such as Spanish. The foreach variable is
            // captured per iteration, so each button passes its own language value.
            Btn(language.ToString(), languages, () => languages.GetComponent<LanguageMenu>().ChangeLanguage((int)language));
            // transform.Find searches direct children only; the button just made under languages
            // has that name.
            Label("Text", languages.transform.Find(language.ToString()).gameObject, names[(int)language], false);
        }
        Btn("BackButton", languages, sv.Button_LanguageBack_Clicked, "Back");
        GameObject credits = Ui("BackgroundCredit", settings, false, typeof(Animator));
        Label("Text", credits, "Thanks for playing!");
        Btn("BackButton", credits, sv.Button_CreditBack_Clicked, "Back");
        // The same hidden-frame layout as the unlock dialog, under an inactive BackgroundReset.
        GameObject reset = Ui("MenuFrame", Ui("BackgroundReset", settings, false), true, typeof(Animator));
        Label("Text", reset, "Reset all progress?");
        Btn("YesButton", reset, sv.Button_Confirm_Reset_Clicked, "Yes");
        Btn("NoButton", reset, sv.Button_Cancel_Reset_Clicked, "No");
        Ui("BackgroundPreload", settings, false);

        // Stats
        GameObject statsBackground = Ui("Background", stats, false, typeof(Animator));
        GameObject scroll = Ui("Scroll View", statsBackground, true, typeof(ScrollRect));
        GameObject content = Ui("Content", scroll);
        for (int i = 1; i <= DataManagement.totalLevel; i++)
        {
            // Row i is 300 by 60 and placed at x = 300(i-1): row 1 at 0, row 3 at 600, so the rows
            // sit side by side.
            GameObject row = Ui("Row " + i, content, true, typeof(StatsController), typeof(ScrollItemSelect));
            ((RectTransform)row.transform).sizeDelta = new Vector2(300, 60);
            row.transform.localPosition = new Vector3(300 * (i - 1), 0, 0);
            row.GetComponent<ScrollItemSelect>().scrollView = scroll;
            StatsController controller = row.GetComponent<StatsController>();
            // The level number and the five text objects are all the row's StatsController is
            // given here. The texts start empty, so show lists none of them until they are filled.
            controller.level = i;
            controller.levelText = Label("LevelText", row, "", false).gameObject;
            controller.attemptText = Label("AttemptText", row, "", false).gameObject;
            controller.jumpText = Label("JumpText", row, "", false).gameObject;
            controller.coinText = Label("CoinText", row, "", false).gameObject;
            controller.completeText = Label("CompleteText", row, "", false).gameObject;
        }
        Ui("Scrollbar", content);
        Btn("BackButton", statsBackground, stv.Button_StatsBack_Clicked, "Back");

        // Rate
        GameObject rateMenu = Ui("MenuFrame", Ui("BackgroundRate", rate), true, typeof(Animator));
        Label("Text", rateMenu, "Rate this game?");
        Btn("YesButton", rateMenu, rv.Button_Rate_Yes_Clicked, "Yes");
        Btn("NoButton", rateMenu, rv.Button_Rate_No_Clicked, "No");

        // Level complete
        GameObject foreground = Ui("Foreground", complete);
        // Five empty labels, which show skips until they get text.
        foreach (string text in new[] { "Text", "LevelText", "AttemptText", "JumpText", "CrystalText" }) Label(text, foreground, "", false);
        Ui("Background", complete, true, typeof(Animator));
        Btn("NextButton", complete, cv.Button_NextLevel_Clicked, "Next");
        Btn("ShareButton", complete, cv.Button_Share_Clicked, "Share");

        // Every ViewModel gets the same canvas, toggle, text and button references, so a button on
        // any canvas can reach objects on the others.
        foreach (ViewModel vm in new[] { lv, sv, stv, cv, rv })
        {
            vm.levelCanvas = level;
            vm.settingsCanvas = settings;
            vm.statsCanvas = stats;
            vm.rateCanvas = rate;
            vm.completeCanvas = complete;
            vm.ToggleMusic = toggleMusic;
            vm.ToggleSound = toggleSound;
            vm.ToggleiCloud = toggleCloud;
            vm.ToggleReplay = toggleReplay;
            vm.CrystalText = crystals.gameObject;
            vm.gameCenterButton = gameCenter.GetComponent<Button>();
            vm.googleGameButton = googleGame.GetComponent<Button>();
            vm.everyplayButton = everyplay.GetComponent<Button>();
        }
    }

    /// <summary>
    /// Sets looping and duration on the main module of a new root object, then returns the
    /// ParticleSystem of the object Host.Prefab gives back for it.
    /// </summary>
    static ParticleSystem Effect(string name, bool loop, float duration)
    {
        GameObject go = Obj(name, null, typeof(ParticleSystem));
        ParticleSystem.MainModule main = go.GetComponent<ParticleSystem>().main;
        main.loop = loop;
        main.duration = duration;
        return Host.Prefab(go).GetComponent<ParticleSystem>();
    }

    /// <summary>
    /// Each thing gets a BoxCollider first, then the given types, a tag and a position at z = 0.
    /// </summary>
    static GameObject Thing(string name, string tag, float x, float y, params Type[] types)
    {
        GameObject go = Obj(name, null, new[] { typeof(BoxCollider) }.Concat(types).ToArray());
        go.tag = tag;
        go.transform.position = new Vector3(x, y, 0);
        return go;
    }

    static void BuildLevel()
    {
        // Common runs first, before any label or toggle is made.
        Common();
        ParticleSystem death = Effect("Death Effect", false, 1.5f);
        // The death effect does not loop, lasts 1.5 seconds and gets a ParticleSystemDestroyer on
        // the returned object.
        death.gameObject.AddComponent<ParticleSystemDestroyer>();
        GameObject[] trails = { Obj("Flip Trail", null, typeof(TrailRenderer), typeof(TrailRendererHelper)), Obj("Jump Trail", null, typeof(TrailRenderer), typeof(TrailRendererHelper)) };
        // Both trails go through Host.Prefab, but controls.jumpTrail keeps the array of the
        // objects built here.
        foreach (GameObject trail in trails) Host.Prefab(trail);

        // The runner
        GameObject player = Thing("Player", "Player", 0, 1, typeof(Rigidbody), typeof(PlayerMove), typeof(PlayerControls), typeof(PlayerCollision));
        GameObject model = Obj("Model", player, typeof(Animator));
        model.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController
        {
            animationClips = new[] { "Run", "Jump", "Flip", "Rotate", "Fall" }.Select(n => new AnimationClip { name = n }).ToArray()
        };
        GameObject sounds = Obj("Sounds", player);
        PlayerControls controls = player.GetComponent<PlayerControls>();
        controls.playerModel = new[] { model };
        controls.particlePoly = new ParticleSystem[0];
        // Three looping run effects of one second each; the run step sound is the only looping
        // player sound.
        controls.particleRun = new[] { Effect("Run Particles Track1", true, 1f), Effect("Run Particles Track2", true, 1f), Effect("Jet Flame", true, 1f) };
        controls.jumpTrail = trails;
        controls.auSwitch1 = Sound(sounds, "Switch Down", 0.3f);
        controls.auSwitch2 = Sound(sounds, "Switch Up", 0.3f);
        controls.auJump = Sound(sounds, "Jump", 0.6f);
        controls.auDropStep = Sound(sounds, "Land 1", 0.3f);
        controls.auDropStep2 = Sound(sounds, "Land 2", 0.3f);
        controls.auDropStep3 = Sound(sounds, "Land 3", 0.3f);
        controls.auRunStep = Sound(sounds, "Run Steps", 0.5f, true);
        controls.auTrigger = Sound(sounds, "Trigger", 0.5f);
        PlayerCollision collision = player.GetComponent<PlayerCollision>();
        collision.particleCoin = Effect("Crystal Effect", false, 1f);
        collision.particlePolyDie = death;
        collision.auDie = Sound(sounds, "Die", 1f);
        collision.auCoin = Sound(sounds, "Crystal", 0.5f);

        // The track
        Thing("Top Edge", "Edge", 0, 10);
        Thing("Bottom Edge", "Edge", 0, -1);
        Thing("Ground", "Untagged", 0, -2);
        Thing("Track1", "Track1", 15, 0);
        Thing("Track2", "Track2", 60, 0);
        Thing("Track3", "Track3", 95, 0);
        Thing("Obstacle", "Obstacle", 100, 1);
        // Six coins at y 1 and x = 15 + 5i, so i = 1 gives 20 and i = 6 gives 45. The crystal
        // label's 0/6 is fixed text and does not follow this count.
        for (int i = 1; i <= 6; i++) Thing("Coin " + i, "Coin", 15 + 5 * i, 1);
        Thing("JetPack", "JetPack", 45, 3);
        Thing("Checkpoint", "Checkpoint", 50, 1);
        TrackMovement moving = Thing("Moving Track", "Track1", 70, 0, typeof(TrackMovement)).GetComponent<TrackMovement>();
        moving.moveAmount = new Vector3(0, 2, 0);
        // This track is linked to the Trigger cube below, which holds it as trackMoveObject, and
        // its triggerObject flag is set.
        TrackMovement triggered = Thing("Trigger Track", "Track1", 85, 0, typeof(TrackMovement)).GetComponent<TrackMovement>();
        triggered.triggerObject = true;
        triggered.moveAmount = new Vector3(0, 3, 0);
        GameObject trigger = Thing("Trigger", "Untagged", 80, 3, typeof(MeshFilter), typeof(MeshRenderer), typeof(TriggerObject));
        // The trigger goes on the layer named Trigger and gets the cube mesh and an unlit line
        // material.
        trigger.layer = LayerMask.NameToLayer("Trigger");
        trigger.GetComponent<MeshFilter>().sharedMesh = Cube();
        trigger.GetComponent<TriggerObject>().trackMoveObject = triggered;
        trigger.GetComponent<TriggerObject>().lineMaterial = new Material(Shader.Find("Unlit/Color"));
        // Three kinds of TrackMovement are built, each with an upward moveAmount: plain at x 70,
        // triggered at 85 and looping here at 110.
        TrackMovement loop = Thing("Loop Track", "Track1", 110, 0, typeof(TrackMovement)).GetComponent<TrackMovement>();
        loop.infinityLoop = true;
        loop.moveAmount = new Vector3(0, 2, 0);
        // THEEND at x 150 is the farthest tagged piece, beyond the obstacle at 100.
        Thing("THEEND", "THEEND", 150, 0);

        // Scenery
        BackgroundTrackLoop scenery = Obj("Scenery", null, typeof(BackgroundTrackLoop)).GetComponent<BackgroundTrackLoop>();
        scenery.arrayOfBackground = Enumerable.Range(0, 3).Select(i => Obj("Background Tile " + (i + 1), scenery.gameObject)).ToArray();
        scenery.arrayOfTrack = Enumerable.Range(0, 3).Select(i => Obj("Track Tile " + (i + 1), scenery.gameObject)).ToArray();
        // Background tiles are 128 apart at z 20 (x 0, 128, 256); track tiles are 66 apart at y -3
        // and z 5 (x 0, 66, 132).
        for (int i = 0; i < 3; i++)
        {
            scenery.arrayOfBackground[i].transform.position = new Vector3(128 * i, 0, 20);
            scenery.arrayOfTrack[i].transform.position = new Vector3(66 * i, -3, 5);
        }
        Obj("Rotator", null, typeof(Rotator)).transform.position = new Vector3(30, 5, 5);
        Obj("Pyramid", null, typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider), typeof(Pyramid));
        // The Pyramid gets no mesh here; the Rock gets the generated cube.
        Obj("Rock", null, typeof(MeshFilter), typeof(MeshRenderer), typeof(CubeLowPoly), typeof(NoShaderConverter)).GetComponent<MeshFilter>().mesh = Cube();
        TextMesh title = Obj("Level Title", null, typeof(TextMesh), typeof(MeshRenderer)).GetComponent<TextMesh>();
        title.text = "Level";
        title.font = font;
        title.gameObject.AddComponent<TextLanguages>();

        // Cameras
        GameObject camera = Obj("Main Camera", null, typeof(Camera), typeof(CameraControl), typeof(ControllingCameraAspectScript), typeof(MySelectiveGlow));
        // Tagged MainCamera, placed at (0,4.5,-10) and handed the player object through
        // CameraControl.
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 4.5f, -10);
        camera.GetComponent<CameraControl>().player = player;
        GameObject uiCamera = Obj("UI Camera", null, typeof(Camera));
        uiCamera.SetActive(false);

        // Play and pause canvases
        GameObject main = Ui("Main Canvas", null, true, typeof(ViewModel));
        GameObject pause = Ui("Pause Canvas", null, true, typeof(ViewModel), typeof(NativeShare));
        // pv, the Pause Canvas ViewModel, handles every button of both canvases, including the
        // PauseButton on the Main Canvas.
        ViewModel pv = pause.GetComponent<ViewModel>();
        GameObject pauseButton = Btn("PauseButton", main, pv.Button_Pause_Clicked);
        Text crystals = Label("CrystalText", main, "0/6", false);
        GameObject pauseBackground = Ui("PauseBackground", pause, false, typeof(Animator));
        GameObject gameOver = Ui("GameOverBackground", pause, false, typeof(Animator));
        // The pause and game-over panels each get the same four empty labels and a MenuButton, so
        // paths such as Pause Canvas/GameOverBackground/Text differ only by panel.
        foreach (GameObject panel in new[] { pauseBackground, gameOver })
        {
            foreach (string text in new[] { "Text", "AttemptText", "JumpText", "ProgressText" }) Label(text, panel, "", false);
            Btn("MenuButton", panel, pv.Button_BackToLevel_Clicked, "Menu");
        }
        Tgl("ToggleMusic", pauseBackground, pv.Toggle_Music_Changed, "Music", 50);
        Tgl("ToggleSound", pauseBackground, pv.Toggle_Sound_Changed, "Sound", 0);
        Btn("RestartButton", pauseBackground, pv.Button_Restart_Clicked, "Restart");
        Btn("ResumeButton", pauseBackground, pv.Button_Resume_Clicked, "Resume");
        Btn("RemoveAdsButton", gameOver, pv.Button_RemoveAds_Clicked, "Remove Ads");
        // Both Next buttons, here and in the revive panel, call Button_Restart_Clicked.
        Btn("NextButton", gameOver, pv.Button_Restart_Clicked, "Next");
        Btn("ShareButton", gameOver, pv.Button_Share_Clicked, "Share");
        GameObject revive = Ui("ReviveBackground", pause, false, typeof(Animator));
        Label("Text", revive, "Revive?");
        GameObject reviveProgress = Ui("ReviveProgress", revive, true, typeof(Image));
        Btn("ReviveButton", revive, pv.Button_Revive_Clicked, "Watch Ad");
        Btn("NextButton", revive, pv.Button_Restart_Clicked, "Next");
        // ResumeProgress sits directly under the Pause Canvas and starts inactive, unlike
        // ReviveProgress, which is active inside the inactive revive panel.
        GameObject resumeProgress = Ui("ResumeProgress", pause, false, typeof(Image));

        foreach (ViewModel vm in new[] { main.GetComponent<ViewModel>(), pv })
        {
            vm.uiCamera = uiCamera;
            vm.pauseBackground = pauseBackground;
            vm.gameOverBackground = gameOver;
            vm.resumeProgress = resumeProgress;
            vm.reviveBackground = revive;
            vm.reviveProgress = reviveProgress;
            vm.pauseButton = pauseButton;
        }
        // PlayerCollision gets the pause button, the crystal counter and the Pause Canvas
        // ViewModel.
        collision.pauseButton = pauseButton;
        collision.crystalText = crystals.gameObject;
        collision.viewModel = pv;
    }
}
