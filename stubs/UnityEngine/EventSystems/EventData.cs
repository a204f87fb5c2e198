// Stand-in for the Unity engine: the event data handed to the UI event handlers.
namespace UnityEngine.EventSystems
{
	public partial class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public partial class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public InputButton button { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public GameObject pointerEnter { get; set; }
		public Camera pressEventCamera { get; set; }
	}
}
