/*
 * Draws the trigger's mesh edges as lines on a child object and spins the trigger; on player
 * contact it hides itself and starts its TrackMovement, and revive events restore its live state.
 */
using UnityEngine;
using System.Collections.Generic;

public class TriggerObject : MonoBehaviour {
	List<Line> LinesArray = new List<Line>();
	Vector3[] Lines;

	public Material lineMaterial;
	public TrackMovement trackMoveObject;

	GameObject lineGameObject;
	Renderer triggerRenderer;
	Collider triggerCollider;

	Vector3 angle = new Vector3(15, 30, 45);
	
	bool reviveTrigger;

	/// <summary>
	/// Skips l when it is == to a line already stored; what counts as equal is decided by Line's ==
	/// operator.
	/// </summary>
	public void AddLine(Line l)
	{
		bool skip = false;
		foreach(Line a in LinesArray)
		{
			if(l == a) 
			{
				skip = true;
				break;
			}
		}
		if(!skip) LinesArray.Add(l);
	}
	
	void Start () 
	{
		triggerRenderer = GetComponent<Renderer>();
		triggerCollider = GetComponent<Collider>();
		
		MeshFilter mf = GetComponent<MeshFilter>();
		Mesh mesh = mf.sharedMesh;
		Vector3[] verts = mesh.vertices;
		int[] indexes = mesh.triangles;
		
		Vector3 delta = new Vector3(0, 0, -0.002f);
		
		// Only one edge per triangle is taken, from its second to its third vertex; triangle 0, 1,
		// 2 gives edge 1–2.
		for(int i = 0; i < indexes.Length/3; i++) 
		{
			int index = i * 3;
			Line l = new Line(verts[indexes[index+1]] + delta, verts[indexes[index+2]] + delta);
			AddLine(l);
		}

		lineGameObject = new GameObject("Line GameObject");
		
		lineGameObject.AddComponent<MeshFilter>();
		lineGameObject.AddComponent<MeshRenderer>();
		lineGameObject.layer = LayerMask.NameToLayer("TransparentFX");

		// The child copies the trigger's world pose before parenting, so it follows the trigger,
		// including the rotation and scale applied below.
		lineGameObject.transform.localScale = gameObject.transform.localScale;
		lineGameObject.transform.rotation = gameObject.transform.rotation;
		lineGameObject.transform.position = gameObject.transform.position;
		
		lineGameObject.transform.parent = gameObject.transform;


		Vector3[] LineVertexes = new Vector3[LinesArray.Count*2];
		int[] LineIndexes = new int[LinesArray.Count*2];
		for(int i = 0; i < LinesArray.Count; i++) 
		{
			Line l = LinesArray[i];
			LineVertexes[i*2] = l.PointA;
			LineVertexes[i*2+1] = l.PointB;
			
			LineIndexes[i*2] = i*2;
			LineIndexes[i*2+1] = i*2+1;
		}
		
		Mesh lineMesh = new Mesh();
		lineMesh.name = "Line Mesh";
		lineMesh.vertices = LineVertexes;
		lineMesh.SetIndices(LineIndexes, MeshTopology.Lines, 0);
		lineMesh.RecalculateBounds();

		lineGameObject.GetComponent<MeshFilter>().mesh = lineMesh;
		lineGameObject.GetComponent<Renderer>().material = lineMaterial;

        // Integer Random.Range excludes its maximum, so each axis gets a tilt of 0 to 44 degrees.
        transform.Rotate(new Vector3(Random.Range(0, 45), Random.Range(0, 45), Random.Range(0, 45)), Space.World);
		transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);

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
		// Only the collider's state is saved; on revive it also decides whether the lines and the
		// renderer are shown.
		reviveTrigger = triggerCollider.enabled;
	}
	
	void DoRevivePosition()
	{
		lineGameObject.SetActive(reviveTrigger);
		triggerCollider.enabled = reviveTrigger;
		triggerRenderer.enabled = reviveTrigger;
	}
	
	void OnTriggerEnter(Collider other) 
	{
		if (other.gameObject.CompareTag("Player")) 
		{ 
			// A trigger with no trackMoveObject ignores the player; otherwise it switches itself
			// off, so it fires once until a revive restores it.
			if (trackMoveObject != null) 
			{
				// Audio trigger sound
				PlayerControls.AudioTrigger();

				lineGameObject.SetActive(false);

				triggerCollider.enabled = false;
				triggerRenderer.enabled = false;

				trackMoveObject.startTriggerMovement();
			}
		}
	}

	void Update () 
	{
        // Spins at 60, 120 and 180 degrees per second about world x, y and z.
        transform.Rotate(angle * Time.deltaTime * 4, Space.World);
	}
}
