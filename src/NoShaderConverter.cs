/*
 * Rewrites this object's mesh so no triangle shares a vertex, giving every triangle its own
 * normals and a flat-shaded look once normals are recalculated.
 */
using UnityEngine;

public class NoShaderConverter : MonoBehaviour
{
	void Start () 
	{
				
		NoSharedVertices();
	}
	
	private void NoSharedVertices()
	{
		MeshFilter meshFilter = this.GetComponent<MeshFilter>();
		
		Mesh mesh = meshFilter.mesh;
		Vector3[] verts = mesh.vertices;
		int[] tris = mesh.triangles;
		Vector3[] newVerts = new Vector3[tris.Length];
		
		for (int i = 0; i < tris.Length; i++)
		{
			newVerts[i] = verts[tris[i]];
			tris[i] = i;
		}
		
		mesh.vertices = newVerts;
		mesh.triangles = tris;
		
		mesh.RecalculateBounds();
		mesh.RecalculateNormals();
	}
}
