using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh engine and an empty data folder, with the scenes the start
/// builds, and the menu loaded as the game starts. Printed lines are captured in Output.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;

    protected GameTest()
    {
        Console.SetOut(output);
        Relaunch();
    }

    public void Dispose()
    {
        Host.Reset();
        Console.SetOut(console);
        Directory.Delete(dataPath, true);
    }

    protected string Output => output.ToString();

    /// <summary>Restarts the game on the same data folder, as a new launch would, with the device
    /// settings (platform, system language) a test gives applied after the engine reset.</summary>
    protected void Relaunch(Action device = null, float wait = 1f)
    {
        Host.Reset();
        device?.Invoke();
        Application.persistentDataPath = Path.Combine(dataPath, "data");
        Application.temporaryCachePath = Path.Combine(dataPath, "cache");
        Scenes.Register();
        Host.LoadScene(0);
        Host.Wait(wait);
    }

    protected static GameObject Find(string path) => GameObject.Find(path) ?? throw new Exception("no active object " + path);
    protected static void Click(string path) => Host.Click(Find(path));
    protected static string TextOf(string path) => Find(path).GetComponent<UnityEngine.UI.Text>().text;
    protected static DataManagement Data => DataManagement.dataManagement;

    /// <summary>Opens a level from its cover and lands the runner on Track1 during the countdown.</summary>
    protected static void OpenLevel(int level)
    {
        Click("Cover " + level);
        Host.Wait(0.5f);
        Host.Collide(PlayerCollision.player, Find("Track1"), Vector3.up);
    }
}
