using UnityEngine;

namespace ZalviDor.ElbeTo
{
	/// <summary>
	/// One scrolling texture of TextureEffects: its material, the scroll per second (x, y) and the
	/// current _MainTex_ST (offset in z, w).
	/// </summary>
	[System.Serializable]
	public class EffectData
	{
		public Material m_material;
		public Vector2 m_scrollVector;
		public Vector4 m_currentOffset = new Vector4(1f, 1f, 0f, 0f);
	}
}
