// Stand-in for the Unity engine: RectTransform (a Transform with a rectangle; plain layout, no drawing).
using System;

namespace UnityEngine
{
    public sealed partial class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        public enum Edge { Left, Right, Top, Bottom }
        public delegate void ReapplyDrivenProperties(RectTransform driven);
        public static event ReapplyDrivenProperties reapplyDrivenProperties;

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
        public Vector3 anchoredPosition3D { get => m_localPosition; set => localPosition = value; }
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

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 s = m_sizeDelta;
            s[i] = size - ParentSize[i] * (m_anchorMax[i] - m_anchorMin[i]);
            sizeDelta = s;
        }
        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int i = edge == Edge.Left || edge == Edge.Right ? 0 : 1;
            bool end = edge == Edge.Right || edge == Edge.Top;
            Vector2 a = m_anchorMin; a[i] = end ? 1f : 0f; m_anchorMin = a;
            a = m_anchorMax; a[i] = end ? 1f : 0f; m_anchorMax = a;
            Vector2 s = m_sizeDelta; s[i] = size; sizeDelta = s;
            Vector2 p = anchoredPosition; p[i] = end ? -inset - size * (1f - m_pivot[i]) : inset + size * m_pivot[i]; anchoredPosition = p;
        }
        public void GetLocalCorners(Vector3[] fourCorners)
        {
            Rect r = rect;
            fourCorners[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCorners[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCorners[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCorners[3] = new Vector3(r.xMax, r.yMin, 0f);
        }
        public void GetWorldCorners(Vector3[] fourCorners)
        {
            GetLocalCorners(fourCorners);
            for (int i = 0; i < 4; i++) fourCorners[i] = TransformPoint(fourCorners[i]);
        }
        public void ForceUpdateRectTransforms() { }

        internal void CopyRectFrom(RectTransform o)
        {
            m_anchorMin = o.m_anchorMin; m_anchorMax = o.m_anchorMax; m_pivot = o.m_pivot; m_sizeDelta = o.m_sizeDelta;
        }
    }
}
