// Stand-in for the Unity engine (UnityEngine): Engine, the host's side: frame loop, scenes, resources, object life cycle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        // ---- settings (Reset leaves them as they are)
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static int screenWidth = 1280, screenHeight = 720;
        public static Action<string> log = Console.WriteLine;
        public static bool quitRequested { get; internal set; }

        // ---- state
        internal static readonly List<GameObject> objects = new List<GameObject>();     // live objects, assets too
        internal static readonly List<Component> comps = new List<Component>();         // every component but Transforms
        internal static readonly List<AsyncOperation> asyncOps = new List<AsyncOperation>();
        static readonly List<Component> pendingStart = new List<Component>();
        static readonly List<(Object obj, float time)> timedDestroys = new List<(Object, float)>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly HashSet<Object> queued = new HashSet<Object>(ReferenceEqualityComparer.Instance);
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static int deferDepth;
        static bool inStep;

        public static void Reset()
        {
            foreach (GameObject go in objects) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
            objects.Clear(); comps.Clear(); pendingStart.Clear(); timedDestroys.Clear(); destroyQueue.Clear(); queued.Clear();
            asyncOps.Clear(); scenes.Clear(); resources.Clear();
            Coroutines.Clear(); Time.Reset(); Input.Reset(); PlayerPrefs.ClearCache(); BState.Reset();
            Screen.sleepTimeout = -2; Application.targetFrameRate = -1;
            quitRequested = false; deferDepth = 0; inStep = false;
        }

        // ---- scenes and resources
        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        // destroys every root not marked DontDestroyOnLoad, then builds the scene; Awake/OnEnable of the new
        // objects run after build returns, so build can fill in their fields first
        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out Action build)) { Debug.LogError("Scene '" + name + "' is not registered"); return; }
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && (object)go.transform._parent == null && !go.dontDestroy && !go.isAsset) DestroyNow(go);
            if (!inStep) Compact();
            Time.timeSinceLevelLoad = 0f;
            using (Defer())
            {
                try { build?.Invoke(); }
                catch (Exception e) { Debug.LogError(e.ToString()); }
            }
        }

        // a GameObject registered here becomes a prefab asset: out of the scene, never ticked; Instantiate copies it
        public static void RegisterResource(string path, Object obj)
        {
            resources[path] = obj;
            if (obj is GameObject go && !go.isAsset)
            {
                if ((object)go.transform._parent != null) go.transform.SetParent(null, true);
                var snap = Snapshot(go);
                go.isAsset = true;
                ApplyTransitions(snap);
            }
        }
        internal static Object LoadResource(string path, Type type) =>
            path != null && resources.TryGetValue(path, out Object o) && !o.destroyed && (type == null || type.IsInstanceOfType(o)) ? o : null;

        // while a Defer scope is open, Awake/OnEnable of newly added components wait; they run when the outermost
        // scope closes (for objects active then). Build prefabs and scene objects inside one to set fields first.
        public static IDisposable Defer() { deferDepth++; return new DeferScope(); }
        sealed class DeferScope : IDisposable
        {
            bool closed;
            public void Dispose()
            {
                if (closed) return;
                closed = true;
                if (--deferDepth == 0) foreach (GameObject go in objects.ToArray()) if (go.activeInHierarchy) ActivateComponents(go);
            }
        }

        public static IEnumerable<GameObject> AllGameObjects() => objects.Where(o => !o.destroyed && !o.IsAsset).ToArray();

        // ---- frame loop
        public static void Step(float deltaTime = 1f / 60f)
        {
            inStep = true;
            try
            {
                Time.BeginFrame(deltaTime);
                Input.BeginFrame();
                RunStarts();
                // FixedUpdate is sent exactly once per Step, whatever deltaTime is. Unity calls it
                // zero or more times a frame, as its fixed timestep requires.
                CallAll("FixedUpdate");
                Physics.UpdateTriggers();     // OnTriggerEnter (helper B's physics)
                CallAll("Update");
                Coroutines.Tick();
                CallAll("LateUpdate");
                // OnGUI is sent once per Step here. Unity calls it once per GUI event, so several
                // times in one frame, for example for layout and for repaint.
                CallAll("OnGUI");
                ProcessAsync();
                ProcessDestroys();
                Input.EndFrame();
            }
            finally { inStep = false; }
        }
        public static void Run(int frames, float deltaTime = 1f / 60f) { for (int i = 0; i < frames; i++) Step(deltaTime); }

        static void RunStarts()
        {
            for (int round = 0; round < 8; round++)
            {
                bool any = false;
                foreach (Component c in pendingStart.ToArray())
                {
                    if (c.started || c.destroyed || !c.awoken || !c.go.activeInHierarchy || (c is Behaviour b && !b.enabledFlag)) continue;
                    c.started = true; any = true;
                    Msg.Send(c, "Start");
                }
                pendingStart.RemoveAll(c => c.started || c.destroyed);
                if (!any) break;
            }
        }

        static void CallAll(string name)
        {
            for (int i = 0, n = comps.Count; i < n; i++)
            {
                Component c = comps[i];
                if (c.destroyed || !c.started || (c is Behaviour b && !b.enabledFlag) || !c.go.activeInHierarchy) continue;
                Msg.Send(c, name);
            }
        }

        static void ProcessAsync()
        {
            foreach (AsyncOperation op in asyncOps.ToArray())
            {
                // A load always takes two Steps here. The first Step only sets progress to 0.9.
                // The next Step loads the scene and sets isDone, or waits while
                // allowSceneActivation is false. A coroutine waiting on the operation therefore
                // resumes in the Tick of the Step after that. Unity takes as many frames as the
                // loading needs.
                if (op.stage == 0) { op.stage = 1; op.progress = 0.9f; continue; }
                if (!op.allowSceneActivation) continue;
                asyncOps.Remove(op);
                LoadScene(op.sceneName);
                op.progress = 1f; op.isDone = true;
            }
        }

        // ---- input (edges are seen during the next Step only)
        public static void SetKey(KeyCode key, bool down) => Input.SetKey(key, down);
        public static void SetMouseButton(int button, bool down, Vector3 position) => Input.SetMouse(button, down, position);
        public static void SetTouches(params Touch[] touches) => Input.SetTouches(touches);

        public static void ApplicationPause(bool paused) => SendToAll("OnApplicationPause", true, paused);
        internal static void SendToAll(string name, bool hasArg, object arg)
        {
            foreach (Component c in comps.ToArray())
                if (!c.destroyed && c.go.activeInHierarchy) Msg.Send(c, name, hasArg, arg);
        }

        internal static void Write(string text) => log?.Invoke(text);

        // ---- life cycle
        internal static void Attach(GameObject go, Component c)
        {
            c.go = go;
            go.components.Add(c);
            if (c is Transform) return;
            comps.Add(c);
            pendingStart.Add(c);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if ((object)go == null || go.destroyed) return null;
            if (type == null || type.IsAbstract || !typeof(Component).IsAssignableFrom(type) || typeof(Transform).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent: cannot add " + type);
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.type != null && !typeof(Transform).IsAssignableFrom(rc.type) && (object)go.GetComponent(rc.type) == null) AddComponent(go, rc.type);
            var c = (Component)Activator.CreateInstance(type, true);
            Cloner.InitDefaults(c, 0);
            Attach(go, c);
            Enable(c);
            return c;
        }

        // Awake (once) and OnEnable, when the object is active in the hierarchy
        internal static void Enable(Component c)
        {
            if (c.destroyed || c is Transform || !c.go.activeInHierarchy) return;
            if (!c.awoken)
            {
                if (deferDepth > 0) return;
                c.awoken = true;
                Msg.Send(c, "Awake");
                if (c.destroyed || !c.go.activeInHierarchy) return;
            }
            if (c is Behaviour b && b.enabledFlag && !c.onEnabled) { c.onEnabled = true; Msg.Send(c, "OnEnable"); }
        }
        internal static void Disable(Component c)
        {
            if (!c.onEnabled) return;
            c.onEnabled = false;
            Msg.Send(c, "OnDisable");
        }

        internal static void ActivateComponents(GameObject go) { foreach (Component c in go.components.ToArray()) Enable(c); }
        internal static void ActivateTree(GameObject root)
        {
            foreach (var e in Snapshot(root)) if (e.go.activeInHierarchy) ActivateComponents(e.go);
        }

        // the subtree with each object's activeInHierarchy before a change; ApplyTransitions runs the callbacks after it
        internal static List<(GameObject go, bool was)> Snapshot(GameObject root)
        {
            var list = new List<(GameObject, bool)>();
            void Walk(Transform t) { list.Add((t.gameObject, t.gameObject.activeInHierarchy)); foreach (Transform ch in t.children) Walk(ch); }
            Walk(root.transform);
            return list;
        }
        internal static void ApplyTransitions(List<(GameObject go, bool was)> snap)
        {
            foreach (var (go, was) in snap)
            {
                if (go.destroyed || go.activeInHierarchy == was) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (c is Transform) continue;
                    if (was) { if (!go.activeInHierarchy) Deactivate(c); }
                    else if (go.activeInHierarchy) Enable(c);
                }
            }
        }
        static void Deactivate(Component c)
        {
            if (c is MonoBehaviour mb) Coroutines.Stop(mb, null);
            Disable(c);
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if ((object)obj == null || obj.destroyed) return;
            if (t > 0f) timedDestroys.Add((obj, Time.time + t));
            else if (queued.Add(obj)) destroyQueue.Add(obj);
        }

        static void ProcessDestroys()
        {
            for (int i = timedDestroys.Count - 1; i >= 0; i--)
                if (Time.time >= timedDestroys[i].time) { ScheduleDestroy(timedDestroys[i].obj, 0f); timedDestroys.RemoveAt(i); }
            for (int round = 0; destroyQueue.Count > 0 && round < 100; round++)
            {
                Object[] batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
            queued.Clear();
            Compact();
        }

        internal static void DestroyNow(Object o)
        {
            if ((object)o == null || o.destroyed) return;
            switch (o)
            {
                case GameObject go:
                    var snap = Snapshot(go);
                    foreach (var e in snap) foreach (Component c in e.go.components.ToArray()) if (!(c is Transform)) Deactivate(c);
                    foreach (var e in snap)
                    {
                        foreach (Component c in e.go.components.ToArray())
                        {
                            if (c.awoken && !c.destroyed && !(c is Transform)) Msg.Send(c, "OnDestroy");
                            c.destroyed = true;
                        }
                        e.go.destroyed = true;
                    }
                    Transform p = go.transform._parent;
                    if ((object)p != null) { p.children.Remove(go.transform); go.transform._parent = null; }
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component of " + t.name + " is not permitted; destroy the GameObject instead");
                    break;
                case Component comp:
                    Deactivate(comp);
                    if (comp.awoken) Msg.Send(comp, "OnDestroy");
                    comp.destroyed = true;
                    comp.go?.components.Remove(comp);
                    break;
                default:
                    o.destroyed = true;
                    break;
            }
        }

        static void Compact()
        {
            objects.RemoveAll(o => o.destroyed);
            comps.RemoveAll(c => c.destroyed);
            pendingStart.RemoveAll(c => c.destroyed);
        }

        internal static Object FindObjectOfType(Type type)
        {
            if (type == null) return null;
            if (typeof(GameObject).IsAssignableFrom(type) || typeof(Transform).IsAssignableFrom(type))
            {
                foreach (GameObject go in objects) if (go.activeInHierarchy) return type == typeof(GameObject) ? go : (Object)go.transform;
                return null;
            }
            foreach (Component c in comps) if (!c.destroyed && type.IsInstanceOfType(c) && c.go.activeInHierarchy) return c;
            return null;
        }
    }
}
