/*
 * Scrolls textures each frame. It adds each entry's scroll vector, scaled by the battle's game
 * speed, to the z and w of that entry's current offset, then writes the whole vector to the
 * material's _MainTex_ST, where Unity reads z and w as the texture offset. Nothing moves while the
 * battle is paused.
 */
using UnityEngine;
namespace ZalviDor.ElbeTo
{
    public class TextureEffects : MonoBehaviour
    {
        [SerializeField]
        private EffectData[] m_textureEffectData;

        // Use this for initialization
        private void Start()
        {

        }

        // Update is called once per frame
        private void Update()
        {
            float speed = 1.0f;
            if (BattleCoreMain.instance)
            {
                if (BattleCoreMain.instance.IsGamePaused()) return;
                speed = BattleCoreMain.instance.GetGameSpeed();
            }
            for (int i = 0; i < m_textureEffectData.Length; i++)
            {
                float cuurentOffset = m_textureEffectData[i].m_currentOffset.z;
                cuurentOffset += m_textureEffectData[i].m_scrollVector.x * speed;
                // % 1 wraps the offset, so 0.95 plus 0.1 gives 0.05; C# keeps the sign, so a
                // negative scroll stays between -1 and 0.
                m_textureEffectData[i].m_currentOffset.z = cuurentOffset % 1;

                cuurentOffset = m_textureEffectData[i].m_currentOffset.w;
                cuurentOffset += m_textureEffectData[i].m_scrollVector.y * speed;
                m_textureEffectData[i].m_currentOffset.w = cuurentOffset % 1;

                Material mat = m_textureEffectData[i].m_material;
                if (mat != null)
                {
                    // Every renderer using this material scrolls together.
                    mat.SetVector("_MainTex_ST", m_textureEffectData[i].m_currentOffset);
                }
            }
        }
    }

}
