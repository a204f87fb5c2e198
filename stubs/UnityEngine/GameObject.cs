// Stand-in for the Unity engine: GameObject (hierarchy node, components, activation, Find).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_inScene;          // false for prefab assets loaded by Resources
        internal SceneData m_scene;       // for root objects: the scene that holds them
        string m_tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            SetName(name);
            bool rect = false;
            if (components != null) foreach (var t in components) if (typeof(RectTransform).IsAssignableFrom(t)) rect = true;
            m_transform = rect ? new RectTransform() : Transform.Create();
            m_transform.m_go = this;
            m_components.Add(m_transform);
            if (!EngineHost.BuildingAsset) EngineHost.EnterScene(this);
            if (components != null) foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public GameObject gameObject => this;
        public Transform transform => m_transform;
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => m_activeSelf && m_inScene && !m_destroyed && (m_transform.m_parent == null || m_transform.m_parent.m_go.activeInHierarchy);
        public bool isStatic { get; set; }
        /// <summary>
        /// This stores any int, unlike Unity, which rejects layers outside 0 to 31 with an error.
        /// </summary>
        public int layer { get; set; }
        public string tag { get => m_tag; set => m_tag = value ?? "Untagged"; }
        public bool CompareTag(string tag) => m_tag == tag;
        public Scene scene { get { var r = m_transform.root.m_go; return r.m_inScene ? new Scene(r.m_scene) : default; } }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            bool now = activeInHierarchy;
            if (!was && now) EngineHost.Activate(this);
            else if (was && !now) EngineHost.Deactivate(this);
        }

        // Components
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType) => EngineHost.AddComponent(this, componentType);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (var c in m_components) if (!c.m_destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() { var l = new List<T>(); GetComponents(l); return l.ToArray(); }
        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var c in m_components) if (!c.m_destroyed && c is T t) results.Add(t);
        }
        public Component[] GetComponents(Type type)
        {
            var l = new List<Component>();
            foreach (var c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) l.Add(c);
            return l.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy && m_inScene) return null;
            var c = GetComponent(type);
            if (c != null) return c;
            foreach (var child in m_transform.m_children)
            {
                c = child.m_go.GetComponentInChildren(type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); GetComponentsInChildren(includeInactive, l); return l.ToArray(); }
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            if (includeInactive || !m_inScene || activeInHierarchy) CollectInChildren(includeInactive, results);
        }
        void CollectInChildren<T>(bool includeInactive, List<T> results)
        {
            if (!includeInactive && !m_activeSelf) return;
            foreach (var c in m_components) if (!c.m_destroyed && c is T t) results.Add(t);
            foreach (var child in m_transform.m_children) child.m_go.CollectInChildren(includeInactive, results);
        }
        public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren(type, false);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var l = new List<Component>();
            GetComponentsInChildren(includeInactive, l);
            return l.FindAll(c => type.IsInstanceOfType(c)).ToArray();
        }

        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
        public Component GetComponentInParent(Type type) => GetComponentInParent(type, false);
        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (var t = m_transform; t != null; t = t.m_parent)
            {
                if (!includeInactive && m_inScene && !t.m_go.activeInHierarchy) continue;
                var c = t.m_go.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var l = new List<T>();
            for (var t = m_transform; t != null; t = t.m_parent)
            {
                if (!includeInactive && m_inScene && !t.m_go.activeInHierarchy) continue;
                foreach (var c in t.m_go.m_components) if (!c.m_destroyed && c is T x) l.Add(x);
            }
            return l.ToArray();
        }

        // Messages, by reflection on the components' methods.
        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!EngineHost.SendMessage(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessageUpwards(string methodName) => SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessageUpwards(string methodName, object value) => SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessageUpwards(string methodName, SendMessageOptions options) => SendMessageUpwards(methodName, null, options);
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            for (var t = m_transform; t != null; t = t.m_parent) any |= EngineHost.SendMessage(t.m_go, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            if (!Broadcast(methodName, parameter) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
        bool Broadcast(string methodName, object parameter)
        {
            if (!activeInHierarchy) return false;
            bool any = EngineHost.SendMessage(this, methodName, parameter);
            foreach (var child in m_transform.m_children.ToArray()) any |= child.m_go.Broadcast(methodName, parameter);
            return any;
        }

        // Finding objects of the scene (active ones only).
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string first = slash < 0 ? path : path.Substring(0, slash);
                foreach (var root in EngineHost.RootObjects)
                {
                    if (root.name != first || !root.activeInHierarchy) continue;
                    if (slash < 0) return root;
                    var t = root.m_transform.Find(path.Substring(slash + 1));
                    if (t != null && t.m_go.activeInHierarchy) return t.m_go;
                }
                return null;
            }
            foreach (var go in EngineHost.AllObjects) if (go.activeInHierarchy && go.name == name) return go;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var l = new List<GameObject>();
            // Any tag string is simply compared, so an undefined tag gives an empty array here,
            // unlike Unity, which throws for a tag not defined in the project.
            foreach (var go in EngineHost.AllObjects) if (go.activeInHierarchy && go.m_tag == tag) l.Add(go);
            return l.ToArray();
        }

    }
}
