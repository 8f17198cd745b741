// Stand-in for the NativeShare plug-in (the system share sheet): it prints what would be shared.
using UnityEngine;

public class NativeShare : MonoBehaviour
{
    public void ShareVideoWithText(string videoPath, string text)
    {
        Debug.Log("Share video: " + videoPath + " \"" + text + "\"");
    }

    public void ShareScreenshotWithText(string text)
    {
        Debug.Log("Share screenshot: \"" + text + "\"");
    }
}
