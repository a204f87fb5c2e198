// Stand-in for the Unity engine: Canvas, CanvasGroup and CanvasRenderer (values only; nothing is drawn).
namespace UnityEngine
{
	/// <summary>
	/// Keeps canvas, group and renderer settings as plain fields; CanvasGroup alpha is clamped to
	/// 0..1, and isRootCanvas searches the ancestors for another Canvas.
	/// </summary>
	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}

	[RequireComponent(typeof(RectTransform))]
	public sealed partial class Canvas : Behaviour
	{
		[SerializeField] private Camera m_Camera;
		[SerializeField] private bool m_OverrideSorting;
		[SerializeField] private int m_SortingOrder;

		public Camera worldCamera { get { return m_Camera; } set { m_Camera = value; } }
		public bool overrideSorting { get { return m_OverrideSorting; } set { m_OverrideSorting = value; } }
		public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }

		// A root canvas has no canvas above it.
		public bool isRootCanvas { get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; } }
	}

	public sealed partial class CanvasGroup : Behaviour
	{
		[SerializeField] private float m_Alpha = 1f;
		[SerializeField] private bool m_Interactable = true;
		[SerializeField] private bool m_BlocksRaycasts = true;
		[SerializeField] private bool m_IgnoreParentGroups;

		public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
		public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; } }
	}

	public sealed partial class CanvasRenderer : Component
	{
		private Color m_Color = Color.white;
		public void SetColor(Color color) { m_Color = color; }
		public Color GetColor() { return m_Color; }
		public void SetAlpha(float alpha) { m_Color.a = alpha; }
	}
}
