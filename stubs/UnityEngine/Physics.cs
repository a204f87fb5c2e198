// Stand-in for the Unity engine: Physics queries, colliders and layers (no physics world: rays hit nothing).
using System;

namespace UnityEngine
{
    public static partial class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default; return false; }
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results) => 0;
    }

    public partial struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public partial class Collider : Component
    {
        public bool enabled = true;
    }

    [Serializable]
    public partial struct LayerMask
    {
        [SerializeField] int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        // The engine's built-in layers; user layers have no names in this stand-in.
        static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public static int NameToLayer(string layerName) => Array.IndexOf(s_names, layerName) is int i && i >= 0 && layerName != "" ? i : -1;
    }
}
