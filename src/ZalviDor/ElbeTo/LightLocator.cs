using System.Collections.Generic;
using UnityEngine;

namespace ZalviDor.ElbeTo
{
	/// <summary>
	/// Holds light parameters and pushes them to every SetLight found in the scene. When
	/// camera-follow is on, Update recomputes the light direction each frame. It rotates a base
	/// direction by the rotation from a fixed reference view to the main camera's forward, so the
	/// light turns with the camera. Awake stores the serialized direction as that base.
	/// SetDirection and SetUseCamera change the base or the mode.
	/// </summary>
	public class LightLocator : MonoBehaviour
	{
		[SerializeField]
		public Vector3 m_lightDirection;

		[SerializeField]
		public Color m_lightColor;

		[SerializeField]
		public float m_lightIntensity;

		[SerializeField]
		public float m_exposureCorrection;

		[SerializeField]
		public Texture2D m_paraboloidMap;

		[SerializeField]
		public bool m_bUseCamera;

		[SerializeField]
		public Vector3 m_ArtsLightDirection;

		[SerializeField]
		public bool m_bUseArtsLightDirection;

		private SetLight[] m_setLights;

		private Dictionary<int, SetLight> m_playerLight;

		private GameObject m_refMainCamera;

		public Vector3 m_lightDirectionBase;

		public void RegisterCharacterLight(int playerNumber, SetLight setLight)
		{
			if (m_playerLight == null)
			{
				m_playerLight = new Dictionary<int, SetLight>();
			}
			if (!m_playerLight.ContainsKey(playerNumber))
			{
				// The first SetLight registered for a player number is kept, and later ones for
				// that number are ignored.
				m_playerLight.Add(playerNumber, setLight);
			}
		}

		public void SearchSetLight()
		{
			m_setLights = UnityEngine.Object.FindObjectsOfType<SetLight>();
			foreach (SetLight setLight in m_setLights)
			{
				setLight.Initialize();
			}
		}

		public void ApplyParameter()
		{
			// SetLight objects are searched for lazily, and each one found is initialized before
			// its first use.
			if (m_setLights == null)
			{
				SearchSetLight();
				if (m_setLights == null)
				{
					return;
				}
			}
			foreach (SetLight setLight in m_setLights)
			{
				if (setLight != null)
				{
					setLight.SetParameter(this);
				}
			}
		}

		public void ApplyCameraRotation()
		{
			if (m_refMainCamera == null)
			{
				// The camera is found by name and cached. This lookup runs even while
				// camera-follow is off.
				m_refMainCamera = GameObject.Find("Main Camera");
				if (m_refMainCamera == null)
				{
					return;
				}
			}
			if (!m_bUseCamera)
			{
				return;
			}
			Vector3 baseForward = new Vector3(0f, 0f, 1f);
			// The reference view faces -Z, pitched 5° up. A camera looking exactly that way gives
			// the identity rotation, so the base direction passes through unchanged.
			Quaternion referenceRotation = Quaternion.Euler(-5f, 180f, 0f);
			Vector3 referenceForward = referenceRotation * baseForward;
			Vector3 forward = m_refMainCamera.transform.forward;
			Quaternion cameraRotation = default(Quaternion);
			cameraRotation.SetFromToRotation(referenceForward.normalized, forward.normalized);
			if (m_bUseArtsLightDirection)
			{
				m_lightDirection = cameraRotation * m_ArtsLightDirection;
			}
			else
			{
				m_lightDirection = cameraRotation * m_lightDirectionBase;
			}
			m_lightDirection = m_lightDirection.normalized;
			// The transform is aimed along the light so that it shows the current direction.
			base.transform.forward = m_lightDirection;
			ApplyParameter();
		}

		public void SetDirection(Vector3 dir)
		{
			m_lightDirection = dir;
			// Both are set so that camera-follow rotates from the new direction and turning it off
			// restores that direction.
			m_lightDirectionBase = dir;
		}

		public void SetUseCamera(bool bUse)
		{
			SearchSetLight();
			if (!bUse)
			{
				// Turning follow off drops the camera rotation and pushes the unrotated base
				// direction to the lights at once.
				m_lightDirection = m_lightDirectionBase;
				ApplyParameter();
			}
			m_bUseCamera = bUse;
		}

		private void Awake()
		{
			m_lightDirectionBase = m_lightDirection;
		}

		private void Update()
		{
			ApplyCameraRotation();
		}
	}
}
