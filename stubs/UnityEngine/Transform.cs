// Stand-in for the Unity engine: Transform and RectTransform (hierarchy and 2D world pose).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>World = parent.world * T(localPosition) * R_z(localEulerAngles.z) * S(localScale); x/y rotations are kept as values only.</summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_lp, m_le, m_ls = Vector3.one;

        internal Transform() { }

        struct Aff
        {
            public double a, b, c, d, tx, ty, z, zs;
            public static Aff Local(Transform t)
            {
                double r = t.m_le.z * Math.PI / 180, cs = Math.Cos(r), sn = Math.Sin(r);
                if (t.m_le.z % 360 == 0) { cs = 1; sn = 0; }
                return new Aff { a = cs * t.m_ls.x, b = sn * t.m_ls.x, c = -sn * t.m_ls.y, d = cs * t.m_ls.y, tx = t.m_lp.x, ty = t.m_lp.y, z = t.m_lp.z, zs = t.m_ls.z };
            }
            public Aff Then(Aff l) => new Aff
            {
                a = a * l.a + c * l.b, b = b * l.a + d * l.b, c = a * l.c + c * l.d, d = b * l.c + d * l.d,
                tx = a * l.tx + c * l.ty + tx, ty = b * l.tx + d * l.ty + ty, z = z + zs * l.z, zs = zs * l.zs
            };
            public Vector3 Apply(Vector3 p) => new Vector3((float)(a * p.x + c * p.y + tx), (float)(b * p.x + d * p.y + ty), (float)(z + zs * p.z));
            public Vector3 InvApply(Vector3 p)
            {
                double det = a * d - b * c, x = p.x - tx, y = p.y - ty;
                if (det == 0) return Vector3.zero;
                return new Vector3((float)((d * x - c * y) / det), (float)((-b * x + a * y) / det), zs == 0 ? 0f : (float)((p.z - z) / zs));
            }
        }

        Aff World => m_parent == null ? Aff.Local(this) : m_parent.World.Then(Aff.Local(this));
        internal float WorldZ => m_le.z + (m_parent == null ? 0f : m_parent.WorldZ);
        static float Norm(float f) { f %= 360f; return f < 0 ? f + 360f : f; }

        public Transform parent { get => m_parent; set => SetParent(value, true); }
        public int childCount => m_children.Count;
        public Transform GetChild(int index) => m_children[index];

        public void SetParent(Transform parent) => SetParent(parent, true);

        /// <summary>Reparents; with worldPositionStays the world position, z rotation and scale are kept.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, m_parent)) return;
            Vector3 wp = position, ws = lossyScale; float wz = WorldZ;
            SetParentRaw(parent);
            if (worldPositionStays)
            {
                position = wp;
                m_le.z = wz - (parent == null ? 0f : parent.WorldZ);
                var ps = parent == null ? Vector3.one : parent.lossyScale;
                m_ls = new Vector3(ps.x == 0 ? m_ls.x : ws.x / ps.x, ps.y == 0 ? m_ls.y : ws.y / ps.y, ps.z == 0 ? m_ls.z : ws.z / ps.z);
            }
            Lifecycle.Refresh(m_gameObject);
        }

        internal void SetParentRaw(Transform parent)
        {
            m_parent?.m_children.Remove(this);
            m_parent = parent;
            parent?.m_children.Add(this);
        }

        /// <summary>Follows a "a/b/c" path through direct children; null when a segment has no match.</summary>
        public Transform FindChild(string name)
        {
            var cur = this;
            foreach (var seg in name.Split('/'))
            {
                Transform next = null;
                foreach (var ch in cur.m_children) if (ch.name == seg) { next = ch; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }

        /// <summary>
        /// A root keeps its place here, where Unity also reorders scene roots.
        /// </summary>
        public void SetAsFirstSibling() { if (m_parent != null) { m_parent.m_children.Remove(this); m_parent.m_children.Insert(0, this); } }

        public Vector3 localPosition { get => m_lp; set => m_lp = value; }
        public Vector3 position
        {
            get => World.Apply(Vector3.zero);
            set => m_lp = m_parent == null ? value : m_parent.World.InvApply(value);
        }
        public Vector3 localScale { get => m_ls; set => m_ls = value; }
        public Vector3 lossyScale => m_parent == null ? m_ls : Vector3.Scale(m_parent.lossyScale, m_ls);
        public Vector3 localEulerAngles { get => new Vector3(Norm(m_le.x), Norm(m_le.y), Norm(m_le.z)); set => m_le = value; }
        public Vector3 eulerAngles
        {
            get => new Vector3(Norm(m_le.x), Norm(m_le.y), Norm(WorldZ));
            set => m_le = new Vector3(value.x, value.y, value.z - (m_parent == null ? 0f : m_parent.WorldZ));
        }

        /// <summary>
        /// Adds to the stored angles where Unity composes rotations; the two agree only for z-only
        /// turns with x and y at zero.
        /// </summary>
        public void Rotate(float xAngle, float yAngle, float zAngle) => m_le += new Vector3(xAngle, yAngle, zAngle);
        public Vector3 TransformPoint(Vector3 position) => World.Apply(position);
        public Vector3 InverseTransformPoint(Vector3 position) => World.InvApply(position);

        public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();
    }

    public sealed class RectTransform : Transform
    {
        internal Vector2 m_sizeDelta;
        internal RectTransform() { }
        /// <summary>The local position's x/y (anchors and pivot are not modelled).</summary>
        public Vector2 anchoredPosition { get => new Vector2(m_lp.x, m_lp.y); set => m_lp = new Vector3(value.x, value.y, m_lp.z); }
        public Vector2 sizeDelta { get => m_sizeDelta; set => m_sizeDelta = value; }
    }
}
