/*
 * Holds a position, gravity vector and direction, defaulting to zero vectors and direction 1.
 */
using UnityEngine;

public class RevivePlayer
{
    public Vector3 position;
    public Vector3 gravity;
    public int direction;

    public RevivePlayer()
    {
        position = new Vector3(0, 0, 0);
        gravity = new Vector3(0, 0, 0);
        direction = 1;
    }
}
