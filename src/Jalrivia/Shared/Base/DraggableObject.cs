/*
 * Lets a UI element be dragged with the pointer through Unity's begin-drag, drag and end-drag
 * handlers. Awake caches the element's RectTransform and CanvasGroup and takes the root canvas
 * from the ViewManager singleton, so Awake must have run before a drag starts. On drag start the
 * element is moved under that root canvas, drawn last, and stops blocking raycasts. Each drag
 * event then places it on the plane under the pointer. On release, raycast blocking comes back and
 * the drop callback runs. Subscribers follow the drag through the three Action callbacks and the
 * IsBeingDragged and CurrentEventData properties.
 */
using Jalrivia.Shared.Managers;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalrivia.Shared.Base
{
    public class DraggableObject : BaseMonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum eDragAxis
        {
            Both,
            X,
            Y
        }

        public bool DragOnSurfaces = true;

        public GameObject DropTarget;
        public GameObject Owner;
            
		private Action<DraggableObject> _onDragged;
		private Action<DraggableObject> _onDropped;
		private Action<DraggableObject> _onDragStarted;

		private RectTransform DraggingPlane;
		private RectTransform RectTransform;
		private CanvasGroup CanvasGroup;

		public Action<DraggableObject> OnDragged { get { return _onDragged; }set { _onDragged = value; } }
		public Action<DraggableObject> OnDropped { get { return _onDropped; }set { _onDropped = value; } }
		public Action<DraggableObject> OnDragStarted { get { return _onDragStarted; }set { _onDragStarted = value; } }

		public eDragAxis DragAxis { get; set; }
		public PointerEventData CurrentEventData { get; private set; }
		public bool IsBeingDragged { get; private set; }
        private Canvas baseCanvas;

	    private Transform fromTransform;

        /// <summary>
        /// With no root canvas, only the event data is stored: IsBeingDragged stays false and
        /// OnDragStarted is not raised.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            CurrentEventData = eventData;

            if (baseCanvas == null)
            {
                return;
            }

            // DropTarget is cleared here, so a value seen at drop time was set during this drag.
            DropTarget = null;
            fromTransform = transform.parent;

            // make the object an item of the top parent canvas so that it can be dragged over UI elements
            transform.SetParent(baseCanvas.transform, true);
            // UI siblings render in order, so being last draws the element above everything else
            // on the canvas.
            transform.SetAsLastSibling();
			

			// With raycasts passing through the element, pointerEnter reports the surface beneath
			// it rather than the dragged item itself.
			if (CanvasGroup != null)
                CanvasGroup.blocksRaycasts = false;

			// This is only the first plane; with DragOnSurfaces set, SetDraggedPosition replaces
			// it with whatever RectTransform the pointer is over.
			if (DragOnSurfaces)
                DraggingPlane = transform as RectTransform;
			else
			    DraggingPlane = baseCanvas.transform as RectTransform;

			IsBeingDragged = true;

			// Placing the element at once makes it jump under the pointer when the drag begins,
			// before any OnDrag arrives.
			SetDraggedPosition(CurrentEventData);

			if (OnDragStarted != null)
				OnDragStarted(this);
        }

        public virtual void OnDrag(PointerEventData data)
        {
            CurrentEventData = data;
			SetDraggedPosition(data);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            CurrentEventData = eventData;

            if (CanvasGroup != null)
                CanvasGroup.blocksRaycasts = true;

            // OnDropped runs while IsBeingDragged is still true.
            if (OnDropped != null)
                OnDropped(this);

            if (DropTarget != null)
                D.Log("Item dropped on {0}", DropTarget != null ? DropTarget.name : "nothing");

			IsBeingDragged = false;
        }

        protected virtual void Awake()
        {
            RectTransform = GetComponent<RectTransform>();
            CanvasGroup = GetComponent<CanvasGroup>();
            baseCanvas = Singleton<ViewManager>.Instance.RootCanvas;
        }

        /// <summary>
        /// Projects the screen point onto DraggingPlane's plane and moves the element there. If the
        /// projection fails, the element stays put but OnDragged is still raised.
        /// </summary>
        private void SetDraggedPosition(PointerEventData data)
        {
            if (DragOnSurfaces && data.pointerEnter != null && data.pointerEnter.transform as RectTransform != null)
                DraggingPlane = data.pointerEnter.transform as RectTransform;

            Vector3 global;
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(DraggingPlane, data.position, data.pressEventCamera, out global))
            {
                if (DragAxis != eDragAxis.Both)
                {
                    // For example, with DragAxis X and the pointer at (300, 120) while the element
                    // sits at (100, 50), the element moves to (300, 50).
                    global.x = DragAxis == eDragAxis.X ? global.x : RectTransform.position.x;
                    global.y = DragAxis == eDragAxis.Y ? global.y : RectTransform.position.y;
                }

                RectTransform.position = global;
                // Copying the plane's rotation makes the element lie flat on the surface it is
                // dragged over.
                RectTransform.rotation = DraggingPlane.rotation;
            }

            if (OnDragged != null)
                OnDragged(this);
        }
    }
}
