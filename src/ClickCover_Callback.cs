/*
 * Opens a level from the level select when the player has reached it and a network is available,
 * through a fade to the matching scene.
 */
using UnityEngine;
using Prime31.TransitionKit;

public class ClickCover_Callback : MonoBehaviour {

    public void Callback(int index)
    {
        // Level indices count from 0, and levelCompleted must be at least the index; with
        // levelCompleted 2, indices 0 to 2 open.
        if (DataManagement.dataManagement.levelCompleted >= index && InternetChecker.CheckNetworkAvailable())
        {
            GameObject.Find("ButtonSound").GetComponent<AudioSource>().Play();
            OpenLevel(index, false);
        }
    }

    /// <summary>Opens scene index + 1 with the current-level fields reset; the trial ad opens a
    /// locked level through it too.</summary>
    public static void OpenLevel(int index, bool trialPlay)
    {
        // Data is saved before currentLevel and the counters change, so the saved state is the one
        // from before the switch.
        DataManagement.dataManagement.SaveData();
        DataManagement.dataManagement.currentLevel = index + 1;
        DataManagement.dataManagement.currentAttempt = 0;
        DataManagement.dataManagement.currentJump = 0;
        DataManagement.dataManagement.currentProgress = 0;
        DataManagement.dataManagement.trialPlay = trialPlay;
        DataManagement.dataManagement.newLevelUnlock = false;

        // Fades to black over 0.3 s, and TransitionKit loads the scene.
        FadeTransition transition = new FadeTransition
        {
            nextScene = index + 1,
            duration = 0.3f,
            fadeToColor = Color.black,
        };
        TransitionKit.instance.transitionWithDelegate(transition);
    }
}
