// Stands in for the engine's player: levels, the frame loop, script callbacks, coroutines, Time and Application.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Player
    {
        public static float frameLength = 1 / 30f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Rigidbody> rigidbodies = new List<Rigidbody>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<string, Action> levels = new Dictionary<string, Action>();
        static readonly List<KeyValuePair<string, AsyncOperation>> pendingLoads = new List<KeyValuePair<string, AsyncOperation>>();

        public static void RegisterLevel(string name, Action build) { levels[name] = build; }

        // Destroys the current level's scene objects, then builds the registered level.
        public static void LoadLevel(string name)
        {
            foreach (GameObject go in objects.ToArray())
                if (go.inScene && go.transform.parent == null)
                    DestroyNow(go);
            Sweep();
            Physics.Clear();
            Action build;
            if (!levels.TryGetValue(name, out build))
            {
                Debug.LogError("Level '" + name + "' is not registered");
                return;
            }
            Application.loadedLevelName = name;
            build();
        }

        internal static void LoadLevelLater(string name, AsyncOperation op)
        {
            pendingLoads.Add(new KeyValuePair<string, AsyncOperation>(name, op));
        }

        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            go.isAsset = true;
            return go;
        }

        public static void Run(float seconds)
        {
            double start = Time.now;
            do
                Frame();
            while (Time.now - start < seconds - 1e-6 && Time.timeScale > 0);
        }

        public static void Frame()
        {
            Time.frameDelta = frameLength * Time.timeScale;

            for (int i = 0; i < scripts.Count; i++)
            {
                MonoBehaviour b = scripts[i];
                if (!b.started && b.awoken && Live(b))
                {
                    b.started = true;
                    Call(b, "Start", null);
                }
            }

            double end = Time.now + Time.frameDelta;
            while (Time.fixedNow + Time.fixedDeltaTime <= end + 1e-7)
            {
                Time.fixedNow += Time.fixedDeltaTime;
                Time.inFixed = true;
                Each("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                Time.inFixed = false;
            }

            Each("Update");
            ResumeCoroutines();
            Each("LateUpdate");

            if (destroyQueue.Count > 0)
            {
                Object[] queued = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in queued)
                    DestroyNow(o);
                Sweep();
            }
            if (pendingLoads.Count > 0)
            {
                var loads = pendingLoads.ToArray();
                pendingLoads.Clear();
                foreach (var load in loads)
                {
                    LoadLevel(load.Key);
                    load.Value.done = true;
                }
            }

            Time.now += Time.frameDelta;
            Time.realNow += frameLength;
        }

        public static void Quit()
        {
            foreach (MonoBehaviour b in scripts.ToArray())
                if (Live(b))
                    Call(b, "OnApplicationQuit", null);
            PlayerPrefs.Save();
            WWW.Finish(3000);
        }

        static void Each(string method)
        {
            for (int i = 0, n = scripts.Count; i < n; i++)
            {
                MonoBehaviour b = scripts[i];
                if (b.started && Live(b))
                    Call(b, method, null);
            }
        }

        static bool Live(MonoBehaviour b)
        {
            return !b.destroyed && b.enabled && b.gameObject.inScene && b.gameObject.activeInHierarchy;
        }

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour) scripts.Add((MonoBehaviour)c);
            else if (c is Collider) colliders.Add((Collider)c);
            else if (c is Rigidbody) rigidbodies.Add((Rigidbody)c);
        }

        // Awake the first time the script is active in the scene; OnEnable/OnDisable as it goes live or stops.
        internal static void Refresh(GameObject root)
        {
            var found = new List<MonoBehaviour>();
            CollectScripts(root, found);
            foreach (MonoBehaviour b in found)
                Refresh(b);
        }

        static void CollectScripts(GameObject go, List<MonoBehaviour> found)
        {
            foreach (Component c in go.components)
                if (c is MonoBehaviour)
                    found.Add((MonoBehaviour)c);
            foreach (Transform child in go.transform.children)
                CollectScripts(child.gameObject, found);
        }

        internal static void Refresh(MonoBehaviour b)
        {
            if (b.destroyed)
                return;
            if (!b.awoken && b.gameObject.inScene && b.gameObject.activeInHierarchy)
            {
                b.awoken = true;
                Call(b, "Awake", null);
            }
            bool live = b.awoken && Live(b);
            if (live != b.live)
            {
                b.live = live;
                Call(b, live ? "OnEnable" : "OnDisable", null);
            }
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed)
                return;
            var go = o as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToArray())
                    DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray())
                    DestroyNow(c);
                go.transform.SetParent(null);
                go.destroyed = true;
                return;
            }
            var comp = (Component)o;
            var b = comp as MonoBehaviour;
            if (b != null)
            {
                if (b.live)
                {
                    b.live = false;
                    Call(b, "OnDisable", null);
                }
                if (b.awoken)
                    Call(b, "OnDestroy", null);
            }
            comp.destroyed = true;
            comp.gameObject.components.Remove(comp);
        }

        static void Sweep()
        {
            objects.RemoveAll(o => o.destroyed);
            scripts.RemoveAll(o => o.destroyed);
            colliders.RemoveAll(o => o.destroyed);
            rigidbodies.RemoveAll(o => o.destroyed);
        }

        sealed class Handler
        {
            internal MethodInfo method;
            internal Type parameter;
        }

        static readonly Dictionary<Type, Dictionary<string, Handler>> handlers = new Dictionary<Type, Dictionary<string, Handler>>();

        static Handler Find(Type type, string name)
        {
            Dictionary<string, Handler> byName;
            if (!handlers.TryGetValue(type, out byName))
                handlers[type] = byName = new Dictionary<string, Handler>();
            Handler h;
            if (byName.TryGetValue(name, out h))
                return h;
            for (Type t = type; h == null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (m.Name == name && ps.Length <= 1 && !m.IsGenericMethodDefinition)
                    {
                        h = new Handler { method = m, parameter = ps.Length == 1 ? ps[0].ParameterType : null };
                        break;
                    }
                }
            return byName[name] = h;
        }

        // Calls the named method (with no argument or one) if the script has it; an IEnumerator result runs as a coroutine.
        internal static bool Call(MonoBehaviour b, string name, object arg)
        {
            Handler h = Find(b.GetType(), name);
            if (h == null)
                return false;
            object[] args = null;
            if (h.parameter != null)
                args = new[] { arg ?? (h.parameter.IsValueType ? Activator.CreateInstance(h.parameter) : null) };
            try
            {
                var result = h.method.Invoke(b, args) as IEnumerator;
                if (result != null)
                    StartCoroutine(b, result);
            }
            catch (Exception e)
            {
                Debug.LogError((e.InnerException ?? e).ToString());
            }
            return true;
        }

        sealed class Routine
        {
            internal MonoBehaviour owner;
            internal IEnumerator body;
            internal object wait;
            internal readonly Coroutine handle = new Coroutine();
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var r = new Routine { owner = owner, body = body };
            routines.Add(r);
            Step(r);
            return r.handle;
        }

        static void Step(Routine r)
        {
            bool more;
            try
            {
                more = r.body.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
                more = false;
            }
            if (!more)
            {
                r.handle.done = true;
                return;
            }
            object yielded = r.body.Current;
            var nested = yielded as IEnumerator;
            r.wait = nested != null ? StartCoroutine(r.owner, nested) : yielded;
        }

        static bool Ready(object wait)
        {
            if (wait is WWW) return ((WWW)wait).Await();
            if (wait is AsyncOperation) return ((AsyncOperation)wait).isDone;
            if (wait is Coroutine) return ((Coroutine)wait).done;
            // Any yielded object of a type not tested above, null included, lets the coroutine go
            // on the next frame; in Unity a WaitForSeconds holds the coroutine for that many
            // seconds of game time.
            return true;
        }

        // A coroutine stops with its script's object (destroyed or deactivated).
        static void ResumeCoroutines()
        {
            for (int i = 0, n = routines.Count; i < n; i++)
            {
                Routine r = routines[i];
                if (r.handle.done)
                    continue;
                if (!r.owner || !r.owner.gameObject.inScene || !r.owner.gameObject.activeInHierarchy)
                    r.handle.done = true;
                else if (Ready(r.wait))
                    Step(r);
            }
            routines.RemoveAll(r => r.handle.done);
        }
    }

    public static class Time
    {
        internal static double now, fixedNow, realNow;
        internal static float frameDelta = Player.frameLength;
        internal static bool inFixed;

        public static float deltaTime { get { return inFixed ? fixedDeltaTime : frameDelta; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time { get { return (float)(inFixed ? fixedNow : now); } }
        /// <summary>
        /// Grows by exactly frameLength each frame and ignores the time scale; Unity's
        /// realtimeSinceStartup follows the wall clock, so here it says nothing about how long a
        /// run really took.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)realNow; } }
        public static float timeScale { get; set; } = 1f;
    }

    /// <summary>
    /// Only isDone is offered; Unity's AsyncOperation also reports progress and can hold back scene
    /// activation, and neither exists in this stub.
    /// </summary>
    public sealed class AsyncOperation
    {
        internal bool done;
        internal AsyncOperation() { }
        public bool isDone { get { return done; } }
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; }

        /// <summary>
        /// Only writes the address to the console; Unity hands it to the operating system to open,
        /// for example in a browser.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

        // The level is loaded at the end of the frame; the operation is done from then on.
        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            var op = new AsyncOperation();
            Player.LoadLevelLater(levelName, op);
            return op;
        }
    }
}
