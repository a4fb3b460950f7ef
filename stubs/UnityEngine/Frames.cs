// Stand-in for the Unity engine's player loop: Frames.Run advances Time and runs Start, Update,
// coroutines, the tween hook, LateUpdate, end-of-frame coroutines and pending destroys, so that
// the start example and tests can drive the game frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Frames
    {
        /// <summary>Raised once a frame after Update and coroutines, before LateUpdate (tweens advance here).</summary>
        public static event Action afterUpdate;
        /// <summary>Raised by Reset so that plug-in stand-ins drop their state.</summary>
        public static event Action onReset;

        internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> pendingDestroy = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Runs the given number of frames of deltaTime seconds each (scaled by Time.timeScale).</summary>
        public static void Run(int count = 1, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < count; i++) RunFrame(deltaTime);
        }

        /// <summary>Runs frames until done() holds; false if maxFrames ran out first.</summary>
        public static bool RunUntil(Func<bool> done, int maxFrames = 100000, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done()) return true;
                RunFrame(deltaTime);
            }
            return done();
        }

        /// <summary>Runs frames for the given number of unscaled seconds.</summary>
        public static void RunSeconds(float seconds, float deltaTime = 1f / 60f) => Run(Mathf.CeilToInt(seconds / deltaTime), deltaTime);

        /// <summary>
        /// No FixedUpdate is sent and no physics step runs in this frame, unlike Unity's player
        /// loop, which also calls FixedUpdate.
        /// </summary>
        static void RunFrame(float dt)
        {
            Time.Advance(dt);
            SceneManagement.SceneManager.LoadPending();
            foreach (MonoBehaviour mb in pendingStart.ToArray())
            {
                pendingStart.Remove(mb);
                if (!mb.destroyed && !mb.started && mb.isActiveAndEnabled) { mb.started = true; Send(mb, "Start"); }
            }
            Broadcast("Update");
            Resume(c => !c.atEndOfFrame);
            afterUpdate?.Invoke();
            Broadcast("LateUpdate");
            Resume(c => c.atEndOfFrame);
            DestroyDue();
        }

        static void Broadcast(string message, params object[] args)
        {
            foreach (GameObject go in GameObject.live.ToArray())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (c is MonoBehaviour mb && mb.enabled && !mb.destroyed && (mb.started || message != "Update" && message != "LateUpdate"))
                            Send(mb, message, args);
        }

        /// <summary>What the engine sends when the app gains or loses focus: OnApplicationFocus and OnApplicationPause.</summary>
        public static void ApplicationFocus(bool hasFocus)
        {
            Broadcast("OnApplicationFocus", hasFocus);
            Broadcast("OnApplicationPause", !hasFocus);
        }

        /// <summary>Destroys every object, drops pending work and sets time back to zero.</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.live.ToArray()) if (go.transform.parent == null) go.DestroyNow();
            GameObject.live.Clear();
            pendingStart.Clear(); coroutines.Clear(); pendingDestroy.Clear();
            Time.Reset();
            SceneManagement.SceneManager.Reset();
            Input.touches = new Touch[0];
            onReset?.Invoke();
        }

        /// <summary>Calls a message method by name if the component's class has one, as the engine does.</summary>
        internal static object Send(MonoBehaviour target, string name, params object[] args)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= (args?.Length ?? 0));
                methods[(type, name)] = m;
            }
            if (m == null) return null;
            object[] callArgs = (args ?? new object[0]).Take(m.GetParameters().Length).ToArray();
            object result;
            try { result = m.Invoke(target, callArgs); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
            if (result is IEnumerator routine && m.ReturnType == typeof(IEnumerator) && (name == "Start" || name == "OnEnable" || name == "Awake"))
                StartCoroutine(target, routine);
            return result;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            var c = new Coroutine(owner, routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines.ToArray()) if (c.owner == owner) c.stopped = true;
        }

        static void Resume(Func<Coroutine, bool> phase)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.stopped || c.done || c.owner.destroyed) { coroutines.Remove(c); continue; }
                if (phase(c) && (c.atEndOfFrame || c.steppedFrame < Time.frameCount) && c.Ready()) c.Step();
            }
            coroutines.RemoveAll(c => c.done || c.stopped);
        }

        internal static void ScheduleDestroy(Object obj, float delay) => pendingDestroy.Add((obj, Time.time + delay));

        static void DestroyDue()
        {
            foreach (var d in pendingDestroy.ToArray())
                if (d.time <= Time.time) { pendingDestroy.Remove(d); d.obj.DestroyNow(); }
        }
    }

    public class YieldInstruction { }
    public class WaitForEndOfFrame : YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public event Action<AsyncOperation> completed;
        internal void Complete() { isDone = true; completed?.Invoke(this); }
    }

    /// <summary>A running coroutine: resumes when what it last yielded is done.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingFor;
        float waitUntil;
        internal bool stopped, done, atEndOfFrame;
        internal int steppedFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Ready()
        {
            switch (waitingFor)
            {
                case WaitForSeconds _: return Time.time >= waitUntil;
                case Coroutine c: return c.done || c.stopped;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        internal void Step()
        {
            while (!stopped)
            {
                IEnumerator top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                    if (stack.Count == 0) { done = true; return; }
                    continue;
                }
                object yielded = top.Current;
                waitingFor = yielded;
                atEndOfFrame = yielded is WaitForEndOfFrame;
                steppedFrame = Time.frameCount;
                if (yielded is WaitForSeconds w) waitUntil = Time.time + w.seconds;
                if (yielded is IEnumerator nested) { stack.Push(nested); continue; }
                return;
            }
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// This clock advances only as frames are run, never with the wall clock, and goes back to
        /// zero on Time.Reset; Unity's counts real seconds since startup.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeSinceLevelLoad => time - levelLoadTime;
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1f;
        public static int frameCount { get; private set; }
        static float levelLoadTime;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt; unscaledTime += dt;
            // deltaTime is dt times timeScale with no cap, whereas Unity limits it by
            // Time.maximumDeltaTime.
            deltaTime = dt * timeScale; time += deltaTime;
        }
        internal static void LevelLoaded() { levelLoadTime = time; }
        internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = levelLoadTime = 0; frameCount = 0; timeScale = 1f; }
    }
}
