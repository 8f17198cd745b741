// Stand-in for the Everyplay SDK (a replay recorder): supported and ready; starting a recording
// writes its empty session video into temporaryCachePath/sessions/ (made by the first recording)
// as it records, dropping earlier sessions, since only the last recording is kept. Stop,
// pause and resume change the state only. Showing and playback print.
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

    public static bool IsSupported() { return true; }
    public static bool IsRecordingSupported() { return true; }
    public static bool IsReadyForRecording() { return true; }
    public static bool IsRecording() { return recording; }
    public static bool IsPaused() { return paused; }

    public static void StartRecording()
    {
        foreach (string old in Directory.GetFiles(Sessions())) File.Delete(old);
        File.WriteAllBytes(Path.Combine(Sessions(), "session-" + System.DateTime.Now.Ticks + ".mp4"), new byte[0]);
        recording = true;
        paused = false;
    }

    public static void StopRecording()
    {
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
