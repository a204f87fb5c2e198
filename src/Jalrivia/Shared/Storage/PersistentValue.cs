/*
 * Wraps one typed setting as an ObservableValue backed by either KeyValueStorage
 * (DataStore.Secure) or PlayerPrefs. The constructor chain fills in the Secure and High defaults,
 * picks the TypeConverter for T, and reads the stored string once into currentValue, falling back
 * to the default. Setting Value converts it to a string and writes it, then invokes onChange. Only
 * High priority in the Secure store schedules a disk write right away.
 */
using UnityEngine;
using System;
using System.ComponentModel;

namespace Jalrivia.Shared.Storage
{
    using Jalrivia.Shared.Threading;
    using Jalrivia.Shared.Utilities;

    public class PersistentValue<T> : ObservableValue<T>, IPersistentValue
    {
        private TypeConverter converter;
        private T defaultValue;
        private T currentValue;
        private Priority priority;

        public DataStore Store { get; private set; }
        public string Key { get; private set; }

        /// <summary>
        /// Writes through to the store before notifying listeners, so onChange handlers that read
        /// storage already see the new value.
        /// </summary>
        public override T Value 
        {
            get { return currentValue; }
            set 
            {
                SetValue(value);

                if(onChange != null)
                {
                    onChange(value);
                }
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        public PersistentValue(string key, T defaultValue = default(T))
            :this(Storage.Priority.High, key, defaultValue)
        {
            /* do nothing */
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="priority"></param>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        public PersistentValue(Priority priority, string key, T defaultValue = default(T))
            : this(DataStore.Secure, priority, key, defaultValue)
        {
            /* do nothing */
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="store"></param>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        public PersistentValue(DataStore store, string key, T defaultValue = default(T))
            : this(store, Storage.Priority.High, key, defaultValue)
        {
            /* do nothing */
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="store"></param>
        /// <param name="priority"></param>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        public PersistentValue(DataStore store, Priority priority, string key, T defaultValue = default(T))
        {
            Store = store;

            // Only the Secure store requires construction on the main thread; PlayerPrefs-backed
            // values skip this check.
            if (store == DataStore.Secure && !MainThreadDispatcher.IsMainThread())
            {
                Debug.LogError("Can't use PersistentValue outside main thread!!! Key: " + key);
                throw new Exception("Can't use PersistentValue outside main thread!!!");
            }

            this.priority = priority;
            Key = key;
            // The converter is chosen from T, e.g. Int32Converter for int, and is used for both
            // parsing and formatting.
            converter = TypeDescriptor.GetConverter(typeof(T));
            this.defaultValue = defaultValue;
            // Must come after the assignments above, because it reads Store, Key and defaultValue.
            EvaluateCurrentValue();
        }

        public Priority Priority()
        {
            return priority;
        }

        /// <summary>
        /// Removes the stored entry and resets the in-memory value without calling onChange. A
        /// Secure deletion only marks the data dirty and is written by a later save.
        /// </summary>
        public void DeleteValue()
        {
            if (Store == DataStore.Secure)
            {
                KeyValueStorage.DeleteKeyValue(Key);
            }
            else
            {
                PlayerPrefs.DeleteKey(Key);
            }

            currentValue = defaultValue;
        }

        /// <summary>
        /// Unlike DeleteValue, this goes through the Value setter, so the default is stored as an
        /// explicit entry and listeners are notified.
        /// </summary>
        public void ResetValue()
        {
            this.Value = this.defaultValue;
        }

        public void Flush() { }

        // for AOT compile purposes
        static Int64Converter _unusedInt64 = new Int64Converter();
        static Int32Converter _unusedInt32 = new Int32Converter();
        static SingleConverter _unusedSingle = new SingleConverter();
        static DoubleConverter _unusedDouble = new DoubleConverter();
        static StringConverter _unusedString = new StringConverter();
        static DateTimeConverter _unusedDateTime = new DateTimeConverter();

        /// <summary>
        /// When no entry exists, the default goes through the Value setter, so it is written to the
        /// store and onChange fires if one is set. Otherwise the stored string is parsed without
        /// writing anything back.
        /// </summary>
        private void EvaluateCurrentValue()
        {
            if (Store == DataStore.Secure)
            {
                // The Secure store reports absence as a null lookup, while PlayerPrefs uses
                // HasKey.
                var itHas = KeyValueStorage.GetValue(Key) != null;

                if (!itHas)
                {
                    this.Value = defaultValue;
                    return;
                }
            }
            else
            {
                var itHas = PlayerPrefs.HasKey(Key);

                if (!itHas)
                {
                    this.Value = defaultValue;
                    return;
                }
            }

            currentValue = GetPersistedValue();
        }

        private T GetPersistedValue()
        {
            T val = defaultValue;
            var savedString = GetSavedString();

            // A missing or empty string keeps the default, and so does a converter failure, which
            // is logged instead.
            if (savedString != null && savedString.Length > 0)
            {
                try
                {
                    val = (T)converter.ConvertFrom(savedString);
                }
                catch (Exception e)
                {
                    //if we fail to parse (e.g. user switching accounts when presets havent finished downloading)
                    //we just fallback to the default value
                    Debug.LogError("Failed to parse: " + e);
                }
            }

            return val;
        }

        private string GetSavedString()
        {
            if (Store == DataStore.Secure)
            {
                return KeyValueStorage.GetValue(Key);
            }
            else
            {
                return PlayerPrefs.GetString(Key);
            }
        }

        private void SetValue(T value)
        {
            currentValue = value;

            if (Store == DataStore.Secure)
            {
                if (priority == Storage.Priority.High)
                {
                    // High priority calls SetValueAndSave, which schedules a background write if
                    // the string changed. Any other priority only updates memory and waits for the
                    // periodic or pause-time save.
                    KeyValueStorage.SetValueAndSave(Key, converter.ConvertTo(currentValue, typeof(string)) as string);
                }
                else
                {
                    KeyValueStorage.SetValue(Key, converter.ConvertTo(currentValue, typeof(string)) as string);
                }
            }
            else
            {
                // Flush is empty, so PlayerPrefs values are not saved explicitly here.
                PlayerPrefs.SetString(Key, converter.ConvertTo(currentValue, typeof(string)) as string);
            }
        }
    }
}
