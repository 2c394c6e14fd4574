// Stand-in for the Unity engine: 2D colliders (box and polygon) and the trigger enter/exit pass run once a frame.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Colliders report world boxes and test points against their local shape; the trigger pass
    /// compares only those world boxes.
    /// </summary>
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Bounds bounds { get { return GetBounds(); } }

        public bool OverlapPoint(Vector2 point)
        {
            return ContainsLocal(transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z)));
        }

        internal abstract Bounds GetBounds();
        internal abstract bool ContainsLocal(Vector2 p);

        /// <summary>World AABB of a local rectangle pushed through the transform.</summary>
        internal Bounds WorldBox(Vector2 min, Vector2 max)
        {
            var t = transform;
            Vector3 a = t.TransformPoint(min), b = t.TransformPoint(new Vector2(max.x, min.y));
            Vector3 c = t.TransformPoint(max), d = t.TransformPoint(new Vector2(min.x, max.y));
            float x0 = Math.Min(Math.Min(a.x, b.x), Math.Min(c.x, d.x)), x1 = Math.Max(Math.Max(a.x, b.x), Math.Max(c.x, d.x));
            float y0 = Math.Min(Math.Min(a.y, b.y), Math.Min(c.y, d.y)), y1 = Math.Max(Math.Max(a.y, b.y), Math.Max(c.y, d.y));
            return new Bounds(new Vector3((x0 + x1) / 2f, (y0 + y1) / 2f, t.position.z), new Vector3(x1 - x0, y1 - y0, 0f));
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Bounds GetBounds() { return WorldBox(size * -0.5f, size * 0.5f); }
        internal override bool ContainsLocal(Vector2 p) { return Math.Abs(p.x) <= size.x / 2f && Math.Abs(p.y) <= size.y / 2f; }
    }

    /// <summary>One closed path of local points: the unit square.</summary>
    public class PolygonCollider2D : Collider2D
    {
        /// <summary>
        /// The points are fixed: unlike Unity's PolygonCollider2D, this class has no points or path
        /// setter.
        /// </summary>
        Vector2[] m_Points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        internal override Bounds GetBounds()
        {
            Vector2 min = m_Points[0], max = m_Points[0];
            foreach (var p in m_Points)
            {
                min = new Vector2(Math.Min(min.x, p.x), Math.Min(min.y, p.y));
                max = new Vector2(Math.Max(max.x, p.x), Math.Max(max.y, p.y));
            }
            return WorldBox(min, max);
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
        static HashSet<(Collider2D, Collider2D)> s_Touching = new HashSet<(Collider2D, Collider2D)>();
        static readonly Dictionary<Type, bool> s_Receives = new Dictionary<Type, bool>();

        internal static void Reset() { s_Touching.Clear(); }

        /// <summary>
        /// No Rigidbody2D is needed, and overlap is tested on world axis-aligned boxes, so a
        /// rotated or polygon collider can trigger before its real shape touches. Unity needs a
        /// Rigidbody2D on one side, tests the real shapes and also sends OnTriggerStay2D, which
        /// this pass never sends.
        /// </summary>
        internal static void Step()
        {
            var all = new List<Collider2D>();
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
                if (c.enabled) all.Add(c);
            var recv = all.ConvertAll(c => Receives(c.gameObject));
            var box = all.ConvertAll(c => c.bounds);
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    if (!(a.isTrigger || b.isTrigger) || !(recv[i] || recv[j]) || a.gameObject == b.gameObject) continue;
                    Bounds bi = box[i], bj = box[j];
                    if (bi.min.x <= bj.max.x && bj.min.x <= bi.max.x && bi.min.y <= bj.max.y && bj.min.y <= bi.max.y)
                        now.Add(RuntimeHelpers.GetHashCode(a) <= RuntimeHelpers.GetHashCode(b) ? (a, b) : (b, a));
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
                if (!s_Receives.TryGetValue(t, out bool r))
                    s_Receives[t] = r = Defines(t, "OnTriggerEnter2D") || Defines(t, "OnTriggerExit2D");
                if (r) return true;
            }
            return false;
        }

        static bool Defines(Type t, string name) => Lifecycle.FindMethod(t, name, true) != null || Lifecycle.FindMethod(t, name, false) != null;
    }
}
