// Stand-in for the Unity engine: ScrollRect (normalized positions move the content; drags scroll it).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public partial class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

		[SerializeField] private RectTransform m_Content;
		[SerializeField] private RectTransform m_Viewport;
		[SerializeField] private bool m_Horizontal = true;
		[SerializeField] private bool m_Vertical = true;
		[SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		// 0 = left / bottom, 1 = right / top, as in the engine.
		private Vector2 m_Position = new Vector2(0f, 1f);

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
		public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
		public ScrollRectEvent onValueChanged { get { return m_OnValueChanged ?? (m_OnValueChanged = new ScrollRectEvent()); } set { m_OnValueChanged = value; } }

		protected RectTransform viewRect { get { return m_Viewport != null ? m_Viewport : transform as RectTransform; } }

		public Vector2 normalizedPosition
		{
			get { return m_Position; }
			set { SetPosition(new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y))); }
		}

		public float horizontalNormalizedPosition
		{
			get { return m_Position.x; }
			set { SetPosition(new Vector2(Mathf.Clamp01(value), m_Position.y)); }
		}

		public float verticalNormalizedPosition
		{
			get { return m_Position.y; }
			set { SetPosition(new Vector2(m_Position.x, Mathf.Clamp01(value))); }
		}

		// How far the content reaches past the view on each axis (0 when it fits).
		private Vector2 Hidden()
		{
			if (m_Content == null || viewRect == null) return Vector2.zero;
			return new Vector2(Mathf.Max(0f, m_Content.rect.width - viewRect.rect.width), Mathf.Max(0f, m_Content.rect.height - viewRect.rect.height));
		}

		// Content anchored at the view's top left: position x slides it left, position y below 1 slides it up.
		private void SetPosition(Vector2 position)
		{
			if (position == m_Position) return;
			m_Position = position;
			if (m_Content != null)
			{
				var hidden = Hidden();
				var p = m_Content.anchoredPosition;
				if (hidden.x > 0f) p.x = -hidden.x * position.x;
				if (hidden.y > 0f) p.y = hidden.y * (1f - position.y);
				m_Content.anchoredPosition = p;
			}
			onValueChanged.Invoke(m_Position);
		}

		public virtual void OnBeginDrag(PointerEventData eventData) { }

		// Dragging the content right or up shows what lies left or below.
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!IsActive()) return;
			var hidden = Hidden();
			var p = m_Position;
			if (m_Horizontal && hidden.x > 0f) p.x -= eventData.delta.x / hidden.x;
			if (m_Vertical && hidden.y > 0f) p.y -= eventData.delta.y / hidden.y;
			normalizedPosition = p;
		}

		public virtual void OnEndDrag(PointerEventData eventData) { }
	}
}
