using System;
using System.Collections.Generic;

/// <summary>
/// Static event bus keyed by event name. A name carries one handler type: Action, or Action&lt;T&gt;
/// for a payload. Handlers on destroyed objects are skipped.
/// </summary>
public static class Messenger
{
    static Dictionary<string, Delegate> s_events = new Dictionary<string, Delegate>();

    public static void AddListener(string eventName, Action handler)
    {
        Add(eventName, handler);
    }

    public static void AddListener<T>(string eventName, Action<T> handler)
    {
        Add(eventName, handler);
    }

    public static void RemoveListener(string eventName, Action handler)
    {
        Remove(eventName, handler);
    }

    public static void RemoveListener<T>(string eventName, Action<T> handler)
    {
        Remove(eventName, handler);
    }

    public static void DispatchEvent(string eventName)
    {
        foreach (var d in Listeners(eventName))
        {
            var a = d as Action;
            if (a != null) a();
        }
    }

    public static void DispatchEvent<T>(string eventName, T arg)
    {
        foreach (var d in Listeners(eventName))
        {
            var a = d as Action<T>;
            if (a != null) a(arg);
        }
    }

    static void Add(string eventName, Delegate handler)
    {
        Delegate d;
        s_events.TryGetValue(eventName, out d);
        s_events[eventName] = Delegate.Combine(d, handler);
    }

    static void Remove(string eventName, Delegate handler)
    {
        Delegate d;
        if (!s_events.TryGetValue(eventName, out d)) return;
        d = Delegate.Remove(d, handler);
        if (d == null) s_events.Remove(eventName);
        else s_events[eventName] = d;
    }

    /// <summary>A copy, so a handler may add or remove listeners while the event runs.</summary>
    static List<Delegate> Listeners(string eventName)
    {
        var list = new List<Delegate>();
        Delegate d;
        if (!s_events.TryGetValue(eventName, out d)) return list;
        foreach (var h in d.GetInvocationList())
        {
            var target = h.Target as UnityEngine.Object;
            if (ReferenceEquals(target, null) || target != null) list.Add(h);
        }
        return list;
    }
}
