// Stand-in for the Unity engine: UnityEngine.Object (identity, destruction, instantiation).
#pragma warning disable SYSLIB0050 // field/type serializable flags stand for what Unity serializes
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Gives Unity-style identity, where a destroyed object compares equal to null and converts to
    /// false. Cloner deep-copies hierarchies by reflection over the fields Unity would serialize.
    /// </summary>
    public class Object
    {
        string m_name = "";
        internal bool m_destroyed;

        public string name
        {
            get { return this is Component c && c.m_gameObject != null ? c.m_gameObject.m_name : m_name; }
            set { if (this is Component c && c.m_gameObject != null) c.m_gameObject.m_name = value; else m_name = value; }
        }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_destroyed;
        public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && m_destroyed;
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// <summary>Destroys the object at the end of the current frame.</summary>
        public static void Destroy(Object obj)
        {
            if (Destroyable(obj)) Lifecycle.s_pendingDestroy.Add(obj);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored, so objects under a prefab root are destroyed like any
        /// other; Unity refuses to destroy an asset unless the flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            if (!Destroyable(obj)) return;
            if (obj is GameObject go) go.DestroyNow();
            else if (obj is Component c) c.DestroyNow();
            else obj.m_destroyed = true;
        }

        static bool Destroyable(Object obj)
        {
            if (obj == null) return false;
            if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Use Destroy on the game object instead.");
            return !(obj is Transform);
        }

        /// <summary>
        /// The flag is set even when the object is a child, whereas Unity applies DontDestroyOnLoad
        /// only to root objects and warns otherwise.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.m_gameObject;
            if (!ReferenceEquals(go, null)) go.m_dontDestroy = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent, true);

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var o in Find<T>()) return o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => new List<T>(Find<T>()).ToArray();

        static IEnumerable<T> Find<T>() where T : Object
        {
            foreach (var go in Lifecycle.s_objects)
            {
                if (go.m_destroyed || !go.activeInHierarchy || go.IsAsset) continue;
                if (go is T g) yield return g;
                foreach (var c in go.m_components) if (c is T t) yield return t;
            }
        }

        internal Object ShallowClone() => (Object)MemberwiseClone();
    }

    /// <summary>Deep copy of a GameObject hierarchy for Instantiate.</summary>
    internal static class Cloner
    {
        static readonly object Skip = new object();

        internal static Object Instantiate(Object original, Transform parent, bool hasParent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original as Component)?.m_gameObject;
            if (ReferenceEquals(src, null))
            {
                // A non-GameObject original, such as a ScriptableObject, is copied member by
                // member, so its lists and other reference fields stay shared with the original;
                // Unity copies serialized data by value.
                var o = original.ShallowClone();
                o.name = original.name + "(Clone)";
                EngineHost.Emit("instantiate", o.name);
                return o;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            Lifecycle.s_hold++;
            GameObject root;
            try
            {
                root = CopyTree(src, null, map, pairs);
                foreach (var (a, b) in pairs)
                {
                    if (a is Transform ta) { var tb = (Transform)b; tb.m_lp = ta.m_lp; tb.m_le = ta.m_le; tb.m_ls = ta.m_ls; }
                    if (a is Behaviour ba) ((Behaviour)b).m_enabled = ba.m_enabled;
                    CopyFields(a, b, map, 0);
                }
                var st = src.m_transform; var rt = root.m_transform;
                if (hasParent) rt.SetParentRaw(parent);
                else if (st.m_parent != null) { rt.m_lp = st.position; rt.m_le.z = st.WorldZ; }
                root.name = src.name + "(Clone)";
            }
            finally { Lifecycle.Release(); }
            EngineHost.Emit("instantiate", root.name);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name);
            go.m_tag = src.m_tag; go.m_activeSelf = src.m_activeSelf;
            if (src.m_transform is RectTransform) go.MakeRect();
            map[src] = go;
            for (int i = 0; i < src.m_components.Count; i++)
            {
                var c = src.m_components[i];
                var n = i == 0 ? go.m_transform : go.AttachNew(c.GetType());
                map[c] = n; pairs.Add((c, n));
            }
            if (parent != null) go.m_transform.SetParentRaw(parent);
            foreach (var ch in src.m_transform.m_children.ToArray()) CopyTree(ch.m_gameObject, go.m_transform, map, pairs);
            return go;
        }

        static bool IsBase(Type t) => t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
            || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(ScriptableObject);

        static bool Serialized(FieldInfo f)
        {
            if (f.IsPublic) return true;
            foreach (var a in f.CustomAttributes) if (a.AttributeType.Name == "SerializeField") return true;
            return false;
        }

        /// <summary>Copies what Unity would serialize: in game types public and [SerializeField] fields; in engine types every
        /// field not readonly or [NonSerialized]. Object references inside the copied hierarchy are remapped; delegates are not copied.</summary>
        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            for (var t = src.GetType(); !IsBase(t); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0 || (!engine && !Serialized(f))) continue;
                    var v = CopyValue(f.GetValue(src), map, depth);
                    if (v != Skip) f.SetValue(dst, v);
                }
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            // A null field stays null in the clone; Unity fills a null field of a plain
            // serializable class with a new instance when it serializes it.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Delegate) return Skip;
            var t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (depth > 8) return Skip;
            if (t.IsArray)
            {
                var a = (Array)v; var n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { var e = CopyValue(a.GetValue(i), map, depth + 1); if (e != Skip) n.SetValue(e, i); }
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) { var e = CopyValue(x, map, depth + 1); if (e != Skip) n.Add(e); }
                return n;
            }
            if (t.Assembly == typeof(Object).Assembly || ((t.Attributes & TypeAttributes.Serializable) != 0 && !(t.Namespace ?? "").StartsWith("System")))
            {
                object n;
                try { n = Activator.CreateInstance(t, true); } catch (MissingMethodException) { n = RuntimeHelpers.GetUninitializedObject(t); }
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            return Skip;
        }
    }
}
