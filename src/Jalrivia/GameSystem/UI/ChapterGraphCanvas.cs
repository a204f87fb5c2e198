using System;
using Jalrivia.GameSystem.CustomGestures;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Views.Components;
using UnityEngine;

namespace Jalrivia.GameSystem.UI
{
	/// <summary>
	/// Graph canvas for chapter selecting
	/// </summary>
	public class ChapterGraphCanvas : GraphCanvas<ChapterGraphNode, GraphCanvasEdge> 
	{
		/// <summary>
		///   Getter/Setter for action to call when item is selected
		/// </summary>
		public Action<ChapterGraphNode> ItemSelectedAction { get; set; }

		/// <summary>
		/// 	Reference to chapter info on screen
		/// </summary>
		public ChapterInfo ChapterInfo { get; set; }

		/// <summary>
		///   Called when scene is awake
		/// </summary>
		private void Awake()
		{
			// Paired with the removal in OnDestroy. ItemSelectedAction must be set before any
			// selection, or the handler throws.
			ItemSelected += ChapterGraphCanvas_ItemSelected;
		}

		/// <summary>
		///   Called when class is destroyed
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
			ItemSelected -= ChapterGraphCanvas_ItemSelected;
		}

		/// <summary>
		///   Arranges the graph nodes based on layout of the chapter
		/// </summary>
		protected override void PlaceNodes()
		{
			for (int index = 0; index < Nodes.Count; index++) 
			{
				ChapterGraphNode newItemSpacerNode   =   Nodes[index];

				// Position:
				Vector2 placementPct = new Vector2(newItemSpacerNode.NodeInfo.Definition.PlacementXPct, newItemSpacerNode.NodeInfo.Definition.PlacementYPct);
				newItemSpacerNode.RectTransform.anchorMin  = placementPct;
				// Equal min and max anchors collapse the rect to a point, and a zero
				// anchoredPosition puts the pivot on it. For example, (0.5, 0.25) sits centred
				// horizontally, a quarter of the way up.
				newItemSpacerNode.RectTransform.anchorMax = newItemSpacerNode.RectTransform.anchorMin;
				newItemSpacerNode.RectTransform.anchoredPosition = Vector2.zero;
			}
		}

		/// <summary>
		///   Event handler when a node is selected
		/// </summary>
		/// <param name="obj">New graph item to be selected</param>
		private void ChapterGraphCanvas_ItemSelected(GraphCanvasNode obj)
		{
			// The cast gives null for any node that is not a ChapterGraphNode.
			ItemSelectedAction(obj as ChapterGraphNode);
		}
	}
}
