// Stand-in for the Unity engine: Component, Behaviour, MonoBehaviour, ScriptableObject and the message dispatch.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool m_held;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject?.m_transform;

        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
        public void SendMessage(string methodName, SendMessageOptions options) => m_gameObject.SendMessage(methodName, options);

        internal void DestroyNow()
        {
            if (m_destroyed) return;
            if (this is MonoBehaviour b)
            {
                Lifecycle.SendDisable(b);
                if (b.m_awoken) Lifecycle.Call(b, "OnDestroy");
                Coroutines.StopOwner(b);
            }
            m_gameObject?.m_components.Remove(this);
            m_destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        /// <summary>Enabling/disabling sends OnEnable/OnDisable while the object is active.</summary>
        public bool enabled
        {
            get => m_enabled;
            set { if (m_enabled == value) return; m_enabled = value; Lifecycle.RefreshComponent(this); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_started, m_onEnableSent, m_hasRoutines;

        /// <summary>Runs the routine at once up to its first yield, then from the frame driver.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (m_gameObject == null || !m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(this, routine);
        public void StopAllCoroutines() => Coroutines.StopOwner(this);

        /// <summary>Calls the named method of this behaviour (any access, base types too) after the delay.</summary>
        public void Invoke(string methodName, float time)
        {
            var m = Lifecycle.FindMethod(GetType(), methodName, false);
            if (m == null) { Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called."); return; }
            Coroutines.s_invokes.Add(new Coroutines.Invocation { target = this, method = m, due = Time.s_time + time });
        }

        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only constructs the object through its parameterless constructor (nonpublic allowed) and
        /// sends no messages, unlike Unity, whose CreateInstance also calls Awake and OnEnable on
        /// the new instance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    /// <summary>Script messages: lifecycle state, reflection lookup, SendMessage, error reporting.</summary>
    internal static class Lifecycle
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<Component> s_heldList = new List<Component>();
        internal static readonly List<Object> s_pendingDestroy = new List<Object>();
        internal static int s_hold;
        static readonly Dictionary<(Type, string, bool), MethodInfo> s_cache = new Dictionary<(Type, string, bool), MethodInfo>();

        /// <summary>A method of t or its bases by name, any access; withArg: one parameter, else none.</summary>
        internal static MethodInfo FindMethod(Type t, string name, bool withArg)
        {
            var key = (t, name, withArg);
            if (s_cache.TryGetValue(key, out var found)) return found;
            for (var bt = t; bt != null && found == null; bt = bt.BaseType)
                foreach (var m in bt.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == (withArg ? 1 : 0)) { found = m; break; }
            s_cache[key] = found;
            return found;
        }

        internal static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Debug.LogException(e);
            EngineHost.exceptions.Add(e);
        }

        internal static object Invoke(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (Exception e) { Report(e); return null; }
        }

        /// <summary>Sends a parameterless message to one behaviour if it defines it.</summary>
        internal static object Call(MonoBehaviour b, string name)
        {
            var m = FindMethod(b.GetType(), name, false);
            return m == null ? null : Invoke(m, b, null);
        }

        /// <summary>Calls name(arg) (or name()) on every script of go that defines it; true if any did.</summary>
        internal static bool Send(GameObject go, string name, object arg)
        {
            bool found = false;
            foreach (var c in go.m_components.ToArray())
            {
                if (!(c is MonoBehaviour b) || b.m_destroyed) continue;
                var m = FindMethod(b.GetType(), name, true);
                var p = m?.GetParameters()[0].ParameterType;
                if (p != null && (arg == null ? p.IsValueType : !p.IsInstanceOfType(arg))) m = null;
                if (m != null) { found = true; Invoke(m, b, new[] { arg }); continue; }
                m = FindMethod(b.GetType(), name, false);
                if (m != null) { found = true; Invoke(m, b, null); }
            }
            return found;
        }

        internal static void SendMessage(GameObject go, string name, object value, SendMessageOptions options)
        {
            if (go.activeInHierarchy && Send(go, name, value)) return;
            string text = "SendMessage " + name + " has no receiver!";
            EngineHost.Emit("message", text);
            if (options == SendMessageOptions.RequireReceiver) Debug.LogError(text);
        }

        static bool Live(GameObject g) => !g.m_destroyed && !g.m_destroying && g.activeInHierarchy && !g.IsAsset;

        /// <summary>Brings one script in line with its object's state: Awake once live, OnEnable/OnDisable as it
        /// becomes (in)active and enabled; coroutines stop when the object goes inactive.</summary>
        internal static void RefreshComponent(Component c)
        {
            if (!(c is MonoBehaviour b) || b.m_destroyed || b.m_held || b.m_gameObject == null) return;
            var g = b.m_gameObject;
            bool live = Live(g);
            if (live && !b.m_awoken)
            {
                b.m_awoken = true;
                Call(b, "Awake");
                if (b.m_destroyed) return;
                live = Live(g);
            }
            bool want = live && b.m_enabled;
            if (want && !b.m_onEnableSent) { b.m_onEnableSent = true; Call(b, "OnEnable"); }
            else if (!want) SendDisable(b);
            if (b.m_hasRoutines && !g.activeInHierarchy) Coroutines.StopOwner(b);
        }

        /// <summary>OnDisable to a script that had OnEnable.</summary>
        internal static void SendDisable(MonoBehaviour b)
        {
            if (b.m_onEnableSent) { b.m_onEnableSent = false; Call(b, "OnDisable"); }
        }

        internal static void Refresh(GameObject root)
        {
            var tree = new List<GameObject>();
            root.Collect(tree);
            foreach (var g in tree) foreach (var c in g.m_components.ToArray()) RefreshComponent(c);
        }

        /// <summary>Ends a hold: scripts created while messages were held get Awake/OnEnable, in creation order.</summary>
        internal static void Release()
        {
            if (--s_hold > 0) return;
            var list = s_heldList.ToArray();
            s_heldList.Clear();
            foreach (var c in list) c.m_held = false;
            foreach (var c in list) RefreshComponent(c);
        }

        internal static void RunStarts()
        {
            for (int pass = 0; pass < 8; pass++)
            {
                bool any = false;
                for (int i = 0, n = s_behaviours.Count; i < n; i++)
                {
                    var b = s_behaviours[i];
                    if (b.m_destroyed || b.m_started || !b.m_onEnableSent) continue;
                    b.m_started = any = true;
                    if (Call(b, "Start") is IEnumerator e && !b.m_destroyed && b.m_gameObject.activeInHierarchy) Coroutines.Start(b, e);
                }
                if (!any) break;
            }
        }

        internal static void Broadcast(string message)
        {
            for (int i = 0, n = s_behaviours.Count; i < n; i++)
            {
                var b = s_behaviours[i];
                if (b.m_destroyed || !b.m_started || !b.m_onEnableSent) continue;
                Call(b, message);
            }
        }

        internal static void FlushDestroy()
        {
            for (int pass = 0; pass < 8 && s_pendingDestroy.Count > 0; pass++)
            {
                var list = s_pendingDestroy.ToArray();
                s_pendingDestroy.Clear();
                foreach (var o in list) Object.DestroyImmediate(o);
            }
        }

        internal static void Compact()
        {
            s_behaviours.RemoveAll(b => b.m_destroyed);
            s_objects.RemoveAll(g => g.m_destroyed);
        }
    }
}
