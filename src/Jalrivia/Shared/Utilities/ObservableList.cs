/*
 * Wraps a private List and notifies subscribed actions after it changes, passing them the live
 * internal list. Insert, RemoveAt, Add, Clear, the indexer setter and a successful Remove call
 * Changed. StopUpdate suppresses notifications while the changes still apply. StartUpdate turns
 * them back on and always fires one notification, so a batch of edits can send a single update.
 */
using System;
using System.Collections;
using System.Collections.Generic;


namespace Jalrivia.Shared.Utilities
{
    /*!
     * \brief Wrapper class around .NET generic list that supports callbacks on updated values.
     */
    public class ObservableList<T> : IList<T>
    {
        protected Action<List<T>> onChange;
        private List<T> internalList;
        private bool enabledUpdate = true;

        public ObservableList(List<T> externalList)
        {
            // Copies by index into a list sized to match; the new list is separate, but its items
            // are shared.
            int count = externalList.Count;
            this.internalList = new List<T>(count);
            for (int i = 0; i < count; i++)
            {
                this.internalList.Add(externalList[i]);
            }
        }

        public ObservableList()
        {
            this.internalList = new List<T>();
        }
    
        /// <summary>
        /// With callWithInitialValue, only the new action is called at once; its call is not
        /// blocked by StopUpdate.
        /// </summary>
        public void Connect(Action<List<T>> a_newAction, bool callWithInitialValue = false)
        {
            onChange += a_newAction;
        
            if (callWithInitialValue)
            {
                a_newAction(internalList);
            }
        }

        public void Disconnect(Action<List<T>> a_newAction)
        {
            onChange -= a_newAction;
        }
    
        /* IList<T> */

        public void StopUpdate() {
            // Does not nest: after two StopUpdate calls, one StartUpdate resumes notifications.
            this.enabledUpdate = false;
        }
    
        public void StartUpdate() {
            this.enabledUpdate = true;
            // Fires even if nothing changed while updates were stopped.
            this.Changed();
        }

        public int IndexOf(T item)
        {
            return internalList.IndexOf(item);
        }

        public void Insert(int index, T item)
        {
            // An out-of-range index throws before Changed, so no notification is sent.
            internalList.Insert(index, item);
            this.Changed();
        }

        public void RemoveAt(int index)
        {
            internalList.RemoveAt(index);
            this.Changed();
        }

        public void Add(T item)
        {
            internalList.Add(item);
            this.Changed();
        }

        public void Clear()
        {
            internalList.Clear();
            this.Changed();
        }

        public bool Contains(T item)
        {
            return internalList.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            internalList.CopyTo(array, arrayIndex);
        }

        public bool Remove(T item)
        {
            var retVal =  internalList.Remove(item);
            // Notifies only when an item was actually removed.
            if (retVal) {
                this.Changed();
            }
            return retVal;
        }
    
        public IEnumerator<T> GetEnumerator()
        {
            return internalList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return internalList.GetEnumerator();
        }

        public int Count
        {
            get { return internalList.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public T this[int index]
        {
            get
            {
                return internalList[index];
            }
            set
            {
                // Notifies even when the same value is assigned again.
                internalList[index] = value;
                this.Changed();
            }
        }

        /// <summary>
        /// Sends no notification, and returns default(T) when nothing matches.
        /// </summary>
        public T Find(Predicate<T> match)
        {
            return internalList.Find(match);
        }
    
        private void Changed()
        {
            // Both the batching flag and at least one listener are needed for a notification.
            if (enabledUpdate && onChange != null)
            {
                onChange(internalList);
            }
        }
    }
}
