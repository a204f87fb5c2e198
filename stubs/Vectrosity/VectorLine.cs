// Stand-in for the Vectrosity line-drawing plug-in: a line keeps its points on its own UI object and draws nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	public enum LineType { Continuous, Discrete, Points }

	public enum Joins { Fill, Weld, None }

	public partial class VectorLine
	{
		public List<Vector2> points2;
		public Material material;
		public float textureOffset;
		public float textureScale;
		public RectTransform rectTransform { get; private set; }

		// An empty list is filled with its capacity of zero points.
		public VectorLine(string name, List<Vector2> points, Texture texture, float width, LineType lineType, Joins joins)
		{
			points2 = points;
			if (points.Count == 0) points.AddRange(new Vector2[points.Capacity]);
			rectTransform = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
		}

		// Nothing is drawn.
		public void Draw()
		{
		}

		public static void Destroy(ref VectorLine line)
		{
			if (line == null) return;
			Object.Destroy(line.rectTransform.gameObject);
			line = null;
		}
	}
}
