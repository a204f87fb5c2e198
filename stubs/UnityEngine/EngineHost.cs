// Stand-in for the Unity engine: the host side that runs frames (life cycle, coroutines, Invoke, destroy queue).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        public static float FrameStep = 1f / 60f;

        static string s_resourcesRoot, s_persistentDataPath;
        public static string ResourcesRoot
        {
            get => s_resourcesRoot ?? Path.Combine(AppContext.BaseDirectory, "Resources");
            set => s_resourcesRoot = value;
        }
        public static string PersistentDataPath
        {
            get => s_persistentDataPath ?? Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
                ?? Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
            set => s_persistentDataPath = value;
        }
        public static bool QuitRequested { get; internal set; }
        public static event Action<Exception> OnException;
        // Other parts of the engine stand-in clear their statics here on Reset().
        internal static event Action Resetting;

        sealed class Invocation { public MonoBehaviour target; public string method; public float time, repeat; public bool cancelled; }

        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<Invocation> s_invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<Action> s_nextFrame = new List<Action>();
        static readonly ConcurrentQueue<Action> s_posted = new ConcurrentQueue<Action>();
        internal static int s_buildingAsset;
        internal static bool BuildingAsset => s_buildingAsset > 0;

        public static IEnumerable<GameObject> RootObjects
        {
            get { foreach (var go in s_objects.ToArray()) if (!go.m_destroyed && go.m_transform.m_parent == null) yield return go; }
        }
        internal static IEnumerable<GameObject> AllObjects
        {
            get { foreach (var go in s_objects.ToArray()) if (!go.m_destroyed) yield return go; }
        }

        // ---- frames ----
        public static void Frame()
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (s_posted.TryDequeue(out var posted)) Guard(posted);
            var next = s_nextFrame.ToArray();
            s_nextFrame.Clear();
            foreach (var a in next) Guard(a);
            Input.NextFrame();

            // Frame itself sends no FixedUpdate, while Unity runs FixedUpdate on a fixed timestep
            // before Update. Any script logic placed there never runs in this stub's frame.
            var behaviours = s_behaviours.ToArray();
            foreach (var b in behaviours)
                if (!b.m_destroyed && b.m_awoken && !b.m_started && b.isActiveAndEnabled)
                {
                    b.m_started = true;
                    if (CallMessage(b, "Start") is IEnumerator routine) StartCoroutine(b, routine, null);
                }
            foreach (var b in behaviours)
                if (!b.m_destroyed && b.m_started && b.isActiveAndEnabled) CallMessage(b, "Update");
            RunInvokes();
            RunCoroutines(false);
            foreach (var b in behaviours)
                if (!b.m_destroyed && b.m_started && b.isActiveAndEnabled) CallMessage(b, "LateUpdate");
            RunCoroutines(true);
            // Destruction runs here after the end-of-frame coroutines. A WaitForEndOfFrame
            // coroutine therefore still sees an object that was destroyed with no delay earlier in
            // the frame, while Unity destroys it after the Update loop and before rendering, ahead
            // of WaitForEndOfFrame.
            ProcessDestroyQueue();
            Time.Advance();
            // In real time, and while web requests are in flight, a frame lasts its real time (the game's
            // clock-based parts then see time pass as on a device).
            if ((RealTime || s_inFlight > 0) && clock.Elapsed.TotalSeconds < FrameStep)
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(FrameStep) - clock.Elapsed);
        }
        internal static int s_inFlight;
        public static bool RealTime;
        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }
        // A finger down at a pixel (y from the bottom) from the next frame, held that many frames, then lifted.
        public static void Touch(float x, float y, int frames) => Input.AddFinger(new Vector2(x, y), frames);
        public static bool RunUntil(Func<bool> cond, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (cond()) return true;
                Frame();
            }
            return cond();
        }

        public static void Reset()
        {
            DestroyAll();
            s_objects.Clear(); s_behaviours.Clear(); s_coroutines.Clear(); s_invokes.Clear();
            s_destroyQueue.Clear(); s_nextFrame.Clear();
            while (s_posted.TryDequeue(out _)) { }
            Time.Reset();
            PlayerPrefs.Reset();
            Resources.Reset();
            SceneManager.Reset();
            Screen.Reset();
            QuitRequested = false;
            Resetting?.Invoke();
        }

        // The engine's OnApplicationQuit, to the behaviours of the active objects.
        internal static void SendQuit()
        {
            foreach (var b in s_behaviours.ToArray())
                if (!b.m_destroyed && b.gameObject.activeInHierarchy) CallMessage(b, "OnApplicationQuit");
        }
        // Then every object goes, with its OnDisable and OnDestroy.
        internal static void DestroyAll()
        {
            foreach (var go in new List<GameObject>(RootObjects)) DestroyNow(go);
        }

        // Runs an action at the start of the next frame (async operations complete there).
        internal static void NextFrame(Action a) => s_nextFrame.Add(a);
        // Runs an action on the main thread at the start of the next frame (from any thread).
        internal static void Post(Action a) => s_posted.Enqueue(a);

        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Debug.LogException(e);
            OnException?.Invoke(e);
        }
        static void Guard(Action a) { try { a(); } catch (Exception e) { Report(e); } }

        // ---- messages by reflection ----
        static readonly Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<(Type, string), MethodInfo[]> s_named = new Dictionary<(Type, string), MethodInfo[]>();
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static bool IsEngineBase(Type t) => t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component)
            || t == typeof(Object) || t == typeof(ScriptableObject) || t == typeof(object);

        static MethodInfo FindMessage(Type type, string name)
        {
            if (s_messages.TryGetValue((type, name), out var mi)) return mi;
            for (var t = type; t != null && !IsEngineBase(t) && mi == null; t = t.BaseType)
                mi = t.GetMethod(name, Declared, null, Type.EmptyTypes, null);
            return s_messages[(type, name)] = mi;
        }
        // All methods of that name taking no or one argument, most derived first.
        static MethodInfo[] FindNamed(Type type, string name)
        {
            if (s_named.TryGetValue((type, name), out var found)) return found;
            var list = new List<MethodInfo>();
            for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                foreach (var m in t.GetMethods(Declared))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) list.Add(m);
            return s_named[(type, name)] = list.ToArray();
        }

        // Calls a parameterless engine message (Awake, Start, Update...) if the object declares it.
        internal static object CallMessage(object target, string name)
        {
            var mi = FindMessage(target.GetType(), name);
            if (mi == null) return null;
            try { return mi.Invoke(target, null); }
            catch (Exception e) { Report(e); return null; }
        }
        static bool TryCallByName(object target, string name, object value, out object result)
        {
            result = null;
            foreach (var m in FindNamed(target.GetType(), name))
            {
                var ps = m.GetParameters();
                object[] args;
                if (ps.Length == 0) args = null;
                else if (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)) args = new[] { value };
                else continue;
                try { result = m.Invoke(target, args); }
                catch (Exception e) { Report(e); }
                return true;
            }
            return false;
        }
        internal static object CallByName(object target, string name, object value)
        {
            if (!TryCallByName(target, name, value, out var result))
                Debug.LogError("Trying to call method " + target.GetType().Name + "." + name + " which does not exist.");
            return result;
        }
        internal static bool SendMessage(GameObject go, string name, object value)
        {
            bool any = false;
            foreach (var c in go.m_components.ToArray())
                if (c is MonoBehaviour && !c.m_destroyed) any |= TryCallByName(c, name, value, out _);
            return any;
        }

        // ---- scene membership and activation ----
        internal static void EnterScene(GameObject root)
        {
            foreach (var go in Subtree(root))
            {
                go.m_inScene = true;
                s_objects.Add(go);
                foreach (var c in go.m_components) if (c is MonoBehaviour mb) s_behaviours.Add(mb);
            }
            if (root.m_transform.m_parent == null) root.m_scene = SceneManager.ActiveSceneData;
        }
        internal static List<GameObject> Subtree(GameObject root)
        {
            var list = new List<GameObject>();
            void Walk(GameObject g) { list.Add(g); foreach (var c in g.m_transform.m_children) Walk(c.m_go); }
            Walk(root);
            return list;
        }

        // go has become active in the hierarchy: Awake (once) and OnEnable down its active subtree.
        internal static void Activate(GameObject go)
        {
            foreach (var c in go.m_components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (!(c is MonoBehaviour mb) || mb.m_destroyed) continue;
                if (!mb.m_awoken) { mb.m_awoken = true; CallMessage(mb, "Awake"); }
                if (mb.m_enabled && !mb.m_enableCalled && !mb.m_destroyed && go.activeInHierarchy) { mb.m_enableCalled = true; CallMessage(mb, "OnEnable"); }
            }
            foreach (var child in go.m_transform.m_children.ToArray())
                if (child.m_go.m_activeSelf && go.activeInHierarchy) Activate(child.m_go);
        }
        // go has become inactive in the hierarchy: OnDisable down the subtree; its coroutines stop.
        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.m_components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb, _ => true);
                    if (mb.m_enableCalled) { mb.m_enableCalled = false; CallMessage(mb, "OnDisable"); }
                }
            foreach (var child in go.m_transform.m_children.ToArray())
                if (child.m_go.m_activeSelf) Deactivate(child.m_go);
        }
        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb.m_awoken || mb.m_destroyed || !mb.m_go.activeInHierarchy) return;
            if (mb.m_enabled && !mb.m_enableCalled) { mb.m_enableCalled = true; CallMessage(mb, "OnEnable"); }
            else if (!mb.m_enabled && mb.m_enableCalled) { mb.m_enableCalled = false; CallMessage(mb, "OnDisable"); }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent: can't add a component of type " + type);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.m_transform is RectTransform))
                {
                    var rt = new RectTransform { m_go = go };
                    go.m_transform.MoveInto(rt);
                    go.m_transform.m_destroyed = true;
                    go.m_components[0] = rt;
                    go.m_transform = rt;
                }
                return go.m_transform;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && go.GetComponent(t) == null) AddComponent(go, t);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_go = go;
            go.m_components.Add(c);
            if (c is MonoBehaviour mb && go.m_inScene)
            {
                s_behaviours.Add(mb);
                if (go.activeInHierarchy)
                {
                    mb.m_awoken = true;
                    CallMessage(mb, "Awake");
                    if (mb.m_enabled && !mb.m_destroyed && go.activeInHierarchy) { mb.m_enableCalled = true; CallMessage(mb, "OnEnable"); }
                }
            }
            return c;
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (var go in s_objects.ToArray())
            {
                if (go.m_destroyed || !includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                else foreach (var c in go.m_components.ToArray()) if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---- destruction ----
        internal static void QueueDestroy(Object obj, float delay) => s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));

        static void ProcessDestroyQueue()
        {
            for (bool again = true; again;)
            {
                again = false;
                foreach (var item in s_destroyQueue.ToArray())
                    if (item.Value <= Time.time)
                    {
                        s_destroyQueue.Remove(item);
                        DestroyNow(item.Key);
                        again = true;
                    }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_destroyed) return;
            switch (obj)
            {
                case GameObject go: DestroyGameObject(go); break;
                case Transform t: Debug.LogError("Can't destroy Transform component of '" + t.name + "'."); break;
                case Component c: DestroyComponent(c); break;
                // Other objects, such as a ScriptableObject, are only flagged as destroyed, so no
                // OnDisable or OnDestroy reaches them here. Unity sends both messages to a
                // ScriptableObject when it is destroyed.
                default: obj.m_destroyed = true; break;
            }
        }

        static void DestroyGameObject(GameObject root)
        {
            var all = Subtree(root);
            foreach (var go in all)
                foreach (var c in go.m_components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_enableCalled) { mb.m_enableCalled = false; CallMessage(mb, "OnDisable"); }
            foreach (var go in all)
                foreach (var c in go.m_components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_awoken) { mb.m_awoken = false; CallMessage(mb, "OnDestroy"); }
            foreach (var go in all)
            {
                foreach (var c in go.m_components)
                {
                    c.m_destroyed = true;
                    if (c is MonoBehaviour mb) Forget(mb);
                }
                go.m_destroyed = true;
            }
            root.m_transform.m_parent?.m_children.Remove(root.m_transform);
            root.m_transform.m_parent = null;
            s_objects.RemoveAll(g => g.m_destroyed);
            s_behaviours.RemoveAll(b => b.m_destroyed);
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.m_enableCalled) { mb.m_enableCalled = false; CallMessage(mb, "OnDisable"); }
                if (mb.m_awoken) { mb.m_awoken = false; CallMessage(mb, "OnDestroy"); }
                Forget(mb);
                s_behaviours.Remove(mb);
            }
            c.m_destroyed = true;
            c.m_go?.m_components.Remove(c);
        }
        static void Forget(MonoBehaviour mb)
        {
            StopCoroutines(mb, _ => true);
            CancelInvoke(mb, null);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            // A null routine only logs an error and returns null in this stub, while Unity's
            // MonoBehaviour.StartCoroutine throws a NullReferenceException for it.
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (owner.m_go == null || !owner.m_go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_owner = owner, m_root = routine, m_methodName = methodName };
            co.m_stack.Push(routine);
            s_coroutines.Add(co);
            Step(co);
            return co;
        }

        // Runs the coroutine until it yields something to wait for, or ends.
        static void Step(Coroutine co)
        {
            while (!co.m_done)
            {
                var top = co.m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e); co.m_done = true; return; }
                if (co.m_done) return;
                if (!more)
                {
                    co.m_stack.Pop();
                    if (co.m_stack.Count == 0) { co.m_done = true; ResumeWaiters(co); }
                    continue;
                }
                var cur = top.Current;
                if (cur is IEnumerator nested) { co.m_stack.Push(nested); continue; }
                co.m_wait = cur;
                co.m_waitFrame = Time.frameCount;
                if (cur is WaitForSeconds w) co.m_waitUntil = Time.time + w.m_Seconds;
                return;
            }
        }

        // Coroutines waiting on one that just ended go on in the same frame.
        static void ResumeWaiters(Coroutine done)
        {
            foreach (var co in s_coroutines.ToArray())
                if (!co.m_done && co.m_wait == done && Time.frameCount > co.m_waitFrame) Step(co);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            var w = co.m_wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || Time.frameCount <= co.m_waitFrame) return false;
            switch (w)
            {
                case WaitForSeconds _: return Time.time >= co.m_waitUntil;
                case Coroutine c: return c.m_done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in s_coroutines.ToArray())
                if (!co.m_done && Ready(co, endOfFrame)) Step(co);
            s_coroutines.RemoveAll(c => c.m_done);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (var co in s_coroutines)
                if (co.m_owner == (object)owner && !co.m_done && match(co)) co.m_done = true;
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour target, string method, float delay, float repeat)
            => s_invokes.Add(new Invocation { target = target, method = method, time = Time.time + delay, repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            foreach (var i in s_invokes) if (i.target == (object)target && (method == null || i.method == method)) i.cancelled = true;
            s_invokes.RemoveAll(i => i.cancelled);
        }
        internal static bool IsInvoking(MonoBehaviour target, string method)
            => s_invokes.Exists(i => !i.cancelled && i.target == (object)target && (method == null || i.method == method));
        static void RunInvokes()
        {
            foreach (var i in s_invokes.ToArray())
            {
                if (i.cancelled || i.target.m_destroyed) { i.cancelled = true; continue; }
                if (Time.time < i.time) continue;
                if (i.repeat > 0f) i.time += i.repeat; else i.cancelled = true;
                CallByName(i.target, i.method, null);
            }
            s_invokes.RemoveAll(i => i.cancelled);
        }

        // ---- types by name ----
        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
        internal static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (s_types.TryGetValue(name, out var found)) return found;
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var a in assemblies) { found = a.GetType(name); if (found != null) break; }
            if (found == null)
                foreach (var a in assemblies)
                {
                    Type[] types;
                    try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                    foreach (var t in types)
                        if (t != null && (t.Name == name || t.FullName == name)) { found = t; break; }
                    if (found != null) break;
                }
            return s_types[name] = found;
        }
    }
}
