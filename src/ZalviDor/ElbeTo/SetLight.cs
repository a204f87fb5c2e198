using UnityEngine;

namespace ZalviDor.ElbeTo
{
	/// <summary>
	/// A character model's lighting: takes the light locator's direction, colour and intensity and
	/// the rim (fresnel) colour, and hands them to the model's materials.
	/// </summary>
	public class SetLight : MonoBehaviour
	{
		public Vector3 LightDirection;
		public Color LightColor;
		public float LightIntensity;
		public Color FresnelColor;

		private Renderer[] m_renderers;

		public void Initialize()
		{
			m_renderers = GetComponentsInChildren<Renderer>();
		}

		public void SetParameter(LightLocator locator)
		{
			LightDirection = locator.m_lightDirection;
			LightColor = locator.m_lightColor;
			LightIntensity = locator.m_lightIntensity * locator.m_exposureCorrection;
			Apply();
		}

		/// <summary>The scene's light locator lights this model as the given player's.</summary>
		public void ApplyLightParameter(int player_no)
		{
			GameObject go = GameObject.Find("Light Locator");
			if (go == null)
				return;
			LightLocator locator = go.GetComponent<LightLocator>();
			locator.RegisterCharacterLight(player_no, this);
			SetParameter(locator);
		}

		public void SetFresnelColor(Color color)
		{
			FresnelColor = color;
			Apply();
		}

		private void Apply()
		{
			if (m_renderers == null)
				Initialize();
			foreach (Renderer r in m_renderers)
			{
				foreach (Material m in r.materials)
				{
					m.SetVector("_LightDir", LightDirection);
					m.SetColor("_LightColor", LightColor * LightIntensity);
					m.SetColor("_FresnelColor", FresnelColor);
				}
			}
		}
	}
}
