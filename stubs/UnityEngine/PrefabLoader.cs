// Stand-in for the Unity engine: builds prefab assets from the JSON .prefab files of Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class PrefabLoader
    {
        const int MaxPlaceholderDepth = 3;
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        // The fields a prefab sets to null itself: they keep their null.
        static readonly ConditionalWeakTable<object, HashSet<string>> s_setNull = new ConditionalWeakTable<object, HashSet<string>>();

        internal static GameObject Build(string json, string path, Action<GameObject> register)
        {
            var node = JObject.Parse(json);
            var parts = new List<KeyValuePair<Component, JObject>>();
            EngineHost.s_buildingAsset++;
            try
            {
                var root = BuildNode(node, null, parts, path);
                register(root);
                foreach (var p in parts)
                    if (p.Value != null) SetFields(p.Key, p.Value, root, path);
                foreach (var go in EngineHost.Subtree(root))
                    foreach (var c in go.m_components.ToArray())
                        if (IsGameType(c.GetType())) FillPlaceholders(c, go, 0, new HashSet<Type> { c.GetType() });
                return root;
            }
            finally { EngineHost.s_buildingAsset--; }
        }

        // Placeholders stand in for the game's missing art: engine and plug-in components keep their nulls.
        static bool IsGameType(Type t) => t.Assembly != typeof(Object).Assembly;

        // A UI component lives on a RectTransform.
        internal static bool IsUiType(Type t)
        {
            if (t == typeof(RectTransform)) return true;
            for (var b = t; b != null; b = b.BaseType)
            {
                string ns = b.Namespace ?? "";
                if (ns == "UnityEngine.UI" || ns == "UnityEngine.EventSystems" || b.Name == "Canvas" || b.Name == "CanvasGroup" || b.Name == "CanvasRenderer") return true;
            }
            foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.m_Type0 == typeof(RectTransform) || r.m_Type1 == typeof(RectTransform) || r.m_Type2 == typeof(RectTransform)) return true;
            return false;
        }

        static GameObject BuildNode(JObject node, Transform parent, List<KeyValuePair<Component, JObject>> parts, string path)
        {
            var entries = new List<KeyValuePair<Type, JObject>>();
            bool rect = (bool?)node["rect"] == true || parent is RectTransform;
            if (node["components"] is JArray comps)
                foreach (JObject c in comps)
                {
                    var type = EngineHost.FindType((string)c["type"]);
                    if (type == null || !typeof(Component).IsAssignableFrom(type))
                    {
                        // A component whose type can't be found is dropped with a warning, whereas
                        // Unity keeps it on the object as a missing-script entry.
                        Debug.LogWarning("Prefab " + path + ": unknown component type " + (string)c["type"]);
                        continue;
                    }
                    rect |= IsUiType(type);
                    entries.Add(new KeyValuePair<Type, JObject>(type, c["fields"] as JObject));
                }
            var go = new GameObject((string)node["name"] ?? "GameObject", rect ? new[] { typeof(RectTransform) } : null);
            go.m_activeSelf = (bool?)node["active"] ?? true;
            if (node["tag"] != null) go.tag = (string)node["tag"];
            if (node["layer"] != null) go.layer = (int)node["layer"];
            if (parent != null) go.m_transform.SetParent(parent, false);
            var claimed = new HashSet<Component>();
            foreach (var e in entries)
            {
                Component c = null;
                foreach (var existing in go.m_components)
                    if (existing.GetType() == e.Key && !claimed.Contains(existing)) { c = existing; break; }
                c = c ?? go.AddComponent(e.Key);
                if (c == null) continue;
                claimed.Add(c);
                parts.Add(new KeyValuePair<Component, JObject>(c, e.Value));
            }
            if (node["children"] is JArray children)
                foreach (JObject child in children) BuildNode(child, go.m_transform, parts, path);
            return go;
        }

        // Sets fields (or, failing that, settable properties) by name from JSON.
        internal static void SetFields(object target, JObject fields, GameObject root, string path)
        {
            foreach (var prop in fields.Properties())
            {
                var f = FindField(target.GetType(), prop.Name);
                try
                {
                    if (f != null)
                    {
                        f.SetValue(target, Convert(prop.Value, f.FieldType, root, path));
                        if (prop.Value.Type == JTokenType.Null) s_setNull.GetOrCreateValue(target).Add(f.Name);
                        continue;
                    }
                    // Unity serializes only fields, whereas this loader also falls back to a
                    // settable property of the same name.
                    var p = FindProperty(target.GetType(), prop.Name);
                    if (p != null) { p.SetValue(target, Convert(prop.Value, p.PropertyType, root, path)); continue; }
                    Debug.LogWarning("Prefab " + path + ": " + target.GetType().Name + " has no field " + prop.Name);
                }
                catch (Exception e) when (!(e is OutOfMemoryException))
                {
                    Debug.LogWarning("Prefab " + path + ": can't set " + target.GetType().Name + "." + prop.Name + ": " + e.Message);
                }
            }
        }

        static FieldInfo FindField(Type type, string name)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                var f = t.GetField(name, Declared);
                if (f != null && !f.IsLiteral) return f;
            }
            return null;
        }
        static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                var p = t.GetProperty(name, Declared);
                if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0) return p;
            }
            return null;
        }

        static object Convert(JToken token, Type type, GameObject root, string path)
        {
            if (token is JObject o && o.Count == 1 && (o["ref"] != null || o["asset"] != null))
            {
                if (o["asset"] != null) return Resources.Load((string)o["asset"], type);
                return Resolve(root, (string)o["ref"], type, path);
            }
            var element = SerializedData.ElementType(type);
            if (element != null && token is JArray a)
            {
                var items = new List<object>();
                foreach (var item in a) items.Add(Convert(item, element, root, path));
                if (type.IsArray)
                {
                    var arr = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                    return arr;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in items) list.Add(item);
                return list;
            }
            if (token is JObject obj && SerializedData.IsPlainSerializable(type))
            {
                var value = SerializedData.New(type);
                SetFields(value, obj, root, path);
                return value;
            }
            if (typeof(Object).IsAssignableFrom(type)) return null;
            return token.ToObject(type);
        }

        static object Resolve(GameObject root, string refPath, Type type, string path)
        {
            var t = root == null ? null : string.IsNullOrEmpty(refPath) ? root.m_transform : root.m_transform.Find(refPath);
            if (t == null) { Debug.LogWarning("Prefab " + path + ": no object at ref '" + refPath + "'"); return null; }
            if (type == typeof(GameObject) || type == typeof(Object)) return t.m_go;
            if (type.IsInstanceOfType(t)) return t;
            var c = t.m_go.GetComponent(type);
            if (c == null) Debug.LogWarning("Prefab " + path + ": '" + refPath + "' has no " + type.Name);
            return c;
        }

        // Serialized references left null get blank stand-ins, as missing art would.
        internal static void FillPlaceholders(object target, GameObject owner, int depth, HashSet<Type> chain)
        {
            foreach (var f in SerializedData.Fields(target.GetType()))
            {
                var value = f.GetValue(target);
                Type ft = f.FieldType;
                if (value == null && s_setNull.TryGetValue(target, out var setNull) && setNull.Contains(f.Name)) continue;
                if (value != null)
                {
                    if (SerializedData.IsPlainSerializable(ft) && !ft.IsValueType && depth < MaxPlaceholderDepth)
                        FillPlaceholders(value, owner, depth + 1, chain);
                    continue;
                }
                // A field hidden from the inspector is never wired there: it keeps its null.
                if (f.IsDefined(typeof(HideInInspector), false)) continue;
                if (ft == typeof(string)) value = "";
                else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(ft);
                else if (ft == typeof(GameObject))
                {
                    // Unity leaves an unassigned GameObject reference null, whereas here it gets
                    // an inactive child named after the field.
                    if (owner == null) continue;
                    var child = NewChild(owner, f.Name, false);
                    child.m_activeSelf = false;
                    value = child;
                }
                else if (typeof(Component).IsAssignableFrom(ft))
                {
                    if (owner == null || ft.IsAbstract || ft == typeof(Component) || depth >= MaxPlaceholderDepth || chain.Contains(ft)) continue;
                    // Unity leaves an unassigned component reference null, whereas here it gets a
                    // new child carrying that component, and that component is filled in turn.
                    var child = NewChild(owner, f.Name, IsUiType(ft));
                    var c = child.AddComponent(ft);
                    if (!ft.IsInstanceOfType(c)) continue;
                    value = c;
                    chain.Add(ft);
                    foreach (var other in child.m_components.ToArray())
                        if (IsGameType(other.GetType())) FillPlaceholders(other, child, depth + 1, chain);
                    chain.Remove(ft);
                }
                else if (typeof(Object).IsAssignableFrom(ft))
                {
                    if (ft.IsAbstract) continue;
                    // Unity leaves an unassigned asset reference null, whereas here it gets a new
                    // blank asset named after the field, with a 2×2 texture for texture fields.
                    var blank = ft == typeof(Texture2D) || ft == typeof(Texture) ? new Texture2D(2, 2) : (Object)SerializedData.New(ft);
                    if (blank == null) continue;
                    blank.name = f.Name;
                    value = blank;
                }
                else if (SerializedData.IsPlainSerializable(ft) && !ft.IsValueType && depth < MaxPlaceholderDepth)
                {
                    value = SerializedData.New(ft);
                    FillPlaceholders(value, owner, depth + 1, chain);
                }
                else continue;
                f.SetValue(target, value);
            }
        }

        static GameObject NewChild(GameObject owner, string name, bool rect)
        {
            var child = new GameObject(name, rect || owner.m_transform is RectTransform ? new[] { typeof(RectTransform) } : null);
            child.m_transform.SetParent(owner.m_transform, false);
            return child;
        }
    }
}
