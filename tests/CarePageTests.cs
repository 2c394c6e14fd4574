/*
 * Opens the care page through a Loading into a scene that BuildScene makes in code, then checks
 * the four diaper steps, the pen and eraser, pants, patterns, stickers, the locked pen and Finish.
 * Open resets the world, adds the diaper parts to the blackboy prefab and registers the scene. It
 * then waits for the task alert to close and the mood meter to settle. BuildScene runs during the
 * load and fills the static care, view and ui fields that every test reads. The painted list
 * gathers progress readings while the first test listens for them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static World;

/// <summary>
/// The diaper-change page (scene "care", LV5): the four steps, the pen and eraser, pants, patterns
/// and stickers, and Finish back to the map.
/// </summary>
public class CarePageTests
{
    static CareForManager care;
    static CareForViewController view;
    static CareForUiController ui;
    /// <summary>
    /// Delegates made from the same method on the same object compare equal, so the painted.Add
    /// that is added and later removed refers to this one list.
    /// </summary>
    static readonly List<float> painted = new List<float>();

    static void Tap(GameObject go) { MapScene.Tap(go.transform.position); }
    static void Click(Transform list, string icon) { Assert.True(MapScene.Click((RectTransform)list.FindChild(icon)), icon); }

    static void Touches(float x0, float y0, float x1, float y1)
    {
        // Each call is one frame of a two-finger gesture: both touches are set, then a single step
        // runs.
        EngineHost.SetTouches(new Vector2(x0, y0), new Vector2(x1, y1));
        EngineHost.Step();
    }

    /// <summary>A pen stroke across the middle of the baby's diaper, then the release.</summary>
    static void Stroke(Vector3 at)
    {
        // Nine pressed samples, an eighth apart, from half a unit left of `at` to half a unit
        // right. The pen must show during the press and hide after release.
        for (int i = 0; i <= 8; i++) Pointer(at + new Vector3(i / 8f - 0.5f, 0, 0), true);
        Assert.True(view.myPen.activeSelf);
        Pointer(at, false);
        Assert.False(view.myPen.activeSelf);
    }

    /// <summary>Enters the page from the map's Loading, the scene already unlocked, until the task alert has gone.</summary>
    static void Open()
    {
        World.Reset();
        // The baby prefab's diaper parts, painted diaper copy and sticker template.
        var baby = Resources.Load<GameObject>("blackboy").transform;
        // The diaper parts go on the prefab so the baby the page makes carries them. CareHip4 is
        // the painter that Assert.Same later expects the pen to use.
        var info = Add<PantsAboutPart>(baby, "CareForInfo");
        info.pants = Add<SpriteRenderer>(info.transform, "pants");
        info.txes = Add<SpriteRenderer>(info.transform, "tx");
        info.stickers = Add<SpriteRenderer>(info.transform, "sticker", 0, 1.3f);
        info.ckTrans = P(info.transform, "ck");
        P(baby, "root/ass/pants_04/pants_04");
        P(baby, "root/ass/pants_05/pants_05");
        Add<RenderTexturePainter>(baby, "root/hip/pants/careCopy/CareHip4", 0, 1.3f);
        EngineHost.RegisterScene("care", BuildScene);
        UnlockManager.instance.SaveMapSceneUnlocked("CareFor");
        // Cleared so the Finish waits can only end on the map's new manager.
        MapScene.manager = null;
        Loading.Create("care", 0f);
        var alert = Alert("Task 5");
        // The module name is already switched while the alert is still up.
        Assert.Equal("dailycare1.0_core_baby_disperchange", ModuleManager.Instance.currentModule);
        World.Until(() => alert == null && ui.emotionObj.anchoredPosition == ui.m_emotionPos, 6f, "alert gone, mood meter in");
    }

    [Fact]
    public void FourStepsThenPenEraserPantsPatternStickersAndFinish()
    {
        Open();
        // Set to 4 so that Finish can be seen raising the level to 5.
        PlayerPrefs.SetInt("MyLv", 4);
        var baby = view.parentTrans.GetChild(0);
        Assert.True(Plays(baby, "diapers_crying"));

        // Step 1: the diaper comes off, the towel flies in and scrubbing the mess with it fills the bar.
        Tap(view.step1);
        Assert.False(view.step1.activeSelf);
        Assert.True(Plays(baby, "diapers_off"));
        // The arrow showing marks the towel's arrival; up to eight seconds are allowed.
        World.Until(() => view.arrow.gameObject.activeSelf, 8f, "towel in");
        Assert.True(view.shit.activeSelf && ui.AnchorTop.FindChild("Progress").gameObject.activeSelf);
        var towel = view.towel.transform;
        Pointer(towel.position, true);
        // Pressing the towel removes its DOTweenAnimation and brings its scale from the 1.2 set in
        // BuildScene back to one.
        Assert.True(towel.GetComponent<DG.Tweening.DOTweenAnimation>() == null && towel.localScale == Vector3.one);
        var mess = view.shit.transform.position;
        // At most 600 frames of looping paths around the mess, stopping as soon as step 2 shows.
        // The different rates in cos(0.7i) and sin(1.3i) keep the towel reaching new parts of the
        // 200 by 200 texture.
        for (int i = 0; i < 600 && !view.step2.activeSelf; i++)
            Pointer(mess + new Vector3(Mathf.Cos(i * 0.7f), Mathf.Sin(i * 1.3f), 0), true);
        Pointer(mess, false);
        // Unity's null check passes for the destroyed arrow.
        Assert.True(view.step2.activeSelf && !view.towel.activeSelf && view.arrow == null);
        // The bar is built 0 wide and must reach at least 379 when the mess is gone.
        Assert.True(((RectTransform)ui.AnchorTop.FindChild("Progress/Bar")).sizeDelta.x >= 379);
        // A reading that comes once the bar is full ends the step no more.
        World.traces.Clear();
        Messenger.DispatchEvent<float>("EVENT_UIEVENT_SET_PROGRESS", 1f);
        EngineHost.RunSeconds(0.3f);
        Assert.DoesNotContain(World.traces, t => t.Contains("Tools/particle"));

        // Step 2: the new diaper goes on; steps 3 and 4 close its two tabs and bring the icon bar in.
        Tap(view.step2);
        Assert.True(Plays(baby, "diapers_on"));
        // The two tab objects appear some seconds after the new diaper's clip starts.
        World.Until(() => view.step3.activeSelf && view.step4.activeSelf, 7f, "tabs shown");
        Tap(view.step3);
        Tap(view.step4);
        World.Until(() => ui.uiBar.anchoredPosition.y == 0, 5f, "icon bar in");
        Assert.True(view.l3obj.activeSelf && view.r3obj.activeSelf && Plays(baby, "diapers_happyclean"));
        // The old pants_04 put on the prefab in Open is hidden once the clean diaper is on.
        Assert.False(baby.FindChild("root/ass/pants_04/pants_04").gameObject.activeSelf);

        // The pen zooms in and paints into the baby's diaper; not over a button; the eraser takes it off.
        var first = ui.firstIconBar;
        Click(first, "pen");
        World.Until(() => view.step5.activeSelf, 3f, "zoomed in");
        // Choosing the pen zooms the room to three times its size.
        Assert.Equal(new Vector3(3, 3, 3), view.room.localScale);
        Click(ui.PenIcons, "pen_3");
        var painter = care.pen.PainterCanvas;
        Assert.Same(baby.FindChild("root/hip/pants/careCopy/CareHip4").GetComponent<RenderTexturePainter>(), painter);
        // pen_3 gives the orange (213, 105, 1), written here in 0 to 255 units.
        Assert.Equal(new Color(213f / 255f, 105f / 255f, 1f / 255f), painter.penColor);
        painted.Clear();
        Messenger.AddListener<float>("EVENT_UIEVENT_SET_PROGRESS", painted.Add);
        Stroke(painter.transform.position);
        Assert.False(view.step5.activeSelf);
        // Painting raises the reported share above zero.
        Assert.True(painted.Count > 0 && painted.Last() > 0);
        // Pressing over the first bar's tx icon doesn't bring up the pen, so no paint goes under a
        // button.
        Pointer(first.FindChild("tx").position, true);
        Assert.False(view.myPen.activeSelf);
        Pointer(first.FindChild("tx").position, false);
        Click(ui.PenIcons, "pen_9");
        // pen_9 switches the painter to erasing. Rubbing the same stroke out brings the last
        // reading back to 0.
        Assert.True(painter.isErase);
        Stroke(painter.transform.position);
        Messenger.RemoveListener<float>("EVENT_UIEVENT_SET_PROGRESS", painted.Add);
        Assert.Equal(0f, painted.Last());

        // Pants: the icon flies to the hip, the new pants hide the old tabs.
        Click(first, "pants");
        // Choosing pants undoes the pen's zoom.
        World.Until(() => view.room.localScale == Vector3.one, 3f, "zoomed out");
        Click(ui.pantsIcons, "pants_2");
        var info = baby.FindChild("CareForInfo").GetComponent<PantsAboutPart>();
        // ckTrans hides when the new pants land, and the l3 and r3 tabs hide with it.
        World.Until(() => !info.ckTrans.gameObject.activeSelf, 2f, "pants on");
        Assert.False(view.l3obj.activeSelf || view.r3obj.activeSelf);
        Assert.True(view.Particles.GetComponent<ParticleSystem>().isPlaying);

        // Patterns: one second-bar list at a time.
        Click(first, "tx");
        Click(ui.txIcons, "tx_1");
        // Only one second-bar list shows at a time: opening tx moves its list into secondContent
        // and hides the pants list.
        Assert.True(ui.txIcons.parent == ui.secondContent && !ui.pantsIcons.gameObject.activeSelf);

        // Stickers: each icon adds one; one finger drags, off the screen it goes, two fingers turn and pinch.
        Click(first, "sticker");
        Assert.True(Input.multiTouchEnabled);
        Click(ui.StickerIcons, "sticker_1");
        Click(ui.StickerIcons, "sticker_2");
        // Each sticker icon adds one CareCollider child under the info, and stickers zoom the room
        // to 3 again.
        World.Until(() => info.GetComponentsInChildren<CareCollider>().Length == 2 && view.room.localScale.x == 3, 2f, "two stickers, zoomed in");
        Assert.True(view.drag.activeSelf);
        var stickers = info.GetComponentsInChildren<CareCollider>().Select(c => c.transform).ToArray();
        // The z values are kept so the test can check that a dragged sticker still has one of
        // them, meaning the drag moved it only in x and y.
        var depths = stickers.Select(s => s.position.z).ToArray();
        Pointer(stickers[0].position, true);
        Pointer(new Vector3(3, 0, 0), true);
        // The moved sticker is found by its spot at x 3, because either sticker could be the one
        // under stickers[0]'s old point.
        var a = stickers.Single(s => (s.position - new Vector3(3, 0, s.position.z)).magnitude < 0.01f);
        Assert.Contains(a.position.z, depths);
        Pointer(a.position, false);
        var b = stickers.Single(s => s != a);
        Pointer(b.position, true);
        // The mouse at x -2000 is far outside the 12 by 9 screen collider, so the held sticker is
        // removed.
        EngineHost.SetMouse(new Vector3(-2000, 384, 0), true);
        World.Until(() => b == null, 1f, "sticker off the screen removed");
        Pointer(a.position, false);
        Assert.True(a != null);

        Pointer(a.position, true);
        // The two-finger gesture starts with fingers 100 apart along x: (500, 300) and (400, 300).
        Touches(500, 300, 400, 300);
        // (100, 0) becomes (0, 100): a quarter turn at the same length, so the rotation is 90 and
        // the 1.3 scale is unchanged.
        Touches(400, 400, 400, 300);
        Assert.Equal(90f, a.eulerAngles.z, 3);
        Assert.Equal(1.3f, a.localScale.x, 3);
        // Spreading the fingers to 120 apart ends at scale (2, 2, 1).
        Touches(400, 420, 400, 300);
        Assert.Equal(new Vector3(2, 2, 1), a.localScale);
        // Closing the fingers to 5 apart ends at (0.7, 0.7, 1); z stays 1 in both cases.
        Touches(400, 305, 400, 300);
        Assert.Equal(new Vector3(0.7f, 0.7f, 1), a.localScale);
        EngineHost.SetTouches();
        Pointer(a.position, false);

        // Every fourth care lifts the mood to happy, so Finish is out; it saves the level and mood and goes to the map.
        World.Until(() => ui.buttonFinish.enabled, 3f, "finish shown");
        Assert.True(ui.emotionbyBaby.m_curEmotionValue >= 5);
        // The expected saved mood is one above the current one, capped at 9: 4 gives 5, and 9
        // stays 9.
        int mood = Mathf.Min(9, GameManager.Instance.newEmotionValue + 1);
        Assert.True(MapScene.Click((RectTransform)ui.buttonFinish.transform));
        World.Until(() => MapScene.manager != null, 6f, "back on the map");
        Assert.Equal(5, PlayerPrefs.GetInt("MyLv", 0));
        // rateUs is set only because the baby finished happy, as the next test's unhappy case
        // shows.
        Assert.Equal(1, PlayerPrefs.GetInt("rateUs", 0));
        Assert.Equal(mood, PlayerPrefs.GetInt("emotionByNew", -1));
        World.NoExceptions();
    }

    [Fact]
    public void FinishRunsOnceRewardsOnlyAHappyBabyAndKeepsAHigherLevel()
    {
        Open();
        PlayerPrefs.SetInt("MyLv", 3);
        // A mood of 4 is below happy, so this pass checks what Finish skips for an unhappy baby.
        ui.emotionbyBaby.m_curEmotionValue = 4;
        World.traces.Clear();
        ui.OnClickFinish();
        ui.OnClickFinish();
        World.Until(() => MapScene.manager != null, 6f, "back on the map");
        // Two calls but one Loading clone, so the second press does nothing.
        Assert.Equal(1, World.traces.Count(t => t == "instantiate: Loading(Clone)"));
        // The level still rises from 3 to 5 with an unhappy baby; only the mood and rateUs are
        // left unsaved.
        Assert.Equal(5, PlayerPrefs.GetInt("MyLv", 0));
        Assert.False(PlayerPrefs.HasKey("emotionByNew"));
        Assert.Equal(0, PlayerPrefs.GetInt("rateUs", 0));

        Open();
        PlayerPrefs.SetInt("MyLv", 6);
        GameManager.Instance.newEmotionValue = 9;
        ui.emotionbyBaby.m_curEmotionValue = 5;
        ui.OnClickFinish();
        World.Until(() => MapScene.manager != null, 6f, "back on the map");
        // A higher stored level (6) is kept, and the mood, already at 9, is stored as 9.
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
        // The colour the pen keeps when locked pen_8 is clicked before the buy: (255, 57, 56).
        var red = new Color(1f, 57f / 255f, 56f / 255f);
        var shop = Object.Instantiate(Resources.Load<IapPopUp>("IapPopUp"));
        // purchaseSucceeds is still unset, so this buy fails and the lock stays on.
        shop.OnClickBuy();
        EngineHost.Step();
        Assert.True(ui.PenIcons.FindChild("pen_8/lock").gameObject.activeSelf);
        Click(ui.PenIcons, "pen_8");
        Assert.Equal(red, care.pen.PainterCanvas.penColor);

        PluginManager.Instance.purchaseSucceeds = true;
        shop.OnClickBuy();
        // After a buy that succeeds, the lock child hides and pen_8 gives blue (32, 151, 242).
        Assert.False(ui.PenIcons.FindChild("pen_8/lock").gameObject.activeSelf);
        Click(ui.PenIcons, "pen_8");
        Assert.Equal(new Color(32f / 255f, 151f / 255f, 242f / 255f), care.pen.PainterCanvas.penColor);
        World.NoExceptions();
    }

    static RectTransform UI(Transform root, string path, float x = 0, float y = 0) { return Add<Image>(root, path, x, y).rectTransform; }

    /// <summary>Plays the editor's part for the scene "care": the objects its page looks up.</summary>
    static void BuildScene()
    {
        var canvas = MapScene.Basics().transform;
        care = World.Go("CareForManager").AddComponent<CareForManager>();

        var v = World.Go("View").transform;
        view = care.viewController = v.gameObject.AddComponent<CareForViewController>();
        var room = view.room = P(v, "Room");
        view.parentTrans = P(room, "BabyPos");
        view.hipPos = P(room, "HipPos", 0, 1);
        view.Particles = Add<ParticleSystem>(room, "Particles").transform;
        view.shitParticles = Add<ParticleSystem>(room, "ShitParticles").transform;
        view.arrow = Off(room, "Arrow").transform;
        var steps = new GameObject[4];
        for (int i = 0; i < 4; i++)
            (steps[i] = Add<BoxCollider2D>(room, "ClickStep" + (i + 1), i == 2 ? -1 : i == 3 ? 1 : 0, 1).gameObject).SetActive(i == 0);
        view.step1 = steps[0]; view.step2 = steps[1]; view.step3 = steps[2]; view.step4 = steps[3];
        Add<BoxCollider2D>(room, "towel", 10, 0);
        var towel = view.towel = Off(room, "towel");
        towel.AddComponent<SpriteDrag>();
        towel.AddComponent<DG.Tweening.DOTweenAnimation>();
        towel.transform.localScale = new Vector3(1.2f, 1.2f, 1);
        // The mess is an erasing painter over a 200 by 200 texture, with the towel as its brush,
        // so scrubbing with the towel rubs it out.
        var mess = Add<RenderTexturePainter>(room, "shit", 0, 1);
        view.shit = Off(room, "shit");
        mess.sourceTexture = new Texture2D(200, 200);
        mess.isErase = true;
        mess.brush = towel.transform;
        view.l1Obj = Off(room, "l1"); view.l3obj = Off(room, "l3"); view.r1Obj = Off(room, "r1"); view.r3obj = Off(room, "r3");
        view.step5 = Off(room, "PenHint");
        view.drag = Off(v, "drag"); view.rotate = Off(v, "rotate"); view.zoom = Off(v, "zoom");
        // The screen-sized collider a sticker must not leave.
        var screen = Add<BoxCollider2D>(v, "LeaveColliderCheak");
        screen.size = new Vector2(12, 9);
        screen.transform.localPosition = new Vector3(0, 0, 1);

        // The pen starts inactive, with a DrawTool and a TriggerPos child; Stroke expects it to
        // show only while pressed.
        var pen = view.myPen = World.Go("Pen");
        pen.AddComponent<SpriteRenderer>();
        care.pen = pen.AddComponent<DrawTool>();
        P(pen.transform, "TriggerPos");
        pen.SetActive(false);

        care.uiController = ui = World.Go("CareUI", canvas).AddComponent<CareForUiController>();
        var u = ui.transform;
        ui.buttonFinish = Finish(u, ui.OnClickFinish);
        ui.uiBar = UI(u, "UIBar", 0, -210);
        ui.firstIconBar = UI(ui.uiBar, "FirstBar");
        ui.secondIconBar = UI(u, "SecondBar");
        ui.secondContent = UI(ui.secondIconBar, "Content");
        var lists = new[] { "PenList", "pantsList", "txList", "StickerList" }.Select(name => UI(u, name)).ToArray();
        // The list order matches `items` below, so lists[i] belongs to items[i].
        ui.PenIcons = lists[0]; ui.pantsIcons = lists[1]; ui.txIcons = lists[2]; ui.StickerIcons = lists[3];
        string[] items = { "pen", "pants", "tx", "sticker" };
        for (int i = 0; i < 4; i++)
        {
            var list = lists[i];
            list.sizeDelta = new Vector2(900, 100);
            // The four first-bar icons each open their own list.
            Icon(ui.firstIconBar, items[i], go => ui.ShowSecondIconBar(list), false, -4 + 1.5f * i, -3.5f).sizeDelta = Vector2.one;
            // The pen list has nine icons, pen_1 to pen_9; the others have three.
            for (int n = 1; n <= (i == 0 ? 9 : 3); n++)
                Icon(list, items[i] + "_" + n, i == 0 ? view.ChangePenColor : (System.Action<GameObject>)view.ChangeBabyPart);
        }
        var locked = ui.PenIcons.FindChild("pen_8");
        // Only pen_8 is locked; its lock child is what the purchase test watches.
        locked.GetComponent<ToolIconButton>().isLocked = true;
        P(locked, "lock");
        ui.AnchorTop = P(u, "AnchorTop");
        // The progress bar starts at width 0, and its Progress parent stays off until step 1 turns
        // it on.
        UI(ui.AnchorTop, "Progress/Bar").sizeDelta = new Vector2(0, 30);
        Off(ui.AnchorTop, "Progress");
        P(ui.AnchorTop, "ShowPos", 0, 300);
        P(ui.AnchorTop, "HidePos", 0, 500);

        // The meter serves as both the mood value and, through its added Image, the emotionObj
        // that Open waits to slide in.
        ui.emotionbyBaby = MapScene.Meter(u);
        ui.emotionObj = ui.emotionbyBaby.gameObject.AddComponent<Image>().rectTransform;
    }
}
