using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Bone2D;
using Xunit;

/// <summary>
/// The diaper-change page (scene "care", LV5): the four steps, the pen and eraser, pants, patterns
/// and stickers, and Finish back to the map.
/// </summary>
public class CarePageTests
{
    static CareForManager care;
    static CareForViewController view;
    static CareForUiController ui;
    static readonly List<float> painted = new List<float>();

    static void Pointer(Vector3 world, bool held)
    {
        EngineHost.SetMouse(Camera.main.WorldToScreenPoint(world), held);
        EngineHost.Step();
    }

    static void Tap(GameObject go) { Pointer(go.transform.position, true); Pointer(go.transform.position, false); }
    static void Click(Transform list, string icon) { Assert.True(MapScene.Click((RectTransform)list.FindChild(icon)), icon); }
    static bool Playing(Transform baby, string state) { return baby.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state); }
    static void Record(float progress) { painted.Add(progress); }

    static void Touches(float x0, float y0, float x1, float y1)
    {
        EngineHost.SetTouches(new Vector2(x0, y0), new Vector2(x1, y1));
        EngineHost.Step();
    }

    /// <summary>A pen stroke across the middle of the baby's diaper, then the release.</summary>
    static void Stroke(Vector3 at)
    {
        for (int i = 0; i <= 8; i++) Pointer(at + new Vector3(i / 8f - 0.5f, 0, 0), true);
        Assert.True(view.myPen.activeSelf);
        Pointer(at, false);
        Assert.False(view.myPen.activeSelf);
    }

    /// <summary>Enters the page from the map's Loading, the scene already unlocked, until the task alert has gone.</summary>
    static void Open()
    {
        World.Reset();
        RegisterBaby();
        EngineHost.RegisterScene("care", BuildScene);
        UnlockManager.instance.SaveMapSceneUnlocked("CareFor");
        MapScene.manager = null;
        Loading.Create("care", 0f);
        GameTipAlertPopController alert = null;
        World.Until(() => (alert = Object.FindObjectOfType<GameTipAlertPopController>()) != null, 5f, "task alert");
        Assert.StartsWith("Task 5", alert.text);
        Assert.Equal("dailycare1.0_core_baby_disperchange", ModuleManager.Instance.currentModule);
        World.Until(() => alert == null && ui.emotionObj.anchoredPosition == ui.m_emotionPos, 6f, "alert gone, mood meter in");
    }

    [Fact]
    public void FourStepsThenPenEraserPantsPatternStickersAndFinish()
    {
        Open();
        PlayerPrefs.SetInt("MyLv", 4);
        var baby = view.parentTrans.GetChild(0);
        Assert.True(Playing(baby, "diapers_crying"));

        // Step 1: the diaper comes off, the towel flies in and scrubbing the mess with it fills the bar.
        Tap(view.step1);
        Assert.False(view.step1.activeSelf);
        Assert.True(Playing(baby, "diapers_off"));
        World.Until(() => view.arrow.gameObject.activeSelf, 8f, "towel in");
        Assert.True(view.shit.activeSelf && ui.AnchorTop.FindChild("Progress").gameObject.activeSelf);
        var towel = view.towel.transform;
        Pointer(towel.position, true);
        Assert.True(towel.GetComponent<DG.Tweening.DOTweenAnimation>() == null && towel.localScale == Vector3.one);
        var mess = view.shit.transform.position;
        for (int i = 0; i < 600 && !view.step2.activeSelf; i++)
            Pointer(mess + new Vector3(Mathf.Cos(i * 0.7f), Mathf.Sin(i * 1.3f), 0), true);
        Pointer(mess, false);
        Assert.True(view.step2.activeSelf && !view.towel.activeSelf && view.arrow == null);
        Assert.True(((RectTransform)ui.AnchorTop.FindChild("Progress/Bar")).sizeDelta.x >= 379);

        // Step 2: the new diaper goes on; steps 3 and 4 close its two tabs and bring the icon bar in.
        Tap(view.step2);
        Assert.True(Playing(baby, "diapers_on"));
        World.Until(() => view.step3.activeSelf && view.step4.activeSelf, 7f, "tabs shown");
        Tap(view.step3);
        Tap(view.step4);
        World.Until(() => ui.uiBar.anchoredPosition.y == 0, 5f, "icon bar in");
        Assert.True(view.l3obj.activeSelf && view.r3obj.activeSelf && Playing(baby, "diapers_happyclean"));
        Assert.False(baby.FindChild("root/ass/pants_04/pants_04").gameObject.activeSelf);

        // The pen zooms in and paints into the baby's diaper; not over a button; the eraser takes it off.
        var first = ui.firstIconBar;
        Click(first, "pen");
        World.Until(() => view.step5.activeSelf, 3f, "zoomed in");
        Assert.Equal(new Vector3(3, 3, 3), view.room.localScale);
        Click(ui.PenIcons, "pen_3");
        var painter = care.pen.PainterCanvas;
        Assert.Same(baby.FindChild("root/hip/pants/careCopy/CareHip4").GetComponent<RenderTexturePainter>(), painter);
        Assert.Equal(new Color(213f / 255f, 105f / 255f, 1f / 255f), painter.penColor);
        painted.Clear();
        Messenger.AddListener<float>("EVENT_UIEVENT_SET_PROGRESS", Record);
        Stroke(painter.transform.position);
        Assert.False(view.step5.activeSelf);
        Assert.True(painted.Count > 0 && painted.Last() > 0);
        Pointer(first.FindChild("tx").position, true);
        Assert.False(view.myPen.activeSelf);
        Pointer(first.FindChild("tx").position, false);
        Click(ui.PenIcons, "pen_9");
        Assert.True(painter.isErase);
        Stroke(painter.transform.position);
        Messenger.RemoveListener<float>("EVENT_UIEVENT_SET_PROGRESS", Record);
        Assert.Equal(0f, painted.Last());

        // Pants: the icon flies to the hip, the new pants hide the old tabs.
        Click(first, "pants");
        World.Until(() => view.room.localScale == Vector3.one, 3f, "zoomed out");
        Click(ui.pantsIcons, "pants_2");
        var info = baby.FindChild("CareForInfo").GetComponent<PantsAboutPart>();
        World.Until(() => !info.ckTrans.gameObject.activeSelf, 2f, "pants on");
        Assert.False(view.l3obj.activeSelf || view.r3obj.activeSelf);
        Assert.True(view.Particles.GetComponent<ParticleSystem>().isPlaying);

        // Patterns: one second-bar list at a time.
        Click(first, "tx");
        Click(ui.txIcons, "tx_1");
        Assert.True(ui.txIcons.parent == ui.secondContent && !ui.pantsIcons.gameObject.activeSelf);

        // Stickers: each icon adds one; one finger drags, off the screen it goes, two fingers turn and pinch.
        Click(first, "sticker");
        Assert.True(Input.multiTouchEnabled);
        Click(ui.StickerIcons, "sticker_1");
        Click(ui.StickerIcons, "sticker_2");
        World.Until(() => info.GetComponentsInChildren<CareCollider>().Length == 2 && view.room.localScale.x == 3, 2f, "two stickers, zoomed in");
        Assert.True(view.drag.activeSelf);
        var stickers = info.GetComponentsInChildren<CareCollider>().Select(c => c.transform).ToArray();
        var depths = stickers.Select(s => s.position.z).ToArray();
        Pointer(stickers[0].position, true);
        Pointer(new Vector3(3, 0, 0), true);
        var a = stickers.Single(s => (s.position - new Vector3(3, 0, s.position.z)).magnitude < 0.01f);
        Assert.Contains(a.position.z, depths);
        Pointer(a.position, false);
        var b = stickers.Single(s => s != a);
        Pointer(b.position, true);
        EngineHost.SetMouse(new Vector3(-2000, 384, 0), true);
        World.Until(() => b == null, 1f, "sticker off the screen removed");
        Pointer(a.position, false);
        Assert.True(a != null);

        Pointer(a.position, true);
        Touches(500, 300, 400, 300);
        Touches(400, 400, 400, 300);
        Assert.Equal(90f, a.eulerAngles.z, 3);
        Assert.Equal(1.3f, a.localScale.x, 3);
        Touches(400, 420, 400, 300);
        Assert.Equal(new Vector3(2, 2, 1), a.localScale);
        Touches(400, 305, 400, 300);
        Assert.Equal(new Vector3(0.7f, 0.7f, 1), a.localScale);
        EngineHost.SetTouches();
        Pointer(a.position, false);

        // Every fourth care lifts the mood to happy, so Finish is out; it saves the level and mood and goes to the map.
        World.Until(() => ui.buttonFinish.enabled, 3f, "finish shown");
        Assert.True(ui.emotionbyBaby.m_curEmotionValue >= 5);
        int mood = Mathf.Min(9, GameManager.Instance.newEmotionValue + 1);
        Assert.True(MapScene.Click((RectTransform)ui.buttonFinish.transform));
        World.Until(() => MapScene.manager != null, 6f, "back on the map");
        Assert.Equal(5, PlayerPrefs.GetInt("MyLv", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("rateUs", 0));
        Assert.Equal(mood, PlayerPrefs.GetInt("emotionByNew", -1));
        World.NoExceptions();
    }

    [Fact]
    public void FinishRunsOnceRewardsOnlyAHappyBabyAndKeepsAHigherLevel()
    {
        Open();
        PlayerPrefs.SetInt("MyLv", 3);
        ui.emotionbyBaby.m_curEmotionValue = 4;
        World.traces.Clear();
        ui.OnClickFinish();
        ui.OnClickFinish();
        World.Until(() => MapScene.manager != null, 6f, "back on the map");
        Assert.Equal(1, World.traces.Count(t => t == "instantiate: Loading(Clone)"));
        Assert.Equal(5, PlayerPrefs.GetInt("MyLv", 0));
        Assert.False(PlayerPrefs.HasKey("emotionByNew"));
        Assert.Equal(0, PlayerPrefs.GetInt("rateUs", 0));

        Open();
        PlayerPrefs.SetInt("MyLv", 6);
        GameManager.Instance.newEmotionValue = 9;
        ui.emotionbyBaby.m_curEmotionValue = 5;
        ui.OnClickFinish();
        World.Until(() => MapScene.manager != null, 6f, "back on the map");
        Assert.Equal(6, PlayerPrefs.GetInt("MyLv", 0));
        Assert.Equal(9, PlayerPrefs.GetInt("emotionByNew", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("rateUs", 0));
        World.NoExceptions();
    }

    [Fact]
    public void LockedPenWaitsForTheFullVersionPurchase()
    {
        Open();
        Click(ui.firstIconBar, "pen");
        var red = new Color(1f, 57f / 255f, 56f / 255f);
        Click(ui.PenIcons, "pen_8");
        Assert.Equal(red, care.pen.PainterCanvas.penColor);

        var shop = Object.Instantiate(Resources.Load<IapPopUp>("IapPopUp"));
        shop.OnClickBuy();
        EngineHost.Step();
        Assert.True(ui.PenIcons.FindChild("pen_8/lock").gameObject.activeSelf);
        Click(ui.PenIcons, "pen_8");
        Assert.Equal(red, care.pen.PainterCanvas.penColor);

        PluginManager.Instance.purchaseSucceeds = true;
        shop.OnClickBuy();
        Assert.False(ui.PenIcons.FindChild("pen_8/lock").gameObject.activeSelf);
        Click(ui.PenIcons, "pen_8");
        Assert.Equal(new Color(32f / 255f, 151f / 255f, 242f / 255f), care.pen.PainterCanvas.penColor);
        World.NoExceptions();
    }

    /// <summary>Finds or creates each object along path under root.</summary>
    static Transform P(Transform root, string path)
    {
        foreach (var name in path.Split('/'))
        {
            var child = root.FindChild(name);
            root = child != null ? child : World.Go(name, root).transform;
        }
        return root;
    }

    static T Add<T>(Transform root, string path, float x = 0, float y = 0, bool active = true) where T : Component
    {
        var c = P(root, path).gameObject.AddComponent<T>();
        c.transform.localPosition = new Vector3(x, y, 0);
        c.gameObject.SetActive(active);
        return c;
    }

    static GameObject Off(Transform root, string path) { var go = P(root, path).gameObject; go.SetActive(false); return go; }
    static RectTransform UI(Transform root, string path, float x = 0, float y = 0, bool active = true) { return Add<Image>(root, path, x, y, active).rectTransform; }

    /// <summary>An icon as the editor wires it: its Button calls ToolIconButton.OnClick, which calls click.</summary>
    static RectTransform Icon(Transform list, string name, System.Action<GameObject> click, float x = 0, float y = 0)
    {
        var rt = UI(list, name, x, y);
        var icon = rt.gameObject.AddComponent<ToolIconButton>();
        rt.gameObject.AddComponent<Button>().onClick.AddListener(icon.OnClick);
        icon.onClick.AddListener(() => click(rt.gameObject));
        UI(rt, "Icon");
        return rt;
    }

    /// <summary>The baby prefab with its diaper parts, the painted diaper copy and the sticker template.</summary>
    static void RegisterBaby()
    {
        EngineHost.RegisterResource("blackboy", MapScene.Prefab("blackboy", go =>
        {
            go.AddComponent<Armature>();
            go.AddComponent<Animator>();
            var info = P(go.transform, "CareForInfo").gameObject.AddComponent<PantsAboutPart>();
            info.pants = Add<SpriteRenderer>(info.transform, "pants");
            info.txes = Add<SpriteRenderer>(info.transform, "tx");
            info.stickers = Add<SpriteRenderer>(info.transform, "sticker", 0, 1.3f);
            info.ckTrans = P(info.transform, "ck");
            P(go.transform, "root/ass/pants_04/pants_04");
            P(go.transform, "root/ass/pants_05/pants_05");
            Add<RenderTexturePainter>(go.transform, "root/hip/pants/careCopy/CareHip4", 0, 1.3f);
        }));
    }

    /// <summary>Plays the editor's part for the scene "care": the objects its page looks up.</summary>
    static void BuildScene()
    {
        var canvas = MapScene.Basics().transform;
        care = World.Go("CareForManager").AddComponent<CareForManager>();

        // View: the room (zoomed for pen and stickers) with the baby, the step buttons, the mess and the towel.
        var v = World.Go("View").transform;
        view = care.viewController = v.gameObject.AddComponent<CareForViewController>();
        var room = view.room = P(v, "Room");
        view.parentTrans = P(room, "BabyPos");
        view.hipPos = P(room, "HipPos");
        view.hipPos.localPosition = new Vector3(0, 1, 0);
        view.Particles = Add<ParticleSystem>(room, "Particles").transform;
        view.shitParticles = Add<ParticleSystem>(room, "ShitParticles").transform;
        view.arrow = Off(room, "Arrow").transform;
        var steps = new GameObject[4];
        for (int i = 0; i < 4; i++)
            steps[i] = Add<BoxCollider2D>(room, "ClickStep" + (i + 1), i == 2 ? -1 : i == 3 ? 1 : 0, 1, i == 0).gameObject;
        view.step1 = steps[0]; view.step2 = steps[1]; view.step3 = steps[2]; view.step4 = steps[3];
        var towel = Add<BoxCollider2D>(room, "towel", 10, 0, false);
        towel.gameObject.AddComponent<SpriteDrag>();
        towel.gameObject.AddComponent<DG.Tweening.DOTweenAnimation>();
        towel.transform.localScale = new Vector3(1.2f, 1.2f, 1);
        view.towel = towel.gameObject;
        var mess = Add<RenderTexturePainter>(room, "shit", 0, 1, false);
        mess.sourceTexture = new Texture2D(200, 200);
        mess.isErase = true;
        mess.brush = towel.transform;
        view.shit = mess.gameObject;
        view.l1Obj = Off(room, "l1"); view.l3obj = Off(room, "l3"); view.r1Obj = Off(room, "r1"); view.r3obj = Off(room, "r3");
        view.step5 = Off(room, "PenHint");
        view.drag = Off(v, "drag"); view.rotate = Off(v, "rotate"); view.zoom = Off(v, "zoom");
        // The screen-sized collider a sticker must not leave.
        var screen = Add<BoxCollider2D>(v, "LeaveColliderCheak");
        screen.size = new Vector2(12, 9);
        screen.transform.localPosition = new Vector3(0, 0, 1);

        var pen = World.Go("Pen");
        pen.AddComponent<SpriteRenderer>();
        care.pen = pen.AddComponent<DrawTool>();
        P(pen.transform, "TriggerPos");
        pen.SetActive(false);
        view.myPen = pen;

        // UI: the bottom bars, the progress bar, Finish and the mood meter.
        ui = World.Go("CareUI", canvas).AddComponent<CareForUiController>();
        care.uiController = ui;
        var u = ui.transform;
        ui.buttonFinish = UI(u, "Finish", 60, 300).gameObject.AddComponent<Button>();
        ui.buttonFinish.onClick.AddListener(ui.OnClickFinish);
        ui.buttonFinish.enabled = false;
        ui.uiBar = UI(u, "UIBar", 0, -210);
        ui.firstIconBar = UI(ui.uiBar, "FirstBar");
        ui.secondIconBar = UI(u, "SecondBar");
        ui.secondContent = UI(ui.secondIconBar, "Content");
        var lists = new[] { "PenList", "pantsList", "txList", "StickerList" }.Select(name => UI(u, name)).ToArray();
        ui.PenIcons = lists[0]; ui.pantsIcons = lists[1]; ui.txIcons = lists[2]; ui.StickerIcons = lists[3];
        string[] items = { "pen", "pants", "tx", "sticker" };
        for (int i = 0; i < 4; i++)
        {
            var list = lists[i];
            list.sizeDelta = new Vector2(900, 100);
            Icon(ui.firstIconBar, items[i], go => ui.ShowSecondIconBar(list), -4 + 1.5f * i, -3.5f).sizeDelta = Vector2.one;
            for (int n = 1; n <= (i == 0 ? 9 : 3); n++)
                Icon(list, items[i] + "_" + n, i == 0 ? (System.Action<GameObject>)(go => view.ChangePenColor(go)) : view.ChangeBabyPart);
        }
        var locked = ui.PenIcons.FindChild("pen_8");
        locked.GetComponent<ToolIconButton>().isLocked = true;
        P(locked, "lock");
        ui.AnchorTop = P(u, "AnchorTop");
        UI(ui.AnchorTop, "Progress/Bar").sizeDelta = new Vector2(0, 30);
        Off(ui.AnchorTop, "Progress");
        P(ui.AnchorTop, "ShowPos").localPosition = new Vector3(0, 300, 0);
        P(ui.AnchorTop, "HidePos").localPosition = new Vector3(0, 500, 0);

        var mood = UI(u, "Emotion", -400, 200).gameObject.AddComponent<EmotionProgress>();
        ui.emotionbyBaby = mood;
        ui.emotionObj = (RectTransform)mood.transform;
        mood.pointer = Add<Image>(mood.transform, "pointer");
        var marks = Enumerable.Range(1, 10).Select(i => UI(mood.transform, "p" + i, 0, 20 * i)).ToArray();
        mood.p1 = marks[0]; mood.p2 = marks[1]; mood.p3 = marks[2]; mood.p4 = marks[3]; mood.p5 = marks[4];
        mood.p6 = marks[5]; mood.p7 = marks[6]; mood.p8 = marks[7]; mood.p9 = marks[8]; mood.p10 = marks[9];
    }
}

