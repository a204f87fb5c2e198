using ZalviDor.Common;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Extensions.RectTransformExtension;
using Jalrivia.Shared.Views.Components;
using TemplateProject.SharedScripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
	/// <summary>
	///   Represents one connection on the chapter graph
	/// </summary>
	public class ChapterGraphEdge : GraphCanvasEdge
	{
		/// <summary>
		///   Enum of the different edge states
		/// </summary>
		public enum eEdgeState
		{
			InActive,
			Available,
			Taken,
			NotTaken,
			PreviouslyTaken
		}

		public eEdgeState EdgeState;

		// Materials
		[Header("Materials")]
		public Material InActiveMaterial;
		public Material AvailableMaterial;
		public Material NotTakenMaterial;
		public Material PreviouslyTakenMaterial;
		public Material TakenMaterial;


		// Properties
		[Header("Material Properties")]
		public float AvailableScrollSpeed = -5f; 
		public float AvailableThickness = 27f;
		public float DefaultScrollSpeed = -.5f; 
		public float DefaultThickness = 22f;
		public float PreviouslyTakenScrollSpeed = -1f; 
		public float PreviouslyTakenThickness = 10f;

		public PathMesh PathMesh;

		/// <summary>
		///   Updates the edge state of this edge
		///		 connecting two nodes or points on the map
		/// </summary>
		/// <param name="graph"></param>
		public void UpdateEdge(ChapterDetailsView graph)
		{
			// Both end nodes must have their NodeState set before this, because the edge state is
			// derived from them.
			CalculateEdgeState(graph.ChapterInfo.ActiveDepth);
			UpdateVisualState();
		}

		/// <summary>
		///   Updates the visual appearance of this edge depending on it's state
		/// </summary>
		public void UpdateVisualState()
		{
			// Taken, NotTaken and InActive keep the default scroll speed and thickness.
			float scrollSpeed = DefaultScrollSpeed;
			float thickness = DefaultThickness;
			Material newMaterial = InActiveMaterial;
			bool endWasCompleted = (End as ChapterGraphNode).NodeInfo.WasCompletedInPreviousSession;
			switch(EdgeState)
			{
			case eEdgeState.Available:
				newMaterial = AvailableMaterial;
				scrollSpeed = AvailableScrollSpeed;
				thickness = AvailableThickness;
				break;
			case eEdgeState.Taken:
				newMaterial = TakenMaterial;
				break;
			case eEdgeState.NotTaken:
				newMaterial = NotTakenMaterial;
				break;
			case eEdgeState.InActive:
				newMaterial = InActiveMaterial;
				break;
			case eEdgeState.PreviouslyTaken:
				newMaterial = PreviouslyTakenMaterial;
				scrollSpeed = PreviouslyTakenScrollSpeed;
				thickness = PreviouslyTakenThickness;
				break;
			}

			PathMesh.TextureScrollSpeed = scrollSpeed;
			PathMesh.Renderer.material = newMaterial;
			PathMesh.Width = thickness;
			// Rebuilds the path after the width changes so the new thickness shows.
			PathMesh.PathUpdated();
		}
		/// <summary>
		///   Based on the nodes it's connecting calculates it's state
		/// </summary>
		/// <param name="activeGraphDepth">Currently active depth of the graph</param>
		private void CalculateEdgeState(int activeGraphDepth)
		{
			ChapterGraphNode startNode = Start as ChapterGraphNode;
			ChapterGraphNode endNode = End as ChapterGraphNode;

			ChapterGraphNode.eNodeState startState = startNode.NodeState;
			ChapterGraphNode.eNodeState endState = endNode.NodeState;
			// From a completed start node, the end state picks Taken, NotTaken or Available. A
			// Locked end leaves EdgeState as it was.
			if (startState == ChapterGraphNode.eNodeState.Complete)
			{
				//If we're on the edge that came from the completed node
				if (endState == ChapterGraphNode.eNodeState.Complete)
				{
					EdgeState = eEdgeState.Taken;
				}
				else if(endState == ChapterGraphNode.eNodeState.NotTaken)
				{
					EdgeState = eEdgeState.NotTaken;
				}
				else if(endState == ChapterGraphNode.eNodeState.Unlocked)
				{
					EdgeState = eEdgeState.Available;
				}
			}
			else
			{
				// When the start node is not complete, the edge is PreviouslyTaken only if both
				// ends were completed in a previous session.
				if(startNode.NodeInfo.WasCompletedInPreviousSession && endNode.NodeInfo.WasCompletedInPreviousSession)
				{
					EdgeState = eEdgeState.PreviouslyTaken;
				}
				else
				{
					EdgeState = eEdgeState.InActive;
				}
			}
		}
	}
}
