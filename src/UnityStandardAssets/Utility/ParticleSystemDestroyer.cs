/*
 * Destroys a non-looping particle system's object once its duration has passed; looping ones are
 * left alone.
 */
using UnityEngine;

namespace UnityStandardAssets.Utility
{
    public class ParticleSystemDestroyer : MonoBehaviour
    {
        private void Start()
        {
            var ps = GetComponent<ParticleSystem>();

			if (!ps.main.loop) {
				Destroy (gameObject, ps.main.duration);
			}
        }
    }
}
