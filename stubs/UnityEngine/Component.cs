// Stand-in for the Unity engine: Component and Behaviour (a part attached to a GameObject).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject m_go;

        /// <summary>
        /// A destroyed component still gives its GameObject here, and transform below still
        /// answers, because destruction in this stub only flags the component. Unity throws
        /// MissingReferenceException when a destroyed object is accessed this way.
        /// </summary>
        public GameObject gameObject => m_go;
        public Transform transform => m_go?.m_transform;
        internal override string GetName() => m_go != null ? m_go.name : base.GetName();
        internal override void SetName(string value) { if (m_go != null) m_go.name = value; else base.SetName(value); }
        public string tag { get => m_go.tag; set => m_go.tag = value; }
        public bool CompareTag(string tag) => m_go.CompareTag(tag);

        public T GetComponent<T>() => m_go.GetComponent<T>();
        public Component GetComponent(Type type) => m_go.GetComponent(type);
        public Component GetComponent(string type) => m_go.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => m_go.TryGetComponent(out component);
        public T[] GetComponents<T>() => m_go.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => m_go.GetComponents(results);
        public Component[] GetComponents(Type type) => m_go.GetComponents(type);
        public T GetComponentInChildren<T>() => m_go.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => m_go.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type) => m_go.GetComponentInChildren(type);
        public Component GetComponentInChildren(Type type, bool includeInactive) => m_go.GetComponentInChildren(type, includeInactive);
        public T[] GetComponentsInChildren<T>() => m_go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_go.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(List<T> results) => m_go.GetComponentsInChildren(results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => m_go.GetComponentsInChildren(includeInactive, results);
        public Component[] GetComponentsInChildren(Type type) => m_go.GetComponentsInChildren(type);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) => m_go.GetComponentsInChildren(type, includeInactive);
        public T GetComponentInParent<T>() => m_go.GetComponentInParent<T>();
        public T GetComponentInParent<T>(bool includeInactive) => m_go.GetComponentInParent<T>(includeInactive);
        public Component GetComponentInParent(Type type) => m_go.GetComponentInParent(type);
        public T[] GetComponentsInParent<T>() => m_go.GetComponentsInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive) => m_go.GetComponentsInParent<T>(includeInactive);

        public void SendMessage(string methodName) => m_go.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => m_go.SendMessage(methodName, value);
        public void SendMessage(string methodName, SendMessageOptions options) => m_go.SendMessage(methodName, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => m_go.SendMessage(methodName, value, options);
        public void SendMessageUpwards(string methodName) => m_go.SendMessageUpwards(methodName);
        public void SendMessageUpwards(string methodName, object value) => m_go.SendMessageUpwards(methodName, value);
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) => m_go.SendMessageUpwards(methodName, value, options);
        public void BroadcastMessage(string methodName) => m_go.BroadcastMessage(methodName);
        public void BroadcastMessage(string methodName, object parameter) => m_go.BroadcastMessage(methodName, parameter);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => m_go.BroadcastMessage(methodName, options);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => m_go.BroadcastMessage(methodName, parameter, options);
    }

    public partial class Behaviour : Component
    {
        internal bool m_enabled = true;
        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                EngineHost.EnabledChanged(this);
            }
        }
        public bool isActiveAndEnabled => m_enabled && m_go != null && m_go.activeInHierarchy;
    }
}
