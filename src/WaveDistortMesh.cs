/*
 * Animates a mesh as a rippling surface. Start takes the object's mesh, its vertex array and its
 * bounds extents. Each Update rewrites every vertex's height from two time-driven sine waves,
 * writes the vertices back and recomputes normals.
 */
using UnityEngine;

public class WaveDistortMesh : MonoBehaviour 
{
    private Mesh mesh;
    private Vector3[] vertices;
    private int[] triangles;
    private Vector3 size;

    public double vScale = 0.025;
    public double speed1 = .007f;
    public double speed2 = .001f;

    private bool doUpdate = true;

	void Start () 
	{
        var meshFilter = GetComponent<MeshFilter>();
        if (meshFilter == null)
        {
            Debug.LogError("MeshFilter not found!");
            return;
        }
        mesh = meshFilter.mesh;
        var rend = GetComponent<Renderer>();
        size = rend.bounds.extents;
        size.x = Mathf.Abs(size.x);
        size.y = Mathf.Abs(size.y);
        size.z = Mathf.Abs(size.z);
        triangles = mesh.triangles;
        vertices = mesh.vertices;
	}
	
	void Update () 
	{
        if (doUpdate == false)
        {
            return;
        }

        // The average of the x and z extents multiplies the wave phase, so larger objects get more
        // ripples across the same vertex span.
        double div = (size.x + size.z) / 2f;
        for (int i = 0; i < vertices.Length; i++)
        {
            double y = 0;
            double t = Time.time;
            y += Mathf.Sin((float)((t * speed1 + (vertices[i].x + vertices[i].z) * 0.5) % 1.57 * div));
            y += Mathf.Sin((float)((t * speed2 + (vertices[i].z)) * div));

            // Each sine lies in -1..1, so with vScale 0.025 the height stays between 0.45 and
            // 0.55.
            vertices[i].y = (float)(0.5 + y * vScale);
        }

        mesh.vertices = vertices;
        mesh.RecalculateNormals();
	}
}
