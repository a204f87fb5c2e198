using System;
using System.Collections.Generic;
using System.Linq;
using ZalviDor.Common;
using Jalrivia.GameSystem.CustomGestures;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Views.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
	/// <summary>
	/// Graph canvas for chapter selecting
	/// </summary>
	public class ChapterDetailsView : GraphCanvas<ChapterGraphNode, GraphCanvasEdge> 
	{
		public ThirdDimensionChapterDetails ThirdDPrefab;

		/// <summary>
		///   Getter/Setter for action to call when item is selected
		/// </summary>
		public Action<ChapterGraphNode> ItemSelectedAction { get; set; }

		private ThirdDimensionChapterDetails thirdDInstance;

		/// <summary>
		/// 	Reference to chapter info on screen
		/// </summary>
		public ChapterInfo ChapterInfo { get; set; }

		public SelectFighterGrid FighterSelectionGrid;

		/// <summary>
		///   Getter/Setter for active view
		/// </summary>
		public override int ActiveViewDepth 
		{ 
			get { return activeViewDepth; }
			set { activeViewDepth = value; }
		}

		/// <summary>
		///   Called when view is enabled
		/// </summary>
		protected override void OnEnable()
		{
			base.OnEnable();

			if (thirdDInstance != null)
				thirdDInstance.gameObject.SetActiveSafe(true);
		}

		/// <summary>
		///   Called when view is disabled
		/// </summary>
		protected override void OnDisable()
		{
			base.OnDisable();  

			if (thirdDInstance != null)
				thirdDInstance.gameObject.SetActiveSafe(false);
		}

		/// <summary>
		///   Initialize the chapter graph
		/// </summary>
		public void Initialize()
		{
			// Tear down any earlier 3D map before building a new one. It is unregistered before it
			// is destroyed, so the service never keeps a destroyed object.
			if (thirdDInstance != null)
			{
				ThirdDimensionUIService.Instance.UnRegisterObject(thirdDInstance);
				Destroy(thirdDInstance.gameObject);
				thirdDInstance = null;
			}

			// This must exist before RefreshList, because PlaceNodes and ParentGraphObject both
			// use thirdDInstance.
			thirdDInstance = Instantiate(ThirdDPrefab);
			thirdDInstance.DetailsView = this;
			CameraService.Instance.RegisterCamera(CameraService.eCameraType.Map, thirdDInstance.DetailsCamera);
			ThirdDimensionUIService.Instance.RegisterObject(thirdDInstance);

			ActiveCamera = ViewManager.Instance.GUICamera;
			BaseCanvas = UICanvas.Instance.RectTransform;

			// ChapterInfo must be set before Initialize is called, because its Nodes feed the
			// graph here.
			RefreshList(ChapterInfo.Nodes);

			Activate();
		}

		/// <summary>
		///   Jumps the chapter graph view to show a series of nodes 
		/// </summary>
		/// <param name="nodes">Nodes we want to display</param>
		public void JumpToNodes(List<ChapterGraphNode> nodes)
		{
			thirdDInstance.JumpToNodes(nodes);
		}

		public void Activate()
		{
			FighterSelectionGrid.gameObject.SetActiveSafe(true);
			// No completion callback is needed, so an empty action is passed.
			FighterSelectionGrid.RefreshList(StoryService.Instance.GetAttackers(), () => {});
		}

		/// <summary>
		///   Lets the player drag around the chapter graph display
		/// </summary>
		/// <param name="allow">True to allow dragging, false to disable</param>
		public void AllowDrag(bool allow)
		{
			thirdDInstance.AllowDrag = allow;
		}

		/// <summary>
		///   Gets a list of active nodes from graph
		/// </summary>
		/// <returns>List of ChapterGraphNodes</returns>
		public List<ChapterGraphNode> GetActiveNodes()
		{
			// Start from nodes that are neither locked nor completed. Then drop any node whose
			// completed parent already has a different completed child, because that branch was
			// not taken.
			List<ChapterGraphNode> activeNodes = Nodes.Where(n => { return !n.NodeInfo.Locked && !n.NodeInfo.Completed; }).ToList();

			// Iterate backwards
			for(int i = activeNodes.Count - 1; i >= 0; --i)
			{
				ChapterNodeInfo curNode = activeNodes[i].NodeInfo;
				bool removed = false;

				for(int nodeParent = 0; !removed && nodeParent < curNode.Definition.Parents.Count; ++nodeParent)
				{
					ChapterNodeInfo parent = ChapterInfo.GetNodeById((curNode.Definition.Parents[nodeParent] as MapNodeDefinition).Id);
					if (parent != null && parent.Completed)
					{
						for (int siblingIndex = 0; !removed && siblingIndex < parent.Definition.Children.Count; ++siblingIndex)
						{
							ChapterNodeInfo sibling  = ChapterInfo.GetNodeById((parent.Definition.Children[siblingIndex] as MapNodeDefinition).Id);

							if (sibling.Id != curNode.Id && sibling.Completed)
							{
								activeNodes.Remove(activeNodes[i]);
								removed = true;
							}
						}
					}
				}
			}

			return activeNodes;
		}

		/// <summary>
		///   Arranges the graph nodes based on layout of the chapter
		/// </summary>
		protected override void PlaceNodes()
		{
			for (int index = 0; index < Nodes.Count; index++) 
			{
				// ParentGraph is set before placement so the node can reach this view.
				Nodes[index].ParentGraph = this;
				thirdDInstance.PlaceNodeOnMap(Nodes[index]);

				// ClearGraph removes this subscription again; without that, a reused node would
				// fire this handler twice.
				Nodes[index].NodeClicked += OnNodeClicked;
				// The index suffix keeps names unique in the hierarchy, e.g. "BattleNode" at index
				// 2 becomes "BattleNode_2".
				Nodes[index].name = string.Format("{0}_{1}", Nodes[index].name, index);
			}

			// Edges are placed after every node, because each edge reads the world positions of
			// both its ends.
			for (int edgeIndex = 0; edgeIndex < Edges.Count; edgeIndex++) 
			{
				thirdDInstance.PlaceEdgeOnMap(Edges[edgeIndex] as ChapterGraphEdge);
			}

			// Camera limits come last, since they depend on the final node positions.
			thirdDInstance.SetCameraBoundsFromNodes();
		}

		/// <summary>
		///   Sort the chapter layout into the hierarchy once it's been placed
		/// </summary>
		/// <param name="graphItem"></param>
		protected override void ParentGraphObject(GraphCanvasNode graphItem)
		{
			graphItem.transform.SetParent(thirdDInstance.transform, false);
		}

		/// <summary>
		///   Clear the graph for redisplaying
		/// </summary>
		public override void ClearGraph()
		{
			// Nodes can be null before the first refresh.
			if (Nodes != null)
			{
				for (var i = 0; i < Nodes.Count; i++)
					Nodes[i].NodeClicked -= OnNodeClicked;
			}
			
			if (thirdDInstance != null){
				thirdDInstance.Clear();
			}
		}		
		
		/// <summary>
		///   Event fired from nodes
		/// </summary>
		/// <param name="node">Node that was clicked</param>
		private void OnNodeClicked(ChapterGraphNode node)
		{
			// Hide the fighter grid before handing off. ItemSelectedAction must be set, or
			// invoking it throws.
			FighterSelectionGrid.gameObject.SetActiveSafe(false);
			ItemSelectedAction(node);
		}
	}
}
