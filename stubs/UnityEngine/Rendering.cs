// Stand-in for the Unity engine: renderers, materials, meshes, shaders, LOD, render textures (values only; nothing is drawn).
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public partial class Renderer : Component
    {
        [SerializeField] Material[] m_Materials = new Material[0];
        bool m_instanced;
        public bool enabled = true;
        public bool receiveShadows = true;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        public LightProbeUsage lightProbeUsage = LightProbeUsage.BlendProbes;
        public ReflectionProbeUsage reflectionProbeUsage = ReflectionProbeUsage.BlendProbes;
        public MotionVectorGenerationMode motionVectorGenerationMode = MotionVectorGenerationMode.Object;
        public int lightmapIndex = -1;
        public Vector4 lightmapScaleOffset = new Vector4(1f, 1f, 0f, 0f);
        MaterialPropertyBlock m_block;

        /// <summary>
        /// True whenever the renderer is enabled and its object active, unlike Unity, where
        /// isVisible is true only while some camera actually renders it.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        /// <summary>
        /// A zero-size box at the transform's position, unlike Unity, which gives the world-space
        /// box around what the renderer draws.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; m_instanced = false; }
        }
        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set { m_Materials = (Material[])value.Clone(); m_instanced = false; } }
        // The first use of material/materials gives this renderer its own copies, as the engine does.
        public Material material { get => materials.Length > 0 ? m_Materials[0] : null; set => sharedMaterial = value; }
        public Material[] materials
        {
            get
            {
                if (!m_instanced)
                {
                    for (int i = 0; i < m_Materials.Length; i++)
                        if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
                    m_instanced = true;
                }
                return (Material[])m_Materials.Clone();
            }
            set { m_Materials = (Material[])value.Clone(); m_instanced = true; }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) { m_block = properties == null ? null : new MaterialPropertyBlock(properties); }
        public void GetPropertyBlock(MaterialPropertyBlock dest) { dest.CopyFrom(m_block); }
    }

    public partial class MeshRenderer : Renderer { }

    public partial class SkinnedMeshRenderer : Renderer
    {
        public bool updateWhenOffscreen;
        public Mesh sharedMesh;
    }

    public partial class LineRenderer : Renderer
    {
        [SerializeField] List<Vector3> m_Positions = new List<Vector3>();
        public Color startColor = Color.white, endColor = Color.white;
        public int positionCount
        {
            get => m_Positions.Count;
            set { while (m_Positions.Count < value) m_Positions.Add(Vector3.zero); if (m_Positions.Count > value) m_Positions.RemoveRange(value, m_Positions.Count - value); }
        }
        public int numPositions { get => positionCount; set => positionCount = value; }
        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
        public void SetPositions(Vector3[] positions) { for (int i = 0; i < positions.Length && i < m_Positions.Count; i++) m_Positions[i] = positions[i]; }
    }

    // Named shader properties and their values, shared by Material and MaterialPropertyBlock.
    internal sealed class MaterialProperties
    {
        internal readonly Dictionary<string, object> m_values = new Dictionary<string, object>();
        internal T Get<T>(string name, T fallback) => m_values.TryGetValue(name, out var v) && v is T t ? t : fallback;
    }

    public partial class Material : Object
    {
        readonly MaterialProperties m_props = new MaterialProperties();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            foreach (var kv in source.m_props.m_values) m_props.m_values[kv.Key] = kv.Value;
        }
        internal Material() { shader = new Shader(); }

        public Shader shader;
        public int renderQueue = 2000;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        // A property exists once something has set it (the shaders have no property lists here).
        public bool HasProperty(string name) => m_props.m_values.ContainsKey(name);
        public void SetFloat(string name, float value) => m_props.m_values[name] = value;
        public float GetFloat(string name) => m_props.Get(name, 0f);
        public void SetColor(string name, Color value) => m_props.m_values[name] = value;
        public Color GetColor(string name) => m_props.Get(name, Color.clear);
        public void SetVector(string name, Vector4 value) => m_props.m_values[name] = value;
        public Vector4 GetVector(string name) => m_props.Get(name, Vector4.zero);
        public void SetTexture(string name, Texture value) => m_props.m_values[name] = value;
        // Shader keywords come with material assets, which the stand-in has none of.
        public bool IsKeywordEnabled(string keyword) => false;
    }

    public sealed partial class MaterialPropertyBlock
    {
        readonly MaterialProperties m_props = new MaterialProperties();
        public MaterialPropertyBlock() { }
        internal MaterialPropertyBlock(MaterialPropertyBlock source) { CopyFrom(source); }
        internal void CopyFrom(MaterialPropertyBlock source)
        {
            m_props.m_values.Clear();
            if (source != null) foreach (var kv in source.m_props.m_values) m_props.m_values[kv.Key] = kv.Value;
        }
        public void Clear() => m_props.m_values.Clear();
        public void SetFloat(string name, float value) => m_props.m_values[name] = value;
        public float GetFloat(string name) => m_props.Get(name, 0f);
        public void SetColor(string name, Color value) => m_props.m_values[name] = value;
        public Color GetColor(string name) => m_props.Get(name, Color.clear);
        public void SetVector(string name, Vector4 value) => m_props.m_values[name] = value;
        public Vector4 GetVector(string name) => m_props.Get(name, Vector4.zero);
        public void SetTexture(string name, Texture value) => m_props.m_values[name] = value;
        public void SetMatrix(string name, Matrix4x4 value) => m_props.m_values[name] = value;
    }

    public sealed partial class Shader : Object
    {
        static readonly Dictionary<string, object> s_globals = new Dictionary<string, object>();
        internal Shader() { }
        /// <summary>
        /// Never gives null here: any name yields a new shader carrying that name, unlike Unity,
        /// which returns null when no shader of that name exists.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        public static void SetGlobalMatrix(string name, Matrix4x4 value) => s_globals[name] = value;
    }

    public sealed partial class Mesh : Object
    {
        Vector3[] m_vertices = new Vector3[0], m_normals = new Vector3[0];
        int[] m_triangles = new int[0];
        public Mesh() { }
        public Vector3[] vertices { get => (Vector3[])m_vertices.Clone(); set => m_vertices = (Vector3[])value.Clone(); }
        public Vector3[] normals { get => (Vector3[])m_normals.Clone(); set => m_normals = (Vector3[])value.Clone(); }
        public int[] triangles { get => (int[])m_triangles.Clone(); set => m_triangles = (int[])value.Clone(); }
        public void RecalculateNormals()
        {
            var n = new Vector3[m_vertices.Length];
            for (int i = 0; i + 2 < m_triangles.Length; i += 3)
            {
                int a = m_triangles[i], b = m_triangles[i + 1], c = m_triangles[i + 2];
                Vector3 face = Vector3.Cross(m_vertices[b] - m_vertices[a], m_vertices[c] - m_vertices[a]);
                n[a] += face; n[b] += face; n[c] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_normals = n;
        }
    }

    public sealed partial class MeshFilter : Component
    {
        public Mesh sharedMesh;
        bool m_instanced;
        // The first use of mesh gives this filter its own copy, as the engine does.
        public Mesh mesh
        {
            get
            {
                if (!m_instanced)
                {
                    var copy = new Mesh { name = sharedMesh != null ? sharedMesh.name + " Instance" : "" };
                    if (sharedMesh != null) { copy.vertices = sharedMesh.vertices; copy.triangles = sharedMesh.triangles; copy.normals = sharedMesh.normals; }
                    sharedMesh = copy;
                    m_instanced = true;
                }
                return sharedMesh;
            }
            set { sharedMesh = value; m_instanced = true; }
        }
    }

    [Serializable]
    public partial struct LOD
    {
        public float screenRelativeTransitionHeight;
        public Renderer[] renderers;
        public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
        {
            this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
            this.renderers = renderers;
        }
    }

    public partial class LODGroup : Component
    {
        [SerializeField] LOD[] m_LODs = new LOD[0];
        public bool enabled = true;
        public int forcedLevel { get; private set; } = -1;
        public LOD[] GetLODs() => (LOD[])m_LODs.Clone();
        public void ForceLOD(int index) { forcedLevel = index; }
    }

    public partial class RenderTexture : Texture
    {
        bool m_created;
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_width = width; m_height = height; this.depth = depth; this.format = format;
        }
        public int depth;
        public RenderTextureFormat format;
        /// <summary>
        /// Only sets a flag and always returns true; unlike Unity, no texture memory is made and
        /// creation cannot fail, and Release just clears the flag.
        /// </summary>
        public bool Create() { m_created = true; return true; }
        public bool IsCreated() => m_created;
        public void Release() { m_created = false; }
    }

    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGB2101010 = 8, DefaultHDR = 9, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16 }

    public static partial class GL
    {
        // The projection is used as given (no device depth convention to adapt to).
        public static Matrix4x4 GetGPUProjectionMatrix(Matrix4x4 proj, bool renderIntoTexture) => proj;
    }

    public sealed partial class LightmapData
    {
    }

    public static partial class LightmapSettings
    {
        public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
        public static LightmapsMode lightmapsMode { get; set; } = LightmapsMode.NonDirectional;
    }
    public enum LightmapsMode { NonDirectional = 0, CombinedDirectional = 1 }
    public enum MotionVectorGenerationMode { Camera = 0, Object = 1, ForceNoMotion = 2 }
}
