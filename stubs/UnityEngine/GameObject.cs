// Stand-in for UnityEngine (the engine is not rebuilt): GameObject, its components and activation.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_listComponents = new List<Component>();
        internal bool m_bActiveSelf = true;
        internal bool m_bPrefab;
        internal bool m_bPlaceholder;
        internal int m_nPlaceholderDepth;
        // Components the prefab says this placeholder has none of (`child+-Component`): GetComponent answers null for them.
        internal List<Type> m_listAbsent;
        internal bool m_bDontDestroy;
        internal bool m_bDying;
        readonly Transform m_transform;
        string m_strTag = "Untagged";

        /// <summary>
        /// Any int is accepted here, while Unity keeps layers in the range 0 through 31 and reports
        /// an error for other values.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, null)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, 0)
        {
            EngineLoop.AddRoot(this);
            if (components != null)
            {
                foreach (Type t in components)
                    AddComponent(t);
            }
        }

        GameObject(string name, int detached)
        {
            EngineLoop.Touch();
            this.name = name;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_listComponents.Add(m_transform);
        }

        // An object outside the scene's root list (prefab parts, copies before they are placed).
        internal static GameObject CreateDetached(string name)
        {
            return new GameObject(name, 0);
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag
        {
            get { return m_strTag; }
            // Any string is stored here, while Unity rejects a tag that is not defined in its tag
            // list with an error.
            set { m_strTag = value; }
        }

        // ---- activation ----

        public bool activeSelf
        {
            get { return m_bActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (m_bDestroyed || m_bDying || !m_bActiveSelf)
                    return false;
                Transform p = m_transform.m_parent;
                return p == null ? !m_bPrefab : p.gameObject.activeInHierarchy;
            }
        }

        // Active by its own and its parents' flags, in the scene or not.
        internal bool ActiveChain
        {
            get
            {
                Transform p = m_transform.m_parent;
                return m_bActiveSelf && (p == null || p.gameObject.ActiveChain);
            }
        }

        // The old form of SetActive.
        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        public void SetActive(bool value)
        {
            // A destroyed object silently ignores SetActive here, while Unity throws
            // MissingReferenceException when a destroyed GameObject is used.
            if (m_bDestroyed || m_bActiveSelf == value)
                return;
            bool was = activeInHierarchy;
            m_bActiveSelf = value;
            bool now = activeInHierarchy;
            if (!was && now)
                Activate();
            else if (was && !now)
                Deactivate();
        }

        internal void Activate()
        {
            foreach (Component c in m_listComponents.ToArray())
            {
                if (!activeInHierarchy)
                    return;
                if (c is MonoBehaviour mb && !mb.m_bDestroyed)
                    EngineLoop.Wake(mb);
            }
            foreach (Transform t in m_transform.m_listChildren.ToArray())
            {
                if (activeInHierarchy && t.gameObject.activeInHierarchy)
                    t.gameObject.Activate();
            }
        }

        internal void Deactivate()
        {
            foreach (Component c in m_listComponents.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    EngineLoop.StopCoroutines(mb, null);
                    if (mb.m_bEnableCalled)
                    {
                        mb.m_bEnableCalled = false;
                        EngineLoop.Call(mb, EngineLoop.Methods(mb).OnDisable);
                    }
                }
            }
            foreach (Transform t in m_transform.m_listChildren.ToArray())
            {
                if (t.gameObject.m_bActiveSelf)
                    t.gameObject.Deactivate();
            }
        }

        // ---- destruction ----

        internal void DestroyTree()
        {
            if (m_bDestroyed || m_bDying)
                return;
            bool was = activeInHierarchy;
            MarkDying(true);
            if (was)
                Deactivate();
            CallOnDestroy();
            m_transform.Detach();
            EngineLoop.RemoveRoot(this);
            MarkDestroyed();
        }

        void MarkDying(bool value)
        {
            m_bDying = value;
            foreach (Transform t in m_transform.m_listChildren)
                t.gameObject.MarkDying(value);
        }

        void CallOnDestroy()
        {
            foreach (Component c in m_listComponents.ToArray())
            {
                if (c is MonoBehaviour mb && mb.m_bAwoken && !mb.m_bDestroyed)
                    EngineLoop.Call(mb, EngineLoop.Methods(mb).OnDestroy);
            }
            foreach (Transform t in m_transform.m_listChildren.ToArray())
                t.gameObject.CallOnDestroy();
        }

        void MarkDestroyed()
        {
            m_bDestroyed = true;
            foreach (Component c in m_listComponents)
                c.m_bDestroyed = true;
            foreach (Transform t in m_transform.m_listChildren)
                t.gameObject.MarkDestroyed();
        }

        internal void DestroyComponent(Component c)
        {
            // Destroying the Transform is silently ignored here, while Unity reports an error for
            // it.
            if (c is Transform || c.m_bDestroyed)
                return;
            if (c is MonoBehaviour mb)
            {
                EngineLoop.StopCoroutines(mb, null);
                if (mb.m_bEnableCalled)
                {
                    mb.m_bEnableCalled = false;
                    EngineLoop.Call(mb, EngineLoop.Methods(mb).OnDisable);
                }
                if (mb.m_bAwoken)
                    EngineLoop.Call(mb, EngineLoop.Methods(mb).OnDestroy);
            }
            m_listComponents.Remove(c);
            c.m_bDestroyed = true;
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return AddComponent(componentType, null);
        }

        // init runs on the new component before placeholder filling and Awake.
        internal Component AddComponent(Type type, Action<Component> init)
        {
            if (type == typeof(Transform))
                return m_transform;
            if (type == null || type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent: " + type + " is not a component that can be added");
                return null;
            }
            foreach (object a in type.GetCustomAttributes(true))
            {
                if (a.GetType().Name != "RequireComponent")
                    continue;
                foreach (FieldInfo f in a.GetType().GetFields())
                {
                    if (f.GetValue(a) is Type req && FindComponent(req) == null)
                        AddComponent(req);
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_listComponents.Add(c);
            init?.Invoke(c);
            if (m_bPlaceholder)
                Resources.FillPlaceholderFields(c);
            if (c is MonoBehaviour mb && activeInHierarchy)
                EngineLoop.Wake(mb);
            return c;
        }

        internal Component FindComponent(Type type)
        {
            foreach (Component c in m_listComponents)
            {
                if (!c.m_bDestroyed && type.IsInstanceOfType(c))
                    return c;
            }
            return null;
        }

        // In a placeholder a missing concrete component is added on request.
        Component FindOrAdd(Type type)
        {
            Component c = FindComponent(type);
            // Unlike Unity, where GetComponent never adds anything, a placeholder object here
            // creates a missing component on request, unless Resources.CanAddToPlaceholder refuses
            // the type or m_listAbsent names it.
            if (c == null && m_bPlaceholder && Resources.CanAddToPlaceholder(type) && (m_listAbsent == null || !m_listAbsent.Contains(type)))
                c = AddComponent(type);
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)FindOrAdd(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return FindOrAdd(type);
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_listComponents)
            {
                if (!c.m_bDestroyed && (c.GetType().Name == type || c.GetType().FullName == type))
                    return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            return ToArray<T>(Collect(typeof(T), false, true, false));
        }

        public Component[] GetComponents(Type type)
        {
            return Collect(type, false, true, false).ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return (T)(object)GetComponentInChildren(typeof(T), false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            List<Component> list = Collect(type, true, includeInactive, true);
            if (list.Count > 0)
                return list[0];
            // A placeholder also answers GetComponentInChildren by adding the component to itself
            // when no live one is found, which Unity never does.
            return m_bPlaceholder ? FindOrAdd(type) : null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return ToArray<T>(Collect(typeof(T), true, false, false));
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return ToArray<T>(Collect(typeof(T), true, includeInactive, false));
        }

        public Component[] GetComponentsInChildren(Type type)
        {
            return Collect(type, true, false, false).ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            return Collect(type, true, includeInactive, false).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)GetComponentInParent(typeof(T));
        }

        public Component GetComponentInParent(Type type)
        {
            // Parents are searched whatever their active state, while Unity's GetComponentInParent
            // without includeInactive returns only components on active GameObjects.
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                Component c = t.gameObject.FindComponent(type);
                if (c != null)
                    return c;
            }
            return null;
        }

        List<Component> Collect(Type type, bool children, bool includeInactive, bool firstOnly, List<Component> list = null)
        {
            list = list ?? new List<Component>();
            if (!includeInactive && !ActiveChain)
                return list;
            foreach (Component c in m_listComponents)
            {
                if (!c.m_bDestroyed && type.IsInstanceOfType(c))
                {
                    list.Add(c);
                    if (firstOnly)
                        return list;
                }
            }
            if (children)
            {
                foreach (Transform t in m_transform.m_listChildren)
                {
                    if (!t.gameObject.m_bDestroyed)
                        t.gameObject.Collect(type, true, includeInactive, firstOnly, list);
                    if (firstOnly && list.Count > 0)
                        return list;
                }
            }
            return list;
        }

        static T[] ToArray<T>(List<Component> list)
        {
            var arr = new T[list.Count];
            for (int i = 0; i < arr.Length; i++)
                arr[i] = (T)(object)list[i];
            return arr;
        }

        // ---- messages ----

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = Deliver(methodName, value);
            Unreceived(methodName, received, options);
        }

        public void BroadcastMessage(string methodName)
        {
            BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, object parameter)
        {
            BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            BroadcastMessage(methodName, null, options);
        }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            Unreceived(methodName, Broadcast(methodName, parameter), options);
        }

        bool Broadcast(string methodName, object parameter)
        {
            bool received = Deliver(methodName, parameter);
            foreach (Transform t in m_transform.m_listChildren.ToArray())
                received |= t.gameObject.Broadcast(methodName, parameter);
            return received;
        }

        public void SendMessageUpwards(string methodName)
        {
            SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessageUpwards(string methodName, object value)
        {
            SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessageUpwards(string methodName, SendMessageOptions options)
        {
            SendMessageUpwards(methodName, null, options);
        }

        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            for (Transform t = m_transform; t != null; t = t.m_parent)
                received |= t.gameObject.Deliver(methodName, value);
            Unreceived(methodName, received, options);
        }

        void Unreceived(string methodName, bool received, SendMessageOptions options)
        {
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
        }

        // Calls methodName on every MonoBehaviour of this object when it is active.
        bool Deliver(string methodName, object value)
        {
            if (!activeInHierarchy)
                return false;
            bool received = false;
            foreach (Component c in m_listComponents.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_bDestroyed)
                    received |= EngineLoop.CallMessage(mb, methodName, value);
            }
            return received;
        }

        // ---- lookups ----

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            if (name.IndexOf('/') >= 0)
            {
                string path = name.TrimStart('/');
                int cut = path.IndexOf('/');
                string first = cut < 0 ? path : path.Substring(0, cut);
                foreach (GameObject root in EngineLoop.RootObjects)
                {
                    if (root.name != first || !root.activeInHierarchy)
                        continue;
                    Transform t = cut < 0 ? root.transform : root.transform.FindExisting(path.Substring(cut + 1));
                    if (t != null && t.gameObject.activeInHierarchy)
                        return t.gameObject;
                }
                return null;
            }
            foreach (GameObject go in EngineLoop.LiveObjects())
            {
                if (go.name == name)
                    return go;
            }
            return null;
        }
    }
}
