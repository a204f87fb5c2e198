// Stand-in for the Unity engine: EventSystem (the current one, the selected object) and ExecuteEvents.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
	public partial struct RaycastResult
	{
		public GameObject gameObject { get; set; }
	}

	public partial class EventSystem : UIBehaviour
	{
		// The most recently enabled one while it stays enabled; EngineHost.Reset may set it null.
		public static EventSystem current { get; set; }

		static EventSystem() { EngineHost.Resetting += () => current = null; }

		public GameObject currentSelectedGameObject { get; private set; }

		protected override void OnEnable() { base.OnEnable(); current = this; }
		protected override void OnDisable() { if (current == this) current = null; base.OnDisable(); }

		public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

		// Nothing is drawn, so a raycast finds nothing.
		public void RaycastAll(PointerEventData eventDataCurrentPosition, List<RaycastResult> raycastResults) { raycastResults.Clear(); }
	}

	public static partial class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static readonly EventFunction<IBeginDragHandler> beginDragHandler = (h, d) => h.OnBeginDrag((PointerEventData)d);
		public static readonly EventFunction<IDragHandler> dragHandler = (h, d) => h.OnDrag((PointerEventData)d);
		public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, d) => h.OnEndDrag((PointerEventData)d);
		public static readonly EventFunction<IDropHandler> dropHandler = (h, d) => h.OnDrop((PointerEventData)d);

		// The object itself or its nearest ancestor that handles T; null if none.
		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
		{
			for (var t = root == null ? null : root.transform; t != null; t = t.parent)
				if (t.gameObject.GetComponents<Component>().Any(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)))
					return t.gameObject;
			return null;
		}

		// Calls the handler on every enabled component of the target that implements T; true if any did.
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null || !target.activeInHierarchy) return false;
			bool any = false;
			foreach (var c in target.GetComponents<Component>())
			{
				if (!(c is T handler)) continue;
				if (c is Behaviour b && !b.isActiveAndEnabled) continue;
				functor(handler, eventData);
				any = true;
			}
			return any;
		}
	}
}

namespace UnityEngine
{
	public static partial class EngineHost
	{
		// A drag as the event system's input module makes it: the finger goes down on the item, which
		// begins its drag; it moves over the target (a drag event), lifts there: the target's drop, then
		// the item's end of drag. Positions are the objects' screen points (an overlay canvas).
		public static void Drag(GameObject item, GameObject target)
		{
			var dragged = EventSystems.ExecuteEvents.GetEventHandler<EventSystems.IBeginDragHandler>(item);
			if (dragged == null) throw new System.InvalidOperationException(item.name + " can't be dragged");
			var data = new EventSystems.PointerEventData(EventSystems.EventSystem.current)
				{ button = EventSystems.PointerEventData.InputButton.Left, position = item.transform.position, pointerEnter = item };
			EventSystems.ExecuteEvents.Execute(dragged, data, EventSystems.ExecuteEvents.beginDragHandler);
			Vector2 over = target.transform.position;
			data.delta = over - data.position;
			data.position = over;
			data.pointerEnter = target;
			EventSystems.ExecuteEvents.Execute(dragged, data, EventSystems.ExecuteEvents.dragHandler);
			EventSystems.ExecuteEvents.Execute(EventSystems.ExecuteEvents.GetEventHandler<EventSystems.IDropHandler>(target), data, EventSystems.ExecuteEvents.dropHandler);
			EventSystems.ExecuteEvents.Execute(dragged, data, EventSystems.ExecuteEvents.endDragHandler);
		}
	}
}
