// Stand-in for Prime31 TransitionKit (scene transitions): a fade that lasts its duration on scaled
// or unscaled time, then loads the next scene and sets Time.timeScale back to 1. Nothing is drawn.
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Prime31.TransitionKit
{
    public class FadeTransition
    {
        public int nextScene = -1;
        public float duration = 0.5f;
        public Color fadeToColor = Color.black;
    }

    public class TransitionKit : MonoBehaviour
    {
        static TransitionKit _instance;

        /// <summary>Created on first use and kept across scene loads.</summary>
        public static TransitionKit instance
        {
            get
            {
                if (!_instance)
                {
                    _instance = new GameObject("TransitionKit").AddComponent<TransitionKit>();
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }

        public bool useUnscaledDeltaTime;

        public void transitionWithDelegate(FadeTransition transition)
        {
            StartCoroutine(Fade(transition, useUnscaledDeltaTime));
        }

        IEnumerator Fade(FadeTransition transition, bool unscaled)
        {
            float elapsed = 0f;
            while (elapsed < transition.duration)
            {
                yield return null;
                elapsed += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
            }
            SceneManager.LoadScene(transition.nextScene);
            Time.timeScale = 1f;
        }
    }
}
