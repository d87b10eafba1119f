/*
 * Bends the attached mesh once at startup: Start caches its mesh and vertices, and Curve shifts
 * each vertex's z by curve × (cos(πx) − 1), so x = 0 stays put and x = ±1 moves back by 2 × curve.
 */
using UnityEngine;

public class Curve2dText : MonoBehaviour
{
	private MeshFilter meshFilter;

	private Mesh mesh;

	private Vector3[] originVertices;

	public float curve = 0.5f;

    void Start () 
    {
	    meshFilter = GetComponent<MeshFilter>();
		mesh = meshFilter.mesh;
		originVertices = mesh.vertices;
        Curve();
	}
	
	void Curve()
    {
        if (mesh != null)
        {
            Vector3[] vertices = originVertices;

            for (int i = 0; i < vertices.Length; i++)
            {
                // The y coordinate is kept, so only z is bent.
                vertices[i] = new Vector3(vertices[i].x, vertices[i].y, vertices[i].z - curve + curve * Mathf.Cos(Mathf.PI * vertices[i].x));
            }

            mesh.vertices = vertices;
            // Bounds are recomputed so culling uses the bent extents.
            mesh.RecalculateBounds();
        }
    }

    void Update () {
    }
}
