/*
 * Keeps string key/value pairs in a locked in-memory dictionary and persists them to one binary
 * file under the given base path. Init loads the file once and starts a coroutine that saves every
 * 60 seconds; the static accessors throw until Init has run. Setters only mark the data dirty, and
 * Save hands the write to a background task. The file holds a version, a count, each key and value
 * passed through EncryptDecrypt, then an MD5 of the plain pairs. A version or checksum mismatch
 * deletes the file and starts empty.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

using U3D.Threading.Tasks;

namespace Jalrivia.Shared.Storage
{
    using Base;

    /// <summary>
    /// Private storage system
    /// </summary>
    public class KeyValueStorage : Singleton<KeyValueStorage>
    {
        const string FILE_NAME = "/save.dat";
        /// <summary>
        /// Written first in the file; Load discards any file whose leading number differs.
        /// </summary>
        const int clientVersion = 2;
        /// <summary>
        /// Seconds between the periodic Save calls from ScheduleSave; a call only writes if
        /// something changed since the last one.
        /// </summary>
        private const float SAVE_PERIOD = 60.0f;

        private string fullPath;
        private bool isInitialized;
        private Dictionary<string, string> data;
        /// <summary>
        /// myLock guards data and isDirty. fileLock lets only one WriteFile run at a time, so
        /// overlapping background saves never interleave in the file. WriteFile takes fileLock
        /// before myLock.
        /// </summary>
        private object myLock = new object();
        private object fileLock = new object();
        private bool isDirty;
        /// <summary>
        /// True while the app is paused and after quit; in that state every SetValue call goes
        /// straight to Save.
        /// </summary>
        bool saveImmediate;

        /// <summary>
        /// Initializes the key value store.  Must be called first.
        /// </summary>
        /// <param name="basePath">Base path.</param>
        public static void Init(string basePath)
        {
            // Later calls are ignored, even with a different basePath. isInitialized is set even
            // when loading failed, because InitInternal logs load errors instead of throwing.
            if (!Instance.isInitialized)
            {
                Instance.InitInternal(basePath + FILE_NAME);
                Instance.isInitialized = true;
            }
        }

        /// <summary>
        /// Deletes the persisted data file.
        /// </summary>
        public static void Purge(string basePath)
        {
            // Only the file is removed; the in-memory dictionary and isInitialized stay as they
            // are, so the next write puts the current data back.
            System.IO.File.Delete(basePath + FILE_NAME);
        }

        /// <summary>
        /// Saves the key value data to disk.
        /// </summary>
        public static void ForceSave()
        {
            Instance.Save();
        }

        /// <summary>
        /// Sets the value and immediately persists it.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public static void SetValueAndSave(string key, string value)
        {
            KeyValueStorage.SetValue(key, value);
            // Save writes only if SetValue actually changed something, so storing an identical
            // value causes no disk work.
            Instance.Save();
        }

        /// <summary>
        /// Set an in memory value, does not persist to disk.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public static void SetValue(string key, string value)
        {
            CheckIfInstantiated();
            Instance.SetValueInternal(key, value);
        }

        /// <summary>
        /// Gets a value by key.
        /// </summary>
        /// <returns>The value.</returns>
        /// <param name="key">Key.</param>
        public static string GetValue(string key)
        {
            CheckIfInstantiated();
            return Instance.GetValueInternal(key);
        }

        /// <summary>
        /// Deletes the key value.
        /// </summary>
        /// <param name="key">Key.</param>
        public static void DeleteKeyValue(string key)
        {
            CheckIfInstantiated();
            // A null value is the removal signal in SetValueInternal; deleting an absent key
            // changes nothing.
            Instance.SetValueInternal(key, null);
        }

        /// <summary>
        /// Gets the entire dictionary
        /// </summary>
        /// <returns>The data.</returns>
        public static Dictionary<string, string> GetData()
        {
            CheckIfInstantiated();
            // Returns the dictionary object the store itself uses, so changes made to it are
            // written out with the next save that a flagged change triggers.
            return Instance.GetDataInternal();
        }

        /// <summary>
        /// Sets the entire dictionary.
        /// </summary>
        /// <param name="newData">New data.</param>
        public static void SetData(Dictionary<string, string> newData)
        {
            CheckIfInstantiated();
            // Replaces the whole dictionary, marks it dirty and schedules a write at once,
            // regardless of saveImmediate.
            Instance.SetDataInternal(newData);
        }

        private static void CheckIfInstantiated()
        {
            if (!Instance.isInitialized)
            {
                throw new Exception("KeyValueStorage not initialized");
            }
        }

        /// <summary>
        /// Load errors are logged rather than rethrown, so Init always finishes and starts the
        /// periodic save.
        /// </summary>
        private void InitInternal(string fp)
        {
            fullPath = fp;

            try
            {
                Load();
            }
            catch (Exception exp)
            {
                D.Log(exp);
            }

            // isDirty starts false so that the first scheduled save does not rewrite data that was
            // just loaded.
            isDirty = false;
            saveImmediate = false;
            StartCoroutine(ScheduleSave());
        }

        private string GetValueInternal(string key)
        {
            lock (myLock)
            {
                if (this.data.ContainsKey(key))
                {
                    return this.data[key];
                }
            }

            return null;
        }

        private Dictionary<string, string> GetDataInternal()
        {
            lock (myLock)
            {
                return this.data;
            }
        }

        private void SetDataInternal(Dictionary<string, string> newData)
        {
            lock (myLock)
            {
                this.data = newData;
                isDirty = true;
                Save();
            }
        }

        private void SetValueInternal(string key, string value)
        {
            lock (myLock)
            {
                if (value == null)
                {
                    if (this.data.ContainsKey(key))
                    {
                        this.data.Remove(key);
                        isDirty = true;
                    }
                }
                else
                {
                    if (this.data.ContainsKey(key))
                    {
                        // Writing an equal string leaves isDirty unchanged, so no save follows.
                        if (data[key] != value)
                        {
                            this.data[key] = value;
                            isDirty = true;
                        }
                    }
                    else
                    {
                        this.data.Add(key, value);
                        isDirty = true;
                    }
                }
            }

            // With saveImmediate set, each change is handed to Save straight away instead of
            // waiting up to SAVE_PERIOD seconds.
            if (saveImmediate)
            {
                Save();
            }
        }

        private void Load()
        {
            lock (myLock)
            {
                if (File.Exists(fullPath))
                {
                    var fs = File.OpenRead(fullPath);
                    string exceptionMessage = null;
                    try
                    {
                        using (var reader = new BinaryReader(fs))
                        {
                            int version = reader.ReadInt32();

                            // On a version mismatch the stored pairs are not read; the failure
                            // path below deletes the file and leaves an empty store.
                            if (version != clientVersion)
                            {
                                this.data = new Dictionary<string, string>();
                                exceptionMessage = string.Format("KeyValueStorage error: Version mismatch, expected {0} found {1}", clientVersion, version);
                            }
                            else
                            {
                                int count = reader.ReadInt32();
                                // The count read from the file only sizes the dictionary; the loop
                                // then reads exactly that many key/value pairs.
                                this.data = new Dictionary<string, string>(count);

                                StringBuilder sb = new StringBuilder();
                                for (int i = 0; i < count; ++i)
                                {
                                    // Each string was written with BinaryWriter's length prefix.
                                    // Running it through EncryptDecrypt again restores the plain
                                    // text.
                                    string key = EncryptDecrypt(reader.ReadString());
                                    string value = EncryptDecrypt(reader.ReadString());
                                    // The checksum input is each plain key followed by its value,
                                    // in file order. For example, pairs (a,1) and (b,2) hash the
                                    // string a1b2, just as WriteFile builds it.
                                    sb.Append(key).Append(value);
                                    // A duplicate key in the file throws here and is treated like
                                    // any other read failure.
                                    data.Add(key, value);
                                }

                                var byteLength = reader.ReadInt32();
                                byte[] externalChecksum = reader.ReadBytes(byteLength);
                                byte[] internalChecksum = Hash(sb.ToString());

                                // Any difference in length or bytes clears the loaded pairs and
                                // marks the load as failed.
                                if (!ByteArrayCompare(externalChecksum, internalChecksum))
                                {
                                    this.data.Clear();
                                    exceptionMessage = "KeyValueStorage error: Checksum validation failed";
                                }
                            }
                        }
                    }
                    catch (Exception exp)
                    {
                        // Read errors such as a truncated file end up here too, and are handled
                        // the same way as a checksum failure.
                        exceptionMessage = exp.Message;
                    }

                    // Every failure deletes the file, resets to an empty dictionary and throws;
                    // InitInternal logs the exception.
                    if (exceptionMessage != null)
                    {
                        File.Delete(fullPath);
                        this.data = new Dictionary<string, string>();
                        throw new Exception(exceptionMessage);
                    }
                }
                else
                {
                    this.data = new Dictionary<string, string>();
                }
            }
        }

        /// <summary>
        /// isDirty is cleared as soon as the write is scheduled, not when it finishes. The
        /// background WriteFile reads data under myLock when it runs, so it also picks up changes
        /// made in between.
        /// </summary>
        private void Save()
        {
            lock (myLock)
            {
                if (isDirty)
                {
                    Task.Run(() => 
                    {
                        WriteFile();
                    });

                    this.isDirty = false;
                }
            }
        }

        /// <summary>
        /// File.Create truncates any existing file. myLock is held only while the pairs are
        /// written, so setters wait only for that part, not for hashing or closing the file.
        /// </summary>
        private void WriteFile()
        {
            lock (fileLock)
            {
                var fs = File.Create(fullPath);
                using (var writer = new BinaryWriter(fs))
                {
                    writer.Write(clientVersion);
                    StringBuilder sb = new StringBuilder();

                    lock (myLock)
                    {
                        writer.Write(data.Count);

                        foreach (var kvp in data)
                        {
                            sb.Append(kvp.Key).Append(kvp.Value);
                            writer.Write(EncryptDecrypt(kvp.Key));
                            writer.Write(EncryptDecrypt(kvp.Value));
                        }
                    }

                    // The hash is computed outside myLock, from the plain strings collected during
                    // the loop.
                    byte[] hashData = Hash(sb.ToString());
                    writer.Write(hashData.Length);
                    writer.Write(hashData);
                }
            }
        }

        /// <summary>
        /// Returns the 16-byte MD5 digest of the input's UTF-8 bytes; WriteFile stores its length
        /// in front of it.
        /// </summary>
        private byte[] Hash(string input)
        {
            using (MD5 md5Hash = MD5.Create())
            {
                return md5Hash.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input));
            }
        }

        /// <summary>
        /// Formats each byte as two lowercase hex digits; for example, bytes 0x0A and 0xFF give
        /// 0aff.
        /// </summary>
        private string BytesToString(byte[] data)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < data.Length; ++i)
            {
                sb.Append(data[i].ToString("x2"));
            }

            return sb.ToString().ToLower();
        }

        /// <summary>
        /// Returns false on a length difference, otherwise compares element by element and stops at
        /// the first differing byte.
        /// </summary>
        private bool ByteArrayCompare(byte[] a1, byte[] a2)
        {
            if (a1.Length != a2.Length)
            {
                return false;
            }

            for (int i = 0; i < a1.Length; ++i)
            {
                if (a1[i] != a2[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// XORs each character with the key array, cycling every 16 characters. XOR undoes itself,
        /// so the same call encodes on write and decodes on read. The output is always the same
        /// length as the input.
        /// </summary>
        private string EncryptDecrypt(string input)
        {
            char[] key = { 'K', 'E', 'Y', '_', 'P', 'L', 'A', 'C', 'E', 'H', 'O', 'L', 'D', 'E', 'R', '0' };

            char[] a_output = new char[input.Length];
            for (int i = 0; i < input.Length; i++)
            {
                a_output[i] = (char)(input[i] ^ key[i % key.Length]);
            }

            return new string(a_output);
        }

        /// <summary>
        /// The first Save runs as soon as the coroutine starts, then again after every SAVE_PERIOD
        /// seconds of scaled game time.
        /// </summary>
        IEnumerator ScheduleSave()
        {
            while(true)
            {
                Save();
                yield return new WaitForSeconds(SAVE_PERIOD);
            }
        }

        /// <summary>
        /// Unity calls this with true when the app is paused and false when it resumes.
        /// </summary>
        private void OnApplicationPause(bool isPaused)
        {
            // Always try to Save on Pause
            Save();

            // While paused, immediately Save *all* changes
            saveImmediate = isPaused;
        }

        /// <summary>
        /// Clears the flag and writes synchronously on the main thread, instead of going through
        /// Save, so the data reaches disk before the process exits. Setting saveImmediate makes any
        /// later change save at once.
        /// </summary>
        private void OnApplicationQuit()
        {
            // Always try to Save on Quit
            lock (myLock)
            {
                this.isDirty = false;
            }
            WriteFile();
            saveImmediate = true;
        }
    }
}
