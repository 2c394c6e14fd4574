using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Bone2D;
using Xunit;
using static World;
using Step = BathManager.BathStep;

/// <summary>
/// The Bath page (LV1): the eleven steps in order, the water temperature (a wrong one restarts
/// the filling, a suitable one ends it) and the Done button back to the map.
/// </summary>
public class BathPageTests
{
    /// <summary>
    /// BuildScene sets these when the scene loads. Open clears bath and seen first, so nothing
    /// reads the previous test's page.
    /// </summary>
    static BathManager bath;
    static BathViewController view;
    static BathUIController ui;

    static readonly List<Step> seen = new List<Step>();
    // The page shows the water on its thermometer (x -180 per degree) and its scale (y 300 when full).
    static float Temperature { get { return -ui.AnchorTop.FindChild("thermograph/Pointer").localPosition.x / 180f; } }
    static float Water { get { return ui.AnchorLeft.FindChild("Scale/Pointer").localPosition.y / 300f; } }

    /// <summary>Runs frames until cond holds, noting each step the page passes through.</summary>
    static void Until(System.Func<bool> cond, float seconds, string what)
    {
        // Note runs with every check of cond, so the step record keeps up while waiting.
        World.Until(() => { Note(); return cond(); }, seconds, what);
    }

    static void Note()
    {
        // Before Init the step field still holds its default, so the record starts at None.
        if (bath != null && (seen.Count > 0 ? seen[seen.Count - 1] != bath.CurrentStep : bath.CurrentStep == Step.None)) seen.Add(bath.CurrentStep);
    }

    static void Frames(int n)
    {
        for (int i = 0; i < n; i++) { EngineHost.Step(); Note(); }
    }

    static void UntilStep(Step step, float seconds = 10f) { Until(() => bath.CurrentStep == step, seconds, step.ToString()); }

    /// <summary>
    /// Each pointer change takes one frame.
    /// </summary>
    static void Pointer(Vector3 world, bool held)
    {
        EngineHost.SetMouse(Camera.main.WorldToScreenPoint(world), held);
        Frames(1);
    }

    /// <summary>
    /// Press and release fall on separate frames, so Input sees both a down edge and an up edge.
    /// </summary>
    static void Tap(Transform t) { Pointer(t.position, true); Pointer(t.position, false); }

    static GameTipAlertPopController Alert(string text, float seconds = 10f)
    {
        GameTipAlertPopController alert = null;
        Until(() => (alert = Object.FindObjectOfType<GameTipAlertPopController>()) != null, seconds, "alert " + text);
        Assert.StartsWith(text, alert.text);
        return alert;
    }

    /// <summary>Presses on the tool, once it has flown in, and rubs it around target until the step moves on.</summary>
    static void Rub(string tool, Transform target, float ax = 0.4f, float ay = 0.4f)
    {
        // The step on entry is the one this rub must end; the rubbing loop stops as soon as it
        // changes.
        var step = bath.CurrentStep;
        var t = view.Tool.FindChild(tool);
        var show = view.Tool.parent.FindChild("ShowPos");
        // A press before the tool reaches ShowPos would land while it is still flying in.
        Until(() => t.gameObject.activeInHierarchy && (t.position - show.position).magnitude < 0.01f, 5f, tool + " shown");
        Pointer(t.position, true);
        Vector3 from = t.position;
        // Five frames of drag bring the held tool from its spot onto target.
        for (int i = 1; i <= 5; i++) Pointer(Vector3.Lerp(from, target.position, i / 5f), true);
        for (int i = 0; i < 600 && bath.CurrentStep == step; i++)
            Pointer(target.position + new Vector3(Mathf.Cos(i * 0.7f) * ax, Mathf.Sin(i * 1.3f) * ay, 0), true);
        Pointer(target.position, false);
        Assert.NotEqual(step, bath.CurrentStep);
    }

    /// <summary>Opens the tool bar item of the step, takes one of its choices, then presses Done.</summary>
    static void Choose(string item, Step step)
    {
        var bar = ui.AnchorBottom.FindChild("UIBar");
        // The bar starts at y -300 and is waited on until it reaches 0.
        Until(() => bar.localPosition.magnitude < 0.01f, 5f, "tool bar shown");
        Assert.True(MapScene.Click((RectTransform)bar.FindChild("1stSelectPanel/content/" + item)));
        // true also finds inactive icons, since the choice groups start switched off.
        var choice = bar.GetComponentsInChildren<ToolIconButton>(true).First(b => b.name == item + "_2").transform;
        Until(() => choice.gameObject.activeInHierarchy, 3f, item + " choices shown");
        Frames(45);
        Assert.True(MapScene.Click((RectTransform)choice));
        Frames(30);
        Assert.True(MapScene.Click((RectTransform)ui.AnchorTopRight.FindChild("Done")));
        Until(() => bath.CurrentStep != step, 3f, step + " done");
    }

