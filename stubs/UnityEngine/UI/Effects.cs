// Stand-in for the Unity engine: CanvasScaler, GraphicRaycaster, Shadow/Outline and Mask/RectMask2D (values only).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public partial class CanvasScaler : UIBehaviour
	{
	}

	public partial class GraphicRaycaster : UIBehaviour { }

	public partial class Shadow : UIBehaviour
	{
		[SerializeField] private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

		public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }
	}

	public partial class Outline : Shadow { }
}
