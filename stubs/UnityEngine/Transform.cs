// Stand-in for UnityEngine.Transform (Unity 4): parent/child hierarchy with local TRS and world space.
// Written for this project; it is not Unity.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only World is defined here, unlike Unity's Space, which also has Self. Rotate treats any
    /// value other than World as Self and turns about the local axes.
    /// </summary>
    public enum Space { World = 0 }

    // Affine 3x4 matrix (rotation/scale part m, translation t), row-major.
    internal struct Affine
    {
        public float m00, m01, m02, m10, m11, m12, m20, m21, m22, tx, ty, tz;

        public static Affine TRS(Vector3 p, Quaternion q, Vector3 s)
        {
            Vector3 c0 = q * new Vector3(s.x, 0f, 0f), c1 = q * new Vector3(0f, s.y, 0f), c2 = q * new Vector3(0f, 0f, s.z);
            return new Affine { m00 = c0.x, m10 = c0.y, m20 = c0.z, m01 = c1.x, m11 = c1.y, m21 = c1.z, m02 = c2.x, m12 = c2.y, m22 = c2.z, tx = p.x, ty = p.y, tz = p.z };
        }

        public static Affine operator *(Affine a, Affine b)
        {
            return new Affine
            {
                m00 = a.m00 * b.m00 + a.m01 * b.m10 + a.m02 * b.m20,
                m01 = a.m00 * b.m01 + a.m01 * b.m11 + a.m02 * b.m21,
                m02 = a.m00 * b.m02 + a.m01 * b.m12 + a.m02 * b.m22,
                m10 = a.m10 * b.m00 + a.m11 * b.m10 + a.m12 * b.m20,
                m11 = a.m10 * b.m01 + a.m11 * b.m11 + a.m12 * b.m21,
                m12 = a.m10 * b.m02 + a.m11 * b.m12 + a.m12 * b.m22,
                m20 = a.m20 * b.m00 + a.m21 * b.m10 + a.m22 * b.m20,
                m21 = a.m20 * b.m01 + a.m21 * b.m11 + a.m22 * b.m21,
                m22 = a.m20 * b.m02 + a.m21 * b.m12 + a.m22 * b.m22,
                tx = a.m00 * b.tx + a.m01 * b.ty + a.m02 * b.tz + a.tx,
                ty = a.m10 * b.tx + a.m11 * b.ty + a.m12 * b.tz + a.ty,
                tz = a.m20 * b.tx + a.m21 * b.ty + a.m22 * b.tz + a.tz,
            };
        }

        public Vector3 Point(Vector3 p)
        {
            return new Vector3(m00 * p.x + m01 * p.y + m02 * p.z + tx, m10 * p.x + m11 * p.y + m12 * p.z + ty, m20 * p.x + m21 * p.y + m22 * p.z + tz);
        }

        public Vector3 InversePoint(Vector3 p)
        {
            double det = (double)m00 * ((double)m11 * m22 - (double)m12 * m21) - (double)m01 * ((double)m10 * m22 - (double)m12 * m20) + (double)m02 * ((double)m10 * m21 - (double)m11 * m20);
            if (Math.Abs(det) < 1e-20) return Vector3.zero;
            double x = p.x - tx, y = p.y - ty, z = p.z - tz, inv = 1.0 / det;
            double i00 = ((double)m11 * m22 - (double)m12 * m21) * inv, i01 = ((double)m02 * m21 - (double)m01 * m22) * inv, i02 = ((double)m01 * m12 - (double)m02 * m11) * inv;
            double i10 = ((double)m12 * m20 - (double)m10 * m22) * inv, i11 = ((double)m00 * m22 - (double)m02 * m20) * inv, i12 = ((double)m02 * m10 - (double)m00 * m12) * inv;
            double i20 = ((double)m10 * m21 - (double)m11 * m20) * inv, i21 = ((double)m01 * m20 - (double)m00 * m21) * inv, i22 = ((double)m00 * m11 - (double)m01 * m10) * inv;
            return new Vector3((float)(i00 * x + i01 * y + i02 * z), (float)(i10 * x + i11 * y + i12 * z), (float)(i20 * x + i21 * y + i22 * z));
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 m_LocalPosition = Vector3.zero;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;
        [NoClone] internal Transform m_Parent;
        [NoClone] internal List<Transform> m_Children = new List<Transform>();
        [NoClone] bool m_Dirty = true;
        [NoClone] Affine m_World;
        [NoClone] Quaternion m_WorldRot;
        [NoClone] Vector3 m_WorldScale;

        internal Transform() { }

        // Marks this transform and its subtree as needing a world-space recompute.
        // Invariant: a dirty transform has dirty descendants, so the walk stops at dirty nodes.
        internal void SetDirty()
        {
            if (m_Dirty) return;
            m_Dirty = true;
            for (int i = 0; i < m_Children.Count; i++) m_Children[i].SetDirty();
        }

        void Refresh()
        {
            if (!m_Dirty) return;
            Affine local = Affine.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
            if (m_Parent is null)
            {
                m_World = local; m_WorldRot = m_LocalRotation; m_WorldScale = m_LocalScale;
            }
            else
            {
                m_Parent.Refresh();
                m_World = m_Parent.m_World * local;
                m_WorldRot = m_Parent.m_WorldRot * m_LocalRotation;
                m_WorldScale = Vector3.Scale(m_Parent.m_WorldScale, m_LocalScale);
            }
            m_Dirty = false;
        }

        internal Affine localToWorld { get { Refresh(); return m_World; } }
        internal Vector3 lossyScale { get { Refresh(); return m_WorldScale; } }
        internal Vector3 InverseTransformPoint(Vector3 p) { Refresh(); return m_World.InversePoint(p); }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; SetDirty(); }
        }
        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value.Normalized(); SetDirty(); }
        }
        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; SetDirty(); }
        }
        public Vector3 position
        {
            get { Refresh(); return new Vector3(m_World.tx, m_World.ty, m_World.tz); }
            set { localPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { Refresh(); return m_WorldRot; }
            set { localRotation = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }
        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }
        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }
        public Vector3 right
        {
            get { return rotation * Vector3.right; }
            set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
        }
        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
        }
        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value, Vector3.up); }
        }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        internal void SetParent(Transform p, bool keepWorld)
        {
            if (ReferenceEquals(p, m_Parent)) return;
            for (Transform t = p; !(t is null); t = t.m_Parent)
                if (ReferenceEquals(t, this)) { Debug.Log("Transform.parent: cannot parent an object to itself or its child"); return; }
            GameObject go = gameObject;
            bool wasActive = go.activeInHierarchy;
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            if (!(m_Parent is null)) m_Parent.m_Children.Remove(this);
            m_Parent = p;
            if (!(p is null)) p.m_Children.Add(this);
            m_Dirty = false; SetDirty();
            if (keepWorld)
            {
                if (p is null) { m_LocalPosition = pos; m_LocalRotation = rot; m_LocalScale = scale; }
                else
                {
                    m_LocalPosition = p.InverseTransformPoint(pos);
                    m_LocalRotation = (Quaternion.Inverse(p.rotation) * rot).Normalized();
                    Vector3 ps = p.lossyScale;
                    m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
                }
                m_Dirty = false; SetDirty();
            }
            if (!(p is null) && p.gameObject.m_IsPrefab && !go.m_IsPrefab) Runtime.MarkPrefabTree(go);
            Runtime.ActiveChanged(go, wasActive);
        }

        static float Div(float a, float b) { return Math.Abs(b) < 1e-12f ? 0f : a / b; }

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.World) rotation = Quaternion.AngleAxis(angle, axis) * rotation;
            else localRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude < 1e-12f) return;
            rotation = Quaternion.LookRotation(d, Vector3.up);
        }

        public int childCount { get { return m_Children.Count; } }
        public int GetChildCount() { return m_Children.Count; }
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
            return m_Children[index];
        }

        public Transform Find(string name)
        {
            if (name == null) return null;
            Transform cur = this;
            foreach (string part in name.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in cur.m_Children)
                    if (c.gameObject.m_Name == part) { next = c; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur == this ? null : cur;
        }

        public Transform FindChild(string name) { return Find(name); }

        // Index-based and live, as Unity's enumerator is.
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < m_Children.Count; i++) yield return m_Children[i];
        }
    }

    internal sealed class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
