/*
 * Draws a two-point Vectrosity line on a UI canvas between two RectTransforms and recomputes its
 * endpoints every frame. Awake builds the line. Update shifts the texture offset and calls
 * UpdateLine, which converts both targets and the line's own rect to screen positions and stores
 * the endpoints relative to the line. SetWidth rebuilds the line so the new thickness takes
 * effect, and OnDestroy releases it.
 */
using System.Collections.Generic;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;

namespace Jalrivia.GameSystem.UI
{
	public class UILineDrawer : BaseMonoBehaviour
	{
		public float Length;

		public Camera UICamera;

		public RectTransform Canvas;

		public RectTransform StartRectTransform;

		public RectTransform EndRectTransform;

		public Material Material;

		public float Thickness = 10;

		public float ScrollSpeed = -5;

		private VectorLine line;

		private Vector3 direction;

		private void Awake()
		{
			CreateLine();
		}

		private void Update()
		{
			// The offset changes by ScrollSpeed units per second, so the default of -5 shifts it
			// by -5 every second.
			line.textureOffset += Time.deltaTime * ScrollSpeed;
			UpdateLine();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			DestroyLine();
		}

		public void UpdateLine()
		{
			if (line == null || StartRectTransform == null || EndRectTransform == null)
				return;

			var lineScreenPos = line.rectTransform.ScreenPositionOfRectTransform(Canvas, UICamera);
			var startScreenPos = StartRectTransform.ScreenPositionOfRectTransform(Canvas, UICamera);
			var endScreenPos = EndRectTransform.ScreenPositionOfRectTransform(Canvas, UICamera);
			direction = endScreenPos - startScreenPos;
			Length = direction.magnitude;

			// Endpoints are stored as offsets from the line's own screen position; e.g. a start at
			// (300,200) with the line at (100,100) gives (200,100).
			line.points2[0] = startScreenPos - lineScreenPos;
			line.points2[1] = endScreenPos - lineScreenPos;
			line.Draw();
		}

		public void UpdateLength(float length)
		{

		}

		public void SetWidth(float width)
		{
			Thickness = width;

			// Thickness is only read when CreateLine constructs the line, so the line is destroyed
			// and rebuilt to apply the new width.
			DestroyLine();
			CreateLine();
		}

		public void SetMaterial(Material material)
		{
			line.material = material;
		}

		private void DestroyLine()
		{
			if (line != null)
			{
				VectorLine.Destroy(ref line);
				line = null;
			}
		}

		private void CreateLine()
		{
			line = new VectorLine("UILineDrawerLine", new List<Vector2>(2), null, Thickness, LineType.Continuous, Joins.Fill);
			line.material = Material;
			line.textureScale = 1.0f;

			// The line is placed under this object with worldPositionStays false, which is why
			// UpdateLine subtracts the line's screen position.
			line.rectTransform.SetParent(transform, false);
			line.rectTransform.position = Vector2.zero;
		}
	}
}
