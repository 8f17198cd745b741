/*
 * Moves the camera toward a point ahead of the player on x. On y it follows only a height band,
 * which moves when the clamped player height leaves it.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour {

	public GameObject player;		// The position that that camera will be following.

	private Vector3 offset;
    private float MAP_HEIGHT = 9.0f;
    private float BASE_MOVE_LIMIT = 1.5f;
    private float baseHighRange;
    private float baseLowRange;
	void Start ()
    {
		// The offset comes from the camera and player positions as laid out in the scene.
		offset = transform.position - player.transform.position;        

        // The band starts at 4.5 ± 1.5, that is 3 to 6 world units.
        baseHighRange = MAP_HEIGHT * 0.5f + BASE_MOVE_LIMIT;
        baseLowRange =MAP_HEIGHT * 0.5f - BASE_MOVE_LIMIT;
	}

    void FixedUpdate()
    {
        float playerHeightPosition = player.transform.position.y;
        // Player height is clamped to 6–12 before the band is tested.
        playerHeightPosition = Mathf.Max(6.0f, playerHeightPosition);
        playerHeightPosition = Mathf.Min(12.0f, playerHeightPosition);

       // The midpoint is taken before the band moves, so a band shift reaches the camera one step
       // later.
       float startPointBaseHeight = (baseHighRange + baseLowRange)/2;

        // Example: band 3–6 and player at 8 gives band 5–8, and the next step aims at midpoint
        // 6.5.
        if (playerHeightPosition > baseHighRange)
        {
            baseHighRange = playerHeightPosition ;
            baseLowRange = playerHeightPosition - BASE_MOVE_LIMIT * 2;
        }

        else if (playerHeightPosition < baseLowRange)
        {
            baseHighRange = playerHeightPosition + BASE_MOVE_LIMIT * 2;
            baseLowRange = playerHeightPosition;
        }
        
        // A factor of 3·fixedDeltaTime closes that fraction of the gap each physics step; the
        // target is 3 units ahead of the player.
        float newX = Mathf.Lerp(transform.position.x, player.transform.position.x + offset.x + 3.0f, 3.0f * Time.fixedDeltaTime);

        float newY = Mathf.Lerp(transform.position.y, startPointBaseHeight + offset.y, 5.0f * Time.fixedDeltaTime);

        Vector3 temp = transform.position;
        temp.x = newX;
        temp.y = newY;
        transform.position = temp;
    }
}
