using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Test helpers: a clean engine and the objects a path looks up.</summary>
public static class World
{
    /// <summary>Clean engine and empty prefs, with the map scene, its prefabs and the unlock popup registered.</summary>
    public static void Reset()
    {
        EngineHost.Reset();
        MapScene.Register();
        EngineHost.RegisterResource("MiniIapPopup", MapScene.Prefab("MiniIapPopup", go => go.AddComponent<IapPopUp>()));
        traces.Clear();
        if (!s_tracing) EngineHost.Trace += (category, text) => traces.Add(category + ": " + text);
        s_tracing = true;
    }

    /// <summary>What the engine reported since the last Reset, as "category: text".</summary>
    public static readonly System.Collections.Generic.List<string> traces = new System.Collections.Generic.List<string>();
    static bool s_tracing;

    public static GameObject Go(string name, Transform parent = null, Vector3 position = default(Vector3))
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    /// <summary>Runs frames until cond holds, failing the test when it never does.</summary>
    public static void Until(System.Func<bool> cond, float seconds = 10f, string what = "condition")
    {
        Assert.True(EngineHost.RunUntil(cond, seconds), what + " not reached in " + seconds + " s");
    }

    public static void NoExceptions()
    {
        Assert.True(EngineHost.exceptions.Count == 0, string.Join("\n", EngineHost.exceptions.Select(e => e.ToString())));
    }
}
