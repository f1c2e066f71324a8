// Stand-in for UnityEngine (the engine is not rebuilt): Transform hierarchy with positions, rotations and scales kept as values.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_listChildren = new List<Transform>();
        Vector3 m_vLocalPosition = Vector3.zero;
        Quaternion m_qLocalRotation = Quaternion.identity;
        Vector3 m_vLocalEuler = Vector3.zero;
        Vector3 m_vLocalScale = Vector3.one;

        internal Transform()
        {
        }

        internal void CopyLocal(Transform src)
        {
            m_vLocalPosition = src.m_vLocalPosition;
            m_qLocalRotation = src.m_qLocalRotation;
            m_vLocalEuler = src.m_vLocalEuler;
            m_vLocalScale = src.m_vLocalScale;
        }

        // ---- hierarchy ----

        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_parent != null)
                    t = t.m_parent;
                return t;
            }
        }

        public int childCount
        {
            get { return m_listChildren.Count; }
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_parent || m_bDestroyed)
                return;
            if (p != null && p.IsChildOf(this))
            {
                Debug.LogError("SetParent: " + p.name + " is a child of " + name);
                return;
            }
            GameObject go = gameObject;
            bool was = go.activeInHierarchy;
            if (p == null)
            {
                Vector3 pos = position, scale = lossyScale;
                Quaternion rot = rotation;
                Detach();
                if (worldPositionStays)
                    SetWorld(pos, rot, scale);
                EngineLoop.AddRoot(go);
            }
            else
            {
                AttachTo(p, worldPositionStays);
            }
            bool now = go.activeInHierarchy;
            if (!was && now)
                go.Activate();
            else if (was && !now)
                go.Deactivate();
        }

        // Makes this the last child of p (no activation changes).
        internal void AttachTo(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            Detach();
            EngineLoop.RemoveRoot(gameObject);
            m_parent = p;
            p.m_listChildren.Add(this);
            if (worldPositionStays)
                SetWorld(pos, rot, scale);
        }

        internal void Detach()
        {
            if (m_parent != null)
                m_parent.m_listChildren.Remove(this);
            m_parent = null;
        }

        void SetWorld(Vector3 pos, Quaternion rot, Vector3 scale)
        {
            position = pos;
            rotation = rot;
            Vector3 ps = m_parent == null ? Vector3.one : m_parent.lossyScale;
            m_vLocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
        }

        public Transform GetChild(int index)
        {
            // Unity throws for any index past the last child; here a placeholder object first
            // grows children named "child" plus their index, up to index 63, and only then throws.
            if (index >= m_listChildren.Count && index < 64 && gameObject.m_bPlaceholder)
            {
                while (m_listChildren.Count <= index)
                    Resources.MakePlaceholderChild(this, "child" + m_listChildren.Count, false);
            }
            if (index < 0 || index >= m_listChildren.Count)
                throw new ArgumentOutOfRangeException("index", "Transform child out of bounds");
            return m_listChildren[index];
        }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.m_parent)
            {
                if (t == p)
                    return true;
            }
            return false;
        }

        public void DetachChildren()
        {
            foreach (Transform t in m_listChildren.ToArray())
                t.SetParent(null, true);
        }

        public void SetSiblingIndex(int index)
        {
            // A root transform is left where it is in this stub, whereas Unity reorders root
            // objects among the scene's roots.
            if (m_parent == null)
                return;
            List<Transform> list = m_parent.m_listChildren;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        // Finds a child by path "a/b"; inside a placeholder missing children are made.
        public Transform Find(string n)
        {
            Transform t = FindExisting(n);
            if (t != null || !gameObject.m_bPlaceholder || string.IsNullOrEmpty(n))
                return t;
            t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0)
                    continue;
                t = t.FindDirect(part) ?? Resources.MakePlaceholderChild(t, part, false);
            }
            return t;
        }

        internal Transform FindExisting(string n)
        {
            if (n == null)
                return null;
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0)
                    continue;
                t = t.FindDirect(part);
                if (t == null)
                    return null;
            }
            return t;
        }

        internal Transform FindDirect(string n)
        {
            foreach (Transform c in m_listChildren)
            {
                if (c.name == n && !c.m_bDestroyed)
                    return c;
            }
            return null;
        }

        public IEnumerator GetEnumerator()
        {
            return m_listChildren.ToArray().GetEnumerator();
        }

        // ---- values ----

        public Vector3 localPosition
        {
            get { return m_vLocalPosition; }
            set { m_vLocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_qLocalRotation; }
            set
            {
                m_qLocalRotation = value;
                m_vLocalEuler = value.eulerAngles;
            }
        }

        public Vector3 localEulerAngles
        {
            get { return m_vLocalEuler; }
            set
            {
                m_vLocalEuler = value;
                m_qLocalRotation = Quaternion.Euler(value.x, value.y, value.z);
            }
        }

        public Vector3 localScale
        {
            get { return m_vLocalScale; }
            set { m_vLocalScale = value; }
        }

        public Vector3 position
        {
            get { return m_parent == null ? m_vLocalPosition : m_parent.TransformPoint(m_vLocalPosition); }
            set { m_vLocalPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? m_qLocalRotation : Mul(m_parent.rotation, m_qLocalRotation); }
            set { localRotation = m_parent == null ? value : Mul(Inv(m_parent.rotation), value); }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value.x, value.y, value.z); }
        }

        public Vector3 lossyScale
        {
            get
            {
                // Only the local scales are multiplied down the chain and rotation is ignored,
                // whereas Unity's lossyScale takes parent rotations into account, so the two
                // differ under a rotated, non-uniformly scaled parent.
                if (m_parent == null)
                    return m_vLocalScale;
                Vector3 p = m_parent.lossyScale;
                return new Vector3(p.x * m_vLocalScale.x, p.y * m_vLocalScale.y, p.z * m_vLocalScale.z);
            }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 s = new Vector3(p.x * m_vLocalScale.x, p.y * m_vLocalScale.y, p.z * m_vLocalScale.z);
            Vector3 r = Rot(m_qLocalRotation, s);
            Vector3 v = new Vector3(r.x + m_vLocalPosition.x, r.y + m_vLocalPosition.y, r.z + m_vLocalPosition.z);
            return m_parent == null ? v : m_parent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (m_parent != null)
                p = m_parent.InverseTransformPoint(p);
            Vector3 d = new Vector3(p.x - m_vLocalPosition.x, p.y - m_vLocalPosition.y, p.z - m_vLocalPosition.z);
            Vector3 r = Rot(Inv(m_qLocalRotation), d);
            return new Vector3(Div(r.x, m_vLocalScale.x), Div(r.y, m_vLocalScale.y), Div(r.z, m_vLocalScale.z));
        }

        public void Rotate(Vector3 axis, float angle)
        {
            float len = (float)Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
            if (len == 0f)
                return;
            double half = angle * Math.PI / 360.0;
            float s = (float)Math.Sin(half) / len;
            localRotation = Mul(m_qLocalRotation, new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half)));
        }

        // ---- quaternion helpers on the fields ----

        static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        static Quaternion Inv(Quaternion q)
        {
            return new Quaternion(-q.x, -q.y, -q.z, q.w);
        }

        static Quaternion Mul(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        static Vector3 Rot(Quaternion q, Vector3 v)
        {
            if (q.x == 0f && q.y == 0f && q.z == 0f)
                return v;
            // v' = v + 2w(u x v) + 2u x (u x v)
            float cx = q.y * v.z - q.z * v.y, cy = q.z * v.x - q.x * v.z, cz = q.x * v.y - q.y * v.x;
            float dx = q.y * cz - q.z * cy, dy = q.z * cx - q.x * cz, dz = q.x * cy - q.y * cx;
            return new Vector3(v.x + 2f * (q.w * cx + dx), v.y + 2f * (q.w * cy + dy), v.z + 2f * (q.w * cz + dz));
        }
    }
}
