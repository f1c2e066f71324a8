// Stand-in for UnityEngine (the engine is not rebuilt): persistent-style events with listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent<T0>
    {
        /// <summary>
        /// Runtime listeners only; Unity also keeps Inspector-set persistent listeners.
        /// </summary>
        readonly List<UnityAction<T0>> m_listListeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => m_listListeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => m_listListeners.Remove(call);
        public void RemoveAllListeners() => m_listListeners.Clear();

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in m_listListeners.ToArray())
                call(arg0);
        }
    }
}
