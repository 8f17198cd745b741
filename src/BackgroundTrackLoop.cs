using UnityEngine;

/// <summary>
/// Scrolls the tiles left and moves any tile that has left the view to sit right after the previous
/// array element. Arrays must be ordered left to right and laid out edge to edge.
/// </summary>
public class BackgroundTrackLoop : MonoBehaviour
{
    public GameObject[] arrayOfBackground;
    public GameObject[] arrayOfTrack;
    public float moveSpeed = 15;
    public float backgroundSize = 128;
    public float trackSize = 66;    

    void Start()
    {
    
    }

	// Update is called once per frame
	void Update () 
    {
        for(int i = 0; i < arrayOfBackground.Length; i++)
        {
            GameObject tempObj = arrayOfBackground[i];
            Vector3 tempPosition = tempObj.transform.position;
            // Steps by the frame's deltaTime, so the speed is moveSpeed units per second at any
            // frame rate.
            tempPosition.x = tempPosition.x - moveSpeed * Time.deltaTime;
            tempObj.transform.position = tempPosition;
            //Kiem tra xem background co bi rot khoi camera hay chua,neu rot se update lai toa do

            if (tempObj.transform.position.x + backgroundSize < 20)
            {
                // Index wraps to the last element when i is 0, so the array forms a ring. That last
                // element has not moved yet this frame, so its coming step is taken off.
                GameObject prevBackgroundObj = arrayOfBackground[(i + arrayOfBackground.Length - 1) % arrayOfBackground.Length];
                Vector3 newPosition = new Vector3(prevBackgroundObj.transform.position.x + backgroundSize - (i == 0 ? moveSpeed * Time.deltaTime : 0), tempObj.transform.position.y, tempObj.transform.position.z);

                tempObj.transform.position = newPosition;
            }
        }

        for (int i = 0; i < arrayOfTrack.Length; i++)
        {
            GameObject tempObj = arrayOfTrack[i];
            Vector3 tempPosition = tempObj.transform.position;
            tempPosition.x = tempPosition.x - moveSpeed * Time.deltaTime;
            tempObj.transform.position = tempPosition;
            //Kiem tra xem background co bi rot khoi camera hay chua,neu rot se update lai toa do

            if (tempObj.transform.position.x + trackSize < -10)
            {
                GameObject prevTrackObj = arrayOfTrack[(i + arrayOfTrack.Length - 1) % arrayOfTrack.Length];
                Vector3 newPosition = new Vector3(prevTrackObj.transform.position.x + trackSize - (i == 0 ? moveSpeed * Time.deltaTime : 0), tempObj.transform.position.y, tempObj.transform.position.z);

                tempObj.transform.position = newPosition;
            }
        }
	}
}
