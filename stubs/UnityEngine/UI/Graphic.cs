// Stand-in for the Unity engine: Graphic, MaskableGraphic, Text, Image and RawImage (values only; nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract partial class Graphic : UIBehaviour
	{
		[SerializeField] protected Material m_Material;
		[SerializeField] private Color m_Color = Color.white;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }

		/// <summary>
		/// This returns null when no material is set, unlike Unity, which then gives the default
		/// material.
		/// </summary>
		public virtual Material material { get { return m_Material; } set { m_Material = value; } }

		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

		public CanvasRenderer canvasRenderer
		{
			get
			{
				var r = GetComponent<CanvasRenderer>();
				return r != null ? r : gameObject.AddComponent<CanvasRenderer>();
			}
		}

		// Nothing animates: the target is reached at once.
		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			canvasRenderer.SetAlpha(alpha);
		}
	}

	public abstract partial class MaskableGraphic : Graphic { }

	public partial class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = string.Empty;

		public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
	}

	public partial class Image : MaskableGraphic
	{
		public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }

		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private Type m_Type;
		[SerializeField] private float m_FillAmount = 1f;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public Type type { get { return m_Type; } set { m_Type = value; } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
	}

	public partial class RawImage : MaskableGraphic
	{
		[SerializeField] private Texture m_Texture;

		public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
	}
}
