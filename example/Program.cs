/*
 * Reads commands from standard input and drives the simulated scenes through Host, one command per
 * line. Main registers the scenes and loads scene 0 before the loop. Each non-empty line that does
 * not start with # is echoed with "> " and passed to Run, which reads the verb and its argument
 * and calls the matching Host method, resolving object paths through Find. Parse and lookup
 * failures come back as "? " lines and do not end the loop. The show command prints the active
 * scene, time scale, gravity and runner position, then the visible texts, images and playing
 * sounds by hierarchy path.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: a console host standing in for the Unity player. It builds the scenes, loads the
/// menu, then runs one command a line from standard input and prints what a player would see.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        Scenes.Register();
        Host.LoadScene(0);
        string line;
        // Stops at end of input or once Host reports a quit request, which is checked before the
        // next line is read.
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            // Only FormatException (a bad number for wait) and ArgumentException (an unknown
            // KeyCode name or a missing object) are reported; any other exception ends the
            // program.
            try { Run(line); }
            catch (Exception e) when (e is FormatException || e is ArgumentException) { Console.WriteLine("? " + e.Message); }
        }
    }

    static GameObject Find(string path) => GameObject.Find(path) ?? throw new ArgumentException("no active object " + path);

    static void Run(string line)
    {
        // Splits at the first space only, so a path with spaces such as Coin 1 reaches Find whole.
        string[] words = line.Split(' ', 2);
        string arg = words.Length > 1 ? words[1].Trim() : "";
        GameObject runner = PlayerCollision.player;
        switch (words[0])
        {
            case "wait": Host.Wait(float.Parse(arg, CultureInfo.InvariantCulture)); break;
            case "down": Host.KeyDown(Enum.Parse<KeyCode>(arg)); Host.Step(1f / 60f); break;
            case "up": Host.KeyUp(Enum.Parse<KeyCode>(arg)); Host.Step(1f / 60f); break;
            case "click": Host.Click(Find(arg)); break;
            case "select": Host.Select(Find(arg)); break;
            case "collide":
                string[] parts = arg.Split(' ');
                Vector3 normal = -Physics.gravity.normalized;
                // The last three words become the contact normal only when there are more than
                // three words and all three parse. collide Track1 0 1 0 gives normal (0,1,0) and
                // path Track1, while collide Coin 1 keeps the default, which points against
                // gravity.
                if (parts.Length > 3 && parts.Skip(parts.Length - 3).All(p => float.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out _)))
                {
                    float[] n = parts.Skip(parts.Length - 3).Select(p => float.Parse(p, CultureInfo.InvariantCulture)).ToArray();
                    normal = new Vector3(n[0], n[1], n[2]);
                    arg = string.Join(" ", parts.Take(parts.Length - 3));
                }
                Host.Collide(runner, Find(arg), normal);
                break;
            case "leave": Host.Leave(runner, Find(arg)); break;
            case "trigger": Host.Trigger(runner, Find(arg)); break;
            case "focus": Host.Focus(arg == "on"); break;
            case "show": Show(); break;
            default: Console.WriteLine("? commands: wait S, down KEY, up KEY, click PATH, select PATH, collide PATH [nx ny nz], leave PATH, trigger PATH, focus on|off, show"); break;
        }
    }

    /// <summary>
    /// Builds the path down from the root, for example Pause Canvas/PauseBackground/Text.
    /// </summary>
    static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

    static void Show()
    {
        GameObject runner = PlayerCollision.player;
        Console.WriteLine("scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex
            + " | timeScale " + Time.timeScale.ToString("0.00", CultureInfo.InvariantCulture)
            + " | gravity " + Physics.gravity
            + (runner && runner.activeInHierarchy ? " | runner " + runner.transform.position : ""));
        // A Text with an empty string is skipped, but every TextMesh is listed. Images appear only
        // with a sprite or a fill below 1, and sources only while playing.
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.text != ""))
        {
            Console.WriteLine("  text  " + PathOf(text.transform) + ": " + text.text);
        }
        foreach (TextMesh text in UnityEngine.Object.FindObjectsOfType<TextMesh>())
        {
            Console.WriteLine("  text  " + PathOf(text.transform) + ": " + text.text);
        }
        foreach (Image image in UnityEngine.Object.FindObjectsOfType<Image>().Where(i => i.sprite != null || i.fillAmount < 1))
        {
            Console.WriteLine("  image " + PathOf(image.transform) + ": " + (image.sprite != null ? image.sprite.name : "") + (image.fillAmount < 1 ? " fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) : ""));
        }
        foreach (AudioSource source in UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying))
        {
            Console.WriteLine("  audio " + PathOf(source.transform) + ": " + (source.clip != null ? source.clip.name : "") + (source.mute ? " (muted)" : ""));
        }
    }
}
