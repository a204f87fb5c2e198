/*
 * Switches its RectTransform between a stored landscape layout and a stored portrait layout, each
 * with anchors, rotation and scale, to follow device orientation. After applying a layout it
 * raises the matching UnityEvent. Start applies the orientation the UIOrientationManager currently
 * reports. While the object is enabled, each "UIOrientationManager:UpdateOrientation" message
 * applies the layout again. The Set and Test methods capture the current anchors into a layout or
 * preview a stored layout.
 */
using UnityEngine;
using UnityEngine.Events;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Managers;
 

namespace Jalrivia.Shared.Views.Components
{
	public class AutoPosOrientationGameObject : BaseMonoBehaviour
	{

		[SerializeField] 
		private Vector2 m_landscapeMinAnchor;

		[SerializeField] 
		private Vector2 m_landscapeMaxAnchor;

		[SerializeField] 
		private Vector3 m_landscapeScale = Vector3.one;

		[SerializeField] 
		private Vector3 m_landscapeRotation;


		[SerializeField] 
		private Vector2 m_portraitMinAnchor;
		
		[SerializeField] 
		private Vector2 m_portraitMaxAnchor;

		[SerializeField] 
		private Vector3 m_portraitScale = Vector3.one;

		[SerializeField] 
		private Vector3 m_portraitRotation;

		/// <summary>
		/// These serialized UnityEvents run after the layout is applied, so their listeners see the
		/// new anchors.
		/// </summary>
		[SerializeField] 
		private LandscapeOrientationEvent m_landscapeCallback;

		[SerializeField] 
		private PortraitOrientationEvent m_portraitCallback;

		private RectTransform m_rectTransform;

		#region Unity events
		/// <summary>
		/// The rect is cached here because the orientation handlers skip the transform changes when
		/// it is null.
		/// </summary>
		protected virtual void Awake()
		{
			m_rectTransform = GetComponent<RectTransform>();
		}

		protected virtual void Start()
		{
			// The listener only hears changes, so the current orientation has to be applied once
			// here.
			OnDeviceOrientationChange(Singleton<UIOrientationManager>.Instance.CurrentOrientation);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
		
			// The listener exists only while the object is enabled. Re-enabling does not reapply a
			// layout until the next message arrives.
			EventSystem.Messenger.AddListener<DeviceOrientation>("UIOrientationManager:UpdateOrientation", OnDeviceOrientationChange);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
		
			EventSystem.Messenger.RemoveListener<DeviceOrientation>("UIOrientationManager:UpdateOrientation", OnDeviceOrientationChange);
		}

		#endregion

		/// <summary>
		/// FaceUp, FaceDown and Unknown match no case and leave the layout unchanged.
		/// </summary>
		private void OnDeviceOrientationChange(DeviceOrientation orientation)
		{
			switch (orientation)
			{
			case DeviceOrientation.LandscapeRight:
				LandscapeOrientation();
				break;

			case DeviceOrientation.LandscapeLeft:
				LandscapeOrientation();
				break;

			case DeviceOrientation.Portrait:
				PortraitOrientation();
				break;

			case DeviceOrientation.PortraitUpsideDown:
				PortraitOrientation();
				break;
			}
		}

		[System.Serializable]
		public class LandscapeOrientationEvent : UnityEvent{};

		[System.Serializable]
		public class PortraitOrientationEvent : UnityEvent{};


		protected virtual void LandscapeOrientation()
		{
			if (m_rectTransform != null)
			{
				m_rectTransform.anchorMin 	= m_landscapeMinAnchor;
				m_rectTransform.anchorMax 	= m_landscapeMaxAnchor;
				// Euler angles are in degrees and set the world rotation, not the local one.
				m_rectTransform.rotation 	= Quaternion.Euler(m_landscapeRotation);
				m_rectTransform.localScale	= m_landscapeScale;
			}
			if (m_landscapeCallback != null)
			{
				m_landscapeCallback.Invoke();
			}
		}

		protected virtual void PortraitOrientation()
		{
			if (m_rectTransform != null)
			{
				m_rectTransform.anchorMin 	= m_portraitMinAnchor;
				m_rectTransform.anchorMax 	= m_portraitMaxAnchor;
				m_rectTransform.rotation 	= Quaternion.Euler(m_portraitRotation);
				m_rectTransform.localScale	= m_portraitScale;
			}
			if (m_portraitCallback != null)
			{
				m_portraitCallback.Invoke();
			}
		}



		// test and save start
		public void SetLandscapeAnchors ()
		{
			// Only the anchors are captured; the landscape rotation and scale keep their inspector
			// values.
			RectTransform rect 	= GetComponent<RectTransform>();
			m_landscapeMinAnchor = rect.anchorMin;
			m_landscapeMaxAnchor = rect.anchorMax;
		}

		public void TestLandscape ()
		{
			// Looks up the rect directly instead of using m_rectTransform, so it does not depend
			// on Awake having run.
			RectTransform rect 	= GetComponent<RectTransform>();
			rect.anchorMin = m_landscapeMinAnchor;
			rect.anchorMax = m_landscapeMaxAnchor;
			rect.rotation = Quaternion.Euler(m_landscapeRotation);
			rect.localScale	= m_landscapeScale;
		}
		// test and save end

		// test and save start

		public void SetPortraitAnchors ()
		{
			// Captures only the portrait anchors, as SetLandscapeAnchors does for landscape.
			RectTransform rect 	= GetComponent<RectTransform>();
			m_portraitMinAnchor	= rect.anchorMin;
			m_portraitMaxAnchor	= rect.anchorMax;
		}

		public void TestPortrait ()
		{
			RectTransform rect 	= GetComponent<RectTransform>();
			rect.anchorMin = m_portraitMinAnchor;
			rect.anchorMax = m_portraitMaxAnchor;
			rect.rotation = Quaternion.Euler(m_portraitRotation);
			rect.localScale	= m_portraitScale;
		}
		// test and save end
	}
}
