/*
 * On start, finds the object named Main Camera and its ScreenEffects component. It feeds that
 * component's render texture and texture size to every child particle renderer that has a material
 * using the water shader, and moves each such renderer to the full-screen effect layer. If the
 * camera object, its Camera or its ScreenEffects is missing, the method returns, and the particles
 * keep their own materials and layers.
 */
using UnityEngine;

namespace ZalviDor.ElbeTo
{
    public class EffectWater : MonoBehaviour
    {
        private readonly string m_mainCameraName = "Main Camera";
        private readonly string m_shaderName     = "ElbeTo/Effect Water";
        private readonly string m_layerName      = "EffectFullScreen";

        // Use this for initialization
        void Start()
        {
            GameObject mainCameraObject = GameObject.Find(m_mainCameraName);
            if (mainCameraObject == null)
            {
                return;
            }

            Camera mainCamera = mainCameraObject.GetComponent<Camera>();
            if (mainCamera == null)
            {
                return;
            }

            ScreenEffects screenEffects = mainCamera.GetComponent<ScreenEffects>();
            if (screenEffects == null)
            {
                return;
            }

            // One property block is shared by every matching renderer; SetPropertyBlock overrides
            // per-renderer values without altering the shared materials.
            MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
            materialPropertyBlock.SetTexture("_RenderTex", screenEffects.renderTexture);
            materialPropertyBlock.SetVector("_RenderTex_TexelSize", screenEffects.textureSize);

            // NameToLayer returns -1 when no layer has this name.
            int layerID = LayerMask.NameToLayer(m_layerName);

            ParticleSystemRenderer[] listParticleSystemRenderer = GetComponentsInChildren<ParticleSystemRenderer>();
            foreach (ParticleSystemRenderer particleSystemRenderer in listParticleSystemRenderer)
            {
                Material[] listMaterial = particleSystemRenderer.sharedMaterials;
                foreach (Material material in listMaterial)
                {
                    // A renderer with several water materials receives the same block and layer
                    // again for each match.
                    if (material != null && material.shader.name == m_shaderName)
                    {
                        particleSystemRenderer.SetPropertyBlock(materialPropertyBlock);

                        GameObject bubblesGameObject = particleSystemRenderer.gameObject;
                        if (bubblesGameObject != null)
                        {
                            bubblesGameObject.layer = layerID;
                        }
                    }
                }
            }
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
