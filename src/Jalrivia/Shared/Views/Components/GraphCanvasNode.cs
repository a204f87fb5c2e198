using Jalrivia.Shared.Base;
using Jalrivia.Shared.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.Shared.Views.Components
{
	/// <summary>
	/// Base type for nodes rendered on the graph.
	/// Derived node types are expected to define there own visuals for best results.
	/// </summary>
	public abstract class GraphCanvasNode : BaseMonoBehaviour
	{
		#region events
		public event Action<GraphCanvasNode> GraphItemSelectedEvent;
		#endregion

		public object NodeObject
		{
			get { return nodeObject; }
			// Every assignment calls OnObjectSet, even when the value is unchanged.
			set { nodeObject = value; OnObjectSet(); }
		}
		public bool IsSelectable = true;

		public Button SelectItemButton;
		public Outline Outline;
		public RectTransform RectTransform;

		public ObservableValue<bool> Selected { get; set; }
		public CanvasGroup CanvasGroup { get; set; }

		public List<GraphCanvasNode> Parents { get; set; }
		public List<GraphCanvasNode> Children { get; set; }
		public List<GraphCanvasEdge> Edges { get; set; }

		public abstract IGraphNode GraphObject { get; }

		public int ItemIndex { get; set; }

		private object nodeObject;
		private Color OutlineColor;

		/// <summary>
		///  Initialize item
		/// </summary>
		protected virtual void Awake()
		{
			if ( Outline != null )
			{
				// The designer's outline color is kept and hidden until the node is selected.
				OutlineColor = Outline.effectColor;
				Outline.effectColor = Color.clear;
			}

			if ( SelectItemButton != null )
			{
				SelectItemButton.onClick.AddListener( ItemSelected );
			}

			Selected = new ObservableValue<bool>();
			Selected.Connect( ( itemSelected ) =>
			{
				SelectionChanged( itemSelected );
			}, true );

			CanvasGroup = GetComponent<CanvasGroup>();

			if ( RectTransform == null )
			{
				RectTransform = GetComponent<RectTransform>();
			}

			// Awake runs inside Instantiate for an active prefab, so these lists exist before
			// AddNode and BuildHierarchy use them.
			Parents = new List<GraphCanvasNode>();
			Children = new List<GraphCanvasNode>();
			Edges = new List<GraphCanvasEdge>();
		} // Awake

		/// <summary>
		///  Default Implementation
		/// </summary>
		public virtual void Initialize() { }

		/// <summary>
		///  Call to refresh an individual item
		/// </summary>
		public virtual void UpdateItem() { }

		public virtual void OnItemPlacedInLayout() { }

		/// <summary>
		///   GraphObject was modified, Update all visuals
		/// </summary>
		protected virtual void OnObjectSet() { }

		/// <summary>
		///  Item was selected via click event
		/// </summary>
		protected virtual void OnItemSelected() { }

		/// <summary>
		///  The item is selected or deselected
		/// </summary>
		/// <param name="selected">The dependency property's value</param>
		protected virtual void SelectionChanged( bool selected )
		{
			if ( Outline != null )
			{
				Outline.effectColor = selected ? OutlineColor : Color.clear;
			}
		}

		/// <summary>
		///  Button was clicked
		/// </summary>
		public void ItemSelected()
		{
			// Clicks on non-selectable nodes raise nothing, so the canvas never sees them.
			if ( IsSelectable == false )
			{
				return;
			}

			// The node's own hook runs before the canvas is told.
			OnItemSelected();

			if ( GraphItemSelectedEvent != null )
			{
				GraphItemSelectedEvent( this );
			}
		}
	}
}
