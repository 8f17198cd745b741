/*
 * Level 1 is run through the host to check how the runner, camera, pickups, death, revive, pause,
 * tracks, scenery and UI behave, and what ends up in Data and the save file. LevelTest gives
 * shared shortcuts: the runner and its body, its sounds, animator and facing, and key presses that
 * also advance time. Most tests open the level with OpenLevel, which lands the runner on Track1
 * during the countdown, then move time on with Host.Wait or Host.Step and assert on the scene,
 * gravity, time scale and Host.Errors. The waits are tied to the countdown, death and revive
 * timings, so changing one wait can move an assertion into another phase of the run.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using GooglePlayGames;
using static UnityEngine.SceneManagement.SceneManager;

/// <summary>The level scene (1..64) run through the host.</summary>
public abstract class LevelTest : GameTest
{
    protected static GameObject Player => PlayerCollision.player;
    protected static Rigidbody Body => Player.GetComponent<Rigidbody>();
    protected static Vector3 Pos(string path) => Find(path).transform.position;
    /// <summary>
    /// First throws when no source under Sounds plays a clip of that name, so a renamed clip fails
    /// the test here rather than at an assertion.
    /// </summary>
    protected static AudioSource Sound(string clip) =>
        Player.transform.Find("Sounds").GetComponents<AudioSource>().First(a => a.clip.name == clip);
    /// <summary>
    /// transform.Find also reaches inactive children, which the global Find above cannot.
    /// </summary>
    protected static GameObject Child(string root, string path) => Find(root).transform.Find(path).gameObject;
    /// <summary>
    /// GameObject.Find sees only active objects, so false means the object is missing or inactive;
    /// unlike Find, this never throws.
    /// </summary>
    protected static bool Shown(string path) => GameObject.Find(path) != null;
    /// <summary>
    /// Contact normals for Host.Collide: the tests pass Vector3.up when landing on top of a
    /// surface, Down when meeting it from below (as on a ceiling while flipped), and Wall when
    /// running into it along +x.
    /// </summary>
    protected static readonly Vector3 Wall = new Vector3(-1, 0, 0), Down = new Vector3(0, -1, 0);
    protected static Animator Anim => Player.transform.Find("Model").GetComponent<Animator>();
    /// <summary>
    /// The y of the runner's rotated up vector: 1 when upright, -1 when upside down after a flip.
    /// </summary>
    protected static float Facing => (Player.transform.rotation * Vector3.up).y;
    /// <summary>
    /// Build index 0 is the menu and 1 the level, as the restart and finish tests check.
    /// </summary>
    protected static int Scene => GetActiveScene().buildIndex;
    /// <summary>
    /// persistentDataPath points into this test's temporary folder, so each test starts without a
    /// save file.
    /// </summary>
    protected string SavePath => Path.Combine(Application.persistentDataPath, "gameInfo.dat");

    /// <summary>
    /// The key stays down until Release, so the tests' held presses depend on it. The default wait
    /// of one 1/60 s frame gives the game a frame to read the key before the next assertion.
    /// </summary>
    protected static void Press(KeyCode key, float wait = 1 / 60f)
    {
        Host.KeyDown(key);
        Host.Wait(wait);
    }

    protected static void Release(KeyCode key, float wait = 1 / 60f)
    {
        Host.KeyUp(key);
        Host.Wait(wait);
    }

    /// <summary>Runs into the obstacle; the runner is gone after two frames.</summary>
    protected static void Die()
    {
        Host.Collide(Player, Find("Obstacle"), Wall);
        Host.Wait(0.05f);
    }
}

public class LevelPlayTests : LevelTest
{
    /// <summary>
    /// The screen is 4:3 for this test. The runner is landed 0.5 s into the countdown, still sits
    /// at x 0 another 0.5 s later, and 1.5 s after that runs at 11 units/s with x between 10 and
    /// 16. The edges, ground and camera are checked against that x.
    /// </summary>
    [Fact]
    public void CountdownThenRunWithEdgesGroundAndCameraFollowing()
    {
        Screen.width = 1000; // 4:3, narrower than 16:9
        OpenLevel(1);
        Assert.Equal(1, Data.currentAttempt);
        Assert.Equal(1, Data.totalAttempts[0]);
        float y = Player.transform.position.y;
        Host.Wait(0.5f);
        // Exact equality: during the countdown the runner must not move at all, on any axis.
        Assert.Equal(new Vector3(0, y, 0), Player.transform.position);

        Host.Wait(1.5f);
        Vector3 p = Player.transform.position;
        Assert.Equal(11f, Body.velocity.x, 3);
        Assert.InRange(p.x, 10f, 16f);
        Assert.Equal(y, p.y, 3);
        // The edges share the runner's x but keep the fixed heights 10 and -1, so they follow it
        // only sideways.
        Assert.Equal(new Vector3(p.x, 10, 0), Pos("Top Edge"));
        Assert.Equal(new Vector3(p.x, -1, 0), Pos("Bottom Edge"));
        Assert.InRange(Pos("Ground").x, 1f, p.x + 3);
        Camera camera = Find("Main Camera").GetComponent<Camera>();
        Vector3 c = camera.transform.position;
        Assert.InRange(c.x, p.x - 1.5f, p.x + 3);
        Assert.Equal(8f, c.y, 1); // band 3..6 centred at 4.5, plus the 3.5 offset
        Assert.Equal(70f, camera.fieldOfView, 2);
        Assert.Equal(5.8333f, camera.orthographicSize, 3);

        Press(KeyCode.Space, 2f); // flipped: the runner rises above the band, which follows
        Assert.True(Player.transform.position.y > 12);
        Assert.Equal(14f, Find("Main Camera").transform.position.y, 0);
        // Like many tests here, this one ends by requiring that no errors were logged during the
        // run.
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// The track under the runner decides what a tap does: on Track2 it jumps and on Track1 it
    /// flips gravity. After the JetPack pickup, a held tap thrusts. Leave is called before each
    /// Collide so the runner touches only the track under test.
    /// </summary>
    [Fact]
    public void TapsFlipOnTrack1JumpOnTrack2AndJetpackAfterPickup()
    {
        OpenLevel(1);
        Host.Wait(1f);
        Host.Leave(Player, Find("Track1"));
        Host.Collide(Player, Find("Track2"), Vector3.up);
        Press(KeyCode.Space);
        Assert.Equal(17f, Body.velocity.y, 1);
        Assert.Equal("Jump", Anim.state);
        Host.Leave(Player, Find("Track2"));
        Host.Wait(0.3f); // held: lifted longer
        Assert.True(Body.velocity.y > 12);
        Release(KeyCode.Space, 0.1f);
        // Released mid-air: the jump sound keeps playing but fades below volume 1, has stopped 0.2
        // s later, and is back at volume 1 for the next jump.
        Assert.True(Sound("Jump").isPlaying && Sound("Jump").volume < 1);
        Host.Wait(0.2f);
        Assert.False(Sound("Jump").isPlaying);
        Assert.Equal(1f, Sound("Jump").volume);
        Assert.True(Body.velocity.y < 0);

        Host.Collide(Player, Find("Track1"), Vector3.up);
        Press(KeyCode.Space);
        Assert.Equal(9.81f, Physics.gravity.y, 3);
        Assert.Equal(-1f, Facing, 3); // upside down
        Assert.Contains(Anim.state, new[] { "Flip", "Rotate" });
        Assert.True(Sound("Switch Up").isPlaying);
        // The flip gives a small push of about 4 to 5 units/s toward the new, upward gravity.
        Assert.InRange(Body.velocity.y, 3.8f, 5f);
        Press(KeyCode.Space); // no second flip before leaving the track
        Assert.Equal(9.81f, Physics.gravity.y, 3);

        Host.Trigger(Player, Find("JetPack"));
        Host.Leave(Player, Find("Track1"));
        Press(KeyCode.Space, 0.3f); // held: thrust against the (upward) gravity
        Assert.True(Body.velocity.y < -5);
        Assert.True(Find("Player/Jet Flame(Clone)").GetComponent<ParticleSystem>().isPlaying);
        // Three counted taps: the jump, the first flip and the jetpack thrust. The refused second
        // flip adds nothing, in this run or in the level's total.
        Assert.Equal(3, Data.currentJump);
        Assert.Equal(3, Data.totalJumps[0]);
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// Two crystals raise the count to 2 of the level's 6, hide the pickups and start one effect
    /// for each. The JetPack pickup switches jetpack mode on and hides itself.
    /// </summary>
    [Fact]
    public void CrystalsCountAndHideAndJetPackTurnsJetpackOn()
    {
        OpenLevel(1);
        Host.Wait(1f);
        Host.Trigger(Player, Find("Coin 1"));
        Host.Trigger(Player, Find("Coin 2"));
        Assert.Equal(2, Data.currentCoin);
        Assert.Equal("2/6", TextOf("Main Canvas/CrystalText"));
        Assert.False(Shown("Coin 1") || Shown("Coin 2"));
        Assert.True(Sound("Crystal").isPlaying);
        var effects = Object.FindObjectsOfType<ParticleSystem>().Where(e => e.name == "Crystal Effect(Clone)").ToArray();
        Assert.All(effects, e => Assert.True(e.isPlaying));
        // The effects sit where the coins were, at x 20 and 25. They are sorted first because
        // FindObjectsOfType gives no fixed order.
        Assert.Equal(new[] { 20f, 25f }, effects.Select(e => e.transform.position.x).OrderBy(x => x));

        Assert.False(PlayerControls.isJetpack);
        Host.Trigger(Player, Find("JetPack"));
        Assert.True(PlayerControls.isJetpack);
        Assert.False(Shown("JetPack"));
    }

    /// <summary>
    /// Timeline from the collision: the runner is gone by 0.05 s, the revive prompt is still hidden
    /// at 0.35 s and shown by 0.65 s. Its ring starts full, is near half 1.2 s later, and after
    /// another 1.2 s the prompt has given way to the game-over panel.
    /// </summary>
    [Fact]
    public void DeathShowsRevivePromptWithRingThenGameOver()
    {
        OpenLevel(1);
        Host.Wait(1f);
        Host.Collide(Player, Find("Obstacle"), Wall);
        Assert.True(Sound("Die").isPlaying);
        Assert.True(Shown("Death Effect(Clone)"));
        Host.Wait(0.05f);
        Assert.False(Player.activeSelf);
        Assert.False(Shown("Main Canvas/PauseButton"));
        Host.Wait(0.3f);
        Assert.False(Shown("Pause Canvas/ReviveBackground"));
        Host.Wait(0.3f);
        Assert.True(Shown("Pause Canvas/ReviveBackground"));
        Assert.True(Shown("UI Camera"));
        Image ring = Find("Pause Canvas/ReviveBackground/ReviveProgress").GetComponent<Image>();
        Assert.Equal(1f, ring.fillAmount, 2);
        Host.Wait(1.2f);
        Assert.InRange(ring.fillAmount, 0.35f, 0.65f);
        Assert.False(Shown("Pause Canvas/GameOverBackground"));

        Host.Wait(1.2f);
        Assert.False(Shown("Pause Canvas/ReviveBackground"));
        Assert.Equal("Game Over", TextOf("Pause Canvas/GameOverBackground/Text"));
        Assert.Equal("Total Attempts: 1", TextOf("Pause Canvas/GameOverBackground/AttemptText"));
        Assert.Equal("Total Jumps: 0", TextOf("Pause Canvas/GameOverBackground/JumpText"));
        Assert.NotEqual("0%", TextOf("Pause Canvas/GameOverBackground/ProgressText"));
        // Shown because removeAds is still false. TheSecondDeathGoesStraightToGameOver checks the
        // opposite case.
        Assert.True(Shown("Pause Canvas/GameOverBackground/RemoveAdsButton"));
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// The runner flips, lands on the ceiling, takes the checkpoint, flips back down and fires the
    /// trigger before dying. Reviving must undo everything after the checkpoint: position, facing,
    /// gravity, the raised Trigger Track and the spent trigger.
    /// </summary>
    [Fact]
    public void ReviveByAdPutsRunnerBackAtCheckpointWithItsGravityTracksAndTriggers()
    {
        OpenLevel(1);
        Host.Wait(1f);
        Press(KeyCode.Space, 0.1f); // flip, then land on the ceiling
        Host.Leave(Player, Find("Track1"));
        Host.Collide(Player, Find("Track1"), Down);
        Host.Trigger(Player, Find("Checkpoint"));
        // The revive must return the runner to this point.
        Vector3 saved = Player.transform.position;
        Assert.False(Shown("Checkpoint"));
        Press(KeyCode.Space, 0.2f); // flip back down
        Host.Trigger(Player, Find("Trigger"));
        Host.Wait(1.1f);
        Assert.Equal(3f, Pos("Trigger Track").y, 2);
        Die();

        // By 0.8 s after the death the revive prompt is up, as the death test shows by 0.65 s.
        Host.Wait(0.8f);
        Click("Pause Canvas/ReviveBackground/ReviveButton");
        Assert.False(Shown("Pause Canvas/ReviveBackground"));
        Host.Wait(0.25f); // the ad's result comes 0.3 s after it
        Assert.False(Player.activeSelf);
        Host.Wait(0.1f);
        Assert.True(Player.activeSelf && Data.gameRevived);
        Assert.Equal(saved.x, Player.transform.position.x);
        // Gravity points up at the checkpoint, so the push raises y, by at most 0.5.
        Assert.InRange(Player.transform.position.y, saved.y, saved.y + 0.5f); // pushed toward its gravity
        Assert.Equal(-1f, Facing, 3); // upside down
        Assert.Equal(0f, Pos("Trigger Track").y, 2);
        Assert.True(Find("Trigger").GetComponent<Collider>().enabled);
        Assert.True(Shown("Trigger/Line GameObject"));
        Assert.True(Shown("Pause Canvas/ResumeProgress"));
        Host.Wait(2f); // 3 s countdown: held in place
        Assert.Equal(saved.x, Player.transform.position.x, 2);
        // Gravity is zero while the runner is held. After the countdown, the checkpoint's upward
        // 9.81 returns, not the downward pull that was in force at the death.
        Assert.Equal(0f, Physics.gravity.y);

        Host.Wait(3.5f); // countdown over, then time ramps from 0.1 back to 1
        Assert.Equal(9.81f, Physics.gravity.y, 3);
        Assert.True(Player.transform.position.x > saved.x + 5);
        Assert.True(Shown("Main Canvas/PauseButton"));
        Assert.False(Shown("Pause Canvas/ResumeProgress"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// Pausing stops time and fills the panel with the run's figures; the runner does not move
    /// while paused. Resume starts a countdown with time still stopped, then time ramps from a low
    /// value back to 1. The joystick button toggles pause, and losing focus pauses a running game.
    /// </summary>
    [Fact]
    public void PauseStopsTimeAndResumeRampsItBack()
    {
        OpenLevel(1);
        Host.Wait(1f);
        Click("Main Canvas/PauseButton");
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("Game Paused", TextOf("Pause Canvas/PauseBackground/Text"));
        Assert.Equal("Total Attempts: 1", TextOf("Pause Canvas/PauseBackground/AttemptText"));
        Assert.Equal("Total Jumps: 0", TextOf("Pause Canvas/PauseBackground/JumpText"));
        // Progress is the runner's x as a share of 150 units, rounded: at x 30 it shows 20%.
        Assert.Equal(Mathf.RoundToInt(Player.transform.position.x / 150 * 100) + "%", TextOf("Pause Canvas/PauseBackground/ProgressText"));
        Assert.NotEqual("0%", TextOf("Pause Canvas/PauseBackground/ProgressText"));
        Assert.True(Find("Pause Canvas/PauseBackground/ToggleMusic").GetComponent<Toggle>().isOn);
        Assert.True(Find("Pause Canvas/PauseBackground/ToggleSound").GetComponent<Toggle>().isOn);
        Assert.False(Shown("Main Canvas/PauseButton") || Sound("Run Steps").isPlaying);
        float x = Player.transform.position.x;
        Host.Wait(1f);
        Assert.Equal(x, Player.transform.position.x);

        Click("Pause Canvas/PauseBackground/ResumeButton");
        Host.Wait(1.15f);
        // The fill has reached about half while timeScale is still 0, so this countdown keeps
        // running while scaled time is stopped.
        Assert.Equal(0.5f, Find("Pause Canvas/ResumeProgress").GetComponent<Image>().fillAmount, 1);
        Assert.False(Shown("Pause Canvas/PauseBackground"));
        Assert.Equal(0f, Time.timeScale);
        Host.Wait(1.2f);
        Assert.InRange(Time.timeScale, 0.1f, 0.3f);
        Assert.True(Sound("Run Steps").isPlaying);
        Host.Wait(2f);
        Assert.Equal(1f, Time.timeScale);

        Press(KeyCode.JoystickButton0); // joystick pauses, and resumes
        Assert.Equal(0f, Time.timeScale);
        // The second press resumes, and 2.5 s later the countdown is over and time runs again.
        Press(KeyCode.JoystickButton0, 2.5f);
        Assert.True(Time.timeScale > 0);
        Host.Focus(false);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Shown("Pause Canvas/PauseBackground"));
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// After the game-over panel, Next reloads the level as attempt 2 with the runner back at x 0.
    /// Later, Menu from the pause panel goes back to scene 0 and restores timeScale from the paused
    /// 0 to 1.
    /// </summary>
    [Fact]
    public void RestartReloadsTheLevelAndBackGoesToTheMenu()
    {
        OpenLevel(1);
        Host.Wait(1f);
        Die();
        Host.Wait(3f);
        // Deleting the save first proves that the click itself writes it, before the scene
        // changes.
        File.Delete(SavePath);
        Click("Pause Canvas/GameOverBackground/NextButton");
        Assert.True(File.Exists(SavePath));
        Host.Wait(0.4f);
        Assert.Equal(1, Scene);
        Assert.Equal(2, Data.currentAttempt);
        Assert.True(Player.activeSelf && Shown("Main Canvas/PauseButton"));
        Assert.Equal(0f, Player.transform.position.x, 2);

        Host.Collide(Player, Find("Track1"), Vector3.up);
        Host.Wait(1f);
        Click("Main Canvas/PauseButton");
        File.Delete(SavePath);
        Click("Pause Canvas/PauseBackground/MenuButton");
        Assert.True(File.Exists(SavePath) && Data.firstTimePlay);
        Host.Wait(0.4f);
        Assert.Equal(0, Scene);
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// Hitting THEEND with two crystals ends the run at once. It records the completion, unlock
    /// flags, full progress and best crystal count for level 1, reports the achievement and the
    /// analytics event, writes the save, and returns to the menu with the complete panel.
    /// </summary>
    [Fact]
    public void FinishRecordsTheCompletionAndFadesToTheMenu()
    {
        OpenLevel(1);
        Host.Wait(1f);
        Host.Trigger(Player, Find("Coin 1"));
        Host.Trigger(Player, Find("Coin 2"));
        File.Delete(SavePath);
        Host.Collide(Player, Find("THEEND"), Wall);
        Assert.False(Player.activeSelf);
        Assert.Equal(1, Data.totalCompleted[0]);
        Assert.Equal(1, Data.levelCompleted);
        Assert.True(Data.newLevelUnlock && Data.newCompletedLevel && Data.gameComplete);
        Assert.Equal(1f, Data.everyLevelProgress[0]);
        Assert.Equal(2, Data.totalCoins[0]);
        // Only the level-1 achievement; OnlyTheHighestCrystalTierReachedIsReported shows when a
        // crystal tier is added.
        Assert.Equal(new[] { GPGSIds.achievement_complete_lvl_1 }, PlayGamesPlatform.Instance.achievements.Keys);
        Assert.Contains("LevelComplete1", KHD.FlurryAnalytics.Instance.events);
        Assert.True(File.Exists(SavePath));
        Assert.True(Data.GetComponents<AudioSource>()[1].isPlaying);
        Host.Wait(0.4f);
        Assert.Equal(0, Scene);
        Assert.Equal("Well Done!", TextOf("Complete Canvas/Foreground/Text"));
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// The trigger is drawn as a line mesh and spins. The Loop Track swings up and down once the
    /// countdown is over. Taking the trigger silences and hides it and raises the Trigger Track,
    /// while the Moving Track waits until the runner has come near.
    /// </summary>
    [Fact]
    public void TracksMoveNearTheRunnerOnTheTriggerAndForever()
    {
        OpenLevel(1);
        GameObject trigger = Find("Trigger");
        Mesh lines = Find("Trigger/Line GameObject").GetComponent<MeshFilter>().mesh;
        Assert.Equal(MeshTopology.Lines, lines.GetTopology(0));
        Vector3[] v = lines.vertices;
        // Vertices come in pairs, one pair for each segment, which is how MeshTopology.Lines reads
        // them.
        var drawn = Enumerable.Range(0, v.Length / 2).Select(i => new Line(v[2 * i], v[2 * i + 1])).ToList();
        Assert.Equal(11, drawn.Count); // 12 triangle edges, one shared
        // No segment equals another one, as Line's == judges them, so no edge is drawn twice.
        Assert.True(drawn.All(l => drawn.Count(m => m == l) == 1));
        Quaternion spin = trigger.transform.rotation;
        Host.Wait(0.1f);
        Assert.NotEqual(spin, trigger.transform.rotation);

        Assert.Equal(0f, Pos("Loop Track").y); // still in the countdown
        float top = 0, low = 9;
        // 150 frames of 1/60 s make 2.5 s. low is taken only once the track has reached 2, so it
        // shows the track coming back down, not its start at 0.
        for (int i = 0; i < 150; i++)
        {
            Host.Step(1 / 60f);
            top = Mathf.Max(top, Pos("Loop Track").y);
            if (top >= 2) low = Mathf.Min(low, Pos("Loop Track").y);
        }
        Assert.InRange(top, 2f, 2.1f);
        Assert.True(low < 1.5f);

        Host.Trigger(Player, trigger);
        Assert.True(Sound("Trigger").isPlaying);
        Assert.False(Shown("Trigger/Line GameObject"));
        Assert.False(trigger.GetComponent<Collider>().enabled || trigger.GetComponent<Renderer>().enabled);
        Assert.Equal(0f, Pos("Moving Track").y);
        Host.Wait(1.1f);
        Assert.Equal(3f, Pos("Trigger Track").y, 2);
        Assert.Equal(0f, Pos("Moving Track").y); // runner still far away
        // Frames are stepped until the runner passes x 51, with 600 frames (10 s) as the limit.
        // The Moving Track then reaches 2 within 1.1 s.
        for (int i = 0; i < 600 && Player.transform.position.x < 51; i++) Host.Step(1 / 60f);
        Host.Wait(1.1f);
        Assert.Equal(2f, Pos("Moving Track").y, 2);
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// The procedural meshes get unshared vertices: the Pyramid has 12 for 4 triangles, and the
    /// Rock 36 for 12 triangles with one flat normal each. The glow pass is checked through its
    /// blits and camera, the scenery through scroll speed and tile spacing, the flip trail through
    /// its reset on enable, and the death effect through its removal after playing.
    /// </summary>
    [Fact]
    public void SceneryScrollsAndSpinsMeshesAreBuiltAndEffectsCleanUp()
    {
        OpenLevel(1);
        Mesh pyramid = Find("Pyramid").GetComponent<MeshFilter>().mesh;
        Assert.Equal("Procedural Pyramid", pyramid.name);
        Assert.Equal(12, pyramid.vertices.Length);
        Assert.Equal(12, pyramid.triangles.Length);
        Assert.All(pyramid.normals, n => Assert.Equal(1f, n.magnitude, 3));
        Assert.Same(pyramid, Find("Pyramid").GetComponent<MeshCollider>().sharedMesh);
        Mesh rock = Find("Rock").GetComponent<MeshFilter>().mesh;
        Assert.Equal(36, rock.vertices.Length);
        Assert.Equal(Enumerable.Range(0, 36), rock.triangles);
        Vector3[] n3 = rock.normals;
        Assert.All(Enumerable.Range(0, 12), t => Assert.True(n3[3 * t] == n3[3 * t + 1] && n3[3 * t] == n3[3 * t + 2]));
        CubeLowPoly low = Find("Rock").GetComponent<CubeLowPoly>();
        Vector3 a = Vector3.zero, b = Vector3.one, c = Vector3.up;
        foreach (Line l in new[] { new Line(a, b), new Line(b, a), new Line(a, c) }) low.AddLine(l);
        // LinesArray is private, so reflection reads it. Two entries means Line(b, a) was taken as
        // the segment already held as Line(a, b) and dropped, while Line(a, c) was kept.
        var kept = (System.Collections.IList)typeof(CubeLowPoly).GetField("LinesArray", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(low);
        Assert.Equal(2, kept.Count);

        float x = Pos("Scenery/Background Tile 3").x;
        Host.Wait(0.1f); // glow: 1/8 texture, two blur passes then the combine, nothing held
        Assert.Equal(new[] { 2, 3, 0 }, Host.Blits.Select(x => x.pass));
        Assert.All(Host.Blits, x => Assert.Equal("Custom/FastBloom", x.material.shader.name));
        Assert.Equal(new Vector4(1, 0, 0, 0), Host.Blits[0].material.GetVector("_Parameter"));
        Camera glow = Find("ShaderCamera").GetComponent<Camera>();
        Assert.Equal((166, 93), (glow.targetTexture.width, glow.targetTexture.height));
        // 3 << 8 is 768, bits 8 and 9: the layers the LayerMask stub names GlowTrack and Trigger.
        Assert.Equal(3 << 8, glow.cullingMask);
        Assert.Equal(0, Host.HeldTextures);

        Quaternion spin = Find("Rotator").transform.rotation;
        Host.Wait(7.5f);
        Assert.NotEqual(spin, Find("Rotator").transform.rotation);
        // x was read before the 0.1 s wait, so 7.6 s have passed: 15 × 7.6 = 114 units.
        Assert.Equal(x - 15 * 7.6f, Pos("Scenery/Background Tile 3").x, 2); // 15 units/s at 60 fps
        // After wrapping, the tiles keep fixed gaps: track tiles 1 and 3 are 66 apart, background
        // tiles 1 and 3 are 128 apart, and track tile 2 now lies left of tile 3.
        Assert.Equal(66f, Pos("Scenery/Track Tile 1").x - Pos("Scenery/Track Tile 3").x, 0);
        Assert.Equal(128f, Pos("Scenery/Background Tile 1").x - Pos("Scenery/Background Tile 3").x, 0);
        Assert.True(Pos("Scenery/Track Tile 2").x < Pos("Scenery/Track Tile 3").x);

        Press(KeyCode.Space); // a flip leaves a trail; enabling a trail resets it for a frame
        GameObject trail = Find("Player/Flip Trail(Clone)");
        trail.SetActive(false);
        trail.SetActive(true);
        Assert.Equal(0f, trail.GetComponent<TrailRenderer>().time);
        Host.Step(1 / 60f);
        Assert.Equal(5f, trail.GetComponent<TrailRenderer>().time);

        Die(); // the one-shot death effect goes once it has played
        Assert.True(Shown("Death Effect(Clone)"));
        Host.Wait(1.6f);
        Assert.False(Shown("Death Effect(Clone)"));
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// This test starts on the menu, not in a level. Selecting a stats row scrolls the view. The
    /// pause button and the music toggle use "Normal" as their highlighted trigger, so a
    /// highlighted control looks the same as an idle one. Clicking the toggle plays the click
    /// sound, turns it off and mutes music.
    /// </summary>
    [Fact]
    public void SelectScrollsToItemHighlightLooksNormalAndTogglesClick()
    {
        Click("Level Canvas/StatsButton");
        Host.Select(Find("Stats Canvas/Background/Scroll View/Content/Row 33"));
        Assert.Equal(0.5f, Find("Stats Canvas/Background/Scroll View").GetComponent<ScrollRect>().horizontalNormalizedPosition);
        Click("Stats Canvas/Background/BackButton");
        Host.Wait(0.4f);

        OpenLevel(1);
        Host.Wait(1f);
        Assert.Equal("Normal", Find("Main Canvas/PauseButton").GetComponent<Button>().animationTriggers.highlightedTrigger);
        Click("Main Canvas/PauseButton");
        Host.Wait(0.3f);
        Toggle music = Find("Pause Canvas/PauseBackground/ToggleMusic").GetComponent<Toggle>();
        Assert.Equal("Normal", music.animationTriggers.highlightedTrigger);
        AudioSource click = Find("ButtonSound").GetComponent<AudioSource>();
        Assert.False(click.isPlaying);
        Host.Click(music.gameObject);
        Assert.True(click.isPlaying);
        Assert.False(music.isOn);
        Assert.True(Data.musicMute);
    }
}

/// <summary>
/// Edge cases of the level rules: starting in the air, the edges, walls, repeated deaths, a missing
/// ad, crystal records, achievement tiers and when pausing is allowed.
/// </summary>
public class LevelRuleTests : LevelTest
{
    [Fact]
    public void MultiJumpFromAnAirborneStartJumpsOnEveryTapUntilLanding()
    {
        Click("Cover 1");
        // OpenLevel is not used, so the runner never touches Track1 during the countdown.
        Host.Wait(1.6f); // countdown over without a landing
        Press(KeyCode.Space);
        Assert.InRange(Body.velocity.y, 15f, 20.01f);
        Press(KeyCode.Space);
        Assert.Equal(2, Data.currentJump);
        Assert.Contains("multi jump", Output);
        Host.Collide(Player, Find("Track1"), Vector3.up);
        Host.Wait(0.1f);
        // Once the runner has landed on Track1, a tap flips instead of jumping, and it is the
        // third counted tap.
        Press(KeyCode.Space); // now a flip
        Assert.Equal(9.81f, Physics.gravity.y, 3);
        Assert.Equal(3, Data.currentJump);
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// With normal gravity, touching the Top Edge from below leaves the runner alive, while landing
    /// on the Bottom Edge kills it.
    /// </summary>
    [Fact]
    public void AnEdgeKillsOnlyWhenMetAgainstGravity()
    {
        OpenLevel(1);
        Host.Wait(1f);
        Host.Collide(Player, Find("Top Edge"), Down); // touched from below
        Host.Wait(0.1f);
        Assert.True(Player.activeSelf);
        Host.Collide(Player, Find("Bottom Edge"), Vector3.up); // landed on
        Host.Wait(0.05f);
        Assert.False(Player.activeSelf);
    }

    /// <summary>
    /// A contact with a Wall normal does not count as ground: a tap neither jumps nor flips, and
    /// the runner stays at the same x. It is still alive 1.3 s later, dead by 1.6 s, and the usual
    /// revive prompt follows.
    /// </summary>
    [Fact]
    public void AWallDoesNotGroundTheRunnerAndStallingOneAndAHalfSecondsKills()
    {
        OpenLevel(1);
        Host.Wait(1f);
        Host.Leave(Player, Find("Track1"));
        Host.Collide(Player, Find("Track2"), Wall);
        Press(KeyCode.Space); // not grounded: neither jump nor flip
        Assert.Equal(0, Data.currentJump);
        Assert.Equal(-9.81f, Physics.gravity.y, 3);
        float x = Player.transform.position.x;
        Host.Wait(1.3f);
        Assert.True(Player.activeSelf);
        Assert.Equal(x, Player.transform.position.x, 3); // held by the wall
        Host.Wait(0.3f);
        Assert.False(Player.activeSelf);
        Host.Wait(0.7f);
        Assert.True(Shown("Pause Canvas/ReviveBackground"));
    }

    [Fact]
    public void TheSecondDeathGoesStraightToGameOver()
    {
        OpenLevel(1);
        Host.Wait(1f);
        Die();
        Host.Wait(0.8f);
        Click("Pause Canvas/ReviveBackground/ReviveButton");
        // The 4 s cover the 0.3 s before the ad's result and the 3 s countdown.
        Host.Wait(4f);
        Assert.True(Player.activeSelf);
        Data.removeAds = true;
        Die();
        Host.Wait(0.6f);
        // The second death skips the revive prompt: neither panel shows at 0.6 s, and by 0.8 s the
        // game-over panel is up.
        Assert.False(Shown("Pause Canvas/ReviveBackground") || Shown("Pause Canvas/GameOverBackground"));
        Host.Wait(0.2f);
        Assert.Equal("Game Over", TextOf("Pause Canvas/GameOverBackground/Text"));
        Assert.False(Shown("Pause Canvas/GameOverBackground/RemoveAdsButton"));
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// Showing the ad directly uses up the loaded one. Clicking Revive then goes straight to game
    /// over, and the runner stays inactive and unrevived.
    /// </summary>
    [Fact]
    public void ReviveWithoutALoadedAdShowsGameOver()
    {
        OpenLevel(1);
        Host.Wait(1f);
        Die();
        Host.Wait(0.8f);
        Heyzap.HZIncentivizedAd.Show(); // the loaded ad is used up elsewhere
        Host.Wait(0.4f);
        Click("Pause Canvas/ReviveBackground/ReviveButton");
        Host.Wait(0.05f);
        Assert.True(Shown("Pause Canvas/GameOverBackground"));
        Assert.False(Player.activeSelf || Data.gameRevived);
    }

    /// <summary>
    /// A finish stores the best crystal count, capped at 6: 8 is stored as 6, and a later run with
    /// 1 crystal leaves it at 6 while the completion count rises to 2.
    /// </summary>
    [Fact]
    public void OnlyTheBestCrystalCountIsKeptCappedAtSix()
    {
        OpenLevel(1);
        Host.Wait(1f);
        Data.currentCoin = 8; // more crystals than a level holds
        Host.Collide(Player, Find("THEEND"), Wall);
        Assert.Equal(6, Data.totalCoins[0]);
        Host.Wait(0.4f);
        Click("Complete Canvas/NextButton");
        Host.Wait(0.4f);

        OpenLevel(1);
        Host.Wait(1f);
        Host.Trigger(Player, Find("Coin 1"));
        Host.Collide(Player, Find("THEEND"), Wall);
        Assert.Equal(6, Data.totalCoins[0]);
        Assert.Equal(2, Data.totalCompleted[0]);
    }

    /// <summary>
    /// Ten other levels with 6 crystals each make 60. Finishing level 1 reports only the 60-crystal
    /// achievement besides the level one, and no lower tier.
    /// </summary>
    [Fact]
    public void OnlyTheHighestCrystalTierReachedIsReported()
    {
        for (int i = 1; i <= 10; i++) Data.totalCoins[i] = 6;
        OpenLevel(1);
        Host.Wait(1f);
        Host.Collide(Player, Find("THEEND"), Wall);
        // OrderBy on a bool puts false first, so the level achievement comes last whatever order
        // the keys arrive in.
        Assert.Equal(new[] { GPGSIds.achievement_collect_60_crystal, GPGSIds.achievement_complete_lvl_1 },
            PlayGamesPlatform.Instance.achievements.Keys.OrderBy(k => k == GPGSIds.achievement_complete_lvl_1));
    }

    /// <summary>
    /// The pause button does nothing during the countdown. After game over, neither the joystick
    /// button nor a focus loss pauses, and timeScale stays 1.
    /// </summary>
    [Fact]
    public void PauseIsRefusedInTheCountdownWhichFocusLossDefersAndAfterGameOver()
    {
        OpenLevel(1);
        Click("Main Canvas/PauseButton");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Shown("Pause Canvas/PauseBackground"));
        Host.Focus(false);
        // Without focus the countdown does not finish: 1.5 s later the runner is still at x 0.
        // After focus returns it stays there another 0.9 s, and it is running by 1.2 s.
        Host.Wait(1.5f);
        Assert.Equal(0f, Player.transform.position.x);
        Host.Focus(true);
        Host.Wait(0.9f);
        Assert.Equal(0f, Player.transform.position.x);
        Host.Wait(0.3f);
        Assert.True(Player.transform.position.x > 0);

        Die();
        Host.Wait(3f);
        Press(KeyCode.JoystickButton0);
        Host.Focus(false);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Shown("Pause Canvas/PauseBackground"));
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// Restarting from the pause panel counts a new attempt, sets timeScale back to 1 and resets
    /// gravity to normal, even though the runner had flipped.
    /// </summary>
    [Fact]
    public void RestartFromThePausePanelReloadsTheLevel()
    {
        OpenLevel(1);
        Host.Wait(1f);
        Press(KeyCode.Space); // flipped gravity does not carry into the new run
        Click("Main Canvas/PauseButton");
        Click("Pause Canvas/PauseBackground/RestartButton");
        Host.Wait(1f);
        Assert.Equal(2, Data.currentAttempt);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(-9.81f, Physics.gravity.y, 3);
    }
}
