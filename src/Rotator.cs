/*
 * Tilts the object randomly once, then spins it about world Y at 350 degrees per second (70 × 5).
 */
using UnityEngine;

public class Rotator : MonoBehaviour 
{
	Vector3 angle = new Vector3(0, 70, 0);

	void Start () 
	{
        transform.Rotate(new Vector3(0, Random.Range(0, 45), 45), Space.World);
    }

    void Update () 
	{
        transform.Rotate(angle * Time.deltaTime * 5, Space.World);
	}
}
