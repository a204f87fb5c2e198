// Stand-in for the Unity engine: Resources (assets read from EngineHost.ResourcesRoot; prefabs from JSON).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static partial class Resources
    {
        /// <summary>
        /// Resolves a path to a file under EngineHost.ResourcesRoot, matching each segment
        /// case-insensitively, and builds the asset kind that the requested type selects: prefabs
        /// and scriptable objects from JSON, text assets from raw bytes, and textures or sprites
        /// from image headers. Results are cached by kind and lowercased path until UnloadAsset or
        /// Reset removes them.
        /// </summary>
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
        static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml" };
        static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg" };

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, null);
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            path = path.Replace('\\', '/').Trim('/');
            Type type = systemTypeInstance;
            if (type == null || type == typeof(Object))
                return LoadPrefab(path) ?? LoadText(path) ?? LoadImage(path, typeof(Sprite)) ?? (Object)null;
            if (type == typeof(GameObject)) return LoadPrefab(path);
            if (typeof(Component).IsAssignableFrom(type) || type.IsInterface) return LoadPrefab(path)?.GetComponent(type) as Object;
            if (type == typeof(TextAsset)) return LoadText(path);
            if (type == typeof(Sprite) || typeof(Texture).IsAssignableFrom(type)) return LoadImage(path, type);
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return LoadScriptable(path, type);
            return LoadOther(path, type);
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            path = (path ?? "").Replace('\\', '/').Trim('/');
            var result = new List<Object>();
            string dir = FindPath(path, true);
            if (dir != null)
            {
                foreach (var file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    if (file.EndsWith(".meta")) continue;
                    string rel = Path.GetRelativePath(ResourcesRoot, file).Replace('\\', '/');
                    rel = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
                    var o = LoadFile(rel, Path.GetExtension(file).ToLowerInvariant(), systemTypeInstance);
                    if (o != null && systemTypeInstance.IsInstanceOfType(o) && !result.Contains(o)) result.Add(o);
                }
            }
            else
            {
                var o = Load(path, systemTypeInstance);
                if (o != null) result.Add(o);
            }
            return result.ToArray();
        }
        static Object LoadFile(string rel, string ext, Type type)
        {
            if (ext == ".prefab") return typeof(Component).IsAssignableFrom(type) ? Load(rel, type) : LoadPrefab(rel);
            if (TextExtensions.Contains(ext)) return LoadText(rel);
            if (ImageExtensions.Contains(ext)) return LoadImage(rel, type == typeof(Texture2D) || type == typeof(Texture) ? typeof(Texture2D) : typeof(Sprite));
            if (ext == ".asset" && typeof(ScriptableObject).IsAssignableFrom(type)) return LoadScriptable(rel, type);
            return null;
        }

        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var request = new ResourceRequest();
            EngineHost.NextFrame(() =>
            {
                try { request.m_asset = Load(path, type); }
                finally { request.Complete(); }
            });
            return request;
        }

        /// <summary>
        /// Nothing is released here, unlike Unity, which unloads assets that are no longer
        /// referenced; the operation is returned already done.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.MarkDone(); return op; }
        public static void UnloadAsset(Object assetToUnload)
        {
            // Only the cache entries are dropped, so a later Load builds a new object; the asset
            // object itself is left as it is, unlike Unity, which unloads its data.
            foreach (var key in s_cache.Where(p => p.Value == (object)assetToUnload).Select(p => p.Key).ToList()) s_cache.Remove(key);
        }

        internal static void Reset() => s_cache.Clear();

        static string ResourcesRoot => EngineHost.ResourcesRoot;

        // Finds a file or folder under the Resources root; the engine's paths are case-insensitive.
        internal static string FindPath(string relative, bool directory)
        {
            string full = Path.Combine(ResourcesRoot, relative);
            if (directory ? Directory.Exists(full) : File.Exists(full)) return full;
            string cur = ResourcesRoot;
            var parts = relative.Split('/');
            for (int i = 0; i < parts.Length; i++)
            {
                if (!Directory.Exists(cur)) return null;
                bool last = i == parts.Length - 1;
                var entries = last && !directory ? Directory.GetFiles(cur) : Directory.GetDirectories(cur);
                cur = entries.FirstOrDefault(e => string.Equals(Path.GetFileName(e), parts[i], StringComparison.OrdinalIgnoreCase));
                if (cur == null) return null;
            }
            return cur;
        }
        static string FindFile(string path, IEnumerable<string> extensions)
        {
            foreach (var ext in extensions)
            {
                var f = FindPath(path + ext, false);
                if (f != null) return f;
            }
            return null;
        }

        static Object Cached(string kind, string path, Func<Object> make)
        {
            string key = kind + ":" + path.ToLowerInvariant();
            if (s_cache.TryGetValue(key, out var o) && o != null) return o;
            o = make();
            if (o != null) s_cache[key] = o;
            return o;
        }

        static GameObject LoadPrefab(string path) => (GameObject)Cached("prefab", path, () =>
        {
            var file = FindFile(path, new[] { ".prefab" });
            return file == null ? null : PrefabLoader.Build(File.ReadAllText(file), path, go => s_cache["prefab:" + path.ToLowerInvariant()] = go);
        });

        static TextAsset LoadText(string path) => (TextAsset)Cached("text", path, () =>
        {
            var file = FindFile(path, TextExtensions);
            return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
        });

        static Object LoadImage(string path, Type type) => Cached(type == typeof(Sprite) ? "sprite" : "texture", path, () =>
        {
            var file = FindFile(path, ImageExtensions);
            if (file == null) return null;
            string name = Path.GetFileNameWithoutExtension(file);
            int w = 0, h = 0;
            var head = new byte[24];
            using (var s = File.OpenRead(file)) s.ReadAtLeast(head, 24, false);
            // Only PNG files give a size here; a JPEG gives a zero-size texture, where Unity reads
            // the real dimensions, and no pixel data is loaded.
            if (head[1] == 'P' && head[2] == 'N' && head[3] == 'G')
            {
                w = head[16] << 24 | head[17] << 16 | head[18] << 8 | head[19];
                h = head[20] << 24 | head[21] << 16 | head[22] << 8 | head[23];
            }
            var tex = new Texture2D(w, h) { name = name };
            if (type != typeof(Sprite)) return tex;
            var sprite = Sprite.Create(tex, new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        });

        static Object LoadScriptable(string path, Type type) => Cached("asset:" + type.FullName, path, () =>
        {
            var file = FindFile(path, new[] { ".asset" });
            if (file == null) return null;
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = Path.GetFileNameWithoutExtension(file);
            PrefabLoader.SetFields(so, Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(file)), null, path);
            PrefabLoader.FillPlaceholders(so, null, 0, new HashSet<Type>());
            EngineHost.CallMessage(so, "Awake");
            EngineHost.CallMessage(so, "OnEnable");
            return so;
        });

        // Other asset kinds (audio, materials, clips...) have no content here: a file of that name gives a blank one.
        static Object LoadOther(string path, Type type) => Cached("other:" + type.FullName, path, () =>
        {
            string dir = Path.GetDirectoryName(path)?.Replace('\\', '/') ?? "";
            string folder = dir.Length == 0 ? ResourcesRoot : FindPath(dir, true);
            if (folder == null || type.IsAbstract) return null;
            string file = Directory.GetFiles(folder).FirstOrDefault(f => !f.EndsWith(".meta")
                && string.Equals(Path.GetFileNameWithoutExtension(f), Path.GetFileName(path), StringComparison.OrdinalIgnoreCase));
            if (file == null) return null;
            var o = (Object)SerializedData.New(type);
            if (o != null) o.name = Path.GetFileNameWithoutExtension(file);
            return o;
        });
    }
}
