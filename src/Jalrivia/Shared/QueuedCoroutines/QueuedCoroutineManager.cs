/*
 * Runs queued coroutines from a GameObject that persists across scenes. Initialize creates that
 * object. Awake builds a register, hands it to QueuedCoroutine, and starts a loop that runs once
 * per frame end. Each pass starts every registered routine whose IsReady and IsPending both hold,
 * and removes it from the register's list. Execute sets IsExecuting before the routine runs and
 * sets HasExecuted only after it finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Jalrivia.Shared.QueuedCoroutines
{
    public class QueuedCoroutineManager : MonoBehaviour
    {
        private IQueuedCoroutineRegister registerInstance;

        public static void Initialize()
        {
            GameObject go = new GameObject("QueuedCoroutines");
            DontDestroyOnLoad(go);
            go.AddComponent<QueuedCoroutineManager>();
        }

        private void Awake()
        {
            registerInstance = new QueuedCoroutineRegister();
            QueuedCoroutine.Initialize(registerInstance);
            StartCoroutine(ProcessQueue());
        }

        private IEnumerator ProcessQueue()
        {
            // The loop keeps this reference to the register's own list, so routines registered
            // later show up on the next pass.
            List<QueuedCoroutine> routines = registerInstance.Routines;

            while (true)
            {
                // The loop goes backwards so that RemoveAt(i) only shifts entries that have
                // already been visited.
                for (int i = routines.Count - 1; i >= 0; i--)
                {
                    QueuedCoroutine qr = routines[i];
                    if (qr.IsReady && qr.IsPending)
                    {
                        StartCoroutine(Execute(qr));
                        // The routine leaves the list once it is started, so it is never started
                        // twice.
                        routines.RemoveAt(i);
                    }
                }

                yield return new WaitForEndOfFrame();
            }
        }

        private IEnumerator Execute(QueuedCoroutine queued)
        {
            queued.IsExecuting = true;
            yield return StartCoroutine(queued.Coroutine());
            queued.HasExecuted = true;
        }
    }
}
