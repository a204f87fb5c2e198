// Stand-in for the Unity engine: SceneManagement (loaded scenes holding root objects; scenes have no content of their own).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Tracks loaded scenes in a list, creating a Startup scene on first use. Loads run on the next
    /// frame: Single mode unloads every scene and makes the new one active, a Resources prefab of
    /// the same name is instantiated as its content, and then sceneLoaded fires.
    /// </summary>
    public enum LoadSceneMode { Single, Additive }
    public enum UnloadSceneOptions { None, UnloadAllEmbeddedSceneObjects }

    internal sealed class SceneData
    {
        static int s_nextHandle;
        public readonly int handle = ++s_nextHandle;
        public string name;
        public int buildIndex;
        public bool isLoaded;
    }

    public partial struct Scene : IEquatable<Scene>
    {
        readonly SceneData m_data;
        internal Scene(SceneData data) { m_data = data; }
        internal SceneData data => m_data;

        public int handle => m_data?.handle ?? 0;
        public string name => m_data?.name;
        /// <summary>
        /// The path is always made from the name under Assets/Scenes, unlike Unity, which reports
        /// the scene's real asset path.
        /// </summary>
        public string path => m_data == null ? "" : "Assets/Scenes/" + m_data.name + ".unity";
        public int buildIndex => m_data?.buildIndex ?? -1;
        public bool isLoaded => m_data != null && m_data.isLoaded;
        public bool IsValid() => m_data != null;
        public GameObject[] GetRootGameObjects()
        {
            var list = new List<GameObject>();
            foreach (var go in EngineHost.RootObjects) if (go.m_scene == m_data) list.Add(go);
            return list.ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a.m_data == b.m_data;
        public static bool operator !=(Scene a, Scene b) => a.m_data != b.m_data;
        public bool Equals(Scene other) => m_data == other.m_data;
        public override bool Equals(object other) => other is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    public static partial class SceneManager
    {
        static readonly List<SceneData> s_loaded = new List<SceneData>();
        static SceneData s_active, s_dontDestroy;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        // The first scene of the build: holds everything created before any LoadScene.
        internal static SceneData ActiveSceneData
        {
            get
            {
                if (s_active == null) { s_active = new SceneData { name = "Startup", buildIndex = 0, isLoaded = true }; s_loaded.Add(s_active); }
                return s_active;
            }
        }

        public static int sceneCount { get { _ = ActiveSceneData; return s_loaded.Count; } }
        public static Scene GetActiveScene() => new Scene(ActiveSceneData);
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded || scene.data == s_dontDestroy) return false;
            var old = GetActiveScene();
            s_active = scene.data;
            if (old != scene) activeSceneChanged?.Invoke(old, scene);
            return true;
        }
        public static Scene GetSceneAt(int index) { _ = ActiveSceneData; return new Scene(s_loaded[index]); }
        public static Scene GetSceneByName(string name)
        {
            _ = ActiveSceneData;
            foreach (var s in s_loaded) if (s.name == name) return new Scene(s);
            return default;
        }
        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            _ = ActiveSceneData;
            foreach (var s in s_loaded) if (s.buildIndex == buildIndex) return new Scene(s);
            return default;
        }

        // Loading happens at the start of the next frame, as the engine does.
        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName, mode);
        public static void LoadScene(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadSceneAsync(sceneBuildIndex, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        /// <summary>
        /// Any index loads, as a scene named Scene followed by the number, where Unity logs an
        /// error for an index that is not in the build.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => Load("Scene" + sceneBuildIndex, sceneBuildIndex, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            string name = sceneName.Substring(sceneName.LastIndexOf('/') + 1);
            if (name.EndsWith(".unity")) name = name.Substring(0, name.Length - 6);
            // Scenes loaded by name always get build index -1 here, unlike Unity, which gives
            // their index from the build settings.
            return Load(name, -1, mode);
        }

        static AsyncOperation Load(string name, int buildIndex, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            EngineHost.NextFrame(() =>
            {
                _ = ActiveSceneData;
                if (mode == LoadSceneMode.Single)
                    foreach (var s in s_loaded.ToArray()) Unload(s);
                var scene = new SceneData { name = name, buildIndex = buildIndex, isLoaded = true };
                s_loaded.Add(scene);
                if (mode == LoadSceneMode.Single)
                {
                    var old = s_active;
                    s_active = scene;
                    Time.levelLoadTime = Time.time;
                    activeSceneChanged?.Invoke(new Scene(old), new Scene(scene));
                }
                // A scene's content is the Resources prefab "Scenes/<name>", where there is one.
                var content = Resources.Load<GameObject>("Scenes/" + name);
                if (content != null)
                {
                    var root = Object.Instantiate(content);
                    root.name = content.name;
                    root.m_scene = scene;
                }
                sceneLoaded?.Invoke(new Scene(scene), mode);
                op.Complete();
            });
            return op;
        }

        static void Unload(SceneData scene)
        {
            foreach (var go in new Scene(scene).GetRootGameObjects()) EngineHost.DestroyNow(go);
            scene.isLoaded = false;
            s_loaded.Remove(scene);
            sceneUnloaded?.Invoke(new Scene(scene));
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded || s_loaded.Count < 2) return null;
            var op = new AsyncOperation();
            EngineHost.NextFrame(() =>
            {
                if (scene.data.isLoaded)
                {
                    Unload(scene.data);
                    if (s_active == scene.data) s_active = s_loaded[0];
                }
                op.Complete();
            });
            return op;
        }
        /// <summary>
        /// The options argument is ignored here.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options) => UnloadSceneAsync(scene);
        public static AsyncOperation UnloadSceneAsync(string sceneName, UnloadSceneOptions options) => UnloadSceneAsync(sceneName);

        internal static void MoveToDontDestroyOnLoad(GameObject root)
        {
            if (s_dontDestroy == null) s_dontDestroy = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, isLoaded = true };
            root.m_scene = s_dontDestroy;
        }

        internal static void Reset()
        {
            s_loaded.Clear();
            s_active = null;
            s_dontDestroy = null;
        }
    }
}
