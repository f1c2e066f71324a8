using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace ZFramework.Utilities
{
    /// <summary>
    /// Runs work on the main thread: actions queued from any thread (sockets, tasks) run in the
    /// next Update, and coroutines and awaitable waits run on its object, which lives for the whole
    /// game.
    /// </summary>
    public class Loom : MonoBehaviour
    {
        private static Loom s_instance;
        private static readonly List<Action> s_listQueued = new List<Action>();
        private static readonly List<KeyValuePair<float, Action>> s_listDelayed = new List<KeyValuePair<float, Action>>();
        private readonly List<Action> m_listRunning = new List<Action>();

        /// <summary>
        /// The one Loom, made on first use.
        /// </summary>
        public static Loom Current
        {
            get
            {
                if (s_instance == null)
                {
                    GameObject obj = new GameObject("Loom");
                    DontDestroyOnLoad(obj);
                    s_instance = obj.AddComponent<Loom>();
                }
                return s_instance;
            }
        }

        /// <summary>
        /// Makes the Loom now, on the main thread, so later calls from other threads find it.
        /// </summary>
        public void Init()
        {
        }

        /// <summary>
        /// Runs the action in the next frame on the main thread. Safe from any thread.
        /// </summary>
        public static void QueueOnMainThread(Action action)
        {
            if (action == null)
            {
                return;
            }
            lock (s_listQueued)
            {
                s_listQueued.Add(action);
            }
        }

        /// <summary>
        /// Runs the action on the main thread once the given seconds of game time have passed
        /// from the frame that takes it up. Safe from any thread.
        /// </summary>
        public static void QueueOnMainThread(float delay, Action action)
        {
            QueueOnMainThread(() =>
            {
                s_listDelayed.Add(new KeyValuePair<float, Action>(Time.time + delay, action));
            });
        }

        /// <summary>
        /// Completes after the given seconds of game time.
        /// </summary>
        public static Task WaitForTime(float seconds)
        {
            TaskCompletionSource<bool> tc = new TaskCompletionSource<bool>();
            Current.StartCoroutine(Wait(new WaitForSeconds(seconds), tc));
            return tc.Task;
        }

        /// <summary>
        /// Completes in the next frame.
        /// </summary>
        public static Task WaitToNextFrame()
        {
            TaskCompletionSource<bool> tc = new TaskCompletionSource<bool>();
            Current.StartCoroutine(Wait(null, tc));
            return tc.Task;
        }

        private static IEnumerator Wait(object instruction, TaskCompletionSource<bool> tc)
        {
            yield return instruction;
            tc.SetResult(true);
        }

        void Update()
        {
            lock (s_listQueued)
            {
                m_listRunning.AddRange(s_listQueued);
                s_listQueued.Clear();
            }
            for (int i = 0; i < s_listDelayed.Count; ++i)
            {
                if (s_listDelayed[i].Key <= Time.time)
                {
                    m_listRunning.Add(s_listDelayed[i].Value);
                }
            }
            s_listDelayed.RemoveAll(item => item.Key <= Time.time);
            foreach (Action action in m_listRunning)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            m_listRunning.Clear();
        }
    }
}
