// Stand-in for DOTween (DG.Tweening), an outside tween library that can't be had here: tweens and sequences that advance every frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// A timed change. Start values are read the first time the tween is advanced, so a tween
    /// placed late in a sequence starts from whatever the earlier ones left.
    /// </summary>
    public abstract class Tween
    {
        internal float m_fDuration;
        internal float m_fElapsed;
        internal bool m_bStarted;
        internal bool m_bPlaying = true;
        internal bool m_bActive = true;
        internal bool m_bInSequence;
        internal object m_target;

        internal Tween()
        {
            TweenManager.Add(this);
        }

        /// <summary>Moves to the given time (clamped to the duration) and applies the values there.</summary>
        internal void Goto(float fTime)
        {
            m_fElapsed = Mathf.Clamp(fTime, 0f, m_fDuration);
            if (!m_bStarted)
            {
                m_bStarted = true;
                Startup();
            }
            ApplyAt(m_fDuration > 0f ? m_fElapsed / m_fDuration : 1f);
        }

        internal virtual void Startup()
        {
        }

        internal abstract void ApplyAt(float fPosition);
    }

    /// <summary>
    /// A tween of one value: startup reads the start value, apply writes the value at an eased
    /// position (OutQuad, DOTween's default ease, unless the tween shapes its own curve).
    /// </summary>
    public class Tweener : Tween
    {
        readonly Action m_funStartup;
        readonly Action<float> m_funApply;
        readonly bool m_bEase;

        internal Tweener(float fDuration, Action funStartup, Action<float> funApply, bool bEase = true)
        {
            m_fDuration = Mathf.Max(0f, fDuration);
            m_funStartup = funStartup;
            m_funApply = funApply;
            m_bEase = bEase;
        }

        internal override void Startup()
        {
            m_funStartup?.Invoke();
        }

        internal override void ApplyAt(float fPosition)
        {
            m_funApply(m_bEase ? fPosition * (2f - fPosition) : fPosition);
        }
    }

    /// <summary>
    /// Runs its tweens and callbacks on one timeline (linear time): Append places after everything
    /// so far, Insert at a given time, AppendCallback at the current end.
    /// </summary>
    public sealed class Sequence : Tween
    {
        sealed class Entry
        {
            public float m_fAt;
            public Tween m_tween;
            public TweenCallback m_funCallback;
            public bool m_bDone;
        }

        readonly List<Entry> m_listEntries = new List<Entry>();

        internal Sequence()
        {
        }

        public Sequence Append(Tween t)
        {
            return Insert(m_fDuration, t);
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            if (t == null || t.m_bInSequence || !t.m_bActive)
            {
                return this;
            }
            t.m_bInSequence = true;
            TweenManager.Remove(t);
            Add(new Entry { m_fAt = Mathf.Max(0f, atPosition), m_tween = t });
            m_fDuration = Mathf.Max(m_fDuration, atPosition + t.m_fDuration);
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            if (callback != null)
            {
                Add(new Entry { m_fAt = m_fDuration, m_funCallback = callback });
            }
            return this;
        }

        // Entries stay sorted by start time (stable), so a later tween on the same value wins.
        void Add(Entry entry)
        {
            int i = m_listEntries.Count;
            while (i > 0 && m_listEntries[i - 1].m_fAt > entry.m_fAt)
            {
                i--;
            }
            m_listEntries.Insert(i, entry);
        }

        internal override void ApplyAt(float fPosition)
        {
            foreach (Entry entry in m_listEntries.ToArray())
            {
                if (!m_bActive)
                {
                    return;
                }
                if (entry.m_bDone || m_fElapsed < entry.m_fAt)
                {
                    continue;
                }
                if (entry.m_funCallback != null)
                {
                    entry.m_bDone = true;
                    entry.m_funCallback();
                    continue;
                }
                float fLocal = m_fElapsed - entry.m_fAt;
                entry.m_tween.Goto(fLocal);
                if (fLocal >= entry.m_tween.m_fDuration)
                {
                    entry.m_bDone = true;
                    entry.m_tween.m_bActive = false;
                }
            }
        }

        internal void KillChildren()
        {
            foreach (Entry entry in m_listEntries)
            {
                if (entry.m_tween != null)
                {
                    entry.m_tween.m_bActive = false;
                }
            }
        }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.m_bActive)
            {
                t.m_bPlaying = true;
            }
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.m_target = target;
            return t;
        }
    }

    /// <summary>
    /// Advances every playing top-level tween once per frame, after the behaviours' Update
    /// (UnityEngine.EngineLoop.Updated), by Time.deltaTime; a finished tween is killed (auto-kill).
    /// A tween that throws is killed, as DOTween's safe mode does.
    /// </summary>
    internal static class TweenManager
    {
        static readonly List<Tween> s_listTweens = new List<Tween>();

        static TweenManager()
        {
            EngineLoop.Updated += Update;
        }

        internal static void Add(Tween t)
        {
            s_listTweens.Add(t);
        }

        internal static void Remove(Tween t)
        {
            s_listTweens.Remove(t);
        }

        internal static void KillAll()
        {
            Kill(t => true);
        }

        internal static int Kill(object target)
        {
            return Kill(t => t.m_target == target);
        }

        /// <summary>Kills the top-level tweens that match (a sequence with its children), with no callbacks.</summary>
        static int Kill(Predicate<Tween> match)
        {
            foreach (Tween t in s_listTweens.FindAll(match))
            {
                t.m_bActive = false;
                (t as Sequence)?.KillChildren();
            }
            return s_listTweens.RemoveAll(match);
        }

        static void Update()
        {
            float dt = Time.deltaTime;
            foreach (Tween t in s_listTweens.ToArray())
            {
                if (!t.m_bActive || !t.m_bPlaying)
                {
                    continue;
                }
                try
                {
                    t.Goto(t.m_fElapsed + dt);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    t.m_fElapsed = t.m_fDuration;
                }
                if (t.m_fElapsed >= t.m_fDuration)
                {
                    t.m_bActive = false;
                    s_listTweens.Remove(t);
                }
            }
        }
    }
}
