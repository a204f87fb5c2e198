// Stand-in for the Unity engine: RectTransform (a Transform with a rectangle; plain layout, no drawing).
using System;

namespace UnityEngine
{
    public sealed partial class RectTransform : Transform
    {
        public enum Edge { Left, Right, Top, Bottom }

        Vector2 m_anchorMin = new Vector2(0.5f, 0.5f), m_anchorMax = new Vector2(0.5f, 0.5f), m_pivot = new Vector2(0.5f, 0.5f);
        Vector2 m_sizeDelta = new Vector2(100f, 100f);

        internal RectTransform() { }

        public Vector2 anchorMin { get => m_anchorMin; set { m_anchorMin = value; hasChanged = true; } }
        public Vector2 anchorMax { get => m_anchorMax; set { m_anchorMax = value; hasChanged = true; } }
        public Vector2 pivot { get => m_pivot; set { m_pivot = value; hasChanged = true; } }
        public Vector2 sizeDelta { get => m_sizeDelta; set { m_sizeDelta = value; hasChanged = true; } }
        // The anchored position is kept as the local position (anchors don't offset it in this stand-in).
        public Vector2 anchoredPosition
        {
            get => new Vector2(m_localPosition.x, m_localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, m_localPosition.z);
        }
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(m_sizeDelta, m_pivot);
            set
            {
                Vector2 d = value - offsetMin;
                sizeDelta = m_sizeDelta - d;
                anchoredPosition += Vector2.Scale(d, Vector2.one - m_pivot);
            }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(m_sizeDelta, Vector2.one - m_pivot);
            set
            {
                Vector2 d = value - offsetMax;
                sizeDelta = m_sizeDelta + d;
                anchoredPosition += Vector2.Scale(d, m_pivot);
            }
        }

        Vector2 ParentSize => m_parent is RectTransform p ? p.rect.size : Vector2.zero;
        public Rect rect
        {
            get
            {
                Vector2 size = m_sizeDelta + Vector2.Scale(ParentSize, m_anchorMax - m_anchorMin);
                return new Rect(-m_pivot.x * size.x, -m_pivot.y * size.y, size.x, size.y);
            }
        }

        internal void CopyRectFrom(RectTransform o)
        {
            m_anchorMin = o.m_anchorMin; m_anchorMax = o.m_anchorMax; m_pivot = o.m_pivot; m_sizeDelta = o.m_sizeDelta;
        }
    }
}
