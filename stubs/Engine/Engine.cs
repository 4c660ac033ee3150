// Stand-in for the engine's player loop, driven by the host: scenes built by registered builders,
// the messages in the engine's order, coroutines, deferred destruction and scene loading, time and keys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// The host's handle on the engine: register scene builders, make prefabs, step frames, press keys.
    /// </summary>
    public static class Engine
    {
        internal const string dontDestroyScene = "DontDestroyOnLoad";
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<(Object target, float time)> destroys = new List<(Object, float)>();
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> loads = new List<(string, LoadSceneMode, AsyncOperation)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<string> loadedScenes = new List<string>();
        static readonly List<Action> later = new List<Action>();
        static List<GameObject> building;
        static float fixedTime;

        static string buildScene;
        internal static string ActiveScene = "";
        internal static string CurrentScene { get { return buildScene ?? ActiveScene; } }
        public static int frameCount { get; private set; }
        /// <summary>Exceptions thrown by the game's messages and coroutines, logged as the engine would.</summary>
        public static readonly List<Exception> exceptions = new List<Exception>();

        public static void RegisterScene(string name, Action build) { builders[name] = build; }

        /// <summary>Builds a prefab: the objects made by build are an asset, never awake, only instantiated.</summary>
        public static GameObject Prefab(Func<GameObject> build)
        {
            var outer = building;
            building = new List<GameObject>();
            GameObject prefab;
            try { prefab = build(); } finally { building = outer; }
            prefab.asset = true;
            return prefab;
        }

        /// <summary>Quits and clears everything: objects, coroutines, pending loads, time, keys and stand-in state.</summary>
        public static void Reset()
        {
            PlayerPrefs.Save();
            // Until none is left: a script's OnDisable may make an object (a manager) while the others go.
            while (objects.Any(g => g.transform.parent == null)) foreach (var g in objects.ToArray()) if (g.transform.parent == null) DestroyNow(g);
            objects.Clear(); later.Clear(); routines.Clear(); destroys.Clear(); loads.Clear(); loadedScenes.Clear(); exceptions.Clear();
            ActiveScene = "";
            frameCount = 0; fixedTime = 0;
            Time.Reset(); Input.Reset(); PlayerPrefs.Reload(); Resources.Clear(); Application.Reset();
            Social.Active = new SocialPlatforms.Local();
            Heyzap.HeyzapAds.Reset();
            QualitySettings.SetQualityLevel(QualitySettings.names.Length - 1);
        }

        /// <summary>Runs one frame of dt seconds (scaled by Time.timeScale).</summary>
        public static void Step(float dt = 1f / 60)
        {
            frameCount++;
            Time.Advance(dt);
            foreach (var action in later.ToArray()) { later.Remove(action); action(); }
            RunStarts();
            fixedTime += Time.deltaTime;
            float delta = Time.deltaTime;
            // Catch-up steps have no cap here, so a long dt runs as many FixedUpdates as fit,
            // unlike Unity, which limits a frame's fixed steps by Time.maximumDeltaTime. Example:
            // dt 0.5 with a fixedDeltaTime of 0.02 runs 25 FixedUpdates in one frame.
            while (fixedTime >= Time.fixedDeltaTime) { fixedTime -= Time.fixedDeltaTime; Time.deltaTime = Time.fixedDeltaTime; Broadcast("FixedUpdate"); }
            Time.deltaTime = delta;
            Broadcast("Update");
            RunCoroutines();
            Broadcast("LateUpdate");
            foreach (var d in destroys.ToArray()) if (d.time <= Time.time) { destroys.Remove(d); if (d.target) DestroyNow(d.target); }
            // A queued load, async or not, is built and awoken at the end of the frame that asked
            // for it, so its AsyncOperation is already done by the next frame. Unity's async loads
            // may take several frames and report progress, which this stub lacks.
            foreach (var load in loads.ToArray()) { loads.Remove(load); Load(load.name, load.mode, load.op); }
            Input.EndFrame();
        }

        /// <summary>Steps frames for the given seconds of real time.</summary>
        public static void Run(float seconds, float dt = 1f / 60)
        {
            for (float t = 0; t < seconds; t += dt) Step(dt);
        }

        /// <summary>Runs an answer that a platform service gives asynchronously, at the start of the next frame.</summary>
        internal static void Later(Action action) { later.Add(action); }

        internal static void Register(GameObject g) { objects.Add(g); building?.Add(g); }
        /// <summary>Whether the object takes messages: not an asset, and not still being built.</summary>
        internal static bool Live(GameObject g) { return !g.isAsset && (building == null || !building.Contains(g.transform.root.gameObject)); }

        internal static IEnumerable<T> Find<T>()
        {
            foreach (var g in objects.ToArray())
                if (!g.destroyed && Live(g) && g.activeInHierarchy)
                    foreach (var c in g.components.OfType<T>()) yield return c;
        }

        internal static void Created(GameObject clone)
        {
            if (Live(clone) && clone.activeInHierarchy) Awaken(clone);
        }

        internal static void QueueLoad(string name, LoadSceneMode mode, AsyncOperation op)
        {
            // A name with no builder throws here, while Unity only logs an error and loads
            // nothing.
            if (!builders.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' couldn't be loaded: no builder registered.");
            loads.Add((name, mode, op));
        }

        static void Load(string name, LoadSceneMode mode, AsyncOperation op)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var g in objects.ToArray())
                    if (!g.destroyed && g.transform.parent == null && !g.asset && g.scene != dontDestroyScene) DestroyNow(g);
                loadedScenes.Clear();
                ActiveScene = name;
                Time.timeSinceLevelLoad = 0;
            }
            loadedScenes.Add(name);
            var made = new List<GameObject>();
            buildScene = name;
            building = made;
            try { builders[name](); }
            finally { building = null; buildScene = null; }
            foreach (var g in made) if (!g.destroyed && g.transform.parent == null && !g.asset && g.activeInHierarchy) Awaken(g);
            if (op != null) op.isDone = true;
        }

        internal static void Awaken(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            foreach (var c in g.components.ToArray()) AwakenComponent(c);
            foreach (var child in g.transform.children.ToArray()) if (child.gameObject.activeSelf) Awaken(child.gameObject);
        }

        internal static void AwakenComponent(Component c)
        {
            if (!(c is Behaviour b) || b.destroyed || !b.gameObject.activeInHierarchy) return;
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b.enabled && !b.onEnableCalled && !b.destroyed && b.gameObject.activeInHierarchy) { b.onEnableCalled = true; Call(b, "OnEnable"); }
        }

        internal static void Deactivate(GameObject g)
        {
            foreach (var c in g.components.ToArray())
                if (c is Behaviour b && b.onEnableCalled) { b.onEnableCalled = false; StopCoroutines(b); Call(b, "OnDisable"); }
            foreach (var child in g.transform.children.ToArray()) if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (value && !b.onEnableCalled) { b.onEnableCalled = true; Call(b, "OnEnable"); }
            else if (!value && b.onEnableCalled) { b.onEnableCalled = false; Call(b, "OnDisable"); }
        }

        internal static void ScheduleDestroy(Object target, float t) { destroys.Add((target, Time.time + t)); }

        /// <summary>
        /// No OnDestroy message is ever sent in this stub, unlike Unity, which sends OnDestroy to
        /// each awoken behaviour it destroys. A Transform given here is only marked destroyed while
        /// its GameObject lives on, whereas Unity refuses to destroy a Transform and logs an error.
        /// </summary>
        internal static void DestroyNow(Object target)
        {
            if (target.destroyed) return;
            if (target is GameObject g)
            {
                if (g.activeInHierarchy && Live(g)) Deactivate(g);
                DestroyTree(g);
                g.transform.parent?.children.Remove(g.transform);
            }
            else if (target is Component c && !(c is Transform))
            {
                if (c is Behaviour b && b.onEnableCalled) { b.onEnableCalled = false; Call(b, "OnDisable"); }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else target.destroyed = true;
        }

        static void DestroyTree(GameObject g)
        {
            foreach (var child in g.transform.children.ToArray()) DestroyTree(child.gameObject);
            foreach (var c in g.components.ToArray()) c.destroyed = true;
            g.destroyed = true;
            objects.Remove(g);
            routines.RemoveAll(r => r.owner.gameObject == g);
        }

        static IEnumerable<Behaviour> Running()
        {
            foreach (var g in objects.ToArray())
                if (!g.destroyed && !g.isAsset && g.activeInHierarchy)
                    foreach (var c in g.components.ToArray())
                        if (c is Behaviour b && b.awoken && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) yield return b;
        }

        static void RunStarts()
        {
            foreach (var b in Running().ToArray()) if (!b.started && !b.destroyed && b.isActiveAndEnabled) { b.started = true; Call(b, "Start"); }
        }

        static void Broadcast(string message)
        {
            foreach (var b in Running().ToArray()) if (b.started && !b.destroyed && b.isActiveAndEnabled) Call(b, message);
        }

        /// <summary>Calls a message on a behaviour the way the engine does: any access, with or without the argument.</summary>
        internal static bool Call(Component target, string name, object arg = null)
        {
            MethodInfo method;
            var key = (target.GetType(), name);
            if (!methods.TryGetValue(key, out method))
            {
                for (var t = target.GetType(); t != null && method == null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1).OrderByDescending(m => m.GetParameters().Length).FirstOrDefault();
                methods[key] = method;
            }
            if (method == null) return false;
            var parameters = method.GetParameters();
            if (parameters.Length == 1 && arg != null && !parameters[0].ParameterType.IsInstanceOfType(arg)) return false;
            try
            {
                var result = method.Invoke(target, parameters.Length == 0 ? null : new[] { arg });
                // Any message that returns an IEnumerator is run as a coroutine here, Update and
                // LateUpdate included, unlike Unity, which does this only for messages such as
                // Start and logs an error for an Update coroutine.
                if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        #region Coroutines
        class Routine
        {
            public MonoBehaviour owner;
            public Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public object wait;
            public float until;
            public int frame;
            public Coroutine handle = new Coroutine();
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator enumerator)
        {
            var routine = new Routine { owner = owner };
            routine.stack.Push(enumerator);
            Advance(routine);
            if (!routine.handle.done) routines.Add(routine);
            return routine.handle;
        }

        internal static void StopCoroutines(Behaviour owner)
        {
            foreach (var r in routines.Where(r => r.owner == owner)) r.handle.done = true;
            routines.RemoveAll(r => r.owner == owner);
        }

        static void Advance(Routine routine)
        {
            try
            {
                while (routine.stack.Count > 0)
                {
                    var top = routine.stack.Peek();
                    if (!top.MoveNext()) { routine.stack.Pop(); continue; }
                    if (top.Current is IEnumerator inner) { routine.stack.Push(inner); continue; }
                    routine.wait = top.Current;
                    routine.frame = frameCount;
                    if (top.Current is WaitForSeconds w) routine.until = Time.time + w.seconds;
                    return;
                }
            }
            catch (Exception e) { Debug.LogException(e); }
            routine.handle.done = true;
        }

        static bool Ready(Routine r)
        {
            if (frameCount <= r.frame) return false;
            switch (r.wait)
            {
                case WaitForSeconds _: return Time.time >= r.until;
                case AsyncOperation op: return op.isDone;
                case Coroutine c: return c.done;
                default: return true;
            }
        }

        static void RunCoroutines()
        {
            foreach (var r in routines.ToArray())
            {
                if (!routines.Contains(r)) continue;
                if (!r.owner || !r.owner.gameObject.activeInHierarchy) { routines.Remove(r); continue; }
                if (!Ready(r)) continue;
                Advance(r);
                if (r.handle.done) routines.Remove(r);
            }
        }
        #endregion
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public bool isLoaded { get { return Engine.loadedScenes.Contains(name); } }
    }

    public static class SceneManager
    {
        public static int sceneCount { get { return Engine.loadedScenes.Count; } }
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { Engine.QueueLoad(sceneName, mode, null); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            Engine.QueueLoad(sceneName, mode, op);
            return op;
        }
        public static Scene GetSceneByName(string name) { return new Scene { name = Engine.loadedScenes.Contains(name) ? name : null }; }
        public static Scene GetActiveScene() { return new Scene { name = Engine.ActiveScene }; }
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            Engine.ActiveScene = scene.name;
            return true;
        }
    }
}
