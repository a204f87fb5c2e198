// Stand-in for the Unity engine: CanvasScaler, GraphicRaycaster, Shadow/Outline and Mask/RectMask2D (values only).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public partial class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ConstantPixelSize = 0, ScaleWithScreenSize = 1, ConstantPhysicalSize = 2 }

		[SerializeField] protected ScaleMode m_UiScaleMode;
		[SerializeField] protected Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
		[SerializeField] protected float m_MatchWidthOrHeight;

		public ScaleMode uiScaleMode { get { return m_UiScaleMode; } set { m_UiScaleMode = value; } }
		public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }
		public float matchWidthOrHeight { get { return m_MatchWidthOrHeight; } set { m_MatchWidthOrHeight = value; } }
	}

	public partial class GraphicRaycaster : UIBehaviour { }

	public partial class Shadow : UIBehaviour
	{
		[SerializeField] private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
		[SerializeField] private Vector2 m_EffectDistance = new Vector2(1f, -1f);
		[SerializeField] private bool m_UseGraphicAlpha = true;

		public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }
		public Vector2 effectDistance { get { return m_EffectDistance; } set { m_EffectDistance = value; } }
		public bool useGraphicAlpha { get { return m_UseGraphicAlpha; } set { m_UseGraphicAlpha = value; } }
	}

	public partial class Outline : Shadow { }

	public partial class Mask : UIBehaviour
	{
		[SerializeField] private bool m_ShowMaskGraphic = true;
		public bool showMaskGraphic { get { return m_ShowMaskGraphic; } set { m_ShowMaskGraphic = value; } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public partial class RectMask2D : UIBehaviour { }
}
