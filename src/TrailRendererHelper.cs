using System.Collections;
using UnityEngine;

public class TrailRendererHelper : MonoBehaviour
{
	protected TrailRenderer mTrail = null;
	protected float mTime = 0.0f;

	private void Awake()
	{
		mTrail = gameObject.GetComponent<TrailRenderer>();
		if (null == mTrail) {
			return;
		}
		// Keeps the configured trail time so it can be restored after each reset.
		mTime = mTrail.time;
	}

	private void OnEnable()
	{
		if (null == mTrail) {
			return;
		}
		// Runs on every enable, so a reactivated object does not draw a streak from its old
		// position.
		StartCoroutine( ResetTrails() );
	}

	private IEnumerator ResetTrails()
	{
		// Set to zero for a frame to allow current trail point to be recycled
		mTrail.time = 0.0f;
		yield return new WaitForEndOfFrame();
		// Set back to original time to cause the next point to be generated
		mTrail.time = mTime;
	}
}
