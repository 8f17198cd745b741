/*
 * Moves and rotates a track piece in one of three modes: an endless back-and-forth loop, a timed
 * move started by TriggerObject through startTriggerMovement, or a timed move that starts itself
 * when the player nears on x. Nothing runs while PlayerMove.startWaitTimer is above zero, and
 * revive events save and restore the movement state.
 */
using UnityEngine;

/// <summary>
/// Snapshot of one track's pose and movement state, filled on the save-revive event and copied back
/// on revive.
/// </summary>
public class ReviveTrackMovement
{	
	public Vector3 position;
	public Quaternion rotation;
	
	public bool movementActivated;
	public bool loopReverse;
	public float moveDeltaTime = 0;
	
	public ReviveTrackMovement()
	{
		position = new Vector3(0, 0, 0);
		rotation = Quaternion.identity;
		
		movementActivated = false;
		loopReverse = false;
		moveDeltaTime = 0;
	}
};

public class TrackMovement : MonoBehaviour 
{
	ReviveTrackMovement reviveTrack = new ReviveTrackMovement();

	GameObject player;

	bool movementActivated = false;
	
	/// <summary>
	/// Measured only along x: a self-starting track activates once it is less than this far ahead
	/// of the player, or is already behind it.
	/// </summary>
	public float startMoveOffset = 20f;	// Track move start offset value
	public float movementTime = 1.0f;	// Track move to end position duration
	
	public Vector3 rotationAmount = new Vector3(0, 0, 90);
	public Vector3 moveAmount = new Vector3(0, 0, 0);

	Vector3 startMovePosition;
	bool loopReverse = false;
	float moveDeltaTime;

	public bool triggerObject = false;
	public bool infinityLoop = false;
	/// <summary>
	/// Captured at activation, so the timed move interpolates from wherever the track was at that
	/// moment.
	/// </summary>
	Vector3 startPosition, endPosition;
	Quaternion startAngle, endAngle;

	void Start () 
	{
		// The player is read only once here, so PlayerCollision.player must already be set when
		// this Start runs.
		player = PlayerCollision.player;
		startMovePosition = transform.position;

		PlayerControls.DoSaveRevivePosition += DoSaveRevivePosition;
		PlayerControls.DoRevivePosition += DoRevivePosition;
	}
	
	void OnDestroy() 
	{
		PlayerControls.DoSaveRevivePosition -= DoSaveRevivePosition;
		PlayerControls.DoRevivePosition -= DoRevivePosition;
	}
	
	void DoSaveRevivePosition()
	{
		reviveTrack.position = transform.position;
		reviveTrack.rotation = transform.rotation;

		reviveTrack.movementActivated = movementActivated;
		reviveTrack.loopReverse = loopReverse;
		reviveTrack.moveDeltaTime = moveDeltaTime;
	}
	
	void DoRevivePosition()
	{
		transform.position = reviveTrack.position;
		transform.rotation = reviveTrack.rotation;

		movementActivated = reviveTrack.movementActivated;
		loopReverse = reviveTrack.loopReverse;
		moveDeltaTime = reviveTrack.moveDeltaTime;
	}

	void Update()
	{
		if (PlayerMove.startWaitTimer <= 0) 
		{
			// infinity loop
			if (infinityLoop) 
			{
				Quaternion startingAngle = transform.rotation;
				// Lerping toward rotationAmount ahead by deltaTime each frame turns roughly
				// rotationAmount per second; with (0, 0, 90) that is about 90 degrees per second.
				Quaternion rotationEndAngle = Quaternion.Euler(transform.eulerAngles + rotationAmount);
				
				transform.rotation = Quaternion.Lerp(startingAngle, rotationEndAngle, Time.deltaTime);
				
				if (!loopReverse) 
				{
					Vector3 startingPosition = transform.position;
					Vector3 moveEndPosition = startingPosition + moveAmount;
					
					// Each frame moves moveAmount × deltaTime / movementTime, i.e. moveAmount per
					// movementTime seconds; e.g. (0, 4, 0) over 2 seconds is 2 units per second.
					transform.position = Vector3.Lerp(startingPosition, moveEndPosition, Time.deltaTime / movementTime);
					
					// Bounds come from startMovePosition, the Start position, not the current one;
					// any axis with a nonzero moveAmount that passes its far end flips the
					// direction.
					if (moveAmount.x > 0 && transform.position.x >= startMovePosition.x + moveAmount.x
					    || moveAmount.y > 0 && transform.position.y >= startMovePosition.y + moveAmount.y
					    || moveAmount.z > 0 && transform.position.z >= startMovePosition.z + moveAmount.z) 
					{
						loopReverse = !loopReverse;
					}
					else if (moveAmount.x < 0 && transform.position.x <= startMovePosition.x + moveAmount.x
					         || moveAmount.y < 0 && transform.position.y <= startMovePosition.y + moveAmount.y
					         || moveAmount.z < 0 && transform.position.z <= startMovePosition.z + moveAmount.z) 
					{
						loopReverse = !loopReverse;
					}
				}
				else 
				{
					Vector3 startingPosition = transform.position;
					Vector3 moveBackPosition = startingPosition - moveAmount;
					
					transform.position = Vector3.Lerp(startingPosition, moveBackPosition, Time.deltaTime / movementTime);
					
					if (moveAmount.x > 0 && transform.position.x <= startMovePosition.x
					    || moveAmount.y > 0 && transform.position.y <= startMovePosition.y
					    || moveAmount.z > 0 && transform.position.z <= startMovePosition.z) 
					{
						loopReverse = !loopReverse;
					}
					else if (moveAmount.x < 0 && transform.position.x >= startMovePosition.x
					         || moveAmount.y < 0 && transform.position.y >= startMovePosition.y
					         || moveAmount.z < 0 && transform.position.z >= startMovePosition.z) 
					{
						loopReverse = !loopReverse;
					}
				}
			}
			// trigger object movement
			else if (movementActivated && moveDeltaTime < movementTime) 
			{
				moveDeltaTime += Time.deltaTime;
				
				// Percentage can pass 1 on the last frame, but both Lerp calls clamp it, so the
				// track ends exactly at the end pose; e.g. movementTime 1 at 0.5 s is halfway.
				float percentage = moveDeltaTime / movementTime;
				
				transform.rotation = Quaternion.Lerp(startAngle, endAngle, percentage);
				transform.position = Vector3.Lerp(startPosition, endPosition, percentage);
			}
			// start movement once confirm distance between player and track
			else if (!triggerObject && !infinityLoop && !movementActivated) 
			{
				if ((transform.position.x - player.transform.position.x) < startMoveOffset)
				{
					movementActivated = true;
					
					startPosition = transform.position;
					endPosition = transform.position + moveAmount;
					
					startAngle = transform.rotation;
					endAngle = Quaternion.Euler(transform.eulerAngles + rotationAmount);
				}
			}
		}
	}

	// start movement when trigger activated
	public void startTriggerMovement()
	{
		if (!movementActivated)
		{
			movementActivated = true;
			
			startPosition = transform.position;
			endPosition = transform.position + moveAmount;
			
			startAngle = transform.rotation;
			endAngle = Quaternion.Euler(transform.eulerAngles + rotationAmount);
		}
	}
}
