/*
 * Queue wraps a routine, resolves each routine it depends on to the QueuedCoroutine already
 * registered for it, and registers the new entry with the static register. Initialize must set
 * that register before any Queue call, or Queue throws on the null field. IsPending and IsReady
 * are derived from the IsExecuting and HasExecuted flags, which whatever runs the queue has to
 * set.
 */
using System.Collections;
using System.Collections.Generic;

namespace Jalrivia.Shared.QueuedCoroutines
{
    public delegate IEnumerator Routine();

    public interface IQueuedCoroutineRegister
    {
        void Register(QueuedCoroutine qr);
        QueuedCoroutine Find(Routine routine);
        List<QueuedCoroutine> CollectParents(QueuedCoroutine qr);
        List<QueuedCoroutine> Routines { get; }
    }

    /// <summary>
    /// A coroutine that QueuedCoroutineManager starts once every coroutine it depends on has run
    /// to its end.
    /// </summary>
    public class QueuedCoroutine
    {
        private static IQueuedCoroutineRegister register;

        public Routine Coroutine { get; private set; }
        public List<QueuedCoroutine> Dependencies { get; private set; }
        public bool IsExecuting { get; set; }
        public bool HasExecuted { get; set; }

        public bool IsPending { get { return !IsExecuting && !HasExecuted; } }
        /// <summary>
        /// True when there are no dependencies, since TrueForAll on an empty list returns true.
        /// </summary>
        public bool IsReady { get { return Dependencies.TrueForAll(d => d.HasExecuted); } }

        private QueuedCoroutine(Routine coroutine)
        {
            Coroutine = coroutine;
            Dependencies = new List<QueuedCoroutine>();
        }

        public static void Initialize(IQueuedCoroutineRegister registerInstance)
        {
            register = registerInstance;
        }

        /// <summary>
        /// Queues coroutine to run after the queued routines given in dependsOn.
        /// </summary>
        public static QueuedCoroutine Queue(Routine coroutine, params Routine[] dependsOn)
        {
            var qr = new QueuedCoroutine(coroutine);
            foreach (var routine in dependsOn)
            {
                var dependency = register.Find(routine);
                // A routine that was never queued is skipped without error, so the new entry does
                // not wait for it; a dependency therefore has to be queued before anything that
                // depends on it.
                if (dependency != null) qr.Dependencies.Add(dependency);
            }
            register.Register(qr);
            return qr;
        }
    }
}
