/*
 * Builds the objects of the "SelectLv" map scene in code and registers that builder with
 * EngineHost, together with the Loading, popup and baby prefabs. Build makes the camera and canvas
 * through Basics, six level buildings with colliders, armatures and particle children, the mood
 * meter and the menu buttons. It wires them into the fields of a SelectLvManager and a
 * SelectCUIController. The static manager, menu and levels fields keep what the last Build made,
 * so callers can reach the scene, and Tap and Click then drive it as a pointer or a UI press
 * would.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Bone2D;

/// <summary>
/// Plays the Unity editor's part for the map: builds in code just the objects that the scene
/// "SelectLv" looks up, and the Resources prefabs that it loads.
/// </summary>
public static class MapScene
{
    /// <summary>
    /// Set by Build and null until the scene has been built, which is the condition Program waits
    /// on.
    /// </summary>
    public static SelectLvManager manager;
    public static SelectCUIController menu;
    /// <summary>
    /// Indexed by level number 1..6. Element 0 stays null, so level n is levels[n].
    /// </summary>
    public static Transform[] levels;

    /// <summary>Registers the map scene and its prefabs with the engine stand-in.</summary>
    public static void Register()
    {
        EngineHost.RegisterScene("SelectLv", Build);
        EngineHost.RegisterResource("Loading", Prefab("Loading", go => go.AddComponent<Loading>()));
        EngineHost.RegisterResource("IapPopUp", Prefab("IapPopUp", go => go.AddComponent<IapPopUp>()));
        EngineHost.RegisterResource("RateUsPopUp", Prefab("RateUsPopUp", go =>
        {
            var popUp = go.AddComponent<RateUsPopUp>();
            popUp.mask = Child(go.transform, "mask").AddComponent<Image>();
            popUp.container = Child(go.transform, "container").transform;
        }));
        // Each of the four baby prefabs gets only an Armature and an Animator, with no children.
        foreach (var baby in new[] { "blackboy", "blackgirl", "bcg002_whiteboy", "bcg002_whitegirl" })
            EngineHost.RegisterResource(baby, Prefab(baby, go => { go.AddComponent<Armature>(); go.AddComponent<Animator>(); }));
    }

    /// <summary>
    /// Creates the prefab object through EngineHost under the given name, lets build add components
    /// and children, and returns it for registration.
    /// </summary>
    public static GameObject Prefab(string name, Action<GameObject> build)
    {
        var go = EngineHost.CreatePrefab(name);
        build(go);
        return go;
    }

    /// <summary>
    /// With worldPositionStays false, the new object keeps its local defaults under the parent
    /// instead of being offset to hold a world position.
    /// </summary>
    public static GameObject Child(Transform parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>What every scene holds: the main camera, the "Canvas" and the sprite input manager.</summary>
    public static GameObject Basics()
    {
        var camera = new GameObject("Main Camera");
        // Camera.main finds the camera by this tag, and Tap depends on that.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);

        var canvas = new GameObject("Canvas");
        // ConfirmPopUpController.CreateAlert finds this object by the "Canvas" tag and parents its
        // popups under it.
        canvas.tag = "Canvas";
        canvas.AddComponent<Canvas>();
        new GameObject("SpriteLayerInputManager").AddComponent<SpriteLayerInputManager>();
        return canvas;
    }

    static void Build()
    {
        var canvas = Basics();
        manager = new GameObject("SelectLvManager").AddComponent<SelectLvManager>();
        manager.parentObj = new GameObject("BabyPos");
        manager.playBearTrans = new GameObject("PlayBear").transform;
        manager.playBearTrans.gameObject.AddComponent<Animator>();
        // Length 7 lets the 1-based loop index directly, so lvs[0] stays null.
        var lvs = levels = new Transform[7];
        for (int i = 1; i <= 6; i++)
        {
            var lv = new GameObject("LV" + i);
            // Buildings sit 2.5 units apart and are centred on x = 0: LV1 at -6.25, LV3 at -1.25
            // and LV6 at 6.25.
            lv.transform.position = new Vector3(-6.25f + 2.5f * (i - 1), 0, 0);
            // The colliders are 2 units wide and 2.5 apart, so neighbouring buildings leave a
            // 0.5-unit gap between them.
            lv.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
            Child(lv.transform, "1");
            lvs[i] = lv.transform;
        }
        // LV1 gets no armature and no particles. LV6 gets both an Armature and a SpriteRenderer.
        manager.m_lv2M = lvs[2].gameObject.AddComponent<Armature>();
        manager.m_lv3M = lvs[3].gameObject.AddComponent<Armature>();
        manager.m_lv4M = lvs[4].gameObject.AddComponent<Armature>();
        manager.m_lv5M = lvs[5].gameObject.AddComponent<Armature>();
        manager.m_lv6Ar = lvs[6].gameObject.AddComponent<Armature>();
        manager.m_lv6S = lvs[6].gameObject.AddComponent<SpriteRenderer>();
        manager.m_lv2P = Child(lvs[2], "particle").AddComponent<ParticleSystem>();
        manager.m_lv3P = Child(lvs[3], "particle").AddComponent<ParticleSystem>();
        manager.m_lv4P = Child(lvs[4], "particle").AddComponent<ParticleSystem>();
        manager.m_lv5P = Child(lvs[5], "particle").AddComponent<ParticleSystem>();
        manager.m_lv6P = Child(lvs[6], "particle").AddComponent<ParticleSystem>();
        // The scene is authored with the locked buildings grey; unlocking brightens them.
        var grey = new Color(100f / 255f, 100f / 255f, 100f / 255f);
        // The chained assignment gives all five armatures the same grey of 100/255, about 0.39 per
        // channel.
        manager.m_lv2M.color = manager.m_lv3M.color = manager.m_lv4M.color = manager.m_lv5M.color = manager.m_lv6Ar.color = grey;
        manager.m_lv6S.color = grey;

        manager.selectLvUiController = Child(canvas.transform, "SelectLvUI").AddComponent<SelectLvUIController>();
        // The meter hangs under the SelectLvUI object rather than directly under the canvas.
        manager.selectLvUiController.emotionProgress = Meter(manager.selectLvUiController.transform);

        // menu must be assigned before any MenuButton call, because MenuButton parents each button
        // under menu.transform.
        menu = Child(canvas.transform, "SelectCUI").AddComponent<SelectCUIController>();
        menu.btnMenu = MenuButton("btnMenu", 0, menu.OnMenuClick);
        menu.btnShop = MenuButton("btnShop", 1, menu.OnShopClick);
        menu.btnMusic = MenuButton("btnMusic", 2, menu.OnMusicClick);
        // btnMusic and btnMusicOff share slot 2 and both call OnMusicClick. Program presses
        // whichever of the two is active.
        menu.btnMusicOff = MenuButton("btnMusicOff", 2, menu.OnMusicClick);
        menu.btnRateus = MenuButton("btnRateus", 3, menu.OnRateusClick);
        menu.btnReset = MenuButton("btnReset", 4, menu.OnResetClick);
        menu.btnHome = MenuButton("btnHome", 5, menu.OnHomeClick);
    }

    /// <summary>A mood meter: a pointer and the ten marks p1..p10 stacked 20 units apart.</summary>
    public static EmotionProgress Meter(Transform parent)
    {
        var emotion = Child(parent, "EmotionProgress").AddComponent<EmotionProgress>();
        emotion.pointer = Child(emotion.transform, "pointer").AddComponent<Image>();
        var marks = new RectTransform[10];
        for (int i = 0; i < 10; i++)
        {
            var mark = Child(emotion.transform, "p" + (i + 1));
            mark.AddComponent<Image>();
            marks[i] = (RectTransform)mark.transform;
            // Mark i sits at y = 20 * i, so p1 is at 0 and p10 at 180.
            marks[i].anchoredPosition = new Vector2(0, 20 * i);
        }
        emotion.p1 = marks[0]; emotion.p2 = marks[1]; emotion.p3 = marks[2]; emotion.p4 = marks[3]; emotion.p5 = marks[4];
        emotion.p6 = marks[5]; emotion.p7 = marks[6]; emotion.p8 = marks[7]; emotion.p9 = marks[8]; emotion.p10 = marks[9];
        return emotion;
    }

    static RectTransform MenuButton(string name, int slot, UnityEngine.Events.UnityAction onClick)
    {
        var go = Child(menu.transform, name);
        go.AddComponent<Image>();
        go.AddComponent<Button>().onClick.AddListener(onClick);
        var rt = (RectTransform)go.transform;
        // Each slot sits 120 units below the one before: slot 0 at y = 0, slot 5 at -600.
        rt.anchoredPosition = new Vector2(0, -120 * slot);
        return rt;
    }

    /// <summary>A button reacts as in Unity only while it is enabled and its object is active.</summary>
    public static bool Click(RectTransform button)
    {
        var b = button.GetComponent<Button>();
        // Returns false without invoking any listener, so the caller can report the button as not
        // clickable.
        if (!b.enabled || !b.gameObject.activeInHierarchy) return false;
        b.onClick.Invoke();
        return true;
    }

    /// <summary>Presses and releases the pointer over a world position, one frame each.</summary>
    public static void Tap(Vector3 world)
    {
        // Uses Camera.main, so it works only after Basics has created the tagged camera.
        var screen = Camera.main.WorldToScreenPoint(world);
        EngineHost.SetMouse(screen, true);
        // The Step after each SetMouse runs a frame with that pointer state before it changes.
        EngineHost.Step();
        EngineHost.SetMouse(screen, false);
        EngineHost.Step();
    }
}
