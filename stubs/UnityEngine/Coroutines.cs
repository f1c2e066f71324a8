// Stand-in for UnityEngine (the engine is not rebuilt): coroutines, yield instructions, async operations and delayed calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_root;
        internal string m_strMethod;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal object m_wait;
        internal float m_fResumeAt;
        internal int m_nFrame;
        internal bool m_bDone;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_fSeconds;

        public WaitForSeconds(float seconds)
        {
            m_fSeconds = seconds;
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_fUntil = -1f;

        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (m_fUntil < 0f)
                    m_fUntil = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < m_fUntil)
                    return true;
                m_fUntil = -1f;
                return false;
            }
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !m_predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return m_predicate(); }
        }
    }

    /// <summary>
    /// This stub has no allowSceneActivation or priority, both of which Unity's AsyncOperation
    /// provides.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        bool m_bDone;
        float m_fProgress;
        Action<AsyncOperation> m_onCompleted;

        public bool isDone
        {
            get { return m_bDone; }
        }

        public float progress
        {
            get { return m_bDone ? 1f : m_fProgress; }
        }

        // A handler added after completion runs at once.
        public event Action<AsyncOperation> completed
        {
            add
            {
                if (m_bDone)
                    value?.Invoke(this);
                else
                    m_onCompleted += value;
            }
            remove { m_onCompleted -= value; }
        }

        protected internal void SetProgress(float value)
        {
            m_fProgress = value;
        }

        // Marks the operation done and raises completed on the frame loop (posted when called from another thread).
        protected internal void SetDone()
        {
            if (!EngineLoop.IsMainThread)
            {
                EngineLoop.Post(SetDone);
                return;
            }
            if (m_bDone)
                return;
            m_bDone = true;
            Action<AsyncOperation> handlers = m_onCompleted;
            m_onCompleted = null;
            try
            {
                handlers?.Invoke(this);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    public static partial class EngineLoop
    {
        sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
            public float rate;
            public bool cancelled;
        }

        static readonly List<Coroutine> s_listCoroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_listInvokes = new List<InvokeEntry>();

        internal static bool IsMainThread
        {
            get { return s_nMainThread < 0 || Thread.CurrentThread.ManagedThreadId == s_nMainThread; }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null");
                return null;
            }
            if (owner.m_bDestroyed || owner.gameObject == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_owner = owner, m_root = routine, m_strMethod = method };
            co.m_stack.Push(routine);
            s_listCoroutines.Add(co);
            Advance(co);
            return co;
        }

        // Runs a coroutine up to its next wait.
        static void Advance(Coroutine co)
        {
            co.m_nFrame = Time.frameCount;
            co.m_wait = null;
            while (!co.m_bDone)
            {
                IEnumerator top = co.m_stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, co.m_owner);
                    Finish(co);
                    return;
                }
                if (co.m_bDone)
                    return;
                if (!more)
                {
                    co.m_stack.Pop();
                    if (co.m_stack.Count == 0)
                    {
                        Finish(co);
                        foreach (Coroutine waiter in s_listCoroutines.ToArray())
                        {
                            if (waiter.m_wait == co && !waiter.m_bDone && waiter.m_nFrame != Time.frameCount)
                                Advance(waiter);
                        }
                    }
                    continue;
                }
                object y = top.Current;
                if (y is CustomYieldInstruction ci)
                {
                    if (!ci.keepWaiting)
                        continue;
                    co.m_wait = ci;
                    return;
                }
                if (y is IEnumerator nested)
                {
                    co.m_stack.Push(nested);
                    continue;
                }
                co.m_wait = y;
                if (y is WaitForSeconds w)
                    co.m_fResumeAt = Time.time + w.m_fSeconds;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_bDone = true;
            co.m_stack.Clear();
            co.m_wait = null;
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.m_wait;
            if (w is WaitForEndOfFrame)
                return endOfFrame;
            if (endOfFrame || co.m_nFrame == Time.frameCount)
                return false;
            if (w is WaitForSeconds)
                return Time.time >= co.m_fResumeAt;
            if (w is CustomYieldInstruction c)
                return !c.keepWaiting;
            if (w is Coroutine other)
                return other.m_bDone;
            if (w is AsyncOperation op)
                return op.isDone;
            return true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_listCoroutines.ToArray())
            {
                if (co.m_bDone)
                    continue;
                if (co.m_owner.m_bDestroyed || !co.m_owner.gameObject.activeInHierarchy)
                    Finish(co);
                else if (Ready(co, endOfFrame))
                    Advance(co);
            }
            s_listCoroutines.RemoveAll(co => co.m_bDone);
        }

        // key: null = all of the owner's, an IEnumerator, a Coroutine, or a method name.
        internal static void StopCoroutines(MonoBehaviour owner, object key)
        {
            foreach (Coroutine co in s_listCoroutines)
            {
                if (co.m_owner != owner || co.m_bDone)
                    continue;
                bool match = key == null || key == co || key == co.m_root;
                // A name also matches any coroutine of this owner whose iterator type name starts
                // with that name in angle brackets, so it can stop one started from an
                // IEnumerator; Unity's string overload stops only coroutines started by name.
                if (key is string name)
                    match = co.m_strMethod == name || co.m_root.GetType().Name.StartsWith("<" + name + ">");
                if (match)
                    Finish(co);
            }
        }

        // ---- Invoke / InvokeRepeating ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            s_listInvokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.time + time, rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in s_listInvokes)
            {
                if (e.owner == owner && (method == null || e.method == method))
                    e.cancelled = true;
            }
            s_listInvokes.RemoveAll(e => e.cancelled);
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_listInvokes.Exists(e => !e.cancelled && e.owner == owner && (method == null || e.method == method));
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_listInvokes.ToArray())
            {
                if (e.cancelled)
                    continue;
                if (e.owner.m_bDestroyed)
                {
                    e.cancelled = true;
                    continue;
                }
                if (Time.time < e.due)
                    continue;
                if (e.rate > 0f)
                    e.due += e.rate;
                else
                    e.cancelled = true;
                MethodInfo m = FindMethod(e.owner.GetType(), e.method, 0);
                if (m == null)
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                else
                    Call(e.owner, m);
            }
            s_listInvokes.RemoveAll(e => e.cancelled);
        }
    }
}
