// Stand-in for the Unity engine: coroutine handles and the yield instructions (run by EngineHost).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class YieldInstruction { }

    public sealed partial class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_root;
        internal string m_methodName;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal object m_wait;          // what the top routine yielded last
        internal int m_waitFrame;        // frame in which it yielded
        internal float m_waitUntil;      // for WaitForSeconds
        internal bool m_done;
        internal Coroutine() { }
    }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed partial class WaitForEndOfFrame : YieldInstruction { }

    public abstract partial class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public partial class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_until = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_until < 0f) m_until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < m_until) return true;
                m_until = -1f;
                return false;
            }
        }
    }

    // An operation that completes later (scene loads, resource loads, web requests).
    public partial class AsyncOperation : YieldInstruction
    {
        volatile bool m_isDone;
        Action<AsyncOperation> m_completed;
        public bool isDone => m_isDone;
        public virtual float progress => m_isDone ? 1f : 0f;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed
        {
            add { if (m_isDone) value(this); else m_completed += value; }
            remove { m_completed -= value; }
        }
        // Marks the operation done; called on the main thread (from EngineHost.Frame or the caller).
        internal void Complete()
        {
            if (m_isDone) return;
            m_isDone = true;
            var c = m_completed;
            m_completed = null;
            try { c?.Invoke(this); } catch (Exception e) { EngineHost.Report(e); }
        }
        internal void MarkDone() { m_isDone = true; }
        // From a worker thread: isDone turns true at once, the completed event runs on the main thread.
        internal void CompleteFromThread()
        {
            m_isDone = true;
            EngineHost.Post(() =>
            {
                var c = m_completed;
                m_completed = null;
                c?.Invoke(this);
            });
        }
    }

    public partial class ResourceRequest : AsyncOperation
    {
        internal Object m_asset;
        public Object asset => m_asset;
    }
}
