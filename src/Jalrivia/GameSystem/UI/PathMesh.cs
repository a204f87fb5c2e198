namespace Jalrivia.GameSystem.UI
{
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// A flat ribbon mesh, Width wide, laid through the points added; its texture scrolls along the
	/// path at TextureScrollSpeed per second.
	/// </summary>
	[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
	public class PathMesh : MonoBehaviour
	{
		public float Width = 1f;
		public float TextureScrollSpeed;

		private readonly List<Vector3> points = new List<Vector3>();
		private readonly List<Vector3> directions = new List<Vector3>();
		private float textureOffset;

		public Renderer Renderer { get { return GetComponent<MeshRenderer>(); } }

		public void ClearPath()
		{
			points.Clear();
			directions.Clear();
		}

		/// <summary>
		/// Adds a point; direction is the path's heading there, the ribbon spreads across it.
		/// </summary>
		public void AddPoint(Vector3 point, Vector3 direction)
		{
			points.Add(point);
			directions.Add(direction);
		}

		/// <summary>
		/// Rebuilds the mesh from the points: two vertices a point, Width apart, joined by quads.
		/// </summary>
		public void PathUpdated()
		{
			var vertices = new Vector3[points.Count * 2];
			var triangles = new List<int>();
			for (int i = 0; i < points.Count; i++)
			{
				Vector3 side = Vector3.Cross(directions[i], Vector3.up).normalized * (Width * 0.5f);
				Vector3 local = transform.InverseTransformPoint(points[i]);
				vertices[i * 2] = local - side;
				vertices[i * 2 + 1] = local + side;
				if (i > 0)
				{
					int a = (i - 1) * 2;
					triangles.AddRange(new[] { a, a + 1, a + 2, a + 1, a + 3, a + 2 });
				}
			}
			Mesh mesh = GetComponent<MeshFilter>().mesh;
			mesh.triangles = new int[0];
			mesh.vertices = vertices;
			mesh.triangles = triangles.ToArray();
			mesh.RecalculateNormals();
		}

		private void Update()
		{
			textureOffset += TextureScrollSpeed * Time.deltaTime;
			if (Renderer.sharedMaterial != null)
				Renderer.sharedMaterial.SetVector("_MainTex_ST", new Vector4(1f, 1f, textureOffset, 0f));
		}
	}
}
