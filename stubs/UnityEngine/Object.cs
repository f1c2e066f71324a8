// Stand-in for UnityEngine (the engine is not rebuilt): base object, destruction, instantiation, lookups.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver,
    }

    // Thrown in Unity when a destroyed object is used; here only caught by the callers.
    public class MissingReferenceException : Exception
    {
    }

    public class Object
    {
        static int s_nNextId;

        int m_nId = ++s_nNextId;
        string m_strName = "";
        internal bool m_bDestroyed;

        public virtual string name
        {
            get { return m_strName; }
            set { m_strName = value; }
        }

        public int GetInstanceID()
        {
            return m_nId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null)
                return false;
            return this == o;
        }

        public override int GetHashCode()
        {
            return m_nId;
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_bDestroyed;
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn)
                return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        // ---- destruction ----

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
                return;
            EngineLoop.ScheduleDestroy(obj, Time.time + Math.Max(0f, t));
        }

        public static void DestroyImmediate(Object obj)
        {
            DestroyNow(obj);
        }

        /// <summary>
        /// The allowDestroyingAssets flag is ignored in this stub, whereas Unity refuses to destroy
        /// an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (IsNull(obj))
                return;
            // Passing a Transform destroys its whole GameObject tree in this stub; Unity refuses
            // to destroy a Transform component and asks for the GameObject to be destroyed
            // instead.
            if (obj is GameObject go)
                go.DestroyTree();
            else if (obj is Transform tr)
                tr.gameObject.DestroyTree();
            else if (obj is Component c)
                c.gameObject.DestroyComponent(c);
            else
                obj.m_bDestroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
                go.transform.root.gameObject.m_bDontDestroy = true;
        }

        // ---- instantiation ----

        public static Object Instantiate(Object original)
        {
            return Clone(original, null, false);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Clone(original, parent, false);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Clone(original, parent, instantiateInWorldSpace);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, parent);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Instantiate((Object)original, parent, worldPositionStays);
        }

        static Object Clone(Object original, Transform parent, bool worldStays)
        {
            if (IsNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                // A non-GameObject clone is a shallow MemberwiseClone, so reference fields are
                // shared with the original; for example, a cloned Material keeps the same property
                // dictionaries, so setting a colour on one changes both, unlike Unity, which gives
                // the copy its own properties.
                Object copy = (Object)original.MemberwiseClone();
                copy.m_nId = ++s_nNextId;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root = CopyTree(src, map);
            root.name = src.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> kv in new List<KeyValuePair<Object, Object>>(map))
            {
                if (kv.Key is Component c && !(c is Transform))
                    CopyFields(c, (Component)kv.Value, map);
            }
            if (parent != null)
                root.transform.AttachTo(parent, worldStays);
            else
                EngineLoop.AddRoot(root);
            if (root.activeInHierarchy)
                root.Activate();
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = GameObject.CreateDetached(src.name);
            go.tag = src.tag;
            go.layer = src.layer;
            go.m_bActiveSelf = src.m_bActiveSelf;
            go.m_bPlaceholder = src.m_bPlaceholder;
            go.m_nPlaceholderDepth = src.m_nPlaceholderDepth;
            go.m_listAbsent = src.m_listAbsent;
            go.transform.CopyLocal(src.transform);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.m_listComponents)
            {
                if (c is Transform || c.m_bDestroyed)
                    continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_gameObject = go;
                if (c is Behaviour b)
                    ((Behaviour)copy).m_bEnabled = b.m_bEnabled;
                go.m_listComponents.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.m_listChildren)
            {
                if (child.gameObject.m_bDestroyed)
                    continue;
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.m_parent = go.transform;
                go.transform.m_listChildren.Add(cc.transform);
            }
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> s_dictFields = new Dictionary<Type, FieldInfo[]>();

        // Instance fields of a component's own classes (engine base classes left out).
        internal static FieldInfo[] UserFields(Type type)
        {
            FieldInfo[] result;
            if (s_dictFields.TryGetValue(type, out result))
                return result;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            result = list.ToArray();
            s_dictFields[type] = result;
            return result;
        }

        // Copies a component's fields: values, strings and engine objects (remapped inside the copied
        // hierarchy), arrays and lists as new containers; delegates and containers that the new
        // object's own initializers made stay fresh; other references are shared.
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            // Every instance field is copied here, private ones without SerializeField included,
            // whereas Unity's Instantiate copies only serialized fields and leaves the others at
            // their initializer values.
            foreach (FieldInfo f in UserFields(src.GetType()))
            {
                if (f.IsInitOnly && !f.FieldType.IsValueType)
                    continue;
                object v = f.GetValue(src);
                Type ft = f.FieldType;
                if (v == null || ft.IsValueType || v is string)
                {
                    f.SetValue(dst, v);
                }
                else if (v is Object o)
                {
                    Object mapped;
                    f.SetValue(dst, map.TryGetValue(o, out mapped) ? mapped : o);
                }
                else if (v is Array grid && grid.Rank > 1)
                {
                    // Unity does not serialize multi-dimensional arrays: the copy keeps the one its own initializer made.
                }
                else if (v is Array arr)
                {
                    var copy = (Array)arr.Clone();
                    for (int i = 0; i < copy.Length; i++)
                        copy.SetValue(Remap(copy.GetValue(i), map), i);
                    f.SetValue(dst, copy);
                }
                else if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
                {
                    var copy = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object e in list)
                        copy.Add(Remap(e, map));
                    f.SetValue(dst, copy);
                }
                else if (!(v is Delegate) && f.GetValue(dst) == null)
                {
                    f.SetValue(dst, v);
                }
            }
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            Object mapped;
            if (v is Object o && map.TryGetValue(o, out mapped))
                return mapped;
            return v;
        }

        // ---- lookups over live objects ----

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in EngineLoop.LiveComponents(type))
                return o;
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var list = new List<Object>(EngineLoop.LiveComponents(type));
            Array arr = Array.CreateInstance(type, list.Count);
            for (int i = 0; i < list.Count; i++)
                arr.SetValue(list[i], i);
            return (Object[])arr;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return (T[])FindObjectsOfType(typeof(T));
        }
    }
}
