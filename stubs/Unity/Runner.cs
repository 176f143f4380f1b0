// Stands in for the Unity engine (part 2: the frame loop, lifecycle, coroutines, scene loading and the host API).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int since;
        internal float resumeAt;
        internal bool done;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitWhile
    {
        internal readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
    }

    public sealed class WaitForEndOfFrame { }

    /// <summary>Completed from any thread; a coroutine yielding it resumes once done.</summary>
    public class AsyncOperation
    {
        internal volatile bool done;
    }

    /// <summary>The host's side of the engine: scenes, frames, thread hand-off and simulated input.</summary>
    public static class Runner
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        static readonly object gate = new object();
        static List<Action> posted = new List<Action>();
        static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static int frame;
        static string sceneToLoad;
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Object> doomed = new List<Object>();

        static float Now => (float)clock.Elapsed.TotalSeconds;

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>An asset: outside every scene, no lifecycle, survives scene loads; its children belong to it.</summary>
        public static GameObject Prefab(string name) => new GameObject(name) { asset = true };

        public static IEnumerable<GameObject> SceneObjects => objects.Where(g => !g.destroyed && !g.IsAsset).ToList();

        public static void Post(Action action)
        {
            lock (gate) posted.Add(action);
        }

        public static void PressKey(KeyCode key)
        {
            lock (gate) pressed.Add(key);
        }

        public static void SendMessage(GameObject target, string method, params object[] args)
        {
            foreach (var b in target.components.OfType<MonoBehaviour>().ToArray()) Call(b, method, args);
        }

        public static bool RunUntil(Func<bool> done, float timeoutSeconds)
        {
            var start = Now;
            while (!done())
            {
                if (Now - start > timeoutSeconds) return false;
                Frame();
                Thread.Sleep(15);
            }
            return true;
        }

        public static void RunFor(float seconds)
        {
            var end = Now + seconds;
            while (Now < end)
            {
                Frame();
                Thread.Sleep(15);
            }
        }

        /// <summary>Posted actions, pending Awake/Start, Update, FixedUpdate, coroutines, destroys, scene load.</summary>
        public static void Frame()
        {
            frame++;
            // deltaTime is uncapped real time, while Unity clamps it to Time.maximumDeltaTime, so
            // a long pause here gives one large step.
            Time.deltaTime = Now - Time.time;
            Time.time += Time.deltaTime;
            List<Action> actions;
            lock (gate)
            {
                actions = posted;
                posted = new List<Action>();
                keysDown = pressed;
                pressed = new HashSet<KeyCode>();
            }
            foreach (var action in actions) Guard(action);
            Refresh();
            for (int i = 0; i < behaviours.Count; i++)
            {
                var b = behaviours[i];
                if (b.awoken && !b.started && Live(b))
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            Each("Update");
            // Update runs before FixedUpdate, and FixedUpdate runs exactly once per frame, while
            // Unity runs FixedUpdate zero or more times on a fixed timestep ahead of Update;
            // LateUpdate is never sent.
            Each("FixedUpdate");
            StepRoutines(false);
            StepRoutines(true);
            EndOfFrame();
        }

        internal static void LoadScene(string name)
        {
            if (scenes.ContainsKey(name)) sceneToLoad = name;
            else Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
        }

        /// <summary>
        /// There is no per-behaviour enabled flag, so a started behaviour on an active scene object
        /// gets its messages with no way to switch it off alone.
        /// </summary>
        internal static bool Live(MonoBehaviour b) => b && b.gameObject.activeInHierarchy && !b.gameObject.IsAsset;

        /// <summary>Awakes what became active in a scene; stops coroutines of what became inactive.</summary>
        internal static void Refresh()
        {
            for (int i = 0; i < behaviours.Count; i++)
            {
                var b = behaviours[i];
                if (!b.awoken && Live(b))
                {
                    b.awoken = true;
                    // Only Awake is sent on activation; OnEnable and OnDisable, which Unity sends
                    // as objects are enabled and disabled, are never called.
                    Call(b, "Awake");
                }
            }
            foreach (var c in routines)
            {
                if (!Live(c.owner)) c.done = true;
            }
        }

        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            if (methods.TryGetValue((type, name, argCount), out var m)) return m;
            for (var t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(flags).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount);
            return methods[(type, name, argCount)] = m;
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!Live(owner))
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            Advance(c);
            if (!c.done) routines.Add(c);
            return c;
        }

        static void Each(string method)
        {
            for (int i = 0; i < behaviours.Count; i++)
            {
                if (behaviours[i].started && Live(behaviours[i])) Call(behaviours[i], method);
            }
        }

        /// <summary>Unity logs an exception thrown by a script and goes on with the frame.</summary>
        static void Call(MonoBehaviour b, string method, params object[] args)
        {
            var m = Find(b.GetType(), method, args.Length);
            // A message method that returns IEnumerator, such as a Start that Unity would run as a
            // coroutine, is invoked but its iterator is dropped, so none of its body runs.
            if (m != null) Guard(() => m.Invoke(b, args));
        }

        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogError(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e);
            }
        }

        /// <summary>Runs a coroutine until its next wait; a nested IEnumerator runs to its end first.</summary>
        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    c.done = true;
                    return;
                }
                if (!more)
                {
                    c.stack.Pop();
                    c.done = c.stack.Count == 0;
                    continue;
                }
                if (top.Current is IEnumerator inner)
                {
                    c.stack.Push(inner);
                    continue;
                }
                c.wait = top.Current;
                c.since = frame;
                if (c.wait is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                if (c.wait is WaitForSecondsRealtime r) c.resumeAt = Now + r.seconds;
                return;
            }
        }

        static bool Ready(Coroutine c)
        {
            switch (c.wait)
            {
                case WaitForSeconds _: return Time.time >= c.resumeAt;
                case WaitForSecondsRealtime _: return Now >= c.resumeAt;
                case WaitWhile w: return !w.predicate();
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.done;
                default: return true;
            }
        }

        /// <summary>One step per frame for each coroutine waiting since an earlier frame; a second pass for WaitForEndOfFrame.</summary>
        static void StepRoutines(bool endOfFrame)
        {
            int n = routines.Count;
            for (int i = 0; i < n; i++)
            {
                var c = routines[i];
                if (c.done) continue;
                if (!Live(c.owner)) c.done = true;
                else if (endOfFrame ? c.wait is WaitForEndOfFrame : !(c.wait is WaitForEndOfFrame) && c.since < frame && Ready(c)) Advance(c);
            }
        }

        static void EndOfFrame()
        {
            while (doomed.Count > 0)
            {
                var batch = doomed.ToList();
                doomed.Clear();
                foreach (var o in batch)
                {
                    if (o is GameObject g) Kill(g);
                    else if (o is Component c && !(c is Transform) && !c.destroyed)
                    {
                        if (c is MonoBehaviour b && b.awoken) Call(b, "OnDestroy");
                        c.destroyed = true;
                        c.gameObject.components.Remove(c);
                    }
                }
            }
            if (sceneToLoad != null)
            {
                var build = scenes[sceneToLoad];
                sceneToLoad = null;
                foreach (var g in objects.ToList())
                {
                    if (g.transform.parent == null && !g.asset && !g.kept) Kill(g);
                }
                Purge();
                Guard(build);
            }
            Purge();
        }

        /// <summary>Destroys an object and its children now: OnDestroy for what was awoken.</summary>
        static void Kill(GameObject g)
        {
            if (g.destroyed) return;
            foreach (var child in g.transform.children.ToList()) Kill(child.gameObject);
            foreach (var b in g.components.OfType<MonoBehaviour>().ToList())
            {
                if (b.awoken) Call(b, "OnDestroy");
            }
            foreach (var c in g.components) c.destroyed = true;
            g.destroyed = true;
            g.transform.parent?.children.Remove(g.transform);
        }

        static void Purge()
        {
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            routines.RemoveAll(c => c.done || c.owner.destroyed);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>At the end of the frame: destroys the scene (not DontDestroyOnLoad objects), runs the registered builder.</summary>
        public static void LoadScene(string sceneName) => Runner.LoadScene(sceneName);
    }
}
