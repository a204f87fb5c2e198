// Stand-in for the Unity engine: PlayerPrefs (kept in <persistentDataPath>/PlayerPrefs.json).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public partial class PlayerPrefsException : System.Exception { public PlayerPrefsException(string error) : base(error) { } }

    public partial class PlayerPrefs
    {
        static Dictionary<string, object> s_values;
        static readonly object s_lock = new object();

        /// <summary>
        /// Prefs are kept as a JSON file under persistentDataPath, whereas Unity keeps them in a
        /// platform store such as the registry on Windows or a plist on macOS.
        /// </summary>
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_values != null) return s_values;
                s_values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var p in JObject.Parse(File.ReadAllText(FilePath)).Properties())
                        s_values[p.Name] = p.Value.Type switch
                        {
                            JTokenType.Integer => (object)p.Value.ToObject<int>(),
                            JTokenType.Float => p.Value.ToObject<float>(),
                            _ => p.Value.ToObject<string>(),
                        };
                return s_values;
            }
        }

        static void Set(string key, object value) { lock (s_lock) Values[key] = value; }
        static T Get<T>(string key, T defaultValue) { lock (s_lock) return Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue; }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key) => Get(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static float GetFloat(string key) => Get(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
        public static string GetString(string key) => Get(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public static bool HasKey(string key) { lock (s_lock) return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (s_lock) Values.Remove(key); }

        public static void Save()
        {
            lock (s_lock)
            {
                if (s_values == null) return;
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(s_values, Formatting.Indented));
            }
        }

        internal static void Reset() { lock (s_lock) s_values = null; }
    }
}
