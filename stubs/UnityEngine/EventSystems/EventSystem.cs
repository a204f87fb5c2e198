// Stand-in for the Unity engine: EventSystem (the current one, the selected object) and ExecuteEvents.
using System.Collections.Generic;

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

		// Nothing is drawn, so no pointer is ever over a UI object and a raycast finds nothing.
		public bool IsPointerOverGameObject() { return false; }
		public void RaycastAll(PointerEventData eventDataCurrentPosition, List<RaycastResult> raycastResults) { raycastResults.Clear(); }
	}

	public static partial class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick((PointerEventData)d);
		public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown((PointerEventData)d);
		public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp((PointerEventData)d);
		public static readonly EventFunction<IBeginDragHandler> beginDragHandler = (h, d) => h.OnBeginDrag((PointerEventData)d);
		public static readonly EventFunction<IDragHandler> dragHandler = (h, d) => h.OnDrag((PointerEventData)d);
		public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, d) => h.OnEndDrag((PointerEventData)d);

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
