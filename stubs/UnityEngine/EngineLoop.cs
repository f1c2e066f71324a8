// Stand-in for UnityEngine (the engine is not rebuilt): the frame loop the host drives (scene roots, lifecycle calls, messages, delayed destroys).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static partial class EngineLoop
    {
        internal sealed class LifeMethods
        {
            public MethodInfo Awake, OnEnable, OnDisable, Start, FixedUpdate, Update, LateUpdate, OnDestroy;
        }

        struct PendingDestroy
        {
            public Object obj;
            public float at;
        }

        static readonly List<GameObject> s_listRoots = new List<GameObject>();
        static readonly List<MonoBehaviour> s_listBehaviours = new List<MonoBehaviour>();
        static readonly List<PendingDestroy> s_listDestroys = new List<PendingDestroy>();
        static readonly Dictionary<Type, LifeMethods> s_dictLife = new Dictionary<Type, LifeMethods>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_dictMethods = new Dictionary<(Type, string, int), MethodInfo>();
        static EngineSyncContext s_context = new EngineSyncContext();
        static int s_nMainThread = -1;

        /// <summary>Raised every frame after Update (tweens advance here).</summary>
        public static event Action Updated;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Live scene roots (active or not).</summary>
        public static IEnumerable<GameObject> RootObjects
        {
            get { return s_listRoots.FindAll(go => !go.m_bDestroyed); }
        }

        /// <summary>Queues an action to run on the frame loop at the start of the next frame (any thread).</summary>
        public static void Post(Action action)
        {
            s_context.Post(_ => action(), null);
        }

        /// <summary>Runs frames of 1/60 s of game time for the given seconds, without sleeping.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds * 60f - 0.001f);
            for (int i = 0; i < frames; i++)
                Step();
        }

        /// <summary>Runs one frame of 1/60 s.</summary>
        public static void Step()
        {
            Step(1f / 60f);
        }

        /// <summary>Runs one frame: posted continuations, Start, FixedUpdate, Update, Updated, delayed calls and coroutines, LateUpdate, end of frame, destroys.</summary>
        public static void Step(float dt)
        {
            Touch();
            Time.Advance(dt);
            s_context.RunPending();
            s_listBehaviours.RemoveAll(mb => mb.m_bDestroyed);
            MonoBehaviour[] snap = s_listBehaviours.ToArray();
            foreach (MonoBehaviour mb in snap)
            {
                if (!mb.m_bDestroyed && mb.m_bEnableCalled && !mb.m_bStarted)
                {
                    mb.m_bStarted = true;
                    Call(mb, mb.m_life.Start);
                }
            }
            // FixedUpdate runs exactly once per Step here, whatever dt is, while Unity runs it
            // zero or more times per frame to keep pace with its fixed timestep.
            CallAll(snap, l => l.FixedUpdate);
            CallAll(snap, l => l.Update);
            try
            {
                Updated?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            RunInvokes();
            RunCoroutines(false);
            CallAll(snap, l => l.LateUpdate);
            RunCoroutines(true);
            RunDestroys();
        }

        /// <summary>Destroys every live object and clears time, scene lists, PlayerPrefs cache and the prefab cache; the calling thread becomes the frame loop's thread.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_listRoots.ToArray())
                Object.DestroyNow(go);
            s_listRoots.Clear();
            s_listBehaviours.Clear();
            s_listDestroys.Clear();
            s_listCoroutines.Clear();
            s_listInvokes.Clear();
            s_context = new EngineSyncContext();
            s_nMainThread = -1;
            Touch();
            Time.Reset();
            PlayerPrefs.ClearCache();
            Resources.ClearCache();
            QuitRequested = false;
        }

        // Installs the frame loop's SynchronizationContext on the thread that drives the engine.
        internal static void Touch()
        {
            if (s_nMainThread < 0)
                s_nMainThread = Thread.CurrentThread.ManagedThreadId;
            if (Thread.CurrentThread.ManagedThreadId == s_nMainThread && SynchronizationContext.Current != s_context)
                SynchronizationContext.SetSynchronizationContext(s_context);
        }

        // ---- scene lists ----

        internal static void AddRoot(GameObject go)
        {
            if (!go.m_bPrefab && !s_listRoots.Contains(go))
                s_listRoots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            s_listRoots.Remove(go);
        }

        // Active objects of the scene, depth first.
        internal static IEnumerable<GameObject> LiveObjects()
        {
            var stack = new Stack<Transform>();
            for (int i = s_listRoots.Count - 1; i >= 0; i--)
                stack.Push(s_listRoots[i].transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                if (!t.gameObject.activeInHierarchy)
                    continue;
                yield return t.gameObject;
                for (int i = t.m_listChildren.Count - 1; i >= 0; i--)
                    stack.Push(t.m_listChildren[i]);
            }
        }

        internal static IEnumerable<Object> LiveComponents(Type type)
        {
            foreach (GameObject go in LiveObjects())
            {
                if (type.IsInstanceOfType(go))
                    yield return go;
                foreach (Component c in go.m_listComponents.ToArray())
                {
                    if (!c.m_bDestroyed && type.IsInstanceOfType(c))
                        yield return c;
                }
            }
        }

        // ---- lifecycle ----

        internal static LifeMethods Methods(MonoBehaviour mb)
        {
            if (mb.m_life != null)
                return mb.m_life;
            Type type = mb.GetType();
            LifeMethods l;
            if (!s_dictLife.TryGetValue(type, out l))
            {
                l = new LifeMethods
                {
                    Awake = FindMethod(type, "Awake", 0),
                    OnEnable = FindMethod(type, "OnEnable", 0),
                    OnDisable = FindMethod(type, "OnDisable", 0),
                    Start = FindMethod(type, "Start", 0),
                    FixedUpdate = FindMethod(type, "FixedUpdate", 0),
                    Update = FindMethod(type, "Update", 0),
                    LateUpdate = FindMethod(type, "LateUpdate", 0),
                    OnDestroy = FindMethod(type, "OnDestroy", 0),
                };
                s_dictLife[type] = l;
            }
            mb.m_life = l;
            return l;
        }

        // Awake once, then OnEnable when enabled and active.
        internal static void Wake(MonoBehaviour mb)
        {
            LifeMethods l = Methods(mb);
            if (!mb.m_bAwoken)
            {
                mb.m_bAwoken = true;
                s_listBehaviours.Add(mb);
                Call(mb, l.Awake);
            }
            if (!mb.m_bDestroyed && mb.m_bEnabled && !mb.m_bEnableCalled && mb.gameObject.activeInHierarchy)
            {
                mb.m_bEnableCalled = true;
                Call(mb, l.OnEnable);
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb.m_bAwoken)
                return;
            if (mb.m_bEnabled)
            {
                Wake(mb);
            }
            else if (mb.m_bEnableCalled)
            {
                mb.m_bEnableCalled = false;
                Call(mb, Methods(mb).OnDisable);
            }
        }

        static void CallAll(MonoBehaviour[] snap, Func<LifeMethods, MethodInfo> pick)
        {
            foreach (MonoBehaviour mb in snap)
            {
                MethodInfo m = pick(mb.m_life);
                if (m != null && !mb.m_bDestroyed && mb.m_bEnableCalled && mb.m_bStarted)
                    Call(mb, m);
            }
        }

        // Calls a method, logging what it throws; an IEnumerator result runs as a coroutine.
        internal static bool Call(MonoBehaviour mb, MethodInfo m, object[] args = null)
        {
            if (m == null)
                return false;
            try
            {
                object r = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
                // Any lifecycle method that returns IEnumerator is started as a coroutine here,
                // including Update, LateUpdate and FixedUpdate, which Unity refuses to run as
                // coroutines and reports as a script error.
                if (r is IEnumerator e && !mb.m_bDestroyed && mb.gameObject.activeInHierarchy)
                    StartCoroutine(mb, e, m.Name);
            }
            catch (Exception e)
            {
                Debug.LogException(e, mb);
            }
            return true;
        }

        // Instance method by name (any visibility, declared in the class or a base below MonoBehaviour); argc -1 = any count.
        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            MethodInfo found;
            if (s_dictMethods.TryGetValue(key, out found))
                return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && !m.ContainsGenericParameters && (argc < 0 || m.GetParameters().Length == argc))
                    {
                        found = m;
                        break;
                    }
                }
            }
            s_dictMethods[key] = found;
            return found;
        }

        // SendMessage delivery: a one-argument method taking the value, else a method without arguments.
        internal static bool CallMessage(MonoBehaviour mb, string name, object value)
        {
            Type type = mb.GetType();
            MethodInfo one = FindMethod(type, name, 1);
            if (one != null)
            {
                Type p = one.GetParameters()[0].ParameterType;
                if (value != null ? p.IsInstanceOfType(value) : (!p.IsValueType || Nullable.GetUnderlyingType(p) != null))
                    return Call(mb, one, new object[] { value });
                if (value == null && FindMethod(type, name, 0) == null)
                    return Call(mb, one, new object[] { Activator.CreateInstance(p) });
            }
            return Call(mb, FindMethod(type, name, 0));
        }

        // ---- destroys ----

        internal static void ScheduleDestroy(Object obj, float at)
        {
            s_listDestroys.Add(new PendingDestroy { obj = obj, at = at });
        }

        static void RunDestroys()
        {
            if (s_listDestroys.Count == 0)
                return;
            PendingDestroy[] due = s_listDestroys.FindAll(d => d.at <= Time.time).ToArray();
            s_listDestroys.RemoveAll(d => d.at <= Time.time);
            foreach (PendingDestroy d in due)
                Object.DestroyNow(d.obj);
        }

        // ---- the frame loop's SynchronizationContext ----

        sealed class EngineSyncContext : SynchronizationContext
        {
            readonly ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>> m_queue = new ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>>();

            public override void Post(SendOrPostCallback d, object state)
            {
                m_queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread.ManagedThreadId == s_nMainThread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    Post(s => { try { d(s); } finally { done.Set(); } }, state);
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }

            // Runs what was queued before this frame began.
            public void RunPending()
            {
                for (int n = m_queue.Count; n > 0; n--)
                {
                    KeyValuePair<SendOrPostCallback, object> item;
                    if (!m_queue.TryDequeue(out item))
                        break;
                    try
                    {
                        item.Key(item.Value);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }
}
