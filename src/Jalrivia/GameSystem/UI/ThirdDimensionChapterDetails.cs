using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using ZalviDor.Common;
using Jalrivia.Shared.Views.Components;
using Jalrivia.GameSystem.CustomGestures;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Base;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem.UI
{
	/// <summary>
	/// 3D map that holds the placed nodes and edges and drives its own camera through drag, pinch
	/// and tweened jumps.
	/// </summary>
	public class ThirdDimensionChapterDetails : BaseMonoBehaviour, IThirdDimensionUIObject
	{
		public Camera DetailsCamera;
		public Vector3 CameraOffset;
		public float CameraDistance = 10f;

		public float CameraAngleOffForward = 90f;
		public float CameraMoveMultiplier = 5f;
		public float NodeYHeight = 10f;

		[Header("Camera Bounds")]
		public float CameraMinX = -10f;
		public float CameraMaxX = 200f;
		public float CameraMinZ = -160f;
		public float CameraMaxZ = 160f;
		//how far the top of the camera is above it's focus point
		private float CameraNodeXOffsetTop = 60f;
		//how far the bottom of the camera is above it's focus point
		private float CameraNodeXOffsetBottom = 300f;
		/// <summary>
		/// Inset applied to both Z edges of the node spread when the drag limits are derived.
		/// </summary>
		private float CameraNodeZOffset = 55f;

		[Header("Camera Movement")]
		public float CameraMoveDuration = .75f;
		public LeanTweenType CameraMoveEaseType = LeanTweenType.easeInOutCubic;

		public Transform NodeParent;

		[Header("Edge Tunables")]
		public Vector3 EdgeOffsetFromNodeOrigin = new Vector3(0f,10f,0f);

		public List<GameObject> DecorationPrefabList;


		[Header("Map Bounds")]
		public float MinX;
		public float MaxX;
		public float MinZ;
		public float MaxZ;
		public float CameraMinYHeight;
		public float CameraMaxYHeight;

		[HideInInspector] public bool DragActive;
		public bool AllowDrag;

		private Vector3 touchPreviousPosition;

		/// <summary>
		/// Back Reference to the parent Details View 
		/// </summary>
		public ChapterDetailsView DetailsView { get; set; }

		/// <summary>
		/// Drag limits, written by SetCameraBoundsFromNodes. Until that runs they stay 0, so a drag
		/// first clamps X and Z to 0.
		/// </summary>
		public float CameraLimiteMinX, CameraLimiteMaxX, CameraLimiteMinZ, CameraLimiteMaxZ;
		public Vector3 GetCameraOffset()
		{
			return CameraOffset;
		}

		/// <summary>
		/// These interface members do nothing; this object needs no per-frame or click handling
		/// from the 3D UI service.
		/// </summary>
		public void UpdateObject()
		{
			
		}

		public void SetPosition(Vector3 worldPosition, Camera threeDCamera)
		{
			
		}

		public void OnCameraSet()
		{
			
		}

		public void ObjectClicked()
		{
			
		}

		/// <summary>
		///   Camera type this object is shown with
		/// </summary>
		public CameraService.eCameraType CameraType
		{
			get { return CameraService.eCameraType.Map; }
		}

		/// <summary>
		///   Getter for this object's game object
		/// </summary>
		public GameObject GameObject
		{
			get { return gameObject; }
		}

		/// <summary>
		///   Getter/Setter for the anchor point
		/// </summary>
		public ThirdDimensionUIAnchorPoint AnchorPoint { get; set; }

		/// <summary>
		///   Called when scene is awake
		/// </summary>
		void Awake()
		{
			// Handlers are hooked only if InputManager exists at Awake. Otherwise this instance
			// never receives touch input.
			if (InputManager.Instance != null)
			{
				InputManager.Instance.OnTouchStarted += HandlDragStarted;
				InputManager.Instance.OnTouchMoved += HandleDrag;
				InputManager.Instance.OnTouchEnded += HandleDragEnded;
				InputManager.Instance.OnPinchAction += HandlePinch;
			}

			// Drag starts enabled; ChapterDetailsView.AllowDrag switches it.
			AllowDrag = true;
		}

		/// <summary>
		///   Clean up input events on destroy
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (InputManager.Instance != null)
			{
				InputManager.Instance.OnTouchStarted -= HandlDragStarted;
				InputManager.Instance.OnTouchMoved -= HandleDrag;
				InputManager.Instance.OnTouchEnded -= HandleDragEnded;
				InputManager.Instance.OnPinchAction -= HandlePinch;
			}
		}

		/// <summary>
		///   Clears the chapter graph
		/// </summary>
		public void Clear()
		{
			// Nodes and edges are both parented under NodeParent, so this removes the whole drawn
			// graph.
			NodeParent.DestroyChildren();
		}

		/// <summary>
		///   Places one node onto the chapter graph
		/// </summary>
		/// <param name="node">Node that needs to be placed</param>
		public void PlaceNodeOnMap(ChapterGraphNode node)
		{
			// worldPositionStays is false, so the world position is set only after parenting.
			ParentObject(node.transform);

			MapNodeDefinition nodeDef = node.NodeInfo.Definition;

			// The definition's Y percent maps to world X and its X percent to world Z. For
			// example, with MinX 0, MaxX 200 and PlacementYPct 0.25, world X is 50.
			float zPos = MinX + (MaxX - MinX) * nodeDef.PlacementYPct;
			float xPos = MinZ + (MaxZ - MinZ) * nodeDef.PlacementXPct;

			node.transform.position = new Vector3(zPos, nodeDef.AbsoluteYHeight, xPos);
		}

		/// <summary>
		///   Places one Edge on to the chapter graph
		/// </summary>
		/// <param name="edge">Edge we want to place</param>
		public void PlaceEdgeOnMap(ChapterGraphEdge edge)
		{
			// Both end nodes must already be placed, because their positions are read below.
			ParentObject(edge.transform);
			// Clear first so that placing again does not append to the old points.
			edge.PathMesh.ClearPath();
			
			GraphCanvasNode startNode = edge.Start;
			GraphCanvasNode endNode = edge.End;

			Vector3 directionBetw = endNode.transform.position - startNode.transform.position;

			// Both points share the start-to-end direction, which gives a straight segment raised
			// by EdgeOffsetFromNodeOrigin (10 units up by default).
			edge.PathMesh.AddPoint(startNode.transform.position + EdgeOffsetFromNodeOrigin, directionBetw);
			edge.PathMesh.AddPoint(endNode.transform.position + EdgeOffsetFromNodeOrigin, directionBetw);
			edge.PathMesh.PathUpdated();
		}

		/// <summary>
		///  Jumps the chapter graph view to the average position of the given nodes
		/// </summary>
		/// <param name="nodes">Nodes we want to display</param>
		public void JumpToNodes(List<ChapterGraphNode> nodes)
		{
			// An empty list leaves the camera where it is and avoids dividing by zero.
			if (nodes.Count == 0)
				return;

			Vector3 nodePosAverage = Vector3.zero;
			for (int i = 0; i < nodes.Count; i++)
				nodePosAverage += nodes[i].transform.position;

			// Nodes at (0,0,0) and (100,0,40) average to (50,0,20); the camera then heads to that
			// point plus CameraOffset.
			JumpToPoint(nodePosAverage / (float)nodes.Count);
		}

		/// <summary>
		///   Moves the camera to a specific point
		/// </summary>
		/// <param name="point"></param>
		public void JumpToPoint(Vector3 point)
		{
			// Cancel any running tween so the new jump does not fight the previous one.
			LeanTween.cancel(DetailsCamera.gameObject);

			Vector3 oldPosition = DetailsCamera.transform.position;
			Vector3 newPosition = point + CameraOffset;
			// Jumps clamp only to the fixed Camera Min/Max bounds, not to the node-derived limits
			// that dragging uses.
			newPosition.x = Mathf.Clamp(newPosition.x, CameraMinX, CameraMaxX);
			newPosition.y = Mathf.Clamp(newPosition.y, CameraMinYHeight, CameraMaxYHeight);
			newPosition.z = Mathf.Clamp(newPosition.z, CameraMinZ, CameraMaxZ);

			// DetailsView must be set, which Initialize does. It is told when the move finishes.
			LeanTween.move(DetailsCamera.gameObject, newPosition, CameraMoveDuration).setEase(CameraMoveEaseType).setOnComplete(DetailsView.SetScrollComplete);
		}

		/// <summary>
		///  Calculates the bounds of the camera's movement area. The camera 
		///	 must be constrained such that rays cast from the screen's edge
		/// 	 to the floor are far enough apart to see all nodes on the screen at all times.
		/// </summary>
		public void SetCameraBoundsFromNodes()
		{
			// With no nodes, the limits keep their previous values.
			if (DetailsView.Nodes.Count == 0)
				return;
			float maxX = DetailsView.Nodes[0].transform.GetPositionX();
			float minX = DetailsView.Nodes[0].transform.GetPositionX();
			float maxZ = DetailsView.Nodes[0].transform.GetPositionZ();
			float minZ = DetailsView.Nodes[0].transform.GetPositionZ();
			

			for (int i = 0; i < DetailsView.Nodes.Count; ++i)
			{
				// Fighters are resolved here, before InitializeState below copies FighterInfo into
				// each widget.
				DetailsView.Nodes[i].AssignFighter();
				float currentX = DetailsView.Nodes[i].transform.GetPositionX();
				float currentZ = DetailsView.Nodes[i].transform.GetPositionZ();
				if (maxX < currentX)
					maxX = currentX;
				if (minX > currentX)
					minX = currentX;
				if (maxZ < currentZ)
					maxZ = currentZ;
				if (minZ > currentZ)
					minZ = currentZ;
			}
			// InitializeState recurses into children, so starting at the roots covers the graph. A
			// node reachable by several paths is initialized more than once.
			for (int i = 0; i < DetailsView.Roots.Count; i++) 
			{
				DetailsView.Roots[i].InitializeState();
			}
			
			// For a node X range of 100..400, the limits are -200..340. For a Z range of
			// -100..100, they are -45..45.
			CameraLimiteMinX = minX - CameraNodeXOffsetBottom;
			CameraLimiteMaxX = maxX - CameraNodeXOffsetTop;
			CameraLimiteMinZ = minZ + CameraNodeZOffset;
			CameraLimiteMaxZ = maxZ - CameraNodeZOffset;				
		}

		/// <summary>
		///   Parents the node to the chapter graph gameobject
		/// </summary>
		private void ParentObject(Transform objectToParent, bool addDecorator = false)
		{
			objectToParent.SetParent(NodeParent, false);

			if (addDecorator)
			{
				GameObject decorator = GameObject.Instantiate(RandomService.Instance.RandomValue(DecorationPrefabList));
				decorator.transform.SetParent(objectToParent, false);
			}
		}

		/// <summary>
		///   Handles event when user pinches the screen (for zooming)
		/// </summary>
		/// <param name="touchRecognizer">TouchGestureRecognizer for pinch</param>
		/// <param name="touched">Object associated with recognizer</param>
		private void HandlePinch(TKPinchRecognizer touchRecognizer, GameObject touched)
		{
			Vector3 oldPosition = DetailsCamera.transform.position;
			// Pinch changes only height. For example, a deltaScale of 0.1 times the multiplier of
			// 5 moves the camera 0.5 units, clamped to the height range.
			DetailsCamera.transform.position = new Vector3(oldPosition.x, Mathf.Clamp(oldPosition.y + touchRecognizer.deltaScale * CameraMoveMultiplier, CameraMinYHeight, CameraMaxYHeight), oldPosition.z);
		}

		/// <summary>
		/// 	Handles event when user stops dragging (moving around) the screen
		/// </summary>
		/// <param name="touchRecognizer">TouchGestureRecognizer for drag</param>
		/// <param name="touch">The touch associated with this event</param>
		/// <param name="touched">Object associated with recognizer</param>
		private void HandleDragEnded(TouchGestureRecognizer touchRecognizer, TKTouch touch, GameObject touched)
		{
			DragActive = false;
		}

		/// <summary>
		///   Handles when user starts swiping the screen
		/// </summary>
		/// <param name="touchRecognizer">TouchGestureRecognizer for drag</param>
		/// <param name="touch">The touch associated with this event</param>
		private void HandlDragStarted(TouchGestureRecognizer touchRecognizer, TKTouch touch, GameObject touched)
		{
			// The first move delta is measured from where this touch began, not from where the
			// last gesture ended.
			touchPreviousPosition = touch.position;
		}

		/// <summary>
		///   Handles the event when user is dragging (moving around) the screen
		/// </summary>
		/// <param name="touchRecognizer">TouchGestureRecognizer for drag</param>
		/// <param name="touch">The touch associated with this event</param>
		/// <param name="touched">Object associated with recognizer</param>
		/// 
		private void HandleDrag(TouchGestureRecognizer touchRecognizer, TKTouch touch, GameObject touched)
		{
			// While drag is disallowed, the previous position is not updated. If drag is
			// re-enabled mid-touch, the first delta spans the whole blocked stretch.
			if (!AllowDrag) return;
			DragActive = true;
			
			Vector3 oldPosition = DetailsCamera.transform.position;
			Vector3 touchMotion = (Vector3)touch.position - touchPreviousPosition;
			touchPreviousPosition = touch.position;
			
			//the camera movement in x and z is slightly different due to the camera's angle.
			//because x is up the screen instead of right, we do the negative of vertical vs horizontal
			float newX = Mathf.Clamp(oldPosition.x + (-1 * touchMotion.y * CameraMoveMultiplier), CameraLimiteMinX, CameraLimiteMaxX);
			float newZ = Mathf.Clamp(oldPosition.z + (touchMotion.x * CameraMoveMultiplier), CameraLimiteMinZ, CameraLimiteMaxZ);
			// Node-derived limits are applied first, then the fixed bounds, so the fixed bounds
			// always win.
			float constrainedX = Mathf.Clamp(newX, CameraMinX, CameraMaxX);
			float constrainedZ = Mathf.Clamp(newZ, CameraMinZ, CameraMaxZ);
					
			// Height is kept; only pinch and jumps change it.
			DetailsCamera.transform.position = new Vector3(constrainedX, oldPosition.y, constrainedZ);
		}
	}
}
