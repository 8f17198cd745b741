/*
 * Builds a four-faced pyramid mesh at Start and gives it to both the MeshFilter and the
 * MeshCollider.
 */
using UnityEngine;

public class Pyramid : MonoBehaviour {
	private Mesh mesh;
	
	void Start () 
	{
		Generate();
	}
	
	void Generate ()
	{
		GetComponent<MeshFilter>().mesh = mesh = new Mesh();
		mesh.name = "Procedural Pyramid";
		
		mesh.Clear();

		// With sqrt(0.75) ≈ 0.866 the base is an equilateral triangle of side 1: p0–p1 spans 1 in
		// z, and p1–p2 is sqrt(0.75 + 0.25) = 1.
		Vector3 p0 = new Vector3( 1f - Mathf.Sqrt(0.75f), 0f, 1f);		// back left
		Vector3 p1 = new Vector3( 1f - Mathf.Sqrt(0.75f), 0f, 0f);		// front left
		Vector3 p2 = new Vector3( 1f, 0f, 0.5f) ; 						// right
		Vector3 p3 = new Vector3( Mathf.Sqrt(0.75f) / 2, Mathf.Sqrt(0.75f), 0.5f) ;
		
		// Faces share no vertices, so RecalculateNormals keeps the normals flat per face.
		Vector3[] vertices = {
			p0, p1, p2,
			p0, p2, p3,
			p2, p1, p3,
			p0, p3, p1
		};
		
		for (int i = 0; i < vertices.Length; i++)
		{
			vertices[i] -= new Vector3(0.5f, 0.5f, 0.5f);
		}
		
		mesh.vertices = vertices;
		mesh.triangles = new int[] {
			0, 1, 2,
			3, 4, 5,
			6, 7, 8,
			9, 10, 11
		};
		
		mesh.RecalculateNormals();

		// Required for hit detection
		mesh.RecalculateBounds();

		GetComponent<MeshCollider>().sharedMesh = mesh;
	}
}
