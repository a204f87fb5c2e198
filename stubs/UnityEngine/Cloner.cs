// Stand-in for the Unity engine: Instantiate's copy of a hierarchy and its serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // Which fields the engine serializes: public or [SerializeField], not [NonSerialized], of a serializable type.
    internal static class SerializedData
    {
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static bool IsEngineBase(Type t) => t == typeof(object) || t == typeof(Object) || t == typeof(Component)
            || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(ValueType);

        internal static FieldInfo[] Fields(Type type)
        {
            if (s_fields.TryGetValue(type, out var found)) return found;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                foreach (var f in t.GetFields(Declared))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && !f.IsLiteral
                        && IsSerializable(f.FieldType))
                        list.Add(f);
            return s_fields[type] = list.ToArray();
        }

        internal static bool IsPlainSerializable(Type t) => (t.IsClass || t.IsValueType && !t.IsPrimitive && !t.IsEnum)
            && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t)
            && !typeof(Object).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (t.IsValueType && t.Namespace == "UnityEngine") return true;
            return IsPlainSerializable(t);
        }

        internal static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException)
            {
                return typeof(Object).IsAssignableFrom(t) ? null : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            }
        }

        internal static Type ElementType(Type t) => t.IsArray ? t.GetElementType()
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
    }

    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                Object copy;
                if (original is ScriptableObject)
                {
                    copy = (Object)Activator.CreateInstance(original.GetType(), true);
                    CopyFields(original, copy, new Dictionary<object, object>());
                }
                else if (original is Material material) copy = new Material(material);
                else copy = original.CloneShallow();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            EngineHost.s_buildingAsset++;
            try
            {
                root = CopyTree(srcGo, map);
                foreach (var pair in new List<KeyValuePair<object, object>>(map))
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
            }
            finally { EngineHost.s_buildingAsset--; }
            root.name = srcGo.name + "(Clone)";
            if (parent != null) root.m_transform.SetParent(parent, worldStays);
            if (position.HasValue) root.m_transform.position = position.Value;
            if (rotation.HasValue) root.m_transform.rotation = rotation.Value;
            if (parent == null || parent.m_go.m_inScene)
            {
                EngineHost.EnterScene(root);
                if (root.activeInHierarchy) EngineHost.Activate(root);
            }
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, src.m_transform is RectTransform ? new[] { typeof(RectTransform) } : null);
            go.m_activeSelf = src.m_activeSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            go.isStatic = src.isStatic;
            Transform s = src.m_transform, d = go.m_transform;
            d.m_localPosition = s.m_localPosition; d.m_localRotation = s.m_localRotation; d.m_localScale = s.m_localScale;
            if (s is RectTransform sr) ((RectTransform)d).CopyRectFrom(sr);
            map[src] = go;
            map[s] = d;
            foreach (var c in src.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_go = go;
                if (c is Behaviour b) ((Behaviour)copy).m_enabled = b.m_enabled;
                go.m_components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in s.m_children)
            {
                var cg = CopyTree(child.m_go, map);
                cg.m_transform.m_parent = d;
                d.m_children.Add(cg.m_transform);
            }
            return go;
        }

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in SerializedData.Fields(src.GetType())) f.SetValue(dst, Remap(f.GetValue(src), map, 0));
        }

        static object Remap(object value, Dictionary<object, object> map, int depth)
        {
            switch (value)
            {
                case null: return null;
                case string _: return value;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Remap(a.GetValue(i), map, depth), i);
                    return arr;
            }
            var t = value.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)value) list.Add(Remap(item, map, depth));
                return list;
            }
            // Past ten levels of nested plain classes, the clone keeps the very object the
            // original holds, so both share it. Unity serializes such classes by value and stops
            // at its depth limit instead.
            if (SerializedData.IsPlainSerializable(t) && depth < 10)
            {
                var copy = t.IsValueType ? value : SerializedData.New(t);
                foreach (var f in SerializedData.Fields(t)) f.SetValue(copy, Remap(f.GetValue(value), map, depth + 1));
                return copy;
            }
            return value;
        }
    }
}
