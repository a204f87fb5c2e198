using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalrivia.Shared.Views.Components
{

	/// <summary>
	///  Singly-linked acyclic graph arranged along on a set of axis. Beta version.
	/// </summary>
	/// <typeparam name="T">Must derive from GraphCanvasNode</typeparam>
	/// <typeparam name="E">Must derive from GraphCanvasEdge</typeparam>
	public class GraphCanvas<T, E> : BaseMonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
		where T : GraphCanvasNode
		where E : GraphCanvasEdge
	{
		/// <summary>
		/// ScrollAxis picks which axes JumpByDeltaAmount may move; a locked axis keeps its current
		/// center.
		/// </summary>
		public enum eScrollAxis
		{
			X,
			Y,
			Both
		}

		public List<T> Nodes = new List<T>();
		public List<E> Edges = new List<E>();
		public List<T> Roots = new List<T>();

		public T NodePrefab;
		public E EdgePrefab;

		public RectTransform GraphTransform;

		public eScrollAxis ScrollAxis = eScrollAxis.Y;

		[Header("Padding")]
		public float Horizontal;
		public float Vertical;

		[Header("Scrolling")]
		public float ScrollDuration = 0.5f;

		[Header("Dragging")]
		public float DragSpeed = 10.0f;

		public bool ExclusiveSelection;

		#region private fields

		private event Action<GraphCanvasNode> _graphItemSelectedEvent;
		private event Action _scrollComplete;

		protected int activeViewDepth = 0;

		private Vector2 initialVectorFromCenterToMin;
		private Vector2 initialVectorFromCenterToMax;
		private Rect initialRect;
		private Vector2 activeCenter;
		private float graphCanvasPctHeight;
		private float graphCanvasPctWidth;
		#endregion

		#region events
		/// <summary>
		///  An item in the list was selected
		/// </summary>
		public event Action<GraphCanvasNode> ItemSelected
		{
			add { _graphItemSelectedEvent += value; }
			remove { _graphItemSelectedEvent -= value; }
		}

		/// <summary>
		///  Fired when application of scrolling effect is complete
		/// </summary>
		public event Action ScrollComplete
		{
			add { _scrollComplete += value; }
			remove { _scrollComplete -= value; }
		}
		#endregion

		#region public properties
		/// <summary>
		///  Number of items in the list
		/// </summary>
		public int ItemCount { get { return Nodes.Count; } }

		/// <summary>
		///  The greatest depth of all GraphObjects
		/// </summary>
		public int Depth { get; private set; }

		/// <summary>
		///  The Camera the canvas is rendered to
		/// </summary>
		public Camera ActiveCamera { get; set; }

		/// <summary>
		///  The Canvas that is rendering the list
		/// </summary>
		public RectTransform BaseCanvas { get; set; }

		/// <summary>
		///  Utilized to set the graph view to a specific depth
		/// </summary>
		public virtual int ActiveViewDepth
		{
			get { return activeViewDepth; }
			set
			{
				activeViewDepth = value;
				JumpToDepth( activeViewDepth );
			}
		}

		#endregion

		#region public methods

		/// <summary>
		///  Drag event handler
		/// </summary>
		/// <param name="eventData">The drag data</param>
		public void OnBeginDrag( PointerEventData eventData )
		{

		}

		public void OnDrag( PointerEventData data )
		{
			// Drag pans at once with no tween, starting from activeCenter, so each frame adds to
			// the last; bounds are enforced in JumpByDeltaAmount. ScrollComplete is not raised.
			// The delta is in screen pixels and the anchors in fractions of the view, so it is
			// scaled by the screen's size first.
			JumpByDeltaAmount( activeCenter, new Vector2( data.delta.x / Screen.width, data.delta.y / Screen.height ) * DragSpeed );
		}

		public void OnEndDrag( PointerEventData eventData )
		{

		}

		/// <summary>
		///  Destroy event
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
			ClearGraph();
		}

		/// <summary>
		///  Returns the index of the item in the array
		/// </summary>
		/// <param name="item">The item in question</param>
		/// <returns></returns>
		public int IndexOf( T item )
		{
			return Nodes.IndexOf( item );
		}

		/// <summary>
		///  Updates all items in the collection, bound to GraphItems
		/// </summary>
		public virtual void UpdateGraph()
		{
			for ( int i = 0; i < Nodes.Count; i++ )
			{
				T item = Nodes[ i ];
				item.UpdateItem();
			}
		}

		/// <summary>
		///  A way to set the entire graph at once
		/// </summary>
		/// <param name="objects">List of IGraphNodes</param>
		/// <param name="fillCount">If the object collection is smaller than the filled count, empty rows will be added.</param>
		/// <param name="clearGraph">If set to false, will not clear the graph before adding new objects.</param>
		public virtual void RefreshList<ObjectType>( List<ObjectType> objects, int fillCount = -1, bool clearGraph = true )
		{
			float graphTransformBottom = GraphTransform.anchorMin.y;
			float graphTransformTop = GraphTransform.anchorMax.y;
			float graphTransformLeft = GraphTransform.anchorMin.x;
			float graphTransformRight = GraphTransform.anchorMax.x;
			// Anchors are fractions of the parent, so this rect is in viewport units (0..1 means
			// exactly fills the view). A graph taller than the view has e.g. anchorMin.y = -1,
			// anchorMax.y = 2.
			graphCanvasPctHeight = graphTransformTop - graphTransformBottom;
			graphCanvasPctWidth = graphTransformRight - graphTransformLeft;
			initialRect = new Rect( graphTransformLeft, graphTransformBottom, graphCanvasPctWidth, graphCanvasPctHeight );
			// These offsets keep the graph's size fixed while its center moves: new anchors are
			// always center + these vectors.
			initialVectorFromCenterToMin = initialRect.min - initialRect.center;
			initialVectorFromCenterToMax = initialRect.max - initialRect.center;

			// get nodes in list
			if ( clearGraph )
			{
				// destroy old graph items
				ClearGraph();
				Nodes.Clear();
				Edges.Clear();
				Roots.Clear();
			}

			int actualCount = objects.Count;  // actual count
			int size = Mathf.Max( actualCount, fillCount );  // fill count if no data

			// With clearGraph false, only nodes added by this call get OnItemPlacedInLayout below.
			int startIndex = Nodes.Count;

			// Indices past objects.Count bind null, giving fillCount placeholder nodes.
			for ( int i = 0; i < size; i++ )
			{
				object toBind = null;
				if ( i < actualCount )
				{
					// add/move item to correct depth tree
					toBind = objects[ i ];

					if ( toBind == null )
					{
						D.Error( "Attempt to add object that doesn't implement IGraphNode interface {0}", objects[ i ].ToString() );
					}
				}

				AddNode( NodePrefab, toBind );
			}

			// build tree hierarchy by connecting parent and child nodes
			BuildHierarchy();

			// place items based on calculate tree depth from roots
			PlaceNodes();

			for ( int i = startIndex; i < Nodes.Count; i++ )
			{
				T node = Nodes[ i ];
				node.OnItemPlacedInLayout();
			}

			// Reset to the middle of the rect before JumpToNewCenter, which measures from
			// activeCenter.
			activeCenter = new Vector2( initialRect.position.x + 0.50f * initialRect.width, initialRect.position.y + 0.50f * initialRect.height );

			JumpToNewCenter( 0.5f, 0.5f );
		} // RefreshList

		/// <summary>
		///  Removes an item from the list, and if set to by user, destroys the GameObject
		/// </summary>
		/// <param name="toRemove"></param>
		/// <param name="destroy"></param>
		public void RemoveItem( T toRemove, bool destroy = true )
		{
			Nodes.Remove( toRemove );

			if ( destroy )
			{
				// detach from parent and destroy
				toRemove.transform.SetParent( null );
				Destroy( toRemove.gameObject );
			}
		}

		public T AddNode( T graphItemPrefab, object graphObject, int insertionIndex = -1 )
		{
			T item = Instantiate<T>( graphItemPrefab );

			item.NodeObject = graphObject;

			if ( insertionIndex == -1 )
			{
				item.ItemIndex = Nodes.Count;
			}
			else
			{
				item.ItemIndex = insertionIndex;
			}

			// insertionIndex must be between 0 and Nodes.Count; -1 appends.
			Nodes.Insert( item.ItemIndex, item );

			if ( item.GraphObject.Depth == 0 )
			{
				Roots.Add( item );
			}

			// An insert shifts every later node, so their ItemIndex is rewritten to match list
			// order.
			if ( insertionIndex != -1 )
			{
				RecalculateIndices();
			}

			ParentGraphObject( item );

			// Parented first, so the sibling index applies under GraphTransform.
			if ( insertionIndex != -1 )
			{
				item.transform.SetSiblingIndex( insertionIndex );
			}

			item.Initialize();

			item.GraphItemSelectedEvent += GraphItemInstance_GraphItemSelectedEvent;
			// Depth only grows; clearing the graph does not lower it.
			Depth = Mathf.Max( Depth, item.GraphObject.Depth );

			return item;
		}

		/// <summary>
		///  Destroys all graph items and clears the list
		/// </summary>
		public virtual void ClearGraph()
		{
			// Only the scene objects go here; RefreshList clears the lists itself.
			GraphTransform.DestroyChildren();
		}

		/// <summary>
		///  Marks an item in the list selected based on referential equality.
		///  This method is used when the graph's selection mode is different from single item exclusive to allow system initiated selection from another user dialog.
		/// </summary>
		/// <param name="selectedObject">The IGraphNode selected</param>
		public void SetSelectedItemFromObject( object selectedObject )
		{
			for ( int i = 0; i < Nodes.Count; i++ )
			{
				if ( Nodes[ i ].IsSelectable )
				{
					T item = Nodes[ i ];

					// Reference equality. Only the first match is marked, and setting Selected
					// directly does not raise ItemSelected, so ExclusiveSelection deselection is
					// not applied.
					if ( item.GraphObject == selectedObject )
					{
						T node = Nodes[ i ];
						node.Selected.Value = true;
						break;
					}
				}
			}
		}

		/// <summary>
		///  Pans the center of the canvas to the anchors of the item in question
		/// </summary>
		/// <param name="depth"></param>
		public void JumpToDepth( int depth )
		{
			// Takes the first node at that depth in list order; no node at that depth means no
			// scroll.
			T item = Nodes.FirstOrDefault( n => n.GraphObject.Depth == depth );

			if ( item == null )
			{
				return;
			}

			JumpToNode( item );
		}

		public virtual void JumpToNode( T node )
		{
			// After PlaceNodes, anchorMin equals anchorMax and is the node's position as a
			// fraction of the graph.
			JumpToNewCenter( node.RectTransform.anchorMin.x, node.RectTransform.anchorMin.y );
		}

		/// <summary>
		///  Arbitrarily moves the canvas to a position
		/// </summary>
		/// <param name="widthPct">Percent of all width (in 0.1 = 10%)</param>
		/// <param name="heightPct">Percent of all height</param>
		public void JumpToNewCenter( float widthPct, float heightPct )
		{
			Vector2 originalCenter = new Vector2( 0.5f, 0.5f );
			Vector2 toCenter = originalCenter + initialVectorFromCenterToMin;

			toCenter.x += initialRect.width * widthPct;
			toCenter.y += initialRect.height * heightPct;

			// Example: graph anchors y -1..2 (height 3), activeCenter.y 0.5, heightPct 1:
			// toCenter.y = 0.5 - 1.5 + 3 = 2, so centerDelta.y = -1.5. Clamping then moves it back
			// so the top edge stays at 1.
			Vector2 deltaCenterTarget = toCenter - originalCenter;

			Vector2 currentCenter = activeCenter - originalCenter;

			Vector2 toCenterTotal = currentCenter + deltaCenterTarget;

			Vector2 centerDelta = -toCenterTotal;

			// Captured once so each tween step applies a fraction of the whole delta from the same
			// start, not a sum of steps.
			Vector2 currentCenterStartPoint = activeCenter;

			LTDescr animationFunction =
			LeanTween.value( gameObject, ( float pct ) =>
			{
				JumpByDeltaAmount( currentCenterStartPoint, centerDelta * pct );
			}, 0.0f, 1.0f, ScrollDuration )
			.setOnComplete( () =>
			{
				if ( _scrollComplete != null )
				{
					_scrollComplete();
				}
			} );
		}

		#endregion

		#region protected/private methods

		/// <summary>
		/// Clamps so the graph always covers the view: min stays at or below 0, max at or above 1.
		/// Axis locks are applied after clamping.
		/// </summary>
		private void JumpByDeltaAmount( Vector2 center, Vector2 centerDelta )
		{
			Vector2 newMin = center + initialVectorFromCenterToMin + centerDelta;
			Vector2 newMax = center + initialVectorFromCenterToMax + centerDelta;

			if ( newMin.x > 0.0f )
			{
				centerDelta.x -= newMin.x;
			}

			if ( newMin.y > 0.0f )
			{
				centerDelta.y -= newMin.y;
			}

			if ( newMax.x < 1.0f )
			{
				centerDelta.x += ( 1.0f - newMax.x );
			}

			if ( newMax.y < 1.0f )
			{
				centerDelta.y += ( 1.0f - newMax.y );
			}

			if ( ScrollAxis != eScrollAxis.X && ScrollAxis != eScrollAxis.Both )
			{
				centerDelta.x = 0.0f;
			}

			if ( ScrollAxis != eScrollAxis.Y && ScrollAxis != eScrollAxis.Both )
			{
				centerDelta.y = 0.0f;
			}

			GraphTransform.anchorMin = center + initialVectorFromCenterToMin + centerDelta;
			GraphTransform.anchorMax = center + initialVectorFromCenterToMax + centerDelta;

			activeCenter = center + centerDelta;
		}

		public void SetScrollComplete()
		{
			if ( _scrollComplete != null )
			{
				_scrollComplete();
			}
		}

		protected virtual void OnItemSelected( GraphCanvasNode obj ) { }
		protected virtual void OnBeginDragEvent() { }
		protected virtual void OnEndDragEvent() { }

		protected virtual void ParentGraphObject( GraphCanvasNode graphItem )
		{
			graphItem.transform.SetParent( GraphTransform, false );
		}

		protected virtual void BuildHierarchy()
		{
			for ( int n = 0; n < Nodes.Count; n++ )
			{
				GraphCanvasNode node = Nodes[ n ];

				for ( int childIndex = 0; childIndex < node.GraphObject.Children.Count; childIndex++ )
				{
					T child = Nodes.FirstOrDefault( p => p.GraphObject == node.GraphObject.Children[ childIndex ] );

					if ( child != null )
					{
						// Edges become first siblings so they draw behind nodes. A child whose
						// object has no node gets no edge.
						E instance = Instantiate<E>( EdgePrefab );
						instance.transform.SetParent( GraphTransform, false );
						instance.transform.SetAsFirstSibling();

						instance.Start = node;
						instance.End = child;

						if ( instance.LineDrawer != null )
						{
							instance.LineDrawer.UICamera = ActiveCamera;
							instance.LineDrawer.Canvas = BaseCanvas;
						}

						child.Parents.Add( node );

						Edges.Add( instance );

						node.Children.Add( child );
						node.Edges.Add( instance );
					}
				}
			}
		}

		protected virtual void PlaceNodes()
		{
			for ( int i = 0; i < Nodes.Count; i++ )
			{
				GraphCanvasNode node = Nodes[ i ];

				// Nodes sharing a depth form a row and are spaced evenly across it in list order.
				List<T> graphItems = Nodes.Where( n => n.GraphObject.Depth == node.GraphObject.Depth ).ToList();

				float totalWidth = (float)graphItems.Count;
				int scalarIndex = graphItems.IndexOf( node as T );

				float usableWidth = 1.0f - Horizontal;
				// Example: Horizontal 0.2, three nodes in a row: scale 0.267, offset 0.133, x =
				// 0.233, 0.5, 0.767.
				float scale = usableWidth / totalWidth;
				float scaleOffset = scale / 2.0f;  // head over to half way through

				// Depth 0 is placed at Vertical/2 from the bottom, the deepest row at 1 -
				// Vertical/2.
				float depthScalar = Depth > 0 ? (float)node.GraphObject.Depth / (float)Depth : 0.0f;

				float verticalSpace = Vertical * 0.50f;

				node.RectTransform.anchorMin = new Vector2(
				                                           Horizontal * 0.5f + scalarIndex * scale + scaleOffset,
				                                           Mathf.Lerp( verticalSpace, 1.0f - verticalSpace, depthScalar ) );

				// Zero-size anchors with zero offset pin the pivot to the computed point.
				node.RectTransform.anchorMax = node.RectTransform.anchorMin;
				node.RectTransform.anchoredPosition = Vector2.zero;
			} // for
		} // PlaceNodes

		private void RecalculateIndices( bool useSiblingIndex = false )
		{
			for ( int i = 0; i < Nodes.Count; i++ )
			{
				T node = Nodes[ i ];
				node.ItemIndex = useSiblingIndex ? Nodes[ i ].transform.GetSiblingIndex() : i;
			}
		}

		protected void GraphItemInstance_GraphItemSelectedEvent( GraphCanvasNode obj )
		{
			if ( _graphItemSelectedEvent != null )
			{
				// Listeners are notified before other nodes are deselected. The chosen node's own
				// Selected value is not set here.
				_graphItemSelectedEvent( obj );
			}

			if ( ExclusiveSelection )
			{
				for ( int i = 0; i < Nodes.Count; i++ )
				{
					if ( Nodes[ i ] != obj )
					{
						T node = Nodes[ i ];
						node.Selected.Value = false;
					}
				}
			}

			OnItemSelected( obj );
		}

		#endregion

	}
}
