// Stand-in for the Unity engine (UnityEngine): not the engine, a plain replacement so the game's scripts build and run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal float ResumeTime;
        internal Coroutine WaitingOn;
        internal int LastFrame = -1;
        internal bool Done;
    }

    public static class Time
    {
        // Kept in double so that many small steps add up without drift.
        private static double timeValue;

        /// <summary>
        /// deltaTime, unscaledDeltaTime, smoothDeltaTime and frameCount are read-only in Unity;
        /// here the host can set them, and Advance overwrites them on each step.
        /// </summary>
        public static float deltaTime { get; set; } = 0.02f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float unscaledDeltaTime { get; set; } = 0.02f;
        public static float smoothDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; set; }
        public static float time { get => (float)timeValue; }

        internal static void Advance(float dt)
        {
            float scaled = dt * timeScale;
            // Unity keeps fixedDeltaTime as a fixed setting and smooths smoothDeltaTime; here both
            // copy the scaled step, so a step of 0.05 at timeScale 2 makes all three 0.1.
            deltaTime = fixedDeltaTime = smoothDeltaTime = scaled;
            unscaledDeltaTime = dt;
            timeValue += scaled;
            frameCount++;
        }

        internal static void Reset()
        {
            timeValue = 0;
            frameCount = 0;
            deltaTime = fixedDeltaTime = unscaledDeltaTime = smoothDeltaTime = 0.02f;
            timeScale = 1f;
        }
    }

    // The host's part (not Unity API): runs frames the way the engine's player loop would.
    public static class EngineLoop
    {
        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            Component[] snapshot = World.Components.ToArray();
            RunPhase(snapshot, "Start");
            // FixedUpdate runs exactly once per step, whatever the step's length, whereas Unity
            // runs it as many times as fixed steps fit, including none.
            RunPhase(snapshot, "FixedUpdate");
            RunPhase(snapshot, "Update");
            foreach (Coroutine co in World.Coroutines.ToArray())
            {
                if (!co.Done && co.LastFrame != Time.frameCount && World.Ready(co))
                    World.Advance(co);
            }
            World.Coroutines.RemoveAll(co => co.Done);
            RunPhase(snapshot, "LateUpdate");
            foreach (Component c in snapshot)
            {
                if (!(c is MonoBehaviour) && c.liveEnabled && !c.destroyed)
                    c.EngineTick(Time.deltaTime);
            }
            Input.EndFrame();
        }

        // Start runs once, for scripts not started yet; the updates only for those already started.
        private static void RunPhase(Component[] snapshot, string method)
        {
            foreach (Component c in snapshot)
            {
                if (c is MonoBehaviour && c.liveEnabled && !c.destroyed && c.started != (method == "Start"))
                {
                    c.started = true;
                    World.Call(c, method);
                }
            }
        }

        public static void Broadcast(string message, object value = null)
        {
            foreach (Component c in World.Components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed && mb.gameObject.activeInHierarchy)
                    World.Send(mb, message, value);
            }
        }

        public static void Reset()
        {
            foreach (GameObject g in World.Objects.ToArray())
                Object.DestroyImmediate(g.transform.root.gameObject);
            World.Objects.Clear();
            World.Components.Clear();
            World.Coroutines.Clear();
            Time.Reset();
            Input.Reset();
        }
    }

    // The live world: every object and component, and the engine's side of the script lifecycle.
    internal static class World
    {
        public static readonly List<GameObject> Objects = new List<GameObject>();
        public static readonly List<Component> Components = new List<Component>();
        public static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> MethodCache = new Dictionary<(Type, string, int), MethodInfo>();

        // Brings one component in line with its object's state: Awake, OnEnable or OnDisable as due.
        public static void Reconcile(Component c)
        {
            if (c.destroyed)
                return;
            GameObject go = c.gameObject;
            if (go.activeInHierarchy)
            {
                if (!c.awoken)
                {
                    c.awoken = true;
                    Call(c, "Awake");
                }
                if (c.destroyed || !go.activeInHierarchy)
                    return;
                if (c.EnabledFlag && !c.liveEnabled)
                {
                    c.liveEnabled = true;
                    c.EngineOnEnable();
                    Call(c, "OnEnable");
                }
                else if (!c.EnabledFlag)
                    Disable(c);
            }
            else
            {
                // Unity stops a script's coroutines when its object is switched off.
                (c as MonoBehaviour)?.StopAllCoroutines();
                Disable(c);
            }
        }

        private static void Disable(Component c)
        {
            if (!c.liveEnabled)
                return;
            c.liveEnabled = false;
            c.EngineOnDisable();
            Call(c, "OnDisable");
        }

        // Object first, then its children in order.
        public static void RefreshActivation(GameObject go)
        {
            if (go.destroyed)
                return;
            foreach (Component c in go.Components.ToArray())
                Reconcile(c);
            foreach (Transform child in go.transform.children.ToArray())
                RefreshActivation(child.gameObject);
        }

        public static void DestroyGameObject(GameObject go)
        {
            if (go.beingDestroyed)
                return;
            go.beingDestroyed = true;
            RefreshActivation(go);
            DestroyTree(go);
            go.transform.parentTransform?.children.Remove(go.transform);
        }

        private static void DestroyTree(GameObject go)
        {
            go.beingDestroyed = true;
            foreach (Transform child in go.transform.children.ToArray())
                DestroyTree(child.gameObject);
            foreach (Component c in go.Components.ToArray())
            {
                if (c.awoken && !c.destroyed)
                    Call(c, "OnDestroy");
                c.destroyed = true;
                Components.Remove(c);
            }
            go.destroyed = true;
            Objects.Remove(go);
        }

        public static void DestroyComponent(Component c)
        {
            if (c is Transform)
            {
                Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject instead.");
                return;
            }
            Disable(c);
            (c as MonoBehaviour)?.StopAllCoroutines();
            if (c.awoken && !c.destroyed)
                Call(c, "OnDestroy");
            c.destroyed = true;
            c.gameObject?.Components.Remove(c);
            Components.Remove(c);
        }

        // The engine's own types; other stand-ins built into this assembly (NGUI) count as scripts.
        public static bool IsEngineType(Type t) => t.Assembly == typeof(Object).Assembly && t.Namespace == "UnityEngine";

        // A script's method by name, any visibility, searched up to the engine's base classes.
        public static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            var key = (type, name, parameterCount);
            if (MethodCache.TryGetValue(key, out MethodInfo found))
                return found;
            for (Type t = type; found == null && t != null && !IsEngineType(t); t = t.BaseType)
            {
                found = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
                    m => m.Name == name && m.GetParameters().Length == parameterCount && !m.ContainsGenericParameters);
            }
            return MethodCache[key] = found;
        }

        public static void Call(Component c, string method)
        {
            if (c is MonoBehaviour mb)
            {
                MethodInfo m = FindMethod(c.GetType(), method, 0);
                if (m != null)
                    Invoke(mb, m, null);
            }
        }

        // SendMessage's core: a one-parameter method gets the value, a parameterless one is called bare.
        public static bool Send(MonoBehaviour mb, string method, object value)
        {
            MethodInfo one = FindMethod(mb.GetType(), method, 1), zero = FindMethod(mb.GetType(), method, 0);
            MethodInfo m = value != null ? one ?? zero : zero ?? one;
            if (m == null)
                return false;
            Type pt = m == one ? one.GetParameters()[0].ParameterType : null;
            Invoke(mb, m, pt == null ? null : new[] { value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) });
            return true;
        }

        private static void Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                object result = m.Invoke(mb, args);
                if (result is IEnumerator routine && !mb.destroyed && mb.gameObject.activeInHierarchy)
                    mb.StartCoroutine(routine);
            }
            catch (Exception e)
            {
                Report(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
        }

        private static void Report(Exception e) => Debug.LogError(e);

        public static bool Ready(Coroutine co) => co.WaitingOn != null ? co.WaitingOn.Done : Reached(co.ResumeTime);

        // A hair of tolerance so that, say, five steps of 0.02 count as 0.1 seconds despite float rounding.
        public static bool Reached(float due) => Time.time >= due - 1e-5f;

        // Runs a coroutine up to its next yield and records what it waits for.
        public static void Advance(Coroutine co)
        {
            co.LastFrame = Time.frameCount;
            co.WaitingOn = null;
            co.ResumeTime = 0;
            while (!co.Done)
            {
                IEnumerator top = co.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    co.Done = true;
                    return;
                }
                if (co.Done)
                    return;
                if (!moved)
                {
                    co.Stack.Pop();
                    co.Done = co.Stack.Count == 0;
                    // Whoever waits on this coroutine goes on in the same frame.
                    foreach (Coroutine waiter in co.Done ? Coroutines.ToArray() : new Coroutine[0])
                    {
                        if (waiter.WaitingOn == co && !waiter.Done)
                            Advance(waiter);
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.Stack.Push(nested);
                    continue;
                }
                if (y is WaitForSeconds w)
                    co.ResumeTime = Time.time + w.Seconds;
                else if (y is Coroutine other)
                    co.WaitingOn = other;
                return;
            }
        }
    }
}
