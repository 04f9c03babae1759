// Stand-in for the Unity player loop: the scene's objects, the lifecycle messages in Unity's order
// (Awake, OnEnable, Start, Update, LateUpdate, OnGUI, OnDisable, OnDestroy), coroutines, Invoke,
// deferred Destroy and scene loading. The host (the start) drives it with Step and BuildScene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

// The host and the tests play the editor's and the Inspector's part: they see the stand-in's internals.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Host")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace StandIn
{
    public static class Engine
    {
        private static readonly List<GameObject> roots = new List<GameObject>();
        private static readonly HashSet<GameObject> keptOnLoad = new HashSet<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly List<KeyValuePair<float, Object>> pendingDestroys = new List<KeyValuePair<float, Object>>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messageCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        private static int loading;
        private static readonly List<GameObject> loadedWhileLoading = new List<GameObject>();
        private static int requestedScene = -1;
        private static string requestedSceneName;

        /// <summary>Set by the host: builds the scene of that build index (objects, components, wiring).</summary>
        public static Action<int> SceneBuilder;

        /// <summary>Scene names by build index, for SceneManager.LoadScene(name) and GetActiveScene.</summary>
        public static readonly List<string> SceneNames = new List<string>();

        public static int ActiveSceneIndex { get; private set; }

        /// <summary>True while objects made with new GameObject() become assets (prefabs), not scene objects.</summary>
        public static bool BuildingAsset { get; set; }

        /// <summary>Called by the Animator stand-in and others that need a per-frame tick.</summary>
        public static event Action<float> FrameTick;

        public static int FrameCount { get; private set; }

        // ---- scene content ----

        internal static void RegisterRoot(GameObject go)
        {
            if (!roots.Contains(go)) roots.Add(go);
            if (loading > 0) loadedWhileLoading.Add(go);
        }

        internal static void UnregisterRoot(GameObject go) { roots.Remove(go); }

        public static IEnumerable<GameObject> Roots() { return roots.Where(r => !r.destroyed).ToList(); }

        public static IEnumerable<GameObject> AllGameObjects()
        {
            List<GameObject> all = new List<GameObject>();
            foreach (GameObject r in Roots()) Walk(r.transform, all);
            return all;
        }

        private static void Walk(Transform t, List<GameObject> all)
        {
            all.Add(t.gameObject);
            foreach (Transform c in t.children.ToList()) Walk(c, all);
        }

        public static IEnumerable<T> FindObjectsOfType<T>() where T : Object
        {
            foreach (GameObject go in AllGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T) yield return (T)(object)go;
                foreach (Component c in go.components.ToList())
                {
                    if (c is T t && !c.destroyed && (!(c is Behaviour b) || b.enabled)) yield return t;
                }
            }
        }

        internal static void SetAssetFlag(GameObject go, bool asset)
        {
            List<GameObject> all = new List<GameObject>();
            Walk(go.transform, all);
            foreach (GameObject g in all) g.isAsset = asset;
        }

        public static void DontDestroyOnLoad(GameObject go) { keptOnLoad.Add(go); }

        /// <summary>Makes an asset (a prefab): its components get no lifecycle until it is instantiated.</summary>
        public static GameObject NewPrefab(string name, params Type[] components)
        {
            return new GameObject(name, true, components);
        }

        // ---- scene loading ----

        /// <summary>Objects made between BeginLoad and EndLoad get Awake and OnEnable only at EndLoad,
        /// as a loaded scene's objects do once all of them are deserialized.</summary>
        public static void BeginLoad() { loading++; }

        public static bool IsLoading { get { return loading > 0; } }

        public static void EndLoad()
        {
            if (--loading > 0) return;
            List<GameObject> loaded = loadedWhileLoading.ToList();
            loadedWhileLoading.Clear();
            foreach (GameObject go in loaded)
            {
                if (!go.destroyed && go.transform.parentValue == null && go.activeInHierarchy) Activate(go);
            }
        }

        internal static void RequestScene(int index) { requestedScene = index; }

        internal static void RequestScene(string name) { requestedSceneName = name; }

        /// <summary>Destroys what the scene holds (but for DontDestroyOnLoad objects) and builds scene index.</summary>
        public static void LoadScene(int index)
        {
            foreach (GameObject go in Roots())
            {
                if (!keptOnLoad.Contains(go)) DestroyNow(go);
            }
            ActiveSceneIndex = index;
            BeginLoad();
            try
            {
                SceneBuilder?.Invoke(index);
            }
            finally
            {
                EndLoad();
            }
        }

        // ---- components and lifecycle ----

        internal static Component CreateComponent(Type type)
        {
            return (Component)Activator.CreateInstance(type, true);
        }

        internal static void ComponentAdded(Component c)
        {
            if (loading > 0 || Cloner.Cloning) return;
            if (c is Behaviour b && c.gameObject.activeInHierarchy) ActivateBehaviour(b);
        }

        internal static void HierarchyActivationChanged(GameObject go, bool active)
        {
            if (loading > 0 || Cloner.Cloning) return;
            if (active) Activate(go);
            else Deactivate(go);
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            if (loading > 0 || Cloner.Cloning || !b.gameObject.activeInHierarchy) return;
            if (enabled) ActivateBehaviour(b);
            else if (b.onEnableCalled)
            {
                b.onEnableCalled = false;
                SendMessage(b, "OnDisable");
            }
        }

        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToList())
            {
                if (c is Behaviour b && !c.destroyed && go.activeInHierarchy) ActivateBehaviour(b);
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                if (child.gameObject.activeSelfValue) Activate(child.gameObject);
            }
        }

        private static void ActivateBehaviour(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                SendMessage(b, "Awake");
            }
            if (b.enabled && !b.onEnableCalled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.onEnableCalled = true;
                SendMessage(b, "OnEnable");
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToList())
            {
                if (c is Behaviour b && b.onEnableCalled)
                {
                    b.onEnableCalled = false;
                    SendMessage(b, "OnDisable");
                }
                if (c is MonoBehaviour m) StopAllCoroutines(m);
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                if (child.gameObject.activeSelfValue) Deactivate(child.gameObject);
            }
        }

        private static MethodInfo FindMessage(Type type, string message)
        {
            lock (messageCache)
            {
                if (!messageCache.TryGetValue(type, out var map))
                {
                    map = new Dictionary<string, MethodInfo>();
                    messageCache[type] = map;
                }
                if (!map.TryGetValue(message, out MethodInfo method))
                {
                    for (Type t = type; t != null && method == null; t = t.BaseType)
                    {
                        method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                            .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == 0);
                    }
                    map[message] = method;
                }
                return method;
            }
        }

        /// <summary>Calls a message method by name as Unity does; an exception is logged and the loop goes on.</summary>
        public static object SendMessage(Component target, string message)
        {
            MethodInfo method = FindMessage(target.GetType(), message);
            if (method == null) return null;
            try
            {
                return method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return null;
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject g) g.pendingDestroy = true;
            pendingDestroys.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                List<GameObject> all = new List<GameObject>();
                Walk(go.transform, all);
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components.ToList())
                    {
                        if (c is Behaviour b && b.awoken) SendMessage(b, "OnDestroy");
                        if (c is MonoBehaviour m) StopAllCoroutines(m);
                        c.destroyed = true;
                    }
                    g.destroyed = true;
                    keptOnLoad.Remove(g);
                }
                if (go.transform.parentValue != null) go.transform.parentValue.children.Remove(go.transform);
                roots.Remove(go);
            }
            else if (obj is Component comp)
            {
                // Destroying a Transform does nothing here and logs nothing, where Unity logs an
                // error that a Transform can't be destroyed and keeps it.
                if (comp is Transform) return;
                if (comp is Behaviour b)
                {
                    if (b.onEnableCalled)
                    {
                        b.onEnableCalled = false;
                        SendMessage(b, "OnDisable");
                    }
                    if (b.awoken) SendMessage(b, "OnDestroy");
                }
                if (comp is MonoBehaviour m) StopAllCoroutines(m);
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        // ---- the frame ----

        /// <summary>Runs one frame of dt seconds: Start, Update, Invoke, coroutines, LateUpdate, OnGUI,
        /// destroys, then a scene load that was asked for.</summary>
        public static void Step(float dt)
        {
            FrameCount++;
            Time.Advance(dt);
            List<Behaviour> live = LiveBehaviours();
            foreach (Behaviour b in live)
            {
                if (!b.started && IsRunning(b))
                {
                    b.started = true;
                    object r = SendMessage(b, "Start");
                    if (r is IEnumerator e && b is MonoBehaviour m) StartCoroutine(m, e);
                }
            }
            // No FixedUpdate or physics step runs in this frame, unlike Unity's loop, which runs
            // them ahead of Update.
            foreach (Behaviour b in live)
            {
                if (b.started && IsRunning(b)) SendMessage(b, "Update");
            }
            RunInvokes();
            RunCoroutines();
            FrameTick?.Invoke(dt);
            foreach (Behaviour b in LiveBehaviours())
            {
                if (b.started && IsRunning(b)) SendMessage(b, "LateUpdate");
            }
            foreach (Behaviour b in LiveBehaviours())
            {
                // OnGUI is sent once per frame here, where Unity sends it once for each GUI event,
                // such as a layout and a repaint pass, so one frame can call it several times.
                if (b.started && IsRunning(b)) SendMessage(b, "OnGUI");
            }
            foreach (var pending in pendingDestroys.Where(p => p.Key <= Time.time).ToList())
            {
                pendingDestroys.Remove(pending);
                DestroyNow(pending.Value);
            }
            Input.EndFrame();
            if (requestedSceneName != null)
            {
                // A name that is not in SceneNames gives -1, so no scene loads and nothing is
                // logged, where Unity logs an error that the scene is not in the build settings.
                requestedScene = SceneNames.IndexOf(requestedSceneName);
                requestedSceneName = null;
            }
            if (requestedScene >= 0)
            {
                int index = requestedScene;
                requestedScene = -1;
                LoadScene(index);
            }
        }

        private static bool IsRunning(Behaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

        private static List<Behaviour> LiveBehaviours()
        {
            List<Behaviour> list = new List<Behaviour>();
            foreach (GameObject go in AllGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components) if (c is Behaviour b) list.Add(b);
            }
            return list;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co == null) return;
            co.done = true;
            coroutines.Remove(co);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines.Where(c => ReferenceEquals(c.owner, owner)).ToList()) StopCoroutine(co);
        }

        private static bool Ready(Coroutine co)
        {
            object w = co.waitingOn;
            if (w == null) return co.resumeFrame <= FrameCount;
            if (w is AsyncOperation a) return a.isDone;
            if (w is Coroutine other) return other.done;
            // Any other yielded object, such as a WaitForSeconds or a WaitForEndOfFrame, resumes
            // on the next frame here, where Unity waits out the seconds or resumes at the end of
            // the same frame.
            return co.resumeFrame <= FrameCount;
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done || !Ready(co)) continue;
                Advance(co);
            }
        }

        private static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    StopCoroutine(co);
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        StopCoroutine(co);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitingOn = y;
                co.resumeFrame = FrameCount + 1;
                if (y is Coroutine other && other.done) continue;
                return;
            }
        }

        // ---- Invoke ----

        private class InvokeEntry
        {
            public MonoBehaviour target;
            public string method;
            public float due;
            public float repeat;
        }

        internal static void Invoke(MonoBehaviour target, string method, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { target = target, method = method, due = Time.time + time, repeat = repeat });
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry entry in invokes.ToList())
            {
                if (entry.target.destroyed)
                {
                    invokes.Remove(entry);
                    continue;
                }
                if (entry.due > Time.time) continue;
                if (entry.repeat > 0) entry.due += entry.repeat;
                else invokes.Remove(entry);
                // A method name that the target lacks is skipped silently, as SendMessage finds no
                // method and returns null, where Unity logs an error that the Invoke couldn't be
                // called.
                SendMessage(entry.target, entry.method);
            }
        }
    }
}
