using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Bone2D;
using Xunit;

/// <summary>
/// The BedTime page (LV4): the five limbs, then the blanket, dragged into place; the bed items changed
/// from the icon bars; the crying baby's diaper change and the pan back; Finish back to the map.
/// </summary>
public class BedTimePageTests
{
    static BedTimeManager page;
    static BedTimeViewController view;
    static BedTimeUIController ui;
    static DiaperViewController diaper;
    static Transform target;
    /// <summary>Fixes the mood rolls and cry delays; under it the mood stays below 5 without the fifth-tap rule.</summary>
    const int SEED = 1;
    static readonly string[] limbs = { "IKHead", "IKFootL", "IKFootR", "IKAramL", "IKAramR" };

    static bool Crying { get { return Enumerable.Range(1, 3).Any(i => AudioManager.Instance.IsPlaying("Voices/upset_" + i)); } }
    static bool Plays(Transform t, string state) { return t.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state); }

    static bool Near(float a, float b) { return Mathf.Abs(a - b) < 0.01f; }

    static void Pointer(Vector3 world, bool held)
    {
        EngineHost.SetMouse(Camera.main.WorldToScreenPoint(world), held);
        EngineHost.Step();
    }

    /// <summary>Presses on from, moves the held pointer to to in steps, holds there a moment and lets go.</summary>
    static void Drag(Transform from, Vector3 to)
    {
        Vector3 start = from.position;
        Pointer(start, true);
        for (int i = 1; i <= 8; i++) Pointer(Vector3.Lerp(start, to, i / 8f), true);
        Pointer(to, true);
        Pointer(to, true);
        Pointer(to, false);
    }

    static GameTipAlertPopController Alert()
    {
        GameTipAlertPopController alert = null;
        World.Until(() => (alert = Object.FindObjectOfType<GameTipAlertPopController>()) != null, 10f, "task alert");
        return alert;
    }

    static void Start(System.Action before = null)
    {
        World.Reset();
        Random.InitState(SEED);
        RegisterAssets();
        EngineHost.RegisterScene("BedTime", BuildScene);
        UnlockManager.instance.SaveMapSceneUnlocked("BedTime");
        if (before != null) before();
        page = null;
        Loading.Create("BedTime", 0f);
        World.Until(() => page != null && Object.FindObjectOfType<Loading>() == null, 10f, "page loaded");
    }

    static void Click(Transform bar, string name) { Assert.True(MapScene.Click((RectTransform)bar.FindChild(name))); }

    [Fact]
    public void LimbsBlanketItemsCryDiaperBackAndFinish()
    {
        Start();
        var alert = Alert();
        Assert.StartsWith("Task 4", alert.text);
        alert.OnClickClose();
        Assert.True(view.dragTip.gameObject.activeSelf);

        // The blanket cannot be dragged before the limbs are in place.
        var blanket = view.blanket.transform;
        var blanketFrom = blanket.position;
        var blanketEnd = blanket.GetComponent<SpriteDragLine>().dragEndPos.position;
        Drag(blanket, blanketEnd);
        Assert.Equal(blanketFrom, blanket.position);

        var targets = limbs.Select(l => view.transform.FindChild(l)).ToArray();
        foreach (var t in targets) Drag(t, t.GetComponent<SpriteDragLine>().dragEndPos.position);
        World.Until(() => targets.All(t => t == null) && view.iKs.All(ik => ik == null), 3f, "five limbs placed");
        World.Until(() => blanket.GetComponent<Collider2D>().enabled, 2f, "blanket free");

        Drag(blanket, blanketEnd);
        Assert.Same(BasePageManager.cacheSprite["BedTime/Blanket/blanket1_1.png"], view.blanket.sprite);
        World.Until(() => Near(ui.uiBar.anchoredPosition.y, 0) && Near((ui.emotionObj.anchoredPosition - ui.m_emotionPos).magnitude, 0), 2f, "icon bar and mood meter in");
        Assert.True(Plays(view.boy, "sleep_breath_1"));
        Assert.True(Near((blanket.position - blanketEnd).magnitude, 0));

        // Each icon of the second bar flies to its item and swaps its picture; the fifth tap cheers the baby up.
        var first = ui.firstIconBar;
        var items = new[] { ("Bed", ui.bedIcons, view.bed), ("Pillow", ui.pillowIcons, view.pillow), ("Blanket", ui.blanketIcons, view.blanket), ("Bed", ui.bedIcons, view.bed) };
        foreach (var (bar, icons, sr) in items)
        {
            Click(first, bar);
            var before = sr.sprite;
            Click(icons, bar + "_1");
            World.Until(() => sr.sprite != null && sr.sprite != before, 2f, bar + " changed");
            Assert.Equal(bar.ToLower() + (bar == "Blanket" ? "1" : "") + "_1", sr.sprite.name);
            Assert.True(before == null); // the old picture is freed
        }
        Click(first, "Toy");
        Click(ui.bedToyIcons, "Toy_1");
        var toyParticle = view.particles.FindChild("ToyParticle").GetComponent<ParticleSystem>();
        World.Until(() => toyParticle.isPlaying, 2f, "toy changed");
        Assert.True(ui.emotionbyBaby.m_curEmotionValue >= 5);
        World.Until(() => ui.buttonFinish.enabled && Near(((RectTransform)ui.buttonFinish.transform).anchoredPosition.x, -60), 2f, "finish shown");

        // The first cry calls on the girl zone; its tap starts the diaper change in the next room. Nothing in
        // the game passes a tap on the zone on (the view has no OnDown/OnClick), so the click is called as wired.
        World.Until(() => Crying, 10f, "cry");
        Assert.True(view.girlClickZone.enabled && !view.boyClickZone.enabled && view.dragTip.gameObject.activeSelf);
        view.OnClickBaby(false);
        Assert.True(Plays(diaper.girl, "girlbaby_diapers_crying"));
        var pant = diaper.pant;
        World.Until(() => pant.GetComponent<SpriteDrag>().enabled, 5f, "diaper ready");
        Assert.Equal(-11.2f, page.container.localPosition.x, 3);
        Drag(pant, target.position);
        World.Until(() => Plays(diaper.girl, "girlbaby_diapers_happyclean"), 2f, "clean baby");
        World.Until(() => !Crying, 3f, "cry stopped");
        World.Until(() => Near(page.container.localPosition.x, 0) && Near(ui.uiBar.anchoredPosition.y, 0), 4f, "way back");

        // The next cry is the boy's.
        World.Until(() => Crying, 10f, "second cry");
        Assert.True(Plays(view.boy, "diapers_crying") && view.boyClickZone.enabled);

        int mood = GameManager.Instance.newEmotionValue;
        MapScene.manager = null;
        Assert.True(MapScene.Click((RectTransform)ui.buttonFinish.transform));
        World.Until(() => MapScene.manager != null, 5f, "map");
        Assert.False(Crying);
        Assert.Equal(4, PlayerPrefs.GetInt("MyLv", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("rateUs", 0));
        Assert.Equal(System.Math.Min(mood + 1, 9), PlayerPrefs.GetInt("emotionByNew", 0));
        World.NoExceptions();
    }

    /// <summary>
    /// The visit counter: at six the rate prompt comes first and the task waits until it closes (once);
    /// below six it only counts up; a player who has rated is never asked.
    /// </summary>
    [Fact]
    public void RatePromptEverySixthVisitHoldsTheTaskUntilClosed()
    {
        foreach (var (time, rated, after) in new[] { (6, false, 1), (2, false, 3), (6, true, 6) })
        {
            Start(() => { PlayerPrefs.SetInt("RateusTime", time); if (rated) UnlockManager.instance.SaveRateused(); });
            var prompt = Object.FindObjectOfType<RateUsPopUp>();
            Assert.Equal(time == 6 && !rated, prompt != null);
            Assert.Equal(after, PlayerPrefs.GetInt("RateusTime", 0));
            if (prompt != null)
            {
                Assert.Null(Object.FindObjectOfType<GameTipAlertPopController>());
                EngineHost.RunSeconds(4f);
                Assert.Null(Object.FindObjectOfType<GameTipAlertPopController>());
                prompt.OnClickClose();
            }
            var alert = Alert();
            Assert.StartsWith("Task 4", alert.text);
            alert.OnClickClose();
            EngineHost.Step();
            Assert.Null(Object.FindObjectOfType<GameTipAlertPopController>());
            World.NoExceptions();
        }
    }

    /// <summary>Finds or creates each object along path under root.</summary>
    static Transform P(Transform root, string path, float x = 0, float y = 0)
    {
        foreach (var name in path.Split('/'))
        {
            var child = root.FindChild(name);
            root = child != null ? child : World.Go(name, root).transform;
        }
        if (x != 0 || y != 0) root.localPosition = new Vector3(x, y, root.localPosition.z);
        return root;
    }

    static T Add<T>(Transform root, string path, float x = 0, float y = 0) where T : Component
    {
        return P(root, path, x, y).gameObject.AddComponent<T>();
    }

    static BoxCollider2D Box(Transform t, float w, float h)
    {
        var c = t.gameObject.AddComponent<BoxCollider2D>();
        c.size = new Vector2(w, h);
        return c;
    }

    /// <summary>A drag piece as the editor sets it up: it is its own drag start and goes to end.</summary>
    static void Piece(Transform t, Transform end)
    {
        Box(t, 1, 1);
        t.gameObject.AddComponent<SpriteDrag>();
        var line = t.gameObject.AddComponent<SpriteDragLine>();
        line.dragStartPos = t;
        line.dragEndPos = end;
        t.gameObject.AddComponent<SpriteDistanceTool>().target = end;
        if (t.GetComponent<SpriteRenderer>() == null) t.gameObject.AddComponent<SpriteRenderer>();
    }

    /// <summary>An icon as the editor wires it: its Button calls ToolIconButton.OnClick, which calls click.</summary>
    static void Icon(Transform bar, string name, System.Action<GameObject> click)
    {
        var b = Add<Image>(bar, name).gameObject.AddComponent<Button>();
        var icon = b.gameObject.AddComponent<ToolIconButton>();
        b.onClick.AddListener(icon.OnClick);
        icon.onClick.AddListener(() => click(b.gameObject));
        Add<Image>(b.transform, "Icon");
    }

    /// <summary>The baby prefab with the five IK bones, and the crying voices.</summary>
    static void RegisterAssets()
    {
        EngineHost.RegisterResource("blackboy", MapScene.Prefab("blackboy", go =>
        {
            go.AddComponent<Armature>();
            go.AddComponent<Animator>();
            foreach (var bone in new[] { "root/leg_l/foreleg_l", "root/leg_r/foreleg_r", "root/hip/body/arm_l", "root/hip/body/arm_r", "root/hip/body/face" })
                Add<BoneIK>(go.transform, bone);
        }));
        for (int i = 1; i <= 3; i++)
            EngineHost.RegisterResource("Voices/upset_" + i, AudioClip.Create("upset_" + i, 44100, 1, 44100, false));
    }

    /// <summary>Plays the editor's part for the scene "BedTime": the objects its page looks up.</summary>
    static void BuildScene()
    {
        var canvas = MapScene.Basics().transform;
        page = World.Go("BedTimeManager").AddComponent<BedTimeManager>();
        var container = page.container = World.Go("Container").transform;

        // The bedroom: bed items, the baby with its five limb targets, the blanket, the cry zones.
        var room = P(container, "Bedroom");
        view = page.viewController = room.gameObject.AddComponent<BedTimeViewController>();
        view.bed = Add<SpriteRenderer>(room, "bed", 0, -1);
        view.pillow = Add<SpriteRenderer>(room, "pillow", -3, 0);
        view.toy = Add<SpriteRenderer>(room, "toy", 4, 2);
        view.boy = view.parentTrans = P(room, "Boy");
        view.iKs = new BoneIK[5];
        for (int i = 0; i < 5; i++)
        {
            var t = P(room, limbs[i], -5, 3 - 1.5f * i);
            Piece(t, P(room, limbs[i] + "End", 1.5f, 3 - 1.5f * i));
        }
        view.IKHead = room.FindChild("IKHead");
        view.IKFootL = room.FindChild("IKFootL");
        view.IKFootR = room.FindChild("IKFootR");
        view.IKAramL = room.FindChild("IKAramL");
        view.IKAramR = room.FindChild("IKAramR");
        view.blanket = Add<SpriteRenderer>(room, "blanket", 4, -3.5f);
        Piece(view.blanket.transform, P(room, "BlanketEnd", 0, -1.5f));
        view.dragTip = P(room, "DragTip");
        view.boyClickZone = Box(P(room, "BoyZone", -2, 4.5f), 1, 1);
        view.girlClickZone = Box(P(room, "GirlZone", 2, 4.5f), 1, 1);
        view.particles = P(room, "Particles");
        foreach (var ps in new[] { "BedParticle", "PillowParticle", "ToyParticle", "BlanketParticle" }) Add<ParticleSystem>(view.particles, ps);

        // The diaper room, one screen to the right.
        var d = P(container, "Diaper");
        diaper = page.diaperViewController = d.gameObject.AddComponent<DiaperViewController>();
        diaper.boy = Add<Animator>(d, "DiaperBoy", 11.2f, 0).transform;
        diaper.girl = Add<Animator>(d, "DiaperGirl", 11.2f, 0).transform;
        target = P(d, "Bottom", 11.2f, -1);
        var bottom = Box(target, 1.5f, 1.5f);
        bottom.isTrigger = true;
        diaper.pant = P(d, "Pant");
        Box(diaper.pant, 1.5f, 1);
        diaper.pant.gameObject.AddComponent<SpriteFrame>();
        diaper.pant.gameObject.AddComponent<SpriteDrag>().enabled = false;
        var tool = diaper.pant.gameObject.AddComponent<SpriteCollisionTriggerTool>();
        tool.cols = new Collider2D[] { bottom };
        tool.enabled = false;
        diaper.pant.gameObject.SetActive(false);
        diaper.tip = P(d, "Tip");
        diaper.completeParticle = Add<ParticleSystem>(d, "Complete");

        // UI: the first icon bar opens a second bar of items; the finish button; the mood meter.
        ui = page.uiController = Add<Image>(canvas, "BedTimeUI").gameObject.AddComponent<BedTimeUIController>();
        var u = ui.transform;
        ui.buttonFinish = Add<Image>(u, "Finish", 60, 0).gameObject.AddComponent<Button>();
        ui.buttonFinish.onClick.AddListener(ui.OnClickFinish);
        ui.uiBar = (RectTransform)Add<Image>(u, "UIBar", 0, -210).transform;
        ui.firstIconBar = (RectTransform)Add<Image>(ui.uiBar, "First").transform;
        ui.secondIconBar = (RectTransform)Add<Image>(ui.uiBar, "Second").transform;
        ui.secondContent = (RectTransform)Add<Image>(ui.secondIconBar, "Content").transform;
        ui.bedIcons = (RectTransform)Add<Image>(u, "Bed").transform;
        ui.pillowIcons = (RectTransform)Add<Image>(u, "Pillow").transform;
        ui.blanketIcons = (RectTransform)Add<Image>(u, "Blanket").transform;
        ui.bedToyIcons = (RectTransform)Add<Image>(u, "Toy").transform;
        foreach (var (name, bar, change) in new[] {
            ("Bed", ui.bedIcons, (System.Action<GameObject>)view.ChangeBed), ("Pillow", ui.pillowIcons, view.ChangePillow),
            ("Blanket", ui.blanketIcons, view.ChangeBlanket), ("Toy", ui.bedToyIcons, view.ChangeToy) })
        {
            bar.sizeDelta = new Vector2(900, 120);
            for (int i = 1; i <= 3; i++) Icon(bar, name + "_" + i, change);
            Icon(ui.firstIconBar, name, go => ui.ShowSecondIconBar(bar));
        }
        var mood = Add<Image>(u, "Emotion").gameObject.AddComponent<EmotionProgress>();
        ui.emotionbyBaby = mood;
        ui.emotionObj = (RectTransform)mood.transform;
        mood.pointer = Add<Image>(mood.transform, "pointer");
        var marks = Enumerable.Range(1, 10).Select(i => (RectTransform)Add<Image>(mood.transform, "p" + i, 0, 20 * i).transform).ToArray();
        mood.p1 = marks[0]; mood.p2 = marks[1]; mood.p3 = marks[2]; mood.p4 = marks[3]; mood.p5 = marks[4];
        mood.p6 = marks[5]; mood.p7 = marks[6]; mood.p8 = marks[7]; mood.p9 = marks[8]; mood.p10 = marks[9];
    }
}
