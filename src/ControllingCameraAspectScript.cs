/*
 * Widens the camera view on screens narrower than 16:9 by half of the aspect shortfall.
 */
using UnityEngine;

public class ControllingCameraAspectScript : MonoBehaviour
{
    public static Resolution screenResolution;

    void Start()
    {
        float targetAspect = 16.0f / 9.0f;

        float windowaspect = (float)Screen.width / Screen.height;

        Camera mCamera = GetComponent<Camera>();

        float multipliedRatio = targetAspect / windowaspect;

        if(multipliedRatio > 1)
        {
            // On a 4:3 screen, 1.778/1.333 = 1.333, and halving the excess gives 1.167 times the
            // view; wider screens are left as they are.
            multipliedRatio = 1 + (multipliedRatio - 1) * 0.5f;
            mCamera.fieldOfView *= multipliedRatio;
            mCamera.orthographicSize *= multipliedRatio;
        }
    }
	
}
