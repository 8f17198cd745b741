/*
 * Moves the player forward along x after a one-second start countdown that other scripts read
 * through startWaitTimer. It also keeps the edge objects and the ground aligned with the player's
 * x and writes the run's progress toward the finish marker.
 */
using UnityEngine;

public class PlayerMove : MonoBehaviour
{
    /// <summary>
    /// Static so other scripts can check whether the countdown is over. Start resets it to 1
    /// second.
    /// </summary>
    public static float startWaitTimer = 1;
    public int playerMoveSpeed = 11;

    private Rigidbody rb;
    private float moveSpeed;
    private GameObject[] edges;
    private GameObject ground;
    private Vector3 groundOffset;
    private float startX;
    private GameObject theEnd;

    void Start()
    {
        startWaitTimer = 1;
        moveSpeed = playerMoveSpeed;
        rb = GetComponent<Rigidbody>();
        edges = GameObject.FindGameObjectsWithTag("Edge");
        ground = GameObject.Find("Ground");
        if (ground)
        {
            groundOffset = ground.transform.position - transform.position;
        }
        startX = transform.position.x;
        theEnd = GameObject.FindGameObjectWithTag("THEEND");
    }

    void Update()
    {
        if (startWaitTimer > 0)
        {
            startWaitTimer -= Time.deltaTime;
        }

        // Every object tagged Edge is kept at the player's x.
        foreach (GameObject edge in edges)
        {
            Vector3 edgePosition = edge.transform.position;
            edgePosition.x = gameObject.transform.position.x;
            edge.transform.position = edgePosition;
        }
    }

    void FixedUpdate()
    {
        if (startWaitTimer <= 0)
        {
            // Steps toward playerMoveSpeed at twice its value per second, 22 per second for 11.
            moveSpeed = Mathf.MoveTowards(moveSpeed, playerMoveSpeed, playerMoveSpeed * Time.fixedDeltaTime * 2);
            rb.velocity = new Vector3(moveSpeed, rb.velocity.y, rb.velocity.z);
        }

        if (theEnd)
        {
            // Share of the way from the start to the finish, shown on the pause and game over panels.
            DataManagement.dataManagement.currentProgress = Mathf.Clamp01((transform.position.x - startX) / (theEnd.transform.position.x - startX));
        }

        if (ground)
        {
            Vector3 groundPosition = ground.transform.position;
            // The ground eases toward a point 3 units ahead of its starting offset, covering 0.06
            // of the gap per step at 0.02 s steps.
            groundPosition.x = Mathf.Lerp(ground.transform.position.x, transform.position.x + groundOffset.x + 3f, 3 * Time.fixedDeltaTime);
            ground.transform.position = groundPosition;
        }
    }
}
