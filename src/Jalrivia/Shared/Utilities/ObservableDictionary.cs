/*
 * Wraps a private Dictionary and notifies subscribed actions after it changes. Connect and
 * Disconnect add and remove actions on a multicast delegate. The indexer setter, both Adds, Clear,
 * a successful Remove and an Update that changes something call Changed. Changed passes the
 * internal dictionary itself to every listener. Reads pass straight through, and a listener that
 * edits the dictionary it receives bypasses notification.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Jalrivia.Shared.Utilities
{
    /*!
     * \brief Wrapper class around .NET generic Dictionary that supports callbacks on updated values.
     */
    public class ObservableDictionary<K, V> : IDictionary<K, V>
    {
        /// <summary>
        /// Filled by copying entries, so later edits to a source dictionary do not affect it;
        /// values are shared, not cloned.
        /// </summary>
        private Dictionary<K, V> internalDict;
        protected Action<Dictionary<K, V>> OnChange;

        public ObservableDictionary(Dictionary<K, V> externalDict)
        {
            internalDict = new Dictionary<K, V>();
            foreach (KeyValuePair<K, V> item in externalDict)
            {
                // The source's key comparer is not carried over, so a case-insensitive source
                // becomes case-sensitive here.
                internalDict[item.Key] = item.Value;
            }
        }

        public ObservableDictionary()
        {
            internalDict = new Dictionary<K, V>();
        }

        // Notify the listeners.
        private void Changed()
        {
            if (OnChange != null)
            {
                OnChange(internalDict);
            }
        }

        /// <summary>
        /// With callWithInitialValue, only the new action is called at once, not the existing
        /// listeners; connecting the same action twice makes it run twice per change.
        /// </summary>
        public void Connect(Action<Dictionary<K, V>> a_newAction, bool callWithInitialValue = false)
        {
            OnChange += a_newAction;

            if (callWithInitialValue)
            {
                a_newAction(internalDict);
            }
        }

        public void Disconnect(Action<Dictionary<K, V>> a_newAction)
        {
            OnChange -= a_newAction;
        }
    
        /* BEGIN IDictionary<K, V> */
        public V this[K key]
        {
            get
            {
                return internalDict[key];
            }
            set
            {
                // Notifies even when the stored value is unchanged.
                internalDict[key] = value;
                this.Changed();
            }
        }

        /*
        * 
        * ICollection<KeyValuePair<K, V>>
        * 
        */
        public int Count
        {
            get { return internalDict.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        /*IDictionary<K, V,>*/
        public ICollection<K> Keys
        {
            get { return internalDict.Keys; }
        }

        public ICollection<V> Values
        {
            get { return internalDict.Values; }
        }

        public void Add(KeyValuePair<K, V> item)
        {
            ((ICollection<KeyValuePair<K, V>>)internalDict).Add(item);
            this.Changed();
        }

        public void Add(K key, V value)
        {
            // A duplicate key throws before Changed, so a failed Add sends no notification.
            internalDict.Add(key, value);
            this.Changed();
        }

        public void Clear()
        {
            // Notifies even when the dictionary was already empty.
            internalDict.Clear();
            this.Changed();
        }

        public bool Contains(KeyValuePair<K, V> item)
        {
            return ((ICollection<KeyValuePair<K, V>>)internalDict).Contains(item);
        }

        public bool ContainsKey(K key)
        {
            return internalDict.ContainsKey(key);
        }

        public void CopyTo(KeyValuePair<K, V>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<K, V>>)internalDict).CopyTo(array, arrayIndex);
        }

        public IEnumerator<KeyValuePair<K, V>> GetEnumerator()
        {
            return (IEnumerator<KeyValuePair<K, V>>)internalDict.GetEnumerator();
        }

        public bool Remove(KeyValuePair<K, V> item)
        {
            var retVal = ((ICollection<KeyValuePair<K, V>>)internalDict).Remove(item);
            // Notifies only if an entry was removed; the pair form needs both key and value to
            // match.
            if (retVal)
            {
                this.Changed();
            }
            return retVal;
        }

        public bool Remove(K key)
        {
            var retVal = internalDict.Remove(key);
            if (retVal)
            {
                this.Changed();
            }
            return retVal;
        }

        public bool TryGetValue(K key, out V value)
        {
            return internalDict.TryGetValue(key, out value);
        }
        /* END IDictionary<K, V> */

        /* BEGIN IEnumerable */
        IEnumerator IEnumerable.GetEnumerator()
        {
            return (IEnumerator)internalDict.GetEnumerator();
        }
        /* END IEnumerable */

        public void Update(Dictionary<K, V> externalDict)
        {
            // Adds new keys and overwrites existing ones, but never removes keys missing from
            // externalDict. There is at most one notification per call: internal {a:1} updated
            // with {a:1,b:2} notifies once, and with {a:1} it does not notify.
            bool changed = false;
        
            foreach (KeyValuePair<K, V> item in externalDict)
            {
                if (!internalDict.ContainsKey(item.Key))
                {
                    changed = true;
                    internalDict.Add(item.Key, item.Value);
                }
                else
                {
                    if (!object.Equals(item.Value, internalDict[item.Key]))
                    {
                        changed = true;
                    }
                    // Assigns even when the values are equal, so an equal but distinct object
                    // still replaces the stored one.
                    internalDict[item.Key] = item.Value;
                }
            }
        
            if (changed) {
                this.Changed();
            }
        }
    }
}