    static void Open()
    {
        World.Reset();
        // The baby prefab's head and body colliders and water sprites.
        var face = P(Resources.Load<GameObject>("blackboy").transform, "root/hip/body/face");
        // The colliders go on the prefab asset itself, so the baby the scene makes from it carries
        // them.
        Add<PolygonCollider2D>(face, "hairCollider", 0, 0.8f);
        Add<PolygonCollider2D>(face, "bodyCollider", 0, -0.5f);
        foreach (var w in new[] { "water_hair", "water_face" }) { Add<SpriteRenderer>(face, w); Off(face, w); }
        EngineHost.RegisterScene("Bath", BuildScene);
        seen.Clear();
        // Cleared so Note ignores the last test's manager until BuildScene sets the new one.
        bath = null;
        // Cleared so the final wait for the map sees only a map loaded by this test.
        MapScene.manager = null;
        Loading.Create("Bath", 0f);
        Alert("Task 1");
        UntilStep(Step.CleanTub);
    }

    [Fact]
    public void StepsInOrderWaterTemperatureAndDoneBackToMap()
    {
        Open();
        var dirt = view.Tub.FindChild("bathtub/bathtub_dirty");
        var size = dirt.GetComponent<RenderTexturePainter>().canvasSize;
        // Half the canvas size as amplitude sweeps the towel over the whole dirty image.
        Rub("towel", dirt, size.x / 2, size.y / 2);

        Choose("bathtub", Step.ChangeTub);

        // The hot tap alone runs the tub full far too hot, and the filling starts again.
        Alert("Baby need warm water").OnClickClose();
        var hot = view.Tub.FindChild("hot_halter");
        var cold = view.Tub.FindChild("cold_halter");
        Until(() => hot.GetComponent<BoxCollider2D>().enabled, 3f, "taps on");
        Tap(hot);
        // 60 seconds, because the hot tap alone has to fill the tub from empty before this alert
        // comes.
        var again = Alert("The temperature is not suitable", 60f);
        // By the Temperature reading, 0.22 is the edge of the suitable band; the same bound is
        // checked after the refill.
        Assert.True(Temperature > 0.22f && Water >= 1f);
        again.OnClickClose();
        Frames(1);
        // Closing the alert empties the tub and sets the thermometer back to -1 (pointer at x
        // 180).
        Assert.True(Temperature == -1f && Water == 0f);
        // Switching between the taps keeps the water in the green band while the tub fills.
        var running = hot;
        Tap(hot);
        for (int i = 0; i < 3000 && Water < 1f; i++)
        {
            // Turning back at ±0.1 leaves a margin inside ±0.22 for the frame the swap takes; 3000
            // frames is the cap.
            if (running == hot && Temperature > 0.1f || running == cold && Temperature < -0.1f)
            {
                running = running == hot ? cold : hot;
                Tap(running);
            }
            else Frames(1);
        }
        Assert.True(Water >= 1f && Mathf.Abs(Temperature) < 0.22f);
        // Once the tub is full, only the running tap can still be tapped.
        Assert.False((running == hot ? cold : hot).GetComponent<BoxCollider2D>().enabled);
        Frames(40);
        // Tapping the running tap off ends the step.
        Tap(running);
        UntilStep(Step.ChangeToy);

        Choose("toy", Step.ChangeToy);

        // Dragging the hands lowers the baby onto its place in the tub.
        var hands = view.transform.FindChild("Hand/Hands");
        Until(() => hands.GetComponent<BoxCollider2D>().enabled, 5f, "hands in");
        // The baby is the last child under parentTrans.
        var baby = view.parentTrans.GetChild(view.parentTrans.childCount - 1);
        var place = view.Character.FindChild("BoyPos");
        Pointer(hands.position, true);
        // Moves the hands by the offset the baby needs to reach BoyPos, plus 0.2 up.
        Vector3 start = hands.position, end = start + place.position - baby.position + new Vector3(0, 0.2f, 0);
        for (int i = 1; i <= 10; i++) Pointer(Vector3.Lerp(start, end, i / 10f), true);
        Pointer(end, false);
        UntilStep(Step.WashHair);

        var face = baby.FindChild("root/hip/body/face");
        Rub("shampoo", face.FindChild("hairCollider"));
        Rub("sprinkler", face.FindChild("hairCollider"));
        Rub("bathfoam", face.FindChild("bodyCollider"));
        Rub("sprinkler", face.FindChild("bodyCollider"));
        // The four rubs pass WashHair, WashBubble, Bath and WashBubble, as the order checked below
        // shows.
        UntilStep(Step.ChangeBlanket, 5f);

        Choose("blanket", Step.ChangeBlanket);

        // Lifting the baby out of the tub carries it to the blanket.
        var boy = view.parentTrans;
        Until(() => boy.GetComponent<BoxCollider2D>().enabled, 5f, "baby can be lifted");
        var lift = boy.position;
        // Pressing on the baby and moving it right by up to 1.5 counts as the lift; the release
        // comes back at the start.
        for (int i = 0; i <= 5; i++) Pointer(lift + Vector3.right * 0.3f * i, true);
        Pointer(lift, false);
        Until(() => boy.parent == view.Character, 3f, "baby on the bed");
        Tap(boy);
        UntilStep(Step.Packbady, 5f);
        // A press while the hands go leaves the baby on the bed, so packing starts with it at its spot.
        Assert.True((boy.position - view.transform.FindChild("PackPos/boy").position).magnitude < 0.01f);

        // Each tap on the flap that can be folded now (the one given a collider) folds it; the third ends the bath.
        var pieces = view.transform.FindChild("ZoomZone/Blanket/1/blanket/root");
        for (int i = 0; i < 3; i++)
        {
            BoxCollider2D flap = null;
            // Only SpriteMesh pieces count as flaps. Waiting each round lets the next flap get its
            // collider after a fold.
            Until(() => (flap = pieces.GetComponentsInChildren<BoxCollider2D>().FirstOrDefault(c => c.enabled && c.GetComponent<SpriteMesh>() != null)) != null, 3f, "flap " + i);
            Tap(flap.transform);
        }
        Until(() => bath.AllDone, 3f, "all done");
        // Take(13) leaves any steps after Packbady out of the check.
        Assert.Equal(new[] { Step.None, Step.CleanTub, Step.ChangeTub, Step.SetWaterTemperature, Step.ChangeToy, Step.PlaceBaby,
            Step.WashHair, Step.WashBubble, Step.Bath, Step.WashBubble, Step.ChangeBlanket, Step.TakeBady, Step.Packbady }, seen.Take(13));

        Frames(30);
        Assert.True(MapScene.Click((RectTransform)ui.AnchorTopRight.FindChild("Done")));
        MapScene.Click((RectTransform)ui.AnchorTopRight.FindChild("Done"));
        Until(() => MapScene.manager != null, 5f, "map");
        // Finishing the bath sets MyLv and rateUs to 1 and adds one to emotionByNew.
        Assert.Equal(1, PlayerPrefs.GetInt("MyLv", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("rateUs", 0));
        Assert.Equal(GameManager.Instance.newEmotionValue + 1, PlayerPrefs.GetInt("emotionByNew", 0));
        World.NoExceptions();
    }

    [Fact]
    public void AFullBarEndsItsStepOnce()
    {
        Open();
        // Two full readings close together, then one more on the full bar, as a towel still rubbing sends them.
        for (int i = 0; i < 3; i++)
        {
            // The first two readings go out in the same frame, the third 30 frames later.
            Messenger.DispatchEvent<float>("EVENT_UIEVENT_SET_PROGRESS", 1f);
            if (i > 0) Frames(30);
        }
        UntilStep(Step.ChangeTub);
        Frames(60);
        // Still at ChangeTub 60 frames on, so the repeated full readings moved the page on only
        // once.
        Assert.Equal(Step.ChangeTub, bath.CurrentStep);
    }

    [Fact]
    public void DurkToysStayLockedUntilTheVideoIsWatched()
    {
        Open();
        // Round 0 refuses the reward and round 1 grants it. The lock must hold, then open.
        for (int granted = 0; granted < 2; granted++)
        {
            PluginManager.Instance.rewardVideoGranted = granted == 1;
            ui.LockDurk.GetComponent<Button>().onClick.Invoke();
            Object.FindObjectOfType<IapPopUp>().OnClickVideo();
            Assert.Equal(granted == 1, UnlockManager.instance.GetFoodContentUnlockStatus("DurkContent"));
            Assert.Equal(granted == 0, ui.LockDurk.activeSelf);
            EngineHost.Step();
        }
    }

    /// <summary>Plays the editor's part for the scene "Bath": the objects its page looks up.</summary>
    static void BuildScene()
    {
        // The test's own FindChild calls use these names and paths; a renamed one makes those
        // lookups give null.
        var canvas = MapScene.Basics().transform;
        bath = World.Go("BathManager").AddComponent<BathManager>();

        var v = World.Go("View").transform;
        view = bath.ViewController = v.gameObject.AddComponent<BathViewController>();
        view.BlanketMat = new Material();
        var zoom = P(v, "ZoomZone");
        P(v, "ZoomInfo", 0, 0.5f).localScale = new Vector3(1.5f, 1.5f, 1);
        foreach (var (path, x, y) in new[] { ("ZoneBedPos1", 0, -6f), ("PackPos/boy", 0, -5), ("Restrict/left", 0, 0), ("Restrict/right", 0, 0),
            ("Hand/ShowPos", -3, 2), ("Hand/HidePos", 0, -9), ("ToolZone", 4, -3), ("ToolZone/ShowPos", 0, 0), ("ToolZone/HidePos", 4, 0) })
            P(v, path, x, y);
        Off(zoom, "Arrow");

        var tub = view.Tub = P(zoom, "Tub", 0, -1.5f);
        var dirt = Add<RenderTexturePainter>(tub, "bathtub/bathtub_dirty");
        dirt.isErase = true;
        foreach (var part in new[] { "bathtub_d", "bathtub_seat", "bathtub_up", "bathtub_toy" })
            Add<SpriteRenderer>(tub, "bathtub/" + part);
        foreach (var ps in new[] { "bathtub/Particle", "bathtub/bathtub_toy/Particle", "PouringWater", "water/water_d/HotWater", "water/water_up/HotWater" })
            Add<ParticleSystem>(tub, ps);
        P(tub, "waterPos");
        Off(tub, "water");
        foreach (var tap in new[] { "hot_halter", "cold_halter" })
        {
            // The taps start with their colliders off, and the first test waits for the hot one to
            // come on. Hot sits at x -2.5, cold at 2.5.
            Add<BoxCollider2D>(tub, tap, tap[0] == 'h' ? -2.5f : 2.5f, 1.5f).enabled = false;
            P(tub, tap + "/handle");
        }

        view.Character = P(zoom, "Character");
        // The baby waits at x 8, and its collider stays off until it may be lifted.
        var boy = view.parentTrans = P(view.Character, "Boy", 8, 0);
        boy.gameObject.AddComponent<BoxCollider2D>().enabled = false;
        Off(boy, "babysh");
        P(view.Character, "BoyPos", 0, -1);

        var hands = Add<SpriteDrag>(v, "Hand/Hands").gameObject;
        var handBox = hands.AddComponent<BoxCollider2D>();
        // A 2 by 2 box, so a press at the hands' position hits it.
        handBox.size = new Vector2(2, 2);
        handBox.enabled = false;
        hands.SetActive(false);

        var blanket = P(zoom, "Blanket", 0, 6);
        foreach (var copy in new[] { "1", "2" })
        {
            var b = Add<Armature>(blanket, copy + "/blanket").transform;
            b.gameObject.AddComponent<Animator>();
            Add<SpriteRenderer>(b, "root/shadow");
            // back gets a SpriteFrame and the three others SpriteMesh, each in _d and _u forms.
            // The packing loop looks for flaps among SpriteMesh pieces only.
            foreach (var part in new[] { "xiapian_d", "zuopian_d_1", "youpian_d_1", "back_d_1" })
                foreach (var path in new[] { part, part.Replace("_d", "_u") }.Select(p => "root/" + part + "/" + p))
                    if (part[0] == 'b') Add<SpriteFrame>(b, path); else Add<SpriteMesh>(b, path);
        }
        P(blanket, "dealedPos");
        foreach (var pos in new[] { "ArrowPos/", "ArrowPos/2nd", "PackedPos/" })
            foreach (var side in new[] { "bottom", "left", "right" }) P(blanket, pos + side);
        Off(blanket, "Arrow");
        Add<ParticleSystem>(blanket, "Particle/Stars");

        view.Tool = P(v, "ToolZone/Tool");
        foreach (var tool in new[] { "towel", "sprinkler", "shampoo", "bathfoam" })
        {
            var t = Add<BoxCollider2D>(view.Tool, tool).gameObject;
            t.AddComponent<SpriteDrag>();
            // The towel is the painter's brush. The sprinkler removes bubbles, while shampoo and
            // bath foam add them.
            if (tool == "towel") dirt.brush = t.transform;
            else if (tool == "sprinkler") t.AddComponent<SpriteRemoveBubbleTool>();
            else t.AddComponent<SpriteAddBubbleTool>().cols = new Collider2D[1];
            t.SetActive(false);
        }

        bath.UIController = ui = World.Go("BathUI", canvas).AddComponent<Image>().gameObject.AddComponent<BathUIController>();
        var u = ui.transform;
        ui.AnchorTop = P(u, "AnchorTop");
        ui.AnchorBottom = P(u, "AnchorBottom");
        ui.AnchorLeft = P(u, "AnchorLeft");
        ui.AnchorTopRight = P(u, "AnchorTopRight");
        ui.Arrow = P(u, "Arrow");
        ui.Gesture = P(u, "Gesture");
        ui.LockDurk = Add<Image>(u, "LockDurk").gameObject;
        // The lock button the Durk test presses.
        ui.LockDurk.AddComponent<Button>().onClick.AddListener(ui.OnLockClick);

        Add<Image>(ui.AnchorTop, "thermograph/Pointer");
        Add<Image>(ui.AnchorTop, "Progress/Bar");
        P(ui.AnchorTop, "ShowPos");
        P(ui.AnchorTop, "HidePos", 0, 200);
        Off(ui.AnchorTop, "thermograph");
        Off(ui.AnchorTop, "Progress");
        Add<Image>(ui.AnchorLeft, "Scale/Pointer");
        P(ui.AnchorLeft, "ShowPos");
        P(ui.AnchorLeft, "HidePos", -200, 0);
        Off(ui.AnchorLeft, "Scale");
        foreach (var arrow in new[] { "Tub", "Tap/hot", "Tap/cold" }) Off(ui.Arrow, arrow);
        foreach (var arrow in new[] { "ChangeTub", "ChangeToy", "ChangeBlanket" }) Off(ui.AnchorBottom, "Arrow/" + arrow);
        foreach (var g in new[] { "BottomPos", "BoyPos", "GirlPos" }) P(ui.Gesture, g);
        Off(ui.Gesture, "gesture");

        // The bar starts at y -300, the same as HidePos; Choose waits for it to reach 0.
        var bar = P(ui.AnchorBottom, "UIBar", 0, -300);
        P(ui.AnchorBottom, "HidePos", 0, -300);
        P(bar, "ShowPos", 300, 0);
        Add<ScrollRect>(bar, "2ndSelectPanel/ScrollView");
        Add<Image>(bar, "2ndSelectPanel/ScrollView/Viewport");
        Off(bar, "2ndSelectPanel");
        foreach (var (name, index) in new[] { ("bathtub", 1), ("toy", 3), ("blanket", 9) })
        {
            var item = Icon(bar, "1stSelectPanel/content/" + name, go => bath.OnClick1stItem(index));
            item.gameObject.AddComponent<UITouchScale>();
            Add<Image>(item, "bg");
            Off(item, "done");
            Add<Image>(bar, name);
            Off(bar, name);
            for (int i = 1; i <= 3; i++)
                Icon(bar, name + "/" + name + "_" + i, name == "bathtub" ? view.ChangeTub : name == "toy" ? view.ChangeToy : (System.Action<GameObject>)view.ChangeBlanket);
        }

        // Done starts at its hidden spot, x 200, the same as DoneHidePos.
        Add<Image>(ui.AnchorTopRight, "Done", 200, 0).gameObject.AddComponent<Button>().onClick.AddListener(bath.ClickDoneBtn);
        P(ui.AnchorTopRight, "DoneHidePos", 200, 0);
        P(ui.AnchorTopRight, "DoneShowPos");
        Off(ui.AnchorTopRight, "Arrow");

        ui.emotionbyBaby = MapScene.Meter(u);
        ui.emotionObj = ui.emotionbyBaby.gameObject.AddComponent<Image>().rectTransform;
    }
}
