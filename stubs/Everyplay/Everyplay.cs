// Stand-in for the Everyplay SDK (a replay recorder): supported and ready; it keeps the recording
// state, and stopping a recording writes an empty session video into
// temporaryCachePath/sessions/, which exists from the first use. Showing and playback print.
using System.IO;
using UnityEngine;

public static class Everyplay
{
    static bool recording, paused;

    static string Sessions()
    {
        string path = Path.Combine(Application.temporaryCachePath, "sessions");
        Directory.CreateDirectory(path);
        return path;
    }

    public static bool IsSupported() { Sessions(); return true; }
    public static bool IsRecordingSupported() { Sessions(); return true; }
    public static bool IsReadyForRecording() { Sessions(); return true; }
    public static bool IsRecording() { return recording; }
    public static bool IsPaused() { return paused; }

    public static void StartRecording()
    {
        Sessions();
        recording = true;
        paused = false;
    }

    public static void StopRecording()
    {
        if (recording || paused)
        {
            File.WriteAllBytes(Path.Combine(Sessions(), "session-" + System.DateTime.Now.Ticks + ".mp4"), new byte[0]);
        }
        recording = paused = false;
    }

    public static void PauseRecording()
    {
        if (recording) { recording = false; paused = true; }
    }

    public static void ResumeRecording()
    {
        if (paused) { paused = false; recording = true; }
    }

    public static void Show() { Debug.Log("Everyplay shown"); }
    public static void PlayLastRecording() { Debug.Log("Everyplay plays the last recording"); }
}
