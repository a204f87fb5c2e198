/*
 * A UI cell bound to one data object through GridObject, whose setter runs the OnObjectSet hook. A
 * click on SelectItemButton calls ItemSelected, which lets the owning grid's MediateSelection
 * change Selected and then raises GridItemSelectedEvent. Selected is an observable bool whose
 * changes drive the outline through SelectionChanged. Subclasses fill in the empty hooks.
 */
namespace Jalrivia.Shared.Views.Components
{
	using System;
	using Jalrivia.Shared.Base;
	using Jalrivia.Shared.Extensions;
	using Jalrivia.Shared.Utilities;
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;

	public class FillableGridItem : BaseMonoBehaviour
	{
		public Button SelectItemButton;
		public Outline Outline;
		public Image OutlineImage;

		public bool IsSelectable = true;

		private object _GridObject;
		public object GridObject
		{
			get
			{
				return this._GridObject;
			}

			set
			{
				this._GridObject = value;
				this.OnObjectSet();
			}
		}

		public ObservableValue<bool> Selected
		{
			get;
			set;
		}

		public CanvasGroup CanvasGroup
		{
			get;
			set;
		}

		public RectTransform RectTransform
		{
			get;
			set;
		}

		public int ItemIndex
		{
			get;
			set;
		}

		public Action<FillableGridItem> MediateSelection
		{
			get;
			set;
		}

		public bool DragActive
		{
			get;
			set;
		}

		public event Action<FillableGridItem> GridItemSelectedEvent;

		/// <summary>
		/// The outline colour set in the editor, saved in Awake because the outline stays
		/// transparent until the item is selected.
		/// </summary>
		private Color OutlineColor;

		protected virtual void Awake()
		{
			if (this.Outline != null)
			{
				this.OutlineColor = this.Outline.effectColor;
				this.Outline.effectColor = Color.clear;
			}

			// Checked only in Awake, so a later change to IsSelectable does not hide or show it.
			if (this.OutlineImage != null && !this.IsSelectable)
			{
				this.OutlineImage.gameObject.SetActiveSafe(false);
			}

			if (this.SelectItemButton != null)
			{
				this.SelectItemButton.onClick.AddListener(this.ItemSelected);
			}

			this.CanvasGroup = this.GetComponent<CanvasGroup>();
			this.RectTransform = this.GetComponent<RectTransform>();

			this.InitializeObservable();
		}

		virtual public void Update()
		{
		}

		virtual public void Initialize()
		{
		}

		virtual public void UpdateItem()
		{
		}

		virtual public void OnItemPlacedInLayout(bool animateIn)
		{
		}

		virtual protected void OnObjectSet()
		{

		}

		virtual protected void OnItemSelected()
		{

		}

		virtual protected void SelectionChanged(bool selected)
		{
			if (this.Outline != null)
			{
				this.Outline.effectColor = selected ? this.OutlineColor : Color.clear;
			}

			if (this.OutlineImage != null)
			{
				this.OutlineImage.gameObject.SetActiveSafe(selected);
			}
		}

		public void InitializeObservable()
		{
			// Created once, so later calls, such as AddItem on a pooled item, keep the current
			// value and do not subscribe a second time.
			if (this.Selected == null)
			{
				this.Selected = new ObservableValue<bool>();
				this.Selected.Connect
				(
					(itemSelected) =>
				   {
					   this.SelectionChanged(itemSelected);
				   },
					true
				);
			}
		}

		public void ItemSelected()
		{
			// A non-selectable or dragged item ignores the click entirely: no mediation, no hook
			// and no event.
			if (!this.IsSelectable || this.DragActive)
			{
				return;
			}

			if (this.MediateSelection != null)
			{
				this.MediateSelection(this);
			}

			this.OnItemSelected();

			if (this.GridItemSelectedEvent != null)
			{
				this.GridItemSelectedEvent(this);
			}
		}
	}
}
