// Replacement for the sprite-tool library's SpriteLayerInputManager: each frame finds the topmost Collider2D under the
// pointer (highest sortingOrder of a Renderer on it, its children or parents, then smallest z) and sends OnDown,
// OnMove, OnUp and OnClick (press and release on one object) with a TouchEvent to every active scene object whose
// scripts define a method taking it. The other sprite tools reach their receivers the same way (SendToReceivers).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class SpriteLayerInputManager : MonoBehaviour
{
    public class TouchEvent
    {
        public GameObject pressObject;
        public GameObject pointerOnObject;
        public Vector3 position;
    }

    static readonly Dictionary<(Type, string, Type), bool> s_defines = new Dictionary<(Type, string, Type), bool>();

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

    public static Vector3 PointerWorld()
    {
        Vector3 p = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        p.z = 0;
        return p;
    }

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

    public static bool ContainsAny(Collider2D[] cols, Vector3 p)
    {
        foreach (Collider2D c in cols) if (Contains(c, p)) return true;
        return false;
    }

    static int SortingOrder(Transform t)
    {
        Renderer r = t.GetComponent<Renderer>();
        if (r == null) r = t.GetComponentInChildren<Renderer>();
        for (Transform p = t.parent; r == null && p != null; p = p.parent) r = p.GetComponent<Renderer>();
        return r != null ? r.sortingOrder : 0;
    }

    /// <summary>Sends message (with arg unless null) once to every active object with a script defining it.</summary>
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
        var key = (type, message, arg?.GetType());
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

    /// <summary>How far the dragged tool's acting point moved since the last frame while over cols (else 0).</summary>
    public static float Rubbed(Component tool, Collider2D[] cols, ref bool rubbing, ref Vector3 last)
    {
        SpriteDrag drag = tool.GetComponent<SpriteDrag>();
        Vector3 p = ToolPoint(tool, drag);
        bool over = drag != null && drag.isDragging && ContainsAny(cols, p);
        float moved = over && rubbing ? new Vector2(p.x - last.x, p.y - last.y).magnitude : 0f;
        rubbing = over;
        last = p;
        return moved;
    }

    /// <summary>Where a dragged tool acts: its SpriteDrag's triggerPos, else the moved transform.</summary>
    public static Vector3 ToolPoint(Component tool, SpriteDrag drag)
    {
        if (drag != null && drag.triggerPos != null) return drag.triggerPos.position;
        return drag != null ? drag.Moved.position : tool.transform.position;
    }
}
