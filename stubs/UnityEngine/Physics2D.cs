// Stand-in for the Unity engine: 2D colliders (box and polygon) and the trigger enter/exit pass run once a frame.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        [SerializeField] bool m_IsTrigger;
        [SerializeField] Vector2 m_Offset;

        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }
        /// <summary>World-space axis-aligned box around the collider.</summary>
        public Bounds bounds { get { return GetBounds(); } }

        public bool OverlapPoint(Vector2 point)
        {
            Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return ContainsLocal(new Vector2(local.x - m_Offset.x, local.y - m_Offset.y));
        }

        internal virtual Bounds GetBounds() { return new Bounds(transform.position, Vector3.zero); }
        internal virtual bool ContainsLocal(Vector2 p) { return false; }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = new Vector2(1f, 1f);

        public Vector2 size { get { return m_Size; } set { m_Size = value; } }

        internal override Bounds GetBounds()
        {
            Vector2 o = offset, h = new Vector2(m_Size.x / 2f, m_Size.y / 2f);
            return Renderer.WorldBox(transform, new Vector2(o.x - h.x, o.y - h.y), new Vector2(o.x + h.x, o.y + h.y));
        }

        internal override bool ContainsLocal(Vector2 p) { return Math.Abs(p.x) <= m_Size.x / 2f && Math.Abs(p.y) <= m_Size.y / 2f; }
    }

    /// <summary>One closed path of local points (a unit square until points are set).</summary>
    public class PolygonCollider2D : Collider2D
    {
        [SerializeField] Vector2[] m_Points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        public Vector2[] points { get { return (Vector2[])m_Points.Clone(); } set { m_Points = value == null ? new Vector2[0] : (Vector2[])value.Clone(); } }

        internal override Bounds GetBounds()
        {
            if (m_Points.Length == 0) return base.GetBounds();
            Vector2 min = m_Points[0], max = m_Points[0];
            foreach (var p in m_Points)
            {
                min = new Vector2(Math.Min(min.x, p.x), Math.Min(min.y, p.y));
                max = new Vector2(Math.Max(max.x, p.x), Math.Max(max.y, p.y));
            }
            return Renderer.WorldBox(transform, min + offset, max + offset);
        }

        internal override bool ContainsLocal(Vector2 p)
        {
            bool inside = false;
            for (int i = 0, j = m_Points.Length - 1; i < m_Points.Length; j = i++)
            {
                Vector2 a = m_Points[i], b = m_Points[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
            }
            return inside;
        }
    }

    /// <summary>
    /// Trigger pass: pairs of enabled colliders on active scene objects, at least one a trigger and at least one
    /// on an object with a script defining OnTriggerEnter2D/OnTriggerExit2D; world boxes are tested and changes
    /// are sent to both objects. A pair whose collider is destroyed is dropped silently; one that is disabled or
    /// deactivated gets an exit.
    /// </summary>
    internal static class Physics2DSim
    {
        sealed class PairComparer : IEqualityComparer<(Collider2D, Collider2D)>
        {
            public bool Equals((Collider2D, Collider2D) x, (Collider2D, Collider2D) y) { return ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2); }
            public int GetHashCode((Collider2D, Collider2D) p) { return RuntimeHelpers.GetHashCode(p.Item1) * 31 + RuntimeHelpers.GetHashCode(p.Item2); }
        }

        static HashSet<(Collider2D, Collider2D)> s_Touching = new HashSet<(Collider2D, Collider2D)>(new PairComparer());
        static readonly Dictionary<Type, bool> s_Receives = new Dictionary<Type, bool>();

        internal static void Reset() { s_Touching.Clear(); }

        internal static void Step()
        {
            var all = new List<Collider2D>();
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
                if (c.enabled && c.gameObject.activeInHierarchy) all.Add(c);
            var recv = new bool[all.Count];
            var box = new Bounds?[all.Count];
            for (int i = 0; i < all.Count; i++) recv[i] = Receives(all[i].gameObject);
            var now = new HashSet<(Collider2D, Collider2D)>(new PairComparer());
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    if (!(a.isTrigger || b.isTrigger) || !(recv[i] || recv[j]) || a.gameObject == b.gameObject) continue;
                    Bounds bi = (box[i] ?? (box[i] = a.bounds)).Value, bj = (box[j] ?? (box[j] = b.bounds)).Value;
                    if (bi.min.x <= bj.max.x && bj.min.x <= bi.max.x && bi.min.y <= bj.max.y && bj.min.y <= bi.max.y)
                        now.Add(Order(a, b));
                }
            var events = new List<(Collider2D, Collider2D, string)>();
            foreach (var p in now)
                if (!s_Touching.Contains(p)) events.Add((p.Item1, p.Item2, "OnTriggerEnter2D"));
            foreach (var p in s_Touching)
                if (!now.Contains(p) && p.Item1 != null && p.Item2 != null) events.Add((p.Item1, p.Item2, "OnTriggerExit2D"));
            s_Touching = now;
            foreach (var e in events)
            {
                Send(e.Item1, e.Item2, e.Item3);
                Send(e.Item2, e.Item1, e.Item3);
            }
        }

        static (Collider2D, Collider2D) Order(Collider2D a, Collider2D b)
        {
            return RuntimeHelpers.GetHashCode(a) <= RuntimeHelpers.GetHashCode(b) ? (a, b) : (b, a);
        }

        static void Send(Collider2D to, Collider2D other, string message)
        {
            if (to != null && other != null && to.gameObject.activeInHierarchy)
                to.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
        }

        static bool Receives(GameObject go)
        {
            foreach (var mb in go.GetComponents<MonoBehaviour>())
            {
                Type t = mb.GetType();
                bool r;
                if (!s_Receives.TryGetValue(t, out r))
                {
                    for (Type k = t; k != null && k != typeof(MonoBehaviour) && !r; k = k.BaseType)
                        r = k.GetMethod("OnTriggerEnter2D", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) != null
                         || k.GetMethod("OnTriggerExit2D", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) != null;
                    s_Receives[t] = r;
                }
                if (r) return true;
            }
            return false;
        }
    }
}
