/*
 * Drives the bed-time page end to end in a scene built in code, then checks how the page reacts to
 * drags, icon clicks and cries. Start resets the world, seeds Random, registers the baby assets
 * and BuildScene under the name "BedTime", unlocks the scene and loads it. BuildScene runs during
 * that load and fills the static page, view, ui, diaper and target fields that the test bodies
 * read. These fields are static and each load sets them again, so a test must call Start before it
 * touches them.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Bone2D;
using Xunit;
using static World;

/// <summary>The BedTime page (LV4): limbs and blanket dragged in, bed items changed, the crying baby's diaper change, Finish.</summary>
public class BedTimePageTests
{
    static BedTimeManager page;
    static BedTimeViewController view;
    static BedTimeUIController ui;
    static DiaperViewController diaper;
    /// <summary>
    /// The Bottom spot in the diaper room. Its trigger collider is the one the pant's
    /// SpriteCollisionTriggerTool is given, so dropping the pant here is what counts.
    /// </summary>
    static Transform target;
    /// <summary>Fixes the mood rolls and cry delays; under it the mood stays below 5 without the fifth-tap rule.</summary>
    const int SEED = 1;
    /// <summary>
    /// BuildScene makes one drag piece per entry, in this order, and assigns them to IKHead,
    /// IKFootL, IKFootR, IKAramL and IKAramR, so the order matters.
    /// </summary>
    static readonly string[] limbs = { "IKHead", "IKFootL", "IKFootR", "IKAramL", "IKAramR" };

    /// <summary>
    /// Range(1, 3) yields 1, 2 and 3, matching the upset_1 to upset_3 clips registered in
    /// RegisterAssets. Any one of them playing counts as a cry.
    /// </summary>
    static bool Crying { get { return Enumerable.Range(1, 3).Any(i => AudioManager.Instance.IsPlaying("Voices/upset_" + i)); } }

    /// <summary>
    /// Tweened values settle near their end rather than exactly on it: 0.004 against 0 passes, 0.02
    /// does not.
    /// </summary>
    static bool Near(float a, float b) { return Mathf.Abs(a - b) < 0.01f; }

    /// <summary>Presses on from, moves to to, holds there a moment and lets go.</summary>
    static void Drag(Transform from, Vector3 to)
    {
        // Read once before the loop, so the path stays fixed even if the piece follows the pointer
        // while it is dragged.
        Vector3 start = from.position;
        // Eleven pressed samples with t = i / 8. Vector3.Lerp clamps t to [0, 1], so i = 0 to 8
        // walk the path in eighths, and i = 9 and 10 stay on `to`, which gives the hold before
        // release.
        for (int i = 0; i <= 10; i++) Pointer(Vector3.Lerp(start, to, i / 8f), true);
        Pointer(to, false);
    }

    /// <summary>
    /// `before` runs after the unlock and before the load, so a test can change stored settings
    /// that the page reads while it opens. RegisterScene has to come before Loading.Create so that
    /// the load can build the scene.
    /// </summary>
    static void Start(System.Action before = null)
    {
        World.Reset();
        // Seeding after the reset gives every run the same rolls and cry delays from the start of
        // loading.
        Random.InitState(SEED);
        RegisterAssets();
        EngineHost.RegisterScene("BedTime", BuildScene);
        UnlockManager.instance.SaveMapSceneUnlocked("BedTime");
        if (before != null) before();
        // Cleared so the wait below ends only once this load's BuildScene has set page, not on a
        // value left over from an earlier test.
        page = null;
        Loading.Create("BedTime", 0f);
        World.Until(() => page != null && Object.FindObjectOfType<Loading>() == null, 10f, "page loaded");
    }

    /// <summary>
    /// The cast relies on every icon that BuildScene makes being a RectTransform; an unclickable
    /// child fails the test.
    /// </summary>
    static void Click(Transform bar, string name) { Assert.True(MapScene.Click((RectTransform)bar.FindChild(name))); }

    [Fact]
    public void LimbsBlanketItemsCryDiaperBackAndFinish()
    {
        Start();
        Alert("Task 4").OnClickClose();
        Assert.True(view.dragTip.gameObject.activeSelf);

        // No blanket before the limbs.
        var blanket = view.blanket.transform;
        var blanketFrom = blanket.position;
        var blanketEnd = blanket.GetComponent<SpriteDragLine>().dragEndPos.position;
        Drag(blanket, blanketEnd);
        // The position is unchanged after the drag, because the blanket must not move while limbs
        // are still unplaced.
        Assert.Equal(blanketFrom, blanket.position);

        // The handles are looked up once, because they are expected to be destroyed; the wait
        // below then compares them to null.
        var targets = limbs.Select(l => view.transform.FindChild(l)).ToArray();
        foreach (var t in targets) Drag(t, t.GetComponent<SpriteDragLine>().dragEndPos.position);
        // Destroyed Unity objects compare equal to null, so this waits until every limb handle and
        // every BoneIK is gone.
        World.Until(() => targets.All(t => t == null) && view.iKs.All(ik => ik == null), 3f, "five limbs placed");
        World.Until(() => blanket.GetComponent<Collider2D>().enabled, 2f, "blanket free");

        // This second drag is the one that must take, now that the blanket's collider is on.
        Drag(blanket, blanketEnd);
        // Assert.Same checks the exact instance held in the page's cache, not just a sprite with
        // the same name.
        Assert.Same(BasePageManager.cacheSprite["BedTime/Blanket/blanket1_1.png"], view.blanket.sprite);
        // The icon bar slides up to y 0 and the meter back to m_emotionPos; both are tweens, so
        // both are checked with Near.
        World.Until(() => Near(ui.uiBar.anchoredPosition.y, 0) && Near((ui.emotionObj.anchoredPosition - ui.m_emotionPos).magnitude, 0), 2f, "icon bar and mood meter in");
        Assert.True(Plays(view.boy, "sleep_breath_1"));
        Assert.True(Near((blanket.position - blanketEnd).magnitude, 0));

        // Each icon flies to its item and swaps its picture; the fifth tap cheers the baby up.
        var first = ui.firstIconBar;
        // Four changes here plus the toy below make the five taps. Bed is listed twice, so its
        // second change replaces the picture that its first change loaded.
        var items = new[] { ("Bed", ui.bedIcons, view.bed), ("Pillow", ui.pillowIcons, view.pillow), ("Blanket", ui.blanketIcons, view.blanket), ("Bed", ui.bedIcons, view.bed) };
        foreach (var (bar, icons, sr) in items)
        {
            Click(first, bar);
            var before = sr.sprite;
            Click(icons, bar + "_1");
            World.Until(() => sr.sprite != null && sr.sprite != before, 2f, bar + " changed");
            // Bed gives bed_1, Pillow gives pillow_1, and Blanket gives blanket1_1, because
            // blanket names carry an extra 1.
            Assert.Equal(bar.ToLower() + (bar == "Blanket" ? "1" : "") + "_1", sr.sprite.name);
            // The old picture is freed, unless it is the page's cached one, which stays for later loads.
            Assert.Equal(BasePageManager.cacheSprite.ContainsValue(before), before != null);
        }
        Click(first, "Toy");
        Click(ui.bedToyIcons, "Toy_1");
        // The toy change is seen through its particle system, not through a sprite name.
        World.Until(() => view.particles.FindChild("ToyParticle").GetComponent<ParticleSystem>().isPlaying, 2f, "toy changed");
        Assert.True(ui.emotionbyBaby.m_curEmotionValue >= 5);
        // Finish must be both enabled and slid to x = -60 before the wait ends.
        World.Until(() => ui.buttonFinish.enabled && Near(((RectTransform)ui.buttonFinish.transform).anchoredPosition.x, -60), 2f, "finish shown");

        // The first cry is the girl's; nothing in the game passes a tap on her zone on, so the click is called.
        World.Until(() => Crying, 10f, "cry");
        // At the first cry only the girl's zone takes taps, and the drag tip shows again.
        Assert.True(view.girlClickZone.enabled && !view.boyClickZone.enabled && view.dragTip.gameObject.activeSelf);
        view.OnClickBaby(false);
        Assert.True(Plays(diaper.girl, "girlbaby_diapers_crying"));
        var pant = diaper.pant;
        // The pant becomes draggable only some time after the crying clip starts, so up to five
        // seconds are allowed.
        World.Until(() => pant.GetComponent<SpriteDrag>().enabled, 5f, "diaper ready");
        // The container has moved 11.2 to the left, matching the 11.2 given to both diaper babies
        // in BuildScene, so the diaper room is now in view.
        Assert.Equal(-11.2f, page.container.localPosition.x, 3);
        Drag(pant, target.position);
        World.Until(() => Plays(diaper.girl, "girlbaby_diapers_happyclean"), 2f, "clean baby");
        World.Until(() => !Crying, 3f, "cry stopped");
        // The way back: the container returns to x 0 and the icon bar to y 0.
        World.Until(() => Near(page.container.localPosition.x, 0) && Near(ui.uiBar.anchoredPosition.y, 0), 4f, "way back");

        World.Until(() => Crying, 10f, "second cry");
        // The second cry is the boy's, and now his zone is the one enabled.
        Assert.True(Plays(view.boy, "diapers_crying") && view.boyClickZone.enabled);

        // Cleared so the wait below can only end on the map's new manager.
        MapScene.manager = null;
        Finished(ui.buttonFinish, 4);
        World.Until(() => MapScene.manager != null, 5f, "map");
        // Leaving for the map also ends the crying voice.
        Assert.False(Crying);
        World.NoExceptions();
    }

    /// <summary>At six visits the rate prompt comes first and the task waits for it (once); below, it counts; a rater is never asked.</summary>
    [Fact]
    public void RatePromptEverySixthVisitHoldsTheTaskUntilClosed()
    {
        // Each case is (time, rated, after). Six visits with no rating show the prompt and restart
        // the counter at 1. Two visits just count up to 3. Someone who has rated keeps the counter
        // at 6 and sees no prompt.
        foreach (var (time, rated, after) in new[] { (6, false, 1), (2, false, 3), (6, true, 6) })
        {
            // The counter and rated flag are set in `before`, so they are in place when the page
            // first reads them.
            Start(() => { PlayerPrefs.SetInt("RateusTime", time); if (rated) UnlockManager.instance.SaveRateused(); });
            var prompt = Object.FindObjectOfType<RateUsPopUp>();
            Assert.Equal(time == 6 && !rated, prompt != null);
            Assert.Equal(after, PlayerPrefs.GetInt("RateusTime", 0));
            if (prompt != null)
            {
                Assert.Null(Object.FindObjectOfType<GameTipAlertPopController>());
                // Four seconds pass with the prompt still open, and still no task alert appears
                // behind it.
                EngineHost.RunSeconds(4f);
                Assert.Null(Object.FindObjectOfType<GameTipAlertPopController>());
                prompt.OnClickClose();
            }
            Alert("Task 4").OnClickClose();
            // One frame after closing, no second task alert may pop up, which covers the "once" in
            // the summary.
            EngineHost.Step();
            Assert.Null(Object.FindObjectOfType<GameTipAlertPopController>());
            World.NoExceptions();
        }
    }

    /// <summary>
    /// With the defaults, the object gets a 1 by 1 box that clicks and drags can hit.
    /// </summary>
    static BoxCollider2D Box(Transform t, float w = 1, float h = 1)
    {
        var c = t.gameObject.AddComponent<BoxCollider2D>();
        c.size = new Vector2(w, h);
        return c;
    }

    /// <summary>A drag piece: its own drag start, going to end.</summary>
    static void Piece(Transform t, Transform end)
    {
        Box(t);
        t.gameObject.AddComponent<SpriteDrag>();
        var line = t.gameObject.AddComponent<SpriteDragLine>();
        // The piece is its own drag start. The end marker is given to both the line and the
        // distance tool, so they agree on the goal.
        line.dragStartPos = t;
        line.dragEndPos = end;
        t.gameObject.AddComponent<SpriteDistanceTool>().target = end;
        // The blanket already has a renderer from BuildScene, so one is added only when absent.
        if (t.GetComponent<SpriteRenderer>() == null) t.gameObject.AddComponent<SpriteRenderer>();
    }

    /// <summary>The baby prefab with the five IK bones, and the crying voices.</summary>
    static void RegisterAssets()
    {
        // The IK bones go on the prefab loaded from Resources, so the baby the page makes from it
        // carries them.
        var baby = Resources.Load<GameObject>("blackboy").transform;
        foreach (var bone in new[] { "root/leg_l/foreleg_l", "root/leg_r/foreleg_r", "root/hip/body/arm_l", "root/hip/body/arm_r", "root/hip/body/face" })
            Add<BoneIK>(baby, bone);
        for (int i = 1; i <= 3; i++)
            EngineHost.RegisterResource("Voices/upset_" + i, AudioClip.Create("upset_" + i, 44100, 1, 44100, false));
    }

    /// <summary>The scene "BedTime": the objects its page looks up.</summary>
    static void BuildScene()
    {
        var canvas = MapScene.Basics().transform;
        page = World.Go("BedTimeManager").AddComponent<BedTimeManager>();
        // The room and the diaper room both hang under this container, so moving it shifts between
        // them.
        var container = page.container = World.Go("Container").transform;

        var room = P(container, "Bedroom");
        view = page.viewController = room.gameObject.AddComponent<BedTimeViewController>();
        view.bed = Add<SpriteRenderer>(room, "bed", 0, -1);
        view.pillow = Add<SpriteRenderer>(room, "pillow", -3, 0);
        view.toy = Add<SpriteRenderer>(room, "toy", 4, 2);
        view.boy = view.parentTrans = P(room, "Boy");
        view.iKs = new BoneIK[5];
        // Handles and their end markers share the same 3 - 1.5 * i term, so each limb's end lines
        // up with it.
        var ik = limbs.Select((l, i) => P(room, l, -5, 3 - 1.5f * i)).ToArray();
        for (int i = 0; i < 5; i++) Piece(ik[i], P(room, limbs[i] + "End", 1.5f, 3 - 1.5f * i));
        view.IKHead = ik[0]; view.IKFootL = ik[1]; view.IKFootR = ik[2]; view.IKAramL = ik[3]; view.IKAramR = ik[4];
        view.blanket = Add<SpriteRenderer>(room, "blanket", 4, -3.5f);
        Piece(view.blanket.transform, P(room, "BlanketEnd", 0, -1.5f));
        view.dragTip = P(room, "DragTip");
        view.boyClickZone = Box(P(room, "BoyZone", -2, 4.5f));
        view.girlClickZone = Box(P(room, "GirlZone", 2, 4.5f));
        view.particles = P(room, "Particles");
        // The first test looks up ToyParticle by name to see the toy change.
        foreach (var ps in new[] { "BedParticle", "PillowParticle", "ToyParticle", "BlanketParticle" }) Add<ParticleSystem>(view.particles, ps);

        // The diaper room, one screen to the right.
        var d = P(container, "Diaper");
        diaper = page.diaperViewController = d.gameObject.AddComponent<DiaperViewController>();
        diaper.boy = Add<Animator>(d, "DiaperBoy", 11.2f, 0).transform;
        diaper.girl = Add<Animator>(d, "DiaperGirl", 11.2f, 0).transform;
        target = P(d, "Bottom", 11.2f, -1);
        // The bottom's box is 1.5 by 1.5 and set as a trigger, so the pant lands on it without a
        // physical hit.
        var bottom = Box(target, 1.5f, 1.5f);
        bottom.isTrigger = true;
        var pant = Box(diaper.pant = P(d, "Pant"), 1.5f, 1).gameObject;
        pant.AddComponent<SpriteFrame>();
        // The pant starts inactive, with its drag and trigger tool off; the first test waits for
        // the page to enable the drag.
        pant.AddComponent<SpriteDrag>().enabled = false;
        var tool = pant.AddComponent<SpriteCollisionTriggerTool>();
        tool.cols = new Collider2D[] { bottom };
        tool.enabled = false;
        pant.SetActive(false);
        diaper.tip = P(d, "Tip");
        diaper.completeParticle = Add<ParticleSystem>(d, "Complete");

        ui = page.uiController = Add<Image>(canvas, "BedTimeUI").gameObject.AddComponent<BedTimeUIController>();
        var u = ui.transform;
        ui.buttonFinish = Finish(u, ui.OnClickFinish);
        ui.uiBar = Rect(u, "UIBar", 0, -210);
        ui.firstIconBar = Rect(ui.uiBar, "First");
        ui.secondIconBar = Rect(ui.uiBar, "Second");
        ui.secondContent = Rect(ui.secondIconBar, "Content");
        ui.bedIcons = Rect(u, "Bed");
        ui.pillowIcons = Rect(u, "Pillow");
        ui.blanketIcons = Rect(u, "Blanket");
        ui.bedToyIcons = Rect(u, "Toy");
        // Each category gets three icons that call the view's change method with their own object,
        // plus a first-bar icon named after the category that opens that category's bar.
        foreach (var (name, bar, change) in new[] {
            ("Bed", ui.bedIcons, (System.Action<GameObject>)view.ChangeBed), ("Pillow", ui.pillowIcons, view.ChangePillow),
            ("Blanket", ui.blanketIcons, view.ChangeBlanket), ("Toy", ui.bedToyIcons, view.ChangeToy) })
        {
            // Every second bar is 900 by 120.
            bar.sizeDelta = new Vector2(900, 120);
            for (int i = 1; i <= 3; i++) Icon(bar, name + "_" + i, change);
            Icon(ui.firstIconBar, name, go => ui.ShowSecondIconBar(bar));
        }
        // The meter object serves as both emotionbyBaby and, through the Image added to it, the
        // emotionObj whose slide the tests watch.
        ui.emotionObj = (RectTransform)(ui.emotionbyBaby = MapScene.Meter(u)).gameObject.AddComponent<Image>().transform;
    }
}
