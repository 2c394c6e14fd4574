// Replacement for the sprite-tool library's SpriteLayerInputManager: reads the pointer (mouse button 0) each frame,
// finds the topmost object with an enabled Collider2D under it (highest Renderer.sortingOrder on the object, its
// children or its parents, then the smallest z) and sends OnDown, OnMove, OnUp and OnClick (press and release on the
// same object) by name with a TouchEvent to every active scene object whose scripts define that method.
// The other sprite tools reach their receivers the same way (SendToReceivers).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class SpriteLayerInputManager : MonoBehaviour
{
    public class TouchEvent
    {
        /// <summary>The object hit at the press (null when the press hit nothing).</summary>
        public GameObject pressObject;
        /// <summary>The object under the pointer now.</summary>
        public GameObject pointerOnObject;
        /// <summary>The pointer in world space (z 0).</summary>
        public Vector3 position;
    }

    static readonly Dictionary<KeyValuePair<Type, string>, bool> s_defines = new Dictionary<KeyValuePair<Type, string>, bool>();
    // Receivers are the scripts whose method takes what is sent (a TouchEvent, a tool, or nothing).

    bool m_pressing;
    GameObject m_press;
    Vector3 m_last;

    void Update()
    {
        if (Camera.main == null) return;
        Vector3 pos = PointerWorld();
        if (Input.GetMouseButtonDown(0))
        {
            m_pressing = true;
            m_last = pos;
            m_press = ObjectAt(pos);
            Send("OnDown", m_press, pos);
        }
        else if (m_pressing && Input.GetMouseButton(0) && pos != m_last)
        {
            m_last = pos;
            Send("OnMove", ObjectAt(pos), pos);
        }
        if (m_pressing && !Input.GetMouseButton(0))
        {
            m_pressing = false;
            GameObject on = ObjectAt(pos);
            Send("OnUp", on, pos);
            if (on != null && on == m_press) Send("OnClick", on, pos);
            m_press = null;
        }
    }

    void Send(string message, GameObject pointerOn, Vector3 pos)
    {
        SendToReceivers(message, new TouchEvent { pressObject = m_press, pointerOnObject = pointerOn, position = pos });
    }

    static GameObject ObjectAt(Vector3 pos)
    {
        Collider2D c = Topmost(FindObjectsOfType<Collider2D>(), pos);
        return c != null ? c.gameObject : null;
    }

    /// <summary>The pointer in world space, z 0.</summary>
    public static Vector3 PointerWorld()
    {
        Vector3 p = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        p.z = 0;
        return p;
    }

    /// <summary>The topmost enabled collider on an active object that contains p, or null.</summary>
    public static Collider2D Topmost(IEnumerable<Collider2D> cols, Vector3 p)
    {
        Collider2D best = null;
        int bestOrder = 0;
        float bestZ = 0;
        foreach (Collider2D c in cols)
        {
            if (!Contains(c, p)) continue;
            int order = SortingOrder(c.transform);
            float z = c.transform.position.z;
            if (best == null || order > bestOrder || order == bestOrder && z < bestZ)
            {
                best = c;
                bestOrder = order;
                bestZ = z;
            }
        }
        return best;
    }

    public static bool Contains(Collider2D c, Vector3 p)
    {
        return c != null && c.enabled && c.gameObject.activeInHierarchy && c.OverlapPoint(new Vector2(p.x, p.y));
    }

    static int SortingOrder(Transform t)
    {
        Renderer r = t.GetComponent<Renderer>();
        if (r == null) r = t.GetComponentInChildren<Renderer>();
        for (Transform p = t.parent; r == null && p != null; p = p.parent) r = p.GetComponent<Renderer>();
        return r != null ? r.sortingOrder : 0;
    }

    /// <summary>Sends message (with arg, or none when arg is null) once to every active scene object
    /// that has a script defining it.</summary>
    public static void SendToReceivers(string message, object arg)
    {
        var done = new HashSet<GameObject>();
        foreach (MonoBehaviour mb in FindObjectsOfType<MonoBehaviour>())
        {
            if (mb == null || !mb.gameObject.activeInHierarchy || !Defines(mb.GetType(), message, arg) || !done.Add(mb.gameObject)) continue;
            if (arg == null) mb.gameObject.SendMessage(message, SendMessageOptions.DontRequireReceiver);
            else mb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
    }

    static bool Defines(Type type, string message, object arg)
    {
        var key = new KeyValuePair<Type, string>(type, message + (arg == null ? "" : "(" + arg.GetType().Name));
        bool found;
        if (!s_defines.TryGetValue(key, out found))
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && !found; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == message && m.GetParameters().Length == (arg == null ? 0 : 1)
                        && (arg == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(arg))) found = true;
            s_defines[key] = found;
        }
        return found;
    }

    /// <summary>Where a dragged tool acts: its SpriteDrag's triggerPos, else the moved transform.</summary>
    public static Vector3 ToolPoint(Component tool, SpriteDrag drag)
    {
        if (drag != null && drag.triggerPos != null) return drag.triggerPos.position;
        if (drag != null && drag.dragTarget != null) return drag.dragTarget.position;
        return tool.transform.position;
    }
}
