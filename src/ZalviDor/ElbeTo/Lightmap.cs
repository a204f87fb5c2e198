/*
 * Saves and restores each renderer's baked lightmap assignment through a LightmapObject asset.
 * Serialize records the global lightmap count and mode, plus the object name, lightmap index and
 * scale-offset of every renderer whose index is zero or more. At Start, the Lightmap component
 * calls Deserialize, which writes index and scale-offset back to renderers found by name and
 * restores the mode. It then hands each renderer the stored texture and scale-offset through a
 * MaterialPropertyBlock. Renderers are matched by GameObject name, so when names repeat, whichever
 * object GameObject.Find returns gets the data.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZalviDor.ElbeTo
{
    public class Lightmap : MonoBehaviour
    {
        [SerializeField]
        LightmapObject m_lightmapData;

        readonly string m_dataName = "Lightmap";
        readonly string m_lightmapFullPath = "Assets/ElbeTo/Models/Lightmaps";
        readonly string m_dataFullName = "Lightmap.asset";

        readonly string m_lightColorPrefix    = "lightcolor-";
        readonly string m_lightColorSuffix    = ".lightmap";
        readonly string m_lightColorExtension = ".png";

        readonly string m_lightmapOrgPath = "Assets/ElbeTo/Scene";
        readonly string m_lightmapOrgPrefix    = "Lightmap-";
        readonly string m_lightmapOrgSuffix    = "_comp_light";
        readonly string m_lightmapOrgExtension = ".exr";

        void Start()
        {
            Load();
        }

        public void Load()
        {
            // Uses Unity's object-to-bool check, which is false when no asset is assigned or it
            // was destroyed; nothing is loaded then.
            if (m_lightmapData == false)
            {
                return;
            }
            m_lightmapData.Deserialize();
            SetMaterialProperty();
        }

        void SetMaterialProperty()
        {
            // One block is reused for all renderers. GetPropertyBlock refills it from each
            // renderer first, so properties already set on that renderer are kept and only the two
            // lightmap values are replaced.
            var block    = new MaterialPropertyBlock();
            var textures = m_lightmapData.m_lightmapTextures;
            foreach (var renderData in m_lightmapData.m_rendererDataList)
            {
                var gameObject = GameObject.Find(renderData.objectName);
                if (gameObject == false)
                {
                    continue;
                }

                var renderer = gameObject.GetComponent<Renderer>();
                renderer.GetPropertyBlock(block);
                // lightmapIndex indexes m_lightmapTextures directly, so the list needs an entry
                // for every stored index; index 2 needs at least three textures.
                var texture     = textures[renderData.lightmapIndex];
                block.SetTexture("_LightmapTex", texture);
                block.SetVector("_LightmapST", renderData.lightmapScaleOffset);
                renderer.SetPropertyBlock(block);
            }
        }
    }

    [System.Serializable]
    public class LightmapObject : ScriptableObject
    {
        [System.Serializable]
        public class RendererData
        {
            public string  objectName;
            public int     lightmapIndex;
            public Vector4 lightmapScaleOffset;
        }

        public int                     m_numberOfLightmaps;
        public LightmapsMode           m_lightmapsMode;
        public List<RendererData>      m_rendererDataList = new List<RendererData>();
        public List<Texture2D>         m_lightmapTextures;

        public void Serialize()
        {
            // Serialize does not fill m_lightmapTextures. SetMaterialProperty reads that list, so
            // it has to be set on the asset by other means.
            m_numberOfLightmaps = LightmapSettings.lightmaps.Length;
            m_lightmapsMode     = LightmapSettings.lightmapsMode;

            // Cleared first so serializing again replaces the earlier entries instead of adding to
            // them.
            m_rendererDataList.Clear();

            var renderers = Object.FindObjectsOfType(typeof(Renderer));
            foreach (Renderer renderer in renderers)
            {
                // A negative index is Unity's marker for a renderer that uses no lightmap, so such
                // renderers are not recorded.
                if (renderer.lightmapIndex < 0)
                {
                    continue;
                }

                RendererData renderData = new RendererData();
                renderData.objectName       = renderer.name;
                renderData.lightmapIndex    = renderer.lightmapIndex;
                renderData.lightmapScaleOffset = renderer.lightmapScaleOffset;
                m_rendererDataList.Add(renderData);
            }
        }

        public void Deserialize()
        {
            foreach (var renderData in m_rendererDataList)
            {
                var gameObject = GameObject.Find(renderData.objectName);
                if (gameObject == false)
                {
                    continue;
                }

                var renderer = gameObject.GetComponent<Renderer>();
                renderer.lightmapIndex    = renderData.lightmapIndex;
                renderer.lightmapScaleOffset = renderData.lightmapScaleOffset;
            }
            // Only the mode is written back to LightmapSettings; the lightmap array itself is not
            // touched here.
            LightmapSettings.lightmapsMode = m_lightmapsMode;
        }
    }
}
