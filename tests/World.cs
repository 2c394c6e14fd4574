using System.Linq;
using UnityEngine;
using UnityEngine.UI;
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

    public static bool Plays(Transform t, string state) { return t.GetComponentInChildren<Animator>(true).GetCurrentAnimatorStateInfo(0).IsName(state); }

    public static RectTransform Rect(Transform parent, string name, float x = 0, float y = 0)
    {
        return (RectTransform)Go(name, parent, new Vector3(x, y, 0)).AddComponent<Image>().transform;
    }

    public static GameTipAlertPopController Alert(string task)
    {
        GameTipAlertPopController alert = null;
        Until(() => (alert = Object.FindObjectOfType<GameTipAlertPopController>()) != null, 10f, "task alert");
        Assert.StartsWith(task, alert.text);
        return alert;
    }

    public static void Pointer(Vector3 world, bool held)
    {
        EngineHost.SetMouse(Camera.main.WorldToScreenPoint(world), held);
        EngineHost.Step();
    }

    /// <summary>Taps Finish on a cheered-up baby: level, a win for the rate prompt and mood + 1 (at most 9) are saved.</summary>
    public static void Finished(Button finish, int level)
    {
        int mood = GameManager.Instance.newEmotionValue;
        Assert.True(MapScene.Click((RectTransform)finish.transform));
        Assert.Equal(level, PlayerPrefs.GetInt("MyLv", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("rateUs", 0));
        Assert.Equal(System.Math.Min(mood + 1, 9), PlayerPrefs.GetInt("emotionByNew", 0));
    }

    /// <summary>A page's Finish button: off and out at the right edge until the page slides it in.</summary>
    public static Button Finish(Transform ui, UnityEngine.Events.UnityAction click)
    {
        var button = Rect(ui, "Finish", 60).gameObject.AddComponent<Button>();
        button.onClick.AddListener(click);
        button.enabled = false;
        return button;
    }

    /// <summary>Finds or creates each object along path under root; an x or y other than 0 places the last one.</summary>
    public static Transform P(Transform root, string path, float x = 0, float y = 0)
    {
        foreach (var name in path.Split('/')) root = root.FindChild(name) ?? Go(name, root).transform;
        if (x != 0 || y != 0) root.localPosition = new Vector3(x, y, 0);
        return root;
    }

    public static T Add<T>(Transform root, string path, float x = 0, float y = 0) where T : Component
    {
        return P(root, path, x, y).gameObject.AddComponent<T>();
    }

    public static GameObject Off(Transform root, string path) { var go = P(root, path).gameObject; go.SetActive(false); return go; }

    /// <summary>An icon as the editor wires it: its Button calls ToolIconButton.OnClick, which calls click; a locked one has a "lock" child.</summary>
    public static RectTransform Icon(Transform root, string path, System.Action<GameObject> click, bool locked = false, float x = 0, float y = 0)
    {
        var b = Add<Image>(root, path, x, y).gameObject.AddComponent<Button>();
        var icon = b.gameObject.AddComponent<ToolIconButton>();
        b.onClick.AddListener(icon.OnClick);
        icon.onClick.AddListener(() => click(b.gameObject));
        Add<Image>(b.transform, "Icon");
        icon.isLocked = locked;
        if (locked) Go("lock", b.transform);
        return (RectTransform)b.transform;
    }
}
