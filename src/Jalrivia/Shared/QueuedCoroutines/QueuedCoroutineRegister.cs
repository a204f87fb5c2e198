/*
 * Keeps every registered QueuedCoroutine in a list, which the manager polls and removes entries
 * from. A map from Routine to its latest registration supports lookup. CollectParents scans the
 * list for routines whose Dependencies contain a given one.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Jalrivia.Shared.QueuedCoroutines
{
    public class QueuedCoroutineRegister : IQueuedCoroutineRegister
    {
        private List<QueuedCoroutine> routines = new List<QueuedCoroutine>();
        private Dictionary<Routine, QueuedCoroutine> routineMap = new Dictionary<Routine, QueuedCoroutine>();

        public void Register(QueuedCoroutine qr)
        {
            routines.Add(qr);
            // If the same Routine is registered twice, both entries stay in the list, but the map
            // points only to the newest one. Entries that the manager removes from the list stay
            // in the map, so Find can still return them.
            if (!routineMap.ContainsKey(qr.Coroutine))
            {
                routineMap.Add(qr.Coroutine, qr);
            }
            else
            {
                routineMap[qr.Coroutine] = qr;
            }
        }

        public QueuedCoroutine Find(Routine routine)
        {
            if (routineMap.ContainsKey(routine))
            {
                return routineMap[routine];
            }
            return null;
        }

        /// <summary>
        /// Dependencies are matched by reference. A routine is added once for each matching
        /// dependency, so a duplicated dependency gives a duplicated parent. Only routines still in
        /// the list are found.
        /// </summary>
        public List<QueuedCoroutine> CollectParents(QueuedCoroutine qr)
        {
            List<QueuedCoroutine> list = new List<QueuedCoroutine>();

            for (int i = 0; i < routines.Count; i++)
            {
                QueuedCoroutine curQr = routines[i];
                for (int j = 0; j < curQr.Dependencies.Count; j++)
                {
                    QueuedCoroutine dependency = curQr.Dependencies[j];
                    if (dependency == qr)
                    {
                        list.Add(curQr);
                    }
                }
            }

            return list;
        }

        public List<QueuedCoroutine> Routines
        {
            get { return routines; }
        }
    }
}
