/*
 * A Unity UI component that builds one item per data object from a prefab and keeps the live
 * items, in order, in GridItems. It handles selection across items and, optionally, drag
 * reordering or dragging items onto sibling grids. RefreshList clears or keeps the current items,
 * then adds new ones, either right away or one per frame in a coroutine while a loading icon
 * shows. PostRefresh then makes the drag placeholder, notifies the new items and applies selection
 * rules. During a drag, DraggableObject callbacks move an invisible placeholder to where the item
 * would land, and the drop puts the item in that slot.
 */
namespace Jalrivia.Shared.Views.Components
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;

	using UnityEngine;
	using UnityEngine.UI;

	using Jalrivia.Shared.Base;
	using Jalrivia.Shared.Extensions;

	public partial class FillableGrid<T> : BaseMonoBehaviour where T : FillableGridItem
	{
		/// <summary>
		/// Default prefab, used when RefreshList is given no prefab of its own.
		/// </summary>
		public T GridItemPrefab;

		/// <summary>
		/// Parent of the live items: ClearGrid destroys every child under it, and the LayoutGroup
		/// found on it sets the drag axis.
		/// </summary>
		public Transform GridTransform;

		/// <summary>
		/// Copied to each new item in AddItem; EnableSelection changes existing items without
		/// touching this.
		/// </summary>
		public bool CanSelect = true;
		public bool ExclusiveSelection;
		public bool AnimateItemsIn;
		/// <summary>
		/// Makes MediateSelection force a clicked item on instead of toggling it, and makes
		/// OnListRefreshed select the first selectable item when none is selected.
		/// </summary>
		public bool AlwaysSelected;
		/// <summary>
		/// If either CanReorder or CanDragDrop is set when items are added, each item gets a
		/// DraggableObject and a placeholder is made. Only CanReorder locks items to dragAxis.
		/// </summary>
		public bool CanReorder;
		public bool CanDragDrop;
		public bool SwitchGridsWhenDraggedOnSibling = true;

		/// <summary>
		/// Pool of inactive items: AddItem takes its first child before instantiating a new one,
		/// and RemoveItem with destroy false puts items back here.
		/// </summary>
		public Transform InactiveContainer;
		/// <summary>
		/// Inactive holder where the placeholder is parked so the layout ignores it; Awake creates
		/// one if unset.
		/// </summary>
		public Transform DisabledPoolParent;

		public GameObject LoadingIcon;

		public List<T> GridItems = new List<T>();

		public LayoutGroup LayoutGroup
		{
			get;
			set;
		}

		/// <summary>
		/// Set by RefreshList to X for a horizontal and Y for a vertical layout group. With any
		/// other or no layout group, it keeps its previous value. It also chooses the sort used by
		/// RecalculateOrderedItems.
		/// </summary>
		private DraggableObject.eDragAxis dragAxis;

		public int ItemCount
		{
			get
			{
				return this.GridItems.Count;
			}
		}

		public Action<FillableGridItem> ItemDropped { get; set; }
		/// <summary>
		/// Copy of the item prefab, made transparent when it has a CanvasGroup, that holds the drop
		/// slot in the layout during a drag.
		/// </summary>
		public FillableGridItem draggingPlaceholder { get; private set; }

		protected virtual void Awake()
		{
			this.isRefreshingGrid = false;

			if (this.DisabledPoolParent == null)
			{
				// Created first among siblings and inactive, so anything parked here is hidden and
				// out of any layout.
				this.DisabledPoolParent = new GameObject().AddComponent<RectTransform>();
				this.DisabledPoolParent.SetParent(this.transform, false);
				this.DisabledPoolParent.transform.SetAsFirstSibling();
				this.DisabledPoolParent.gameObject.SetActiveSafe(false);
				this.DisabledPoolParent.name = "DisabledPoolParent";
			}

			// Null when GridTransform is unset or has no LayoutGroup, and then RefreshList leaves
			// dragAxis unchanged.
			this.LayoutGroup = this.GridTransform == null ? null : this.GridTransform.GetComponent<LayoutGroup>();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			this.DestroyDraggablePrefab();
			this.ClearGrid();
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			// Deactivating the GameObject stops a refresh coroutine before PostRefresh clears the
			// flag. Without this reset, every later RefreshList would be ignored.
			this.isRefreshingGrid = false;
		}

		/// <summary>
		/// Raised for an item clicked in this grid, before ExclusiveSelection clears the other
		/// items.
		/// </summary>
		public event Action<FillableGridItem> ItemSelected;

		public int IndexOf(T item)
		{
			return this.GridItems.IndexOf(item);
		}

		public virtual void UpdateGrid()
		{
			for (var i = 0; i < this.GridItems.Count; i++)
			{
				var item = this.GridItems[i];

				item.UpdateItem();
			}
		}

		/// <summary>
		/// Refreshes the list.
		/// </summary>
		/// <param name="objects">List of objects that are either 'prefilled' or to be set to GridObject [lastInstantiatedItem.GridObject = objects[i]]</param>
		/// <param name="fillCount">Fills to this length</param>
		/// <param name="clearGrid">Clears the current grid [effectively Destroying!]</param>
		/// <typeparam name="ObjectType">The 1st type parameter determines the SubType of which the objects are subclasses</typeparam>
		public virtual void RefreshList<ObjectType>(List<ObjectType> objects, Action onRefreshComplete, T gridItemPrefab = null, int fillCount = -1, bool clearGrid = true)
		{
			// A call made during a refresh is dropped whole: its objects are not added and its
			// onRefreshComplete never runs.
			if (this.isRefreshingGrid)
			{
				return;
			}

			this.isRefreshingGrid = true;

			// Without clearing, new items are appended after the existing ones.
			if (clearGrid)
			{
				this.ClearGrid();
				this.GridItems.Clear();
			}

			this.DestroyDraggablePrefab();

			int objectCount = objects.Count;
			// For example, 3 objects and fillCount 5 give 5 items, the last two with a null
			// GridObject. With the default fillCount of -1, only the 3 are made.
			int numObjectsToCreate = Mathf.Max(objectCount, fillCount);

			// Lets PostRefresh notify only items added by this call; it is 0 after a clear.
			int currentItemCount = this.GridItems.Count;

			if (this.LayoutGroup as HorizontalLayoutGroup != null)
			{
				this.dragAxis = DraggableObject.eDragAxis.X;
			}
			else if (this.LayoutGroup as VerticalLayoutGroup != null)
			{
				this.dragAxis = DraggableObject.eDragAxis.Y;
			}

			T gridPrefab = gridItemPrefab == null ? GridItemPrefab : gridItemPrefab;

			// An inactive GameObject cannot run coroutines, so items are added in one pass and
			// PostRefresh runs at once.
			if (!this.gameObject.activeInHierarchy)
			{
				this.AddItems(objects, gridPrefab, numObjectsToCreate, objectCount);
				this.PostRefresh(gridPrefab, currentItemCount, onRefreshComplete);
			}
			else
			{
				if (this.LoadingIcon != null)
				{
					this.LoadingIcon.gameObject.SetActiveSafe(true);
					this.GridTransform.gameObject.SetActiveSafe(false);
				}

				base.StartCoroutine(
					this.AddItemsCoroutine(objects, gridPrefab, numObjectsToCreate, objectCount, () =>
					{
						if (this.LoadingIcon != null)
						{
							this.LoadingIcon.gameObject.SetActiveSafe(false);
							this.GridTransform.gameObject.SetActiveSafe(true);
						}

						this.PostRefresh(gridPrefab, currentItemCount, onRefreshComplete);
					})
				);
			}
		}

		/// <summary>
		/// The flag is cleared only after onRefreshComplete returns, so a RefreshList called from
		/// inside that callback is ignored.
		/// </summary>
		private void PostRefresh(T gridPrefab, int currentItemCount, Action onRefreshComplete)
		{
			if (this.CanReorder || this.CanDragDrop)
			{
				this.draggingPlaceholder = Instantiate(gridPrefab);

				if (this.draggingPlaceholder.CanvasGroup != null)
				{
					this.draggingPlaceholder.CanvasGroup.alpha = 0f;
				}
			}

			for (int i = currentItemCount; i < this.GridItems.Count; i++)
			{
				var item = this.GridItems[i];

				item.OnItemPlacedInLayout(this.AnimateItemsIn);
			}

			this.OnListRefreshed();

			if (onRefreshComplete != null)
			{
				onRefreshComplete();
			}

			this.isRefreshingGrid = false;
		}

		/// <summary>
		/// With destroy false, the item goes to the InactiveContainer of the grid set as its
		/// DraggableObject Owner and is deactivated for reuse. That path needs a DraggableObject
		/// whose Owner carries a FillableGrid&lt;T&gt;.
		/// </summary>
		public void RemoveItem(T toRemove, bool destroy = true)
		{
			this.GridItems.Remove(toRemove);

			if (destroy)
			{
				toRemove.transform.SetParent(null);
				Destroy(toRemove.gameObject);
			}
			else
			{
				var d = toRemove.GetComponent<DraggableObject>();

				toRemove.transform.SetParent(d.Owner.GetComponent<FillableGrid<T>>().InactiveContainer);
				toRemove.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Takes the item out of the list only; it stays in the hierarchy and other items'
		/// ItemIndex values are not renumbered.
		/// </summary>
		public void RemoveFromGrid(T toRemove)
		{
			this.GridItems.Remove(toRemove);
		}

		protected void MediateSelection(FillableGridItem selectedItem)
		{
			// Given to each item in AddItem and called by the item's ItemSelected before the
			// grid's handler runs, so the grid has already changed Selected when it sees the
			// event.
			selectedItem.Selected.Value = !AlwaysSelected ? !selectedItem.Selected.Value : true;
		}

		public void AddItems<ObjectType>(List<ObjectType> objects, T prefab, int numItemsToAdd, int objectCount)
		{
			for (int i = 0; i < numItemsToAdd; i++)
			{
				// Positions at or past objectCount get a null GridObject.
				this.AddItem(prefab, (i < objectCount) ? (object)objects[i] : null);
			}
		}

		/// <summary>
		/// Adds one item per frame and calls onComplete after the last one; with nothing to add, it
		/// calls onComplete on the first step.
		/// </summary>
		public IEnumerator AddItemsCoroutine<ObjectType>(List<ObjectType> objects, T prefab, int numItemsToAdd, int objectCount, Action onComplete)
		{
			for (int i = 0; i < numItemsToAdd; i++)
			{
				this.AddItem(prefab, (i < objectCount ? (object)objects[i] : null));

				yield return null;
			}

			onComplete();
		}

		public virtual T AddItem(T gridItemPrefab, object gridObject = null, int insertionIndex = -1)
		{
			T gridItemInstance;

			if (this.InactiveContainer == null || this.InactiveContainer.childCount < 1)
			{
				gridItemInstance = Instantiate<T>(gridItemPrefab, this.GridTransform, false);
			}
			else
			{
				// A reused item keeps its earlier Selected value, because InitializeObservable
				// only creates Selected when it is null.
				gridItemInstance = this.InactiveContainer.transform.GetChild(0).GetComponent<T>();
				this.ParentGridObject(gridItemInstance);
				gridItemInstance.gameObject.SetActive(true);
			}

			gridItemInstance.InitializeObservable();
			gridItemInstance.IsSelectable = this.CanSelect;
			gridItemInstance.MediateSelection = this.MediateSelection;

			int itemIndex;

			if (insertionIndex == -1)
			{
				// append to end
				itemIndex = this.GridItems.Count;
			}
			else
			{
				// insert @ index
				itemIndex = insertionIndex;
			}

			gridItemInstance.ItemIndex = itemIndex;
			// Any insertionIndex other than -1 must be between 0 and GridItems.Count, or
			// List.Insert throws.
			this.GridItems.Insert(gridItemInstance.ItemIndex, gridItemInstance);

			// An insert shifts later items, so indices are renumbered from list order, and the
			// sibling index is set so the hierarchy order matches.
			if (insertionIndex != -1)
			{
				// we don't need to RecalculateIndices if we're appending to the end
				this.RecalculateIndices();
			}

			if (insertionIndex != -1)
			{
				gridItemInstance.transform.SetSiblingIndex(insertionIndex);
			}

			// Setting GridObject runs the item's OnObjectSet, and Initialize runs after that, when
			// index and parent are already in place.
			gridItemInstance.GridObject = gridObject;

			gridItemInstance.Initialize();

			if (this.CanReorder || this.CanDragDrop)
			{
				this.AddDraggable(gridItemInstance);
			}

			// Removing first means a pooled item that is reused stays subscribed only once.
			gridItemInstance.GridItemSelectedEvent -= GridItemInstance_GridItemSelectedEvent;
			gridItemInstance.GridItemSelectedEvent += GridItemInstance_GridItemSelectedEvent;

			this.NameItem(gridItemInstance);

			return gridItemInstance;
		}

		/// <summary>
		/// Destroy is deferred to the end of the frame, and GridItems is left unchanged;
		/// RefreshList empties the list itself.
		/// </summary>
		public virtual void ClearGrid()
		{
			foreach (Transform child in this.GridTransform)
			{
				var item = child.gameObject.GetComponent<FillableGridItem>();

				if (item != null)
				{
					child.gameObject.GetComponent<FillableGridItem>().GridItemSelectedEvent -= this.GridItemInstance_GridItemSelectedEvent;
				}
				
				Destroy(child.gameObject);
			}
		}

		/// <summary>
		/// Objects are matched by reference. Items being dragged are skipped, and setting Selected
		/// here does not raise ItemSelected.
		/// </summary>
		public virtual void SetSelectedItemFromObject(object selectedObject)
		{
			for (int i = 0; i < this.GridItems.Count; i++)
			{
				var item = this.GridItems[i];

				if (!item.DragActive)
				{
					if (this.GridItems[i].GridObject == selectedObject)
					{
						this.GridItems[i].Selected.Value = true;
					}
					else if (this.ExclusiveSelection)
					{
						this.GridItems[i].Selected.Value = false;
					}
				}
			}
		}

		public void EnableDragDrop(bool allowDragDrop)
		{
			this.CanDragDrop = allowDragDrop;

			// Removes DraggableObject from every item, which also ends reordering. Passing true
			// adds nothing to existing items; only items added later get one.
			if (!this.CanDragDrop)
			{
				for (int i = 0; i < this.GridItems.Count; i++)
				{
					DraggableObject d;

					var g = this.GridItems[i];

					d = g.GetComponent<DraggableObject>();

					if (d != null)
					{
						Destroy(d);
					}
				}
			}
		}

		public void EnableReordering(bool allowReorder)
		{
			this.CanReorder = allowReorder;

			// The same as EnableDragDrop: this also strips drag-drop, and re-enabling affects only
			// items added later.
			if (!this.CanReorder)
			{
				for (int i = 0; i < this.GridItems.Count; i++)
				{
					DraggableObject d;

					var g = this.GridItems[i];

					d = g.GetComponent<DraggableObject>();

					if (d != null)
					{
						Destroy(d);
					}
				}
			}
		}

		/// <summary>
		/// Applies to existing items only; items added later still take CanSelect.
		/// </summary>
		public void EnableSelection(bool allowSelection)
		{
			for (int i = 0; i < this.GridItems.Count; i++)
			{
				this.GridItems[i].IsSelectable = allowSelection;
			}
		}

		/// <summary>
		/// Used by SwitchGrid on the target grid. It appends the item and routes its drag callbacks
		/// here, but leaves its parent, Owner and ItemIndex unchanged.
		/// </summary>
		public void AddExistingDraggable(DraggableObject draggableObject)
		{
			this.GridItems.Add(draggableObject.GetComponent<T>());

			draggableObject.OnDropped = this.OnGridItemDropped;
			draggableObject.OnDragged = this.OnGridItemDragged;
			draggableObject.OnDragStarted = this.OnGridItemDragStarted;

			if (this.CanReorder)
			{
				draggableObject.DragAxis = this.dragAxis;
			}
		}

		/// <summary>
		/// DragActive blocks the item's own selection and SetSelectedItemFromObject. The
		/// placeholder must exist, which needs CanReorder or CanDragDrop at the time of the last
		/// PostRefresh.
		/// </summary>
		public void OnGridItemDragStarted(DraggableObject draggable)
		{
			var gridItem = draggable.GetComponent<FillableGridItem>();

			gridItem.DragActive = true;

			draggingPlaceholder.transform.SetParent(GridTransform, true);
			draggingPlaceholder.transform.SetSiblingIndex(gridItem.ItemIndex);

			draggable.DropTarget = this.gameObject;
		}

		protected virtual void OnItemSelected(FillableGridItem obj)
		{
		}

		protected virtual void ParentGridObject(FillableGridItem gridItem)
		{
			gridItem.transform.SetParent(this.GridTransform, false);
		}

		/// <summary>
		/// Also rebuilds orderedItems, which the drag handlers need.
		/// </summary>
		protected virtual void OnListRefreshed()
		{
			if (this.AlwaysSelected)
			{
				// self select first item if there are no others selected
				if (!this.GridItems.Any(g => g.Selected.Value) && this.GridItems.Count > 0)
				{
					var selectableItem = this.GridItems.FirstOrDefault(g => g.IsSelectable);
					if (selectableItem != null)
					{
						selectableItem.ItemSelected();
					}
				}
			}

			this.RecalculateOrderedItems();
		}

		// orderedItems should be cached when GridItems change or drag operation ends
		private IOrderedEnumerable<T> orderedItems;

		/// <summary>
		/// orderedItems is a deferred query, so each ToList sorts the items again by their current
		/// positions. Example: horizontal items at x 0, 100 and 200, with the first dragged to x
		/// 150, rank as second, dragged, third, giving the placeholder slot 1.
		/// </summary>
		protected void OnGridItemDragged(DraggableObject draggable)
		{
			// Over a different grid with CanDragDrop set, the handler returns whether or not it
			// switches. When the pointer is over nothing or CanDragDrop is off, a grid with fewer
			// than 2 items does nothing.
			if (draggable.CurrentEventData.pointerEnter != null && this.CanDragDrop)
			{
				// move item to target grid, if one exists
				var targetGrid = draggable.CurrentEventData.pointerEnter.GetComponentInParent<FillableGrid<T>>();
				if (targetGrid != null && targetGrid != this)
				{
					if (SwitchGridsWhenDraggedOnSibling)
					{
						D.Log(string.Format("Grid Switched to {0} while dragging", targetGrid.name));
						this.SwitchGrid(targetGrid, draggable.GetComponent<T>(), this.orderedItems.ToList<T>());
					}

					return;
				}
			}
			else if (this.GridItems.Count < 2)
			{
				return;
			}

			if (this.draggingPlaceholder != null)
			{
				var dragged = draggable.GetComponent<T>();

				int idx = this.orderedItems.ToList().IndexOf(dragged);

				// -1 means the dragged item is not among items that have a DraggableObject, so the
				// placeholder goes to the front.
				if (idx < 0)
				{
					idx = 0;
				}

				this.draggingPlaceholder.ItemIndex = idx;
				this.draggingPlaceholder.transform.SetSiblingIndex(idx);
			}
		}

		/// <summary>
		/// The dragged item takes the placeholder's slot in the list and the layout; the
		/// placeholder leaves the layout.
		/// </summary>
		protected void OnGridItemDropped(DraggableObject draggable)
		{
			var dropped = draggable.GetComponent<T>();

			dropped.DragActive = false;
			this.GridItems.Remove(dropped);

			// The clamp turns a stale placeholder index into the end of the list: 5 with 3
			// remaining items becomes 3. With no placeholder, the item is appended.
			int idx = this.draggingPlaceholder != null ? Mathf.Clamp(this.draggingPlaceholder.ItemIndex, 0, this.GridItems.Count) : this.GridItems.Count;

			this.GridItems.Insert(idx, dropped);

			if (this.draggingPlaceholder != null)
			{
				this.draggingPlaceholder.transform.SetParent(this.DisabledPoolParent, false);
			}

			dropped.transform.SetParent(this.GridTransform, false);
			dropped.transform.SetSiblingIndex(idx);

			// List order is now final, so indices and the position order are rebuilt before
			// ItemDropped listeners read them.
			this.RecalculateIndices();
			this.RecalculateOrderedItems();

			if (this.ItemDropped != null)
			{
				this.ItemDropped(dropped);
			}
		}

		/// <summary>
		/// orderedItems is a snapshot taken before obj was removed, so idx is its last slot: 4
		/// items give 3. The drag is restarted with the target grid as its drop target.
		/// </summary>
		protected void SwitchGrid(FillableGrid<T> targetGrid, T obj, List<T> orderedItems)
		{
			this.RemoveFromGrid(obj);

			draggingPlaceholder.transform.SetParent(this.DisabledPoolParent);

			var d = obj.GetComponent<DraggableObject>();
			targetGrid.AddExistingDraggable(d);

			d.DropTarget = targetGrid.gameObject;
			d.OnBeginDrag(d.CurrentEventData);

			int idx = Mathf.Max(orderedItems.ToList().Count - 1, 0);

			if (this.draggingPlaceholder != null)
			{
				this.draggingPlaceholder.ItemIndex = idx;
				this.draggingPlaceholder.transform.SetSiblingIndex(idx);
			}
		}

		/// <summary>
		/// Hook run at the end of AddItem.
		/// </summary>
		virtual protected void NameItem(T item)
		{
		}

		/// <summary>
		/// useSiblingIndex takes the hierarchy position, which counts every child of the parent,
		/// the placeholder included.
		/// </summary>
		public void RecalculateIndices(bool useSiblingIndex = false)
		{
			for (var i = 0; i < this.GridItems.Count; i++)
			{
				var item = this.GridItems[i];

				item.ItemIndex = useSiblingIndex ? this.GridItems[i].transform.GetSiblingIndex() : i;
			}
		}

		/// <summary>
		/// Set by RefreshList and cleared in PostRefresh, Awake and OnDisable.
		/// </summary>
		bool isRefreshingGrid;

		/// <summary>
		/// GetOrAddComponent reuses the component on pooled items. Owner ties the item to this grid
		/// for RemoveItem.
		/// </summary>
		private void AddDraggable(T gridItem)
		{
			DraggableObject d = gridItem.gameObject.GetOrAddComponent<DraggableObject>();
			// The item prefab needs a CanvasGroup on its root. An item made under an inactive parent
			// has not run its Awake, which fetches CanvasGroup, so it is fetched here then.
			CanvasGroup canvasGroup = gridItem.CanvasGroup != null ? gridItem.CanvasGroup : gridItem.GetComponent<CanvasGroup>();
			canvasGroup.blocksRaycasts = true;

			d.OnDropped = this.OnGridItemDropped;
			d.OnDragged = this.OnGridItemDragged;
			d.OnDragStarted = this.OnGridItemDragStarted;

			d.Owner = this.gameObject;

			if (this.CanReorder)
			{
				d.DragAxis = this.dragAxis;
			}
		}

		private void DestroyDraggablePrefab()
		{
			if (this.draggingPlaceholder != null)
			{
				Destroy(this.draggingPlaceholder.gameObject);
				this.draggingPlaceholder = null;
			}
		}

		private void RecalculateOrderedItems()
		{
			// X sorts left to right; anything else sorts top to bottom, which is descending world
			// y. Items without a DraggableObject are left out.
			if (this.dragAxis == DraggableObject.eDragAxis.X)
			{
				this.orderedItems = this.GridItems.Where((item) => item.GetComponent<DraggableObject>() != null).OrderBy((i) => i.transform.position.x);
			}
			else
			{
				this.orderedItems = this.GridItems.Where((item) => item.GetComponent<DraggableObject>() != null).OrderByDescending((i) => i.transform.position.y);
			}
		}

		/// <summary>
		/// Order: grid event first, then exclusive deselection of the other items, then the
		/// OnItemSelected hook.
		/// </summary>
		protected void GridItemInstance_GridItemSelectedEvent(FillableGridItem obj)
		{
			if (this.ItemSelected != null)
			{
				this.ItemSelected(obj);
			}

			if (this.ExclusiveSelection)
			{
				for (int i = 0; i < this.GridItems.Count; i++)
				{
					if (this.GridItems[i] != obj)
					{
						this.GridItems[i].Selected.Value = false;
					}
				}
			}

			this.OnItemSelected(obj);
		}
	}
}
