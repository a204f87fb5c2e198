// Stand-in for the Unity engine: MonoBehaviour (script base: messages, coroutines, Invoke).
using System;
using System.Collections;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_enableCalled, m_started;

        /// <summary>
        /// Only stored here, whereas in Unity setting it false skips the GUI layout pass for this
        /// script's OnGUI.
        /// </summary>
        public bool useGUILayout { get; set; } = true;

        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var routine = EngineHost.CallByName(this, methodName, value) as IEnumerator;
            if (routine == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return EngineHost.StartCoroutine(this, routine, methodName);
        }
        public void StopCoroutine(IEnumerator routine) => EngineHost.StopCoroutines(this, c => c.m_root == routine);
        public void StopCoroutine(Coroutine routine) => EngineHost.StopCoroutines(this, c => c == routine);
        public void StopCoroutine(string methodName) => EngineHost.StopCoroutines(this, c => c.m_methodName == methodName);

        public void Invoke(string methodName, float time) => EngineHost.AddInvoke(this, methodName, time, -1f);
        public void CancelInvoke() => EngineHost.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => EngineHost.CancelInvoke(this, methodName);
        public bool IsInvoking() => EngineHost.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => EngineHost.IsInvoking(this, methodName);
    }
}
