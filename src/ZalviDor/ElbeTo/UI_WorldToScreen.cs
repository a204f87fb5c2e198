/*
 * Keeps a UI element over a 3D point by projecting WorldPosition through the main camera every
 * frame. When the root canvas has a camera, the screen point goes into the parent's local space
 * through that camera; otherwise the screen point is used directly as the position.
 */
namespace ZalviDor.ElbeTo
{
	using UnityEngine;
	using UnityEngine.UI;
	using Jalrivia.GameSystem;

	public class UI_WorldToScreen : MonoBehaviour
	{
		public Vector3 WorldPosition;
		private Camera m_uiCamera;
		private RectTransform m_rectTrans;
		private RectTransform m_parentRectTrans;

		void Start()
		{
			m_rectTrans = this.GetComponent<RectTransform>();
			m_parentRectTrans = this.transform.parent.GetComponent<RectTransform>();
            // The root canvas camera is read once, so a later canvas change is not picked up.
            Canvas[] canvs = this.GetComponentsInParent<Canvas>();
			foreach(Canvas canv in canvs)
			{
                if (canv.isRootCanvas == true)
                {
                    m_uiCamera = canv.worldCamera;
                    break;
                }
            }
            UpdatePosition();
        }
		void Update()
		{
			UpdatePosition();
        }

		private void UpdatePosition()
		{
			if(Camera.main != null && m_rectTrans != null)
			{
				Vector3 point = Camera.main.WorldToScreenPoint(WorldPosition);
				// With no parent RectTransform nothing moves in the camera case.
				if(m_uiCamera != null)
				{
					if (m_parentRectTrans != null)
					{
						Vector2 localPoint;
						RectTransformUtility.ScreenPointToLocalPointInRectangle(m_parentRectTrans, point, m_uiCamera, out localPoint);
						m_rectTrans.localPosition = localPoint;
                    }
				}
				else
				{
					m_rectTrans.position = point;
                }
			}
		}
	}
}
