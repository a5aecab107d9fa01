// Stand-in for the Unity engine (the player loop, Time, coroutines and yield instructions), written from the game's callers.
// Engine is the stand-in's own entry: the start and the tests run frames through it, as Unity's player loop would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = 0.1f;
        /// <summary>
        /// Here fixedDeltaTime is just the frame step and setting it does nothing, unlike Unity,
        /// where it is its own settable physics step.
        /// </summary>
        public static float fixedDeltaTime { get { return deltaTime; } set { } }
        public static int frameCount { get; internal set; }
    }

    public static class Engine
    {
        internal class Invocation { public string method; public float at; }

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly HashSet<GameObject> kept = new HashSet<GameObject>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // The fixed step of one frame, in seconds of game time.
        public static float step { get { return Time.deltaTime; } set { Time.deltaTime = value; } }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            foreach (var c in go.transform.Children()) Register(c.gameObject);
        }
        internal static List<GameObject> AllObjects() { return new List<GameObject>(objects); }

        // Assets that live outside the scene (prefab holders) and stay when the world is cleared.
        public static void KeepOnReset(GameObject root) { kept.Add(root); }

        // Destroys the scene and resets the clock, as a new run of the player would start.
        public static void Reset()
        {
            foreach (var go in AllObjects()) if (go.transform.parent == null && !kept.Contains(go)) DestroyNow(go);
            pendingDestroy.Clear();
            Time.time = 0f;
            Time.frameCount = 0;
            PlayerPrefs.Reload();
        }

        public static void RunFrames(int count) { for (int i = 0; i < count; i++) RunFrame(); }
        public static void RunSeconds(float seconds) { RunFrames(Mathf.CeilToInt(seconds / step - 0.001f)); }

        public static void RunFrame()
        {
            Time.frameCount++;
            Time.time += Time.deltaTime;
            foreach (var b in Live()) if (!b.started) { b.started = true; Call(b, "Start"); }
            // FixedUpdate runs exactly once per frame here; Unity runs it as many times, possibly
            // none, as fixed steps fit into the elapsed time.
            foreach (var b in Live()) Call(b, "FixedUpdate");
            foreach (var b in Live()) RunInvokes(b);
            foreach (var b in Live()) Call(b, "Update");
            foreach (var b in Live(true)) foreach (var co in b.coroutines.ToArray()) if (co.Ready(false)) co.Step();
            foreach (var b in Live()) Call(b, "LateUpdate");
            foreach (var b in Live(true)) foreach (var co in b.coroutines.ToArray()) if (co.Ready(true)) co.Step();
            foreach (var pair in pendingDestroy.ToArray())
                if (pair.Value <= Time.time) { pendingDestroy.Remove(pair); DestroyNow(pair.Key); }
            PlayerPrefs.Flush();
        }

        // Ends the run: OnApplicationQuit, then PlayerPrefs are written.
        public static void Quit()
        {
            foreach (var b in Live(true)) Call(b, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        static List<MonoBehaviour> Live(bool includeDisabled = false)
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed && mb.awakeCalled && (includeDisabled || mb.enabledField)) list.Add(mb);
            }
            return list;
        }

        static void RunInvokes(MonoBehaviour b)
        {
            foreach (var inv in b.invokes.ToArray())
            {
                if (inv.at > Time.time + 1e-4f || b.destroyed) continue;
                b.invokes.Remove(inv);
                Invoke(b, inv.method, null);
            }
        }

        internal static void ScheduleDestroy(Object obj, float at)
        {
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, at));
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj)) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.Children()) DestroyNow(child.gameObject);
                if (go.activeInHierarchy) go.DeactivateTree();
                foreach (var c in go.components.ToArray()) DestroyComponent(c);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                objects.Remove(go);
                go.destroyed = true;
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c) { DestroyComponent(c); c.gameObject.components.Remove(c); }
            else { Call(obj, "OnDestroy"); obj.destroyed = true; }
        }

        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.enabledCalled && b.gameObject.activeInHierarchy) b.DoDisable();
                if (b is MonoBehaviour mb) { mb.StopAllCoroutines(); mb.invokes.Clear(); }
                if (b.awakeCalled) Call(b, "OnDestroy");
            }
            c.destroyed = true;
        }

        static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length <= 1) { m = mi; if (mi.GetParameters().Length == 0) break; }
            methods[(type, name)] = m;
            return m;
        }

        // Calls a message method (also private, also declared in a base class) if the object has one.
        internal static void Call(object target, string name) { CallWith(target, name, null); }
        internal static bool CallWith(object target, string name, object arg)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return false;
            Run(target, m, arg);
            return true;
        }
        internal static object Invoke(object target, string name, object arg)
        {
            var m = Find(target.GetType(), name);
            if (m == null) { Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + name + " couldn't be called."); return null; }
            return Run(target, m, arg);
        }
        static object Run(object target, MethodInfo m, object arg)
        {
            var args = m.GetParameters().Length == 0 ? null : new[] { arg };
            try
            {
                var result = m.Invoke(target, args);
                if (result is IEnumerator routine && m.ReturnType == typeof(IEnumerator) && target is MonoBehaviour mb && args == null && (m.Name == "Start"))
                    return mb.StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    // A running coroutine: a stack of enumerators, resumed by the player loop when what it waits for is done.
    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly string methodName;
        object waitingFor;
        float resumeAt;
        int yieldFrame;
        bool running = true;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner; this.methodName = methodName;
            stack.Push(routine);
        }
        internal bool Holds(IEnumerator routine) { return stack.Contains(routine); }
        internal bool done { get { return !running; } }
        internal void Stop() { running = false; owner.coroutines.Remove(this); }

        internal bool Ready(bool endOfFrame)
        {
            if (!running) return false;
            if (waitingFor is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || Time.frameCount <= yieldFrame) return false;
            if (waitingFor is WaitForSeconds) return Time.time + 1e-4f >= resumeAt;
            if (waitingFor is Coroutine c) return c.done;
            if (waitingFor is CustomYieldInstruction y) return !y.keepWaiting;
            return true;
        }

        internal void Step()
        {
            while (running && stack.Count > 0)
            {
                bool more;
                try { more = stack.Peek().MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (!running) return;
                if (!more) { stack.Pop(); continue; }
                var current = stack.Peek().Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction)) { stack.Push(nested); continue; }
                waitingFor = current;
                yieldFrame = Time.frameCount;
                if (current is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                return;
            }
            if (running) Stop();
        }
    }
}
