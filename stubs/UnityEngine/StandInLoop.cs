// Stand-in for the engine's player loop, Time and coroutines: a host drives frames with StandInLoop.Step, so the plug-in's behaviours run. Not the engine's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class StandInLoop
    {
        private static readonly List<GameObject> gameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        private static readonly List<KeyValuePair<Object, float>> delayedDestroys = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        private static readonly Dictionary<Type, int> orderCache = new Dictionary<Type, int>();

        private sealed class PendingInvoke
        {
            public MonoBehaviour target;
            public string method;
            public float due;
        }

        /// <summary>Runs one frame: Start, FixedUpdate (as many fixed steps as fit), Update, invokes,
        /// coroutines, LateUpdate, timed destroys; then clears this frame's key presses.</summary>
        public static void Step(float deltaTime = 1f / 60f)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            float dt = deltaTime * Time.timeScale;
            float frameTime = Time.time + dt;

            RunStarts();

            float fixedDelta = Time.fixedDeltaTime;
            // Fixed steps repeat until fixed time catches up, with no cap. Unity instead limits
            // the time one frame may add by Time.maximumDeltaTime, so a long deltaTime here runs
            // every missed FixedUpdate.
            while (fixedDelta > 0f && Time.fixedTime < frameTime - 1e-5f)
            {
                Time.time = Time.fixedTime;
                Time.deltaTime = fixedDelta;
                foreach (MonoBehaviour mb in Live()) SendMessageTo(mb, "FixedUpdate");
                Time.fixedTime += fixedDelta;
            }

            Time.time = frameTime;
            Time.deltaTime = dt;
            foreach (MonoBehaviour mb in Live()) SendMessageTo(mb, "Update");
            RunInvokes();
            RunCoroutines();
            foreach (MonoBehaviour mb in Live()) SendMessageTo(mb, "LateUpdate");
            RunDelayedDestroys();
            Input.EndFrame();
        }

        // ---- registry ----

        internal static void RegisterGameObject(GameObject go)
        {
            gameObjects.Add(go);
        }

        internal static void Register(MonoBehaviour mb)
        {
            behaviours.Add(mb);
        }

        /// <summary>Every live GameObject (scene objects and asset stand-ins), in creation order.</summary>
        internal static IEnumerable<GameObject> AllGameObjects()
        {
            return gameObjects.ToArray().Where(g => !g.destroyed);
        }

        /// <summary>Host side: the live GameObjects with that name, as the editor's hierarchy lists them.</summary>
        public static GameObject[] FindAll(string name)
        {
            return AllGameObjects().Where(g => g.name == name).ToArray();
        }

        private static int OrderOf(Type t)
        {
            if (orderCache.TryGetValue(t, out int order)) return order;
            var attr = (DefaultExecutionOrder)Attribute.GetCustomAttribute(t, typeof(DefaultExecutionOrder), true);
            order = attr != null ? attr.order : 0;
            orderCache[t] = order;
            return order;
        }

        // Live, enabled, started behaviours on active objects, by execution order (stable).
        private static IEnumerable<MonoBehaviour> Live()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray().OrderBy(b => OrderOf(b.GetType())))
            {
                if (mb.started && mb.isActiveAndEnabled) yield return mb;
            }
        }

        private static void RunStarts()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray().OrderBy(b => OrderOf(b.GetType())))
            {
                if (mb.started || !mb.awakened || !mb.isActiveAndEnabled) continue;
                mb.started = true;
                SendMessageTo(mb, "Start");
            }
        }

        // ---- messages ----

        private static MethodInfo FindMessage(Type type, string name)
        {
            if (messageCache.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null) break;
            }
            messageCache[(type, name)] = found;
            return found;
        }

        /// <summary>Calls a parameterless method by name if the object's class has one; an IEnumerator result is started as a coroutine.</summary>
        internal static void SendMessageTo(Object target, string name)
        {
            MethodInfo m = FindMessage(target.GetType(), name);
            if (m == null) return;
            try
            {
                object result = m.Invoke(target, null);
                // Any message that returns an IEnumerator is started as a coroutine here, Update
                // and Awake included. Unity runs coroutines only from Start and certain event
                // messages, and logs an error for the others.
                if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        /// <summary>Awake (once), then OnEnable if enabled: for a behaviour on an object that is (now) active.</summary>
        internal static void Awaken(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            if (!mb.awakened)
            {
                mb.awakened = true;
                SendMessageTo(mb, "Awake");
            }
            if (!mb.destroyed && mb.enabled && mb.gameObjectRef.activeInHierarchy) SendMessageTo(mb, "OnEnable");
        }

        // The object and its self-active descendants (the part of the tree whose active state follows this object).
        private static List<GameObject> Following(GameObject root)
        {
            var list = new List<GameObject>();
            var stack = new Stack<Transform>();
            stack.Push(root.transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                list.Add(t.gameObjectRef);
                for (int i = t.children.Count - 1; i >= 0; i--)
                {
                    if (t.children[i].gameObjectRef.activeSelfValue) stack.Push(t.children[i]);
                }
            }
            return list;
        }

        internal static void ActivateTree(GameObject root)
        {
            foreach (GameObject go in Following(root))
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb && !go.destroyed && go.activeInHierarchy) Awaken(mb);
                }
            }
        }

        internal static void DeactivateTree(GameObject root)
        {
            foreach (GameObject go in Following(root))
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.awakened && mb.enabled && !mb.destroyed) SendMessageTo(mb, "OnDisable");
                }
            }
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, float when)
        {
            delayedDestroys.Add(new KeyValuePair<Object, float>(obj, when));
        }

        private static void RunDelayedDestroys()
        {
            foreach (var pair in delayedDestroys.ToArray())
            {
                if (pair.Value > Time.time) continue;
                delayedDestroys.Remove(pair);
                if (pair.Key) DestroyNow(pair.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) DeactivateTree(go);
                foreach (GameObject g in go.Walk(true).ToArray())
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb.awakened && !mb.destroyed) SendMessageTo(mb, "OnDestroy");
                    }
                }
                foreach (GameObject g in go.Walk(true).ToArray())
                {
                    foreach (Component c in g.components)
                    {
                        c.destroyed = true;
                        if (c is MonoBehaviour mb) behaviours.Remove(mb);
                    }
                    g.destroyed = true;
                    gameObjects.Remove(g);
                }
                Transform t = go.transform;
                t.parentRef?.children.Remove(t);
                t.parentRef = null;
                return;
            }
            // Destroying a Transform silently does nothing in this stub. Unity logs an error and
            // also leaves the Transform in place.
            if (obj is Transform) return;
            if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb)
                {
                    if (mb.awakened && mb.enabled && comp.gameObjectRef.activeInHierarchy) SendMessageTo(mb, "OnDisable");
                    if (mb.awakened) SendMessageTo(mb, "OnDestroy");
                    behaviours.Remove(mb);
                }
                comp.gameObjectRef?.components.Remove(comp);
                comp.destroyed = true;
                return;
            }
            // A ScriptableObject gets only OnDestroy here. Unity sends it OnDisable before
            // OnDestroy.
            if (obj is ScriptableObject) SendMessageTo(obj, "OnDestroy");
            obj.destroyed = true;
        }

        // ---- Invoke ----

        internal static void ScheduleInvoke(MonoBehaviour target, string method, float delay)
        {
            invokes.Add(new PendingInvoke { target = target, method = method, due = Time.time + delay });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(i => i.target == (object)target && i.method == method);
        }

        private static void RunInvokes()
        {
            foreach (PendingInvoke p in invokes.ToArray())
            {
                if (p.due > Time.time) continue;
                invokes.Remove(p);
                if (p.target) SendMessageTo(p.target, p.method);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            if (routine == null) return co;
            // The routine runs its first step at once, even when the owner's GameObject is
            // inactive. Unity logs an error and does not start a coroutine on an inactive object.
            Advance(co);
            if (!co.done) coroutines.Add(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine co)
        {
            if (co == null) return;
            co.done = true;
            coroutines.Remove(co);
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done)
                {
                    coroutines.Remove(co);
                    continue;
                }
                if (!co.owner || !co.owner.gameObjectRef.activeInHierarchy)
                {
                    co.done = true;
                    coroutines.Remove(co);
                    continue;
                }
                if (co.lastFrame == Time.frameCount) continue;
                if (co.waitFor != null && !co.waitFor.done) continue;
                if (co.resumeAt > Time.time) continue;
                Advance(co);
                if (co.done) coroutines.Remove(co);
            }
        }

        // Runs the coroutine until its next yield and records what it waits for.
        private static void Advance(Coroutine co)
        {
            co.lastFrame = Time.frameCount;
            co.waitFor = null;
            co.resumeAt = 0f;
            while (co.stack.Count > 0)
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
                    co.stack.Clear();
                    break;
                }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                if (current is Coroutine other)
                {
                    if (!other.done) co.waitFor = other;
                    if (co.waitFor == null) continue;
                    return;
                }
                if (current is WaitForSeconds wait) co.resumeAt = Time.time + wait.seconds;
                return;
            }
            co.done = true;
        }
    }

    public static partial class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = 1f / 60f;
        public static float unscaledDeltaTime { get; internal set; } = 1f / 60f;
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public partial class YieldInstruction
    {
    }

    public sealed partial class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal Coroutine waitFor;
        internal float resumeAt;
        internal int lastFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            if (routine != null) stack.Push(routine);
            else done = true;
        }
    }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
