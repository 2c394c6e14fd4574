// Stand-in for the Unity engine: GameObject (components, active state, tags, messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps a game object's components in a list whose first entry is always its Transform, and
    /// routes Awake, enable, disable and destroy messages through Lifecycle; unlike Unity, tag
    /// names are never checked against a defined list.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true, m_assetRoot, m_dontDestroy, m_destroying;
        internal string m_tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            Lifecycle.s_objects.Add(this);
            m_transform = new Transform();
            Attach(m_transform);
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws when the tag is not defined
        /// in the tag manager.
        /// </summary>
        public string tag { get => m_tag; set => m_tag = value; }
        public bool activeSelf => m_activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (var t = m_transform; t != null; t = t.m_parent) if (!t.m_gameObject.m_activeSelf) return false;
                return true;
            }
        }

        /// <summary>True under a root made by EngineHost.CreatePrefab: such objects get no messages and are not searched.</summary>
        internal bool IsAsset
        {
            get { var t = m_transform; while (t.m_parent != null) t = t.m_parent; return t.m_gameObject.m_assetRoot; }
        }

        public void SetActive(bool value)
        {
            // On a destroyed object this returns quietly in this stub, where Unity throws a
            // MissingReferenceException.
            if (m_activeSelf == value || m_destroyed) return;
            m_activeSelf = value;
            Lifecycle.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds the component (and what its [RequireComponent] asks for); a live object's script gets Awake and OnEnable at once.</summary>
        public Component AddComponent(Type type)
        {
            if (typeof(RectTransform).IsAssignableFrom(type)) { MakeRect(); return m_transform; }
            for (var bt = type; bt != null && bt != typeof(Component); bt = bt.BaseType)
                foreach (RequireComponentAttribute a in bt.GetCustomAttributes(typeof(RequireComponentAttribute), false))
                    if (!a.m_Type0.IsAbstract && GetComponent(a.m_Type0) == null) AddComponent(a.m_Type0);
            var c = AttachNew(type);
            Lifecycle.RefreshComponent(c);
            return c;
        }

        internal Component AttachNew(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            return c;
        }

        void Attach(Component c)
        {
            c.m_gameObject = this;
            m_components.Add(c);
            if (c is MonoBehaviour b) Lifecycle.s_behaviours.Add(b);
            if (Lifecycle.s_hold > 0) { c.m_held = true; Lifecycle.s_heldList.Add(c); }
        }

        /// <summary>Replaces the Transform by a RectTransform with the same parent, sibling place, children and local values.</summary>
        internal void MakeRect()
        {
            if (m_transform is RectTransform) return;
            var old = m_transform;
            var r = new RectTransform { m_lp = old.m_lp, m_le = old.m_le, m_ls = old.m_ls, m_parent = old.m_parent, m_gameObject = this };
            if (old.m_parent != null) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = r;
            foreach (var ch in old.m_children) { ch.m_parent = r; r.m_children.Add(ch); }
            old.m_children.Clear();
            m_components[0] = r;
            m_transform = r;
            old.m_destroyed = true;
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_components) if (c is T t) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in m_components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in m_components) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        /// <summary>Depth first, this object first; inactive objects are skipped unless includeInactive.</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            if (includeInactive || activeInHierarchy) Gather(m_transform, list, includeInactive);
            return list.ToArray();
        }

        static void Gather<T>(Transform t, List<T> list, bool includeInactive)
        {
            foreach (var c in t.m_gameObject.m_components) if (c is T x) list.Add(x);
            foreach (var ch in t.m_children)
                if (includeInactive || ch.m_gameObject.m_activeSelf) Gather(ch, list, includeInactive);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options) => Lifecycle.SendMessage(this, methodName, value, options);
        public void SendMessage(string methodName, SendMessageOptions options) => Lifecycle.SendMessage(this, methodName, null, options);

        /// <summary>The first active scene object with the tag, or null.</summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined just gives null here, unlike Unity, which throws a
            // UnityException for it.
            foreach (var g in Lifecycle.s_objects)
                if (!g.m_destroyed && g.m_tag == tag && g.activeInHierarchy && !g.IsAsset) return g;
            return null;
        }

        internal void Collect(List<GameObject> list)
        {
            list.Add(this);
            foreach (var ch in m_transform.m_children.ToArray()) ch.m_gameObject.Collect(list);
        }

        /// <summary>DestroyImmediate: OnDisable then OnDestroy to the subtree's scripts, then it is gone.</summary>
        internal void DestroyNow()
        {
            if (m_destroyed || m_destroying) return;
            var tree = new List<GameObject>();
            Collect(tree);
            foreach (var g in tree) g.m_destroying = true;
            foreach (var g in tree)
                foreach (var c in g.m_components.ToArray())
                    if (c is MonoBehaviour b && !b.m_destroyed) Lifecycle.SendDisable(b);
            foreach (var g in tree)
                foreach (var c in g.m_components.ToArray())
                    if (c is MonoBehaviour b && b.m_awoken && !b.m_destroyed) Lifecycle.Call(b, "OnDestroy");
            m_transform.SetParentRaw(null);
            foreach (var g in tree)
            {
                g.m_destroyed = true;
                foreach (var c in g.m_components)
                {
                    c.m_destroyed = true;
                    if (c is MonoBehaviour b) Coroutines.StopOwner(b);
                }
            }
        }
    }
}
