/*
 * Drives the feed page end to end in a simulated engine. BuildScene is registered as the "Feed"
 * scene. It builds the FeedView hierarchy from the ViewSpec strings, adds a UI canvas, and links a
 * FeedManager to its view and UI controllers; the static fields keep these for every helper. Each
 * test calls Open to reset the world and load that scene. It then taps, holds or drags tools by
 * hierarchy path, waiting each time until the manager reaches a step with the tool armed. The
 * milk, gruel and juice chains are scripted this way, and the tests check mood, PlayerPrefs,
 * unlock state, traces and the next module.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static World;
using Step = FeedManager.FeedStep;

/// <summary>
/// The Feed page (LV2): pick a food from the choice panel and play its chain of tool steps until
/// the baby is fed; the juice stays locked until its video unlock; Done goes back to the map.
/// </summary>
public class FeedPageTests
{
    /// <summary>
    /// Reassigned by BuildScene each time Open loads the scene, so every helper acts on the current
    /// test's page.
    /// </summary>
    static FeedManager feed;
    static FeedViewController view;
    static FeedUIController ui;
    /// <summary>
    /// The "Tools" node under FeedView; T resolves every path from its parent, the FeedView root.
    /// </summary>
    static Transform tools;

    /// <summary>
    /// The view's hierarchy under "FeedView": "path[@x,y] tokens", where bW,H / BW,H is a box collider
    /// (off / on), d a SpriteDrag (off), sN a SpriteRenderer with order N, p a particle system,
    /// m a SpriteMask and off deactivates the object; ~M, ~J and ~G stand for the three food tool sets, ~B for the milk bottle.
    /// </summary>
    static readonly string[] ViewSpec = {
        "Arrow off", "hand off", "ZoomInfo", "BabyPos@0,3", "Tools/HidePos@20,0",
        "ZoomZone/Choice/MilkPowder@-3,0 B2,2 s30", "ZoomZone/Choice/Juice B2,2 s30", "ZoomZone/Choice/Gruel@3,0 B2,2 s30",
        "ZoomZone/Choice/Juice/lock",
        "~B@0,-2 b1,2 d s11", "~M/Bottle/BoyPos@0,-2", "~B/Cap@0,1 b.6,.4 d s12", "~B/CapPos@1,.5",
        "~B/CapPos2@0,1", "~B/SpoonPos@0,1.5", "~B/WaterBottlePos@.5,2", "~B/water",
        "~B/Powder s off", "~B/milk s", "~B/milk/0 s", "~B/milk/1 s", "~B/milk/2 s",
        "~B/milk/3 s", "~B/naipin_d s", "~B/shadow", "~M/BottleShowPos@-3,0", "~M/BottleShowPos2@-5,0",
        "~M/MilkPowderCan@20,0", "~M/MilkPowderCan/Spoon B.5,.5 d s13", "~M/MilkPowderCan/Spoon/Powder s off", "~M/MilkPowderCan/Spoon/BeginPos",
        "~M/MilkPowderCan/SpoonInitPos@0,.5", "~M/MilkPowderCan/SpoonPos@0,1.5",
        "~M/WaterBottle@20,0 B1,1 d s13", "~M/WaterBottle/Pouring p", "~M/WaterBottle/Slope s", "~M/WaterBottle/Horizontal s",
        "~M/Kettle@20,0 b1,1 d s13", "~M/Kettle/Pouring p", "~M/Bowl@20,0", "~M/Bowl/PourPos@1.5,1", "~M/Bowl/FinalPos",
        "~M/Bowl/ShowPart2Pos@0,-.3", "~M/Bowl/Water/water_1", "~M/Bowl/Water/steam p", "~M/Bowl/part2 s", "~M/Bowl/BottlePos@0,.5",
        "~M/CanShowPos@3,0", "~M/BowlShowPos@1,-2", "~M/MilkPowderCan off", "~M/WaterBottle off", "~M/Kettle off", "~M/Bowl off", "~M/Bottle off",
        "~J@20,0", "~J/Mixer/lidUpPos@0,2", "~J/Mixer/lidDownPos@2,0", "~J/Mixer/Switch@0,-1.5 b.5,.5 s10", "~J/Mixer/Juice/Juice s5 m",
        "~J/Mixer/Juice/juiceTop", "~J/Mixer/Juice/TopPos", "~J/Mixer/Juice/JuicePos", "~J/Mixer/PouringJuice p", "~J/Mixer/lid@0,1 b1,.4 d s10",
        "~J/WaterBottle b1,1 d s10", "~J/WaterBottle/juice", "~J/WaterBottle/juice2", "~J/WaterBottle/pour p", "~J/WaterBottle/juiceInfo",
        "~J/Cup/Boy b1,1 d s10", "~J/Cup/Boy/PourPos@0,1", "~J/Cup/Boy/juice", "~J/Cup/BoyPos@0,-2",
        "~J/MixerPos", "~J/FruitPos@-3,0", "~J/CupShowPos@3,0", "~J/BottlePos@4,-2",
        "~G/Mixer@20,0 b1,1 d", "~G/Mixer/DragPart", "~G/Mixer/MixerSwitch@1,-.5 b.4,.4", "~G/Mixer/lidUpPos@0,1", "~G/Mixer/SpatulaPos@0,1.5",
        "~G/Mixer/VegetablePos", "~G/Mixer/lidDownPos@1,0", "~G/Mixer/lid b1,.3 d s10", "~G/Mixer/MixBase s", "~G/Mixer/MixBase/On s",
        "~G/Mixer/MixBase/Off s", "~G/Mixer/DragPartPos", "~G/vegetable@20,0",
        "~G/Spatula@20,0 b.5,1 d s7", "~G/Spatula/tip", "~G/PotAndHeater@20,0", "~G/PotAndHeater/Heater s", "~G/PotAndHeater/Heater/On s",
        "~G/PotAndHeater/Heater/Off s", "~G/PotAndHeater/Heater/HeaterSwitch b.4,.4", "~G/PotAndHeater/SpatulaPos@0,1",
        "~G/PotAndHeater/SpatulaPos2@.5,1", "~G/PotAndHeater/Steam p", "~G/PotAndHeater/VegetablePos", "~G/chosedPos@-2,0",
        "~G/Bowl@20,0", "~G/Bowl/MixerPos@0,1", "~G/Bowl/GruelPos", "~G/Bowl/SpoonPos@.5,0", "~G/Spoon@20,0 b.5,.5 d", "~G/Spoon/GruelPos",
        "~G/VegetablePos", "~G/HeaterPos@-3,-2", "~G/MixerPos@3,-2", "~G/SpatulaPos@0,-2",
    };

    /// <summary>Finds or makes each part of path under root and gives the last one the spec's pose and parts.</summary>
    static Transform P(Transform root, string spec)
    {
        // Aliases are expanded first, so "~B/Cap@0,1 b.6,.4 d s12" becomes
        // "Tools/MilkPowder/Bottle/Boy/Cap@0,1 b.6,.4 d s12". The first space-separated token
        // holds the path and optional pose, and the rest are component tokens.
        var tokens = Full(spec).Split(' ');
        var at = tokens[0].Split('@');
        Transform t = root;
        // Each path part reuses an existing child or creates a new one. Later specs can therefore
        // add parts to an object built earlier, and shared prefixes map to one node.
        foreach (var part in at[0].Split('/'))
            t = t.FindChild(part) ?? MapScene.Child(t, part).transform;
        // Only x and y are given and z is forced to 0; "@-3,0" gives local position (-3, 0, 0).
        if (at.Length > 1) t.localPosition = new Vector3(F(at[1].Split(',')[0]), F(at[1].Split(',')[1]), 0);
        foreach (var k in tokens.Skip(1))
        {
            // Tokens are tested in order: "off", "d", "p", "m", then anything starting with 's'. A
            // bare "s" gives sorting order 0 and "s30" gives 30. Every remaining token is read as
            // a box collider.
            if (k == "off") t.gameObject.SetActive(false);
            else if (k == "d") t.gameObject.AddComponent<SpriteDrag>().enabled = false;
            else if (k == "p") { t.gameObject.AddComponent<ParticleSystemRenderer>(); t.gameObject.AddComponent<ParticleSystem>(); }
            else if (k == "m") t.gameObject.AddComponent<SpriteMask>();
            else if (k[0] == 's') t.gameObject.AddComponent<SpriteRenderer>().sortingOrder = k.Length > 1 ? (int)F(k.Substring(1)) : 0;
            else
            {
                // For "b.6,.4" the width is read from ".6", after the letter is dropped, and the
                // height from the text after the comma, giving 0.6 by 0.4. A lower-case b leaves
                // the collider disabled until the feed code enables it.
                var box = t.gameObject.AddComponent<BoxCollider2D>();
                box.size = new Vector2(F(k.Substring(1).Split(',')[0]), F(k.Split(',')[1]));
                box.enabled = k[0] == 'B';
            }
        }
        return t;
    }

    /// <summary>
    /// The invariant culture keeps '.' as the decimal separator on any locale and accepts short
    /// forms like ".5".
    /// </summary>
    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
    /// <summary>
    /// ~B is replaced before ~M because its expansion, "~M/Bottle/Boy", still contains the ~M
    /// alias.
    /// </summary>
    static string Full(string path) { return path.Replace("~B", "~M/Bottle/Boy").Replace("~M", "Tools/MilkPowder").Replace("~J", "Tools/FruitJuice").Replace("~G", "Tools/Gruel"); }

    static void BuildScene()
    {
        // Builds the UI half: FeedUI on the shared canvas, with a Done button and its show and
        // hide anchors as siblings under AnchorTopRight. DoneShowPos is given no pose, so it stays
        // at local zero.
        var uiGo = MapScene.Child(MapScene.Basics().transform, "FeedUI");
        var done = P(uiGo.transform, "AnchorTopRight/Done").gameObject;
        done.AddComponent<Image>();
        P(uiGo.transform, "AnchorTopRight/DoneShowPos");
        P(uiGo.transform, "AnchorTopRight/DoneHidePos@200,0");
        var meter = MapScene.Meter(uiGo.transform);
        ui = uiGo.AddComponent<FeedUIController>();
        ui.AnchorTopRight = done.transform.parent;
        ui.emotionbyBaby = meter;
        ui.emotionObj = meter.gameObject.AddComponent<Image>().rectTransform;
        // Done reaches OnClickDone only through a real Button listener, so MapScene.Click goes
        // through the same click path as a tap.
        done.AddComponent<Button>().onClick.AddListener(ui.OnClickDone);

        var root = new GameObject("FeedView").transform;
        // Builds the listed nodes in order. In the list, the "off" entries for the milk tools come
        // after those tools' children.
        foreach (var spec in ViewSpec) P(root, spec);
        for (int i = 0; i < 3; i++)
        {
            // Food index i means 0 for milk powder, 1 for juice and 2 for gruel. Each choice gets
            // an arrow anchor and a particle child.
            string food = "ZoomZone/Choice/" + new[] { "MilkPowder", "Juice", "Gruel" }[i];
            P(root, food + "/ArrowPos@0,1");
            P(root, food + "/particle p");
            // Fruit fi gets a draggable fruit sprite and an InitPos child at (0, i), so the three
            // InitPos nodes sit at heights 0, 1 and 2.
            foreach (var spec in new[] { "fruit b.5,.5 d s10", "InitPos@0," + i, "Chosed" }) P(root, "~J/Fruit/f" + i + "/" + spec);
            // Vegetable vi is placed at x = 2i - 2, giving -2, 0 and 2. Each one gets a CookPart
            // with a disabled collider and sauce sprites under a mask.
            foreach (var spec in new[] { "@" + (2 * i - 2) + ",0", "/a s", "/SpatulaPos", "/CookPart b1,1 s8", "/CookPart/Normal s",
                "/CookPart/sauce s m", "/CookPart/sauce/left s", "/CookPart/sauce/right s", "/CookPart/sauce/final s", "/CookPart/sauce/spoon s" })
                P(root, "~G/vegetable/v" + i + spec);
        }
        // The choice panel and the juice set are hidden only after the loop above has added their
        // per-food children. WaitChoice later expects the feed code to show the panel again.
        P(root, "ZoomZone/Choice off");
        P(root, "~J off");
        tools = root.FindChild("Tools");
        T("~G/Mixer").GetComponent<SpriteDrag>().dragTarget = T("~G/Mixer/DragPart");
        T("~G/Spatula").GetComponent<SpriteDrag>().triggerPos = T("~G/Spatula/tip");

        view = root.gameObject.AddComponent<FeedViewController>();
        view.MilkPowder = T("~M");
        view.FruitJuice = T("~J");
        view.Gruel = T("~G");
        view.parentTrans = root.FindChild("BabyPos");
        view._fruits = Enumerable.Range(0, 3).Select(i => T("~J/Fruit/f" + i + "/fruit")).ToList();
        feed = new GameObject("FeedManager").AddComponent<FeedManager>();
        feed.ViewController = view;
        feed.UIController = ui;
    }

    /// <summary>
    /// Returns null when the node does not exist, as the ?? in P relies on; the gruel wait uses
    /// this before v0(Clone) is created.
    /// </summary>
    static Transform T(string path) { return tools.parent.FindChild(Full(path)); }
    static Transform Choice(string food) { return T("ZoomZone/Choice/" + food); }
    /// <summary>
    /// Col and Drag report whether the collider or SpriteDrag is enabled. Lower-case b and d create
    /// them disabled, so true means the feed code has armed that tool.
    /// </summary>
    static bool Col(string path) { return T(path).GetComponent<Collider2D>().enabled; }
    static bool Drag(string path) { return T(path).GetComponent<SpriteDrag>().enabled; }
    /// <summary>
    /// Compares local positions with Unity's approximate Vector3 equality. Every use passes two
    /// siblings, whose local frames coincide.
    /// </summary>
    static bool At(string path, string pos) { return T(path).localPosition == T(pos).localPosition; }
    /// <summary>
    /// Null whenever no IapPopUp is in the scene; the popup-closed wait depends on that.
    /// </summary>
    static IapPopUp Popup { get { return UnityEngine.Object.FindObjectOfType<IapPopUp>(); } }

    /// <summary>
    /// Appends the current step to the failure text, so a timeout shows where the chain stalled.
    /// </summary>
    static void Wait(Func<bool> cond, string what, float seconds = 20f) { World.Until(cond, seconds, what + " (step " + feed.CurrentStep + ")"); }
    /// <summary>
    /// The step is part of the condition, so a tool armed in an earlier step does not satisfy the
    /// wait.
    /// </summary>
    static void Wait(Step step, Func<bool> cond, string what, float seconds = 20f) { Wait(() => feed.CurrentStep == step && cond(), what, seconds); }

    static void Tap(string path) { MapScene.Tap(T(path).position); }

    /// <summary>Switches a machine on at step and, once it may be, off again.</summary>
    static void OnOff(Step step, string path)
    {
        Wait(step, () => Col(path), path + " on-able");
        Tap(path);
        // This second wait has no step check and a 10-second limit. It passes as soon as the
        // switch collider is enabled after the first tap.
        Wait(() => Col(path), path + " off-able", 10f);
        Tap(path);
    }

    static void Hold(string path, float seconds)
    {
        Pointer(T(path).position, true);
        EngineHost.RunSeconds(seconds);
        Pointer(T(path).position, false);
    }

    /// <summary>Presses on a tool, moves it in ten frames to the (moving) target and lets go there.</summary>
    static void DragTo(string path, Func<Vector3> to)
    {
        // The start point is read once, but the target is read again on every frame, so a moving
        // target such as the mouth is followed.
        Vector3 from = T(path).position;
        Pointer(from, true);
        // i runs from 1 to 10, so the tenth move already lands on the target. A drag from (0,0) to
        // (10,0) passes (1,0), (2,0) ... (10,0) before release.
        for (int i = 1; i <= 10; i++) Pointer(Vector3.Lerp(from, to(), i / 10f), true);
        Pointer(to(), false);
    }

    static void DragTo(string path, string target) { DragTo(path, () => T(target).position); }
    /// <summary>
    /// The feeding target is BabyPos, the node the baby prefab is instantiated under.
    /// </summary>
    static Vector3 Mouth() { return view.parentTrans.position; }

    /// <summary>Opens the page as the map does, sees the task alert close and the choice panel fly in.</summary>
    static void Open()
    {
        World.Reset();
        // The builder is registered before Loading asks for the scene, so the Feed scene is
        // assembled by BuildScene.
        EngineHost.RegisterScene("Feed", BuildScene);
        // The baby's mouth prop and the feeding spot the view looks up.
        var baby = Resources.Load<GameObject>("blackboy").transform;
        P(baby, "root/hip/body/face/mouth_1/mouth_1/bottle_2");
        P(baby, "MousePos");
        // Loads Feed with no delay. The task alert text, the module id and the baby clone under
        // BabyPos are then checked.
        Loading.Create("Feed", 0f);
        var alert = World.Alert("Task 2");
        Assert.Equal("Task 2 Feed the hungry baby.", alert.text);
        Assert.Equal("dailycare1.0_core_baby_feed", ModuleManager.Instance.currentModule);
        Assert.Equal("blackboy(Clone)", view.parentTrans.GetChild(0).name);
        // After 2.9 simulated seconds no step has started yet; only then is the choice panel
        // awaited.
        EngineHost.RunSeconds(2.9f);
        Assert.Equal(Step.None, feed.CurrentStep);
        WaitChoice();
        Assert.Equal(Vector2.zero, ui.emotionObj.anchoredPosition);
    }

    static void WaitChoice()
    {
        var choice = T("ZoomZone/Choice");
        // The panel counts as shown only when it is active and back at local zero, so a panel
        // still flying in does not pass.
        Wait(Step.ChooseFood, () => choice.gameObject.activeSelf && choice.localPosition == Vector3.zero, "choice shown");
    }

    /// <summary>Picks the gruel and runs its chain: vegetable, cooking, mixing and pouring, until the spoon can scoop.</summary>
    static void FeedGruel()
    {
        MapScene.Tap(Choice("Gruel").position);
        // The CookPart collider is built disabled, so this waits until the feed code arms it and
        // the vegetable row has reached VegetablePos.
        Wait(Step.ChooseVegetable, () => Col("~G/vegetable/v0/CookPart") && At("~G/vegetable", "~G/VegetablePos"), "vegetables tappable");
        Tap("~G/vegetable/v0/CookPart");
        // Tapping v0 creates a clone named "v0(Clone)" under the gruel set. T returns null until
        // it exists, so the null check comes before its position is read.
        Wait(Step.CookVegetable, () => T("~G/v0(Clone)") != null && T("~G/v0(Clone)").position == T("~G/chosedPos").position
            && Drag("~G/Spatula") && Col("~G/Spatula"), "spatula draggable");
        DragTo("~G/Spatula", () => T("~G/v0(Clone)").position);
        // The spatula already owns its tip child, so a child count of 2 means it holds one more
        // object.
        Wait(() => Drag("~G/Spatula") && T("~G/Spatula").childCount == 2, "spatula loaded");
        DragTo("~G/Spatula", "~G/PotAndHeater/SpatulaPos");
        // The heater is switched on and off within the same CookVegetable step.
        OnOff(Step.CookVegetable, "~G/PotAndHeater/Heater/HeaterSwitch");
        Wait(Step.FillGruelMixer, () => Col("~G/Mixer/lid"), "gruel lid tappable");
        Tap("~G/Mixer/lid");
        Wait(() => Drag("~G/Spatula") && Col("~G/Spatula") && At("~G/Spatula", "~G/SpatulaPos"), "spatula draggable to the pot");
        DragTo("~G/Spatula", "~G/PotAndHeater/SpatulaPos2");
        Wait(() => Drag("~G/Spatula") && T("~G/Spatula").childCount == 2, "spatula loaded from the pot");
        DragTo("~G/Spatula", "~G/Mixer/SpatulaPos");
        Wait(() => Drag("~G/Mixer/lid"), "gruel lid draggable");
        DragTo("~G/Mixer/lid", "~G/Mixer/lidUpPos");
        OnOff(Step.MixGruel, "~G/Mixer/MixerSwitch");
        Wait(Step.PourGruel, () => Drag("~G/Mixer"), "mixer draggable");
        DragTo("~G/Mixer", "~G/Bowl/MixerPos");
        // The chain stops once the spoon is draggable in EatGruel; eating is left to Spoon.
        Wait(Step.EatGruel, () => Drag("~G/Spoon"), "spoon draggable");
    }

    /// <summary>Scoops the gruel from the bowl and takes the spoon to the mouth.</summary>
    static void Spoon()
    {
        DragTo("~G/Spoon", "~G/Bowl/SpoonPos");
        Wait(() => Drag("~G/Spoon"), "spoon loaded");
        // Passing the method group lets DragTo read BabyPos again on each frame.
        DragTo("~G/Spoon", Mouth);
    }

    /// <summary>Picks the milk and makes it: cap, powder, water, shaking, hot water, until the bottle can go to the bowl.</summary>
    static void MakeMilk()
    {
        MapScene.Tap(Choice("MilkPowder").position);
        Wait(Step.OpenBottleCap, () => Col("~B/Cap"), "cap tappable");
        Tap("~B/Cap");
        Wait(Step.ScoopPowder, () => Drag("~M/MilkPowderCan/Spoon"), "spoon draggable");
        DragTo("~M/MilkPowderCan/Spoon", "~M/MilkPowderCan/SpoonPos");
        Wait(() => Drag("~M/MilkPowderCan/Spoon"), "spoon scooped");
        // Scooping shows as the spoon's Powder sprite, built inactive, being switched on.
        Assert.True(T("~M/MilkPowderCan/Spoon/Powder").gameObject.activeSelf);
        DragTo("~M/MilkPowderCan/Spoon", "~B/SpoonPos");
        Wait(Step.PourWater, () => Drag("~M/WaterBottle") && At("~M/WaterBottle", "~M/CanShowPos"), "water bottle ready");
        // By the water step the powder can has been hidden.
        Assert.False(T("~M/MilkPowderCan").gameObject.activeSelf);
        DragTo("~M/WaterBottle", "~B/WaterBottlePos");
        Wait(() => Drag("~B/Cap") && Col("~B/Cap"), "cap draggable");
        DragTo("~B/Cap", "~B/CapPos2");
        // The bottle's collider is built disabled, so this waits until it is armed and the bottle
        // stands at BottleShowPos.
        Wait(Step.ShakeBottle, () => Col("~B") && At("~M/Bottle", "~M/BottleShowPos"), "bottle pickable");
        Tap("~B");
        EngineHost.RunSeconds(0.7f);
        // Letting go before two seconds of shaking stops it; the bottle has to be held again.
        Hold("~B", 1.5f);
        EngineHost.RunSeconds(1.5f);
        Assert.Equal(Step.ShakeBottle, feed.CurrentStep);
        // 2.2 seconds is longer than the two seconds of shaking, so this hold moves the chain on
        // to BoilMilk.
        Hold("~B", 2.2f);
        Wait(Step.BoilMilk, () => Drag("~M/Kettle") && At("~M/Kettle", "~M/CanShowPos"), "kettle draggable");
        DragTo("~M/Kettle", "~M/Bowl/PourPos");
        // MakeMilk ends here in BoilMilk, with cooling and feeding left to FinishMilk. The
        // disliked-milk case drags to the mouth from this point instead.
        Wait(() => Drag("~B"), "bottle draggable to the bowl");
    }

    /// <summary>Cools the bottle in the bowl, takes it back and to the mouth.</summary>
    static void FinishMilk()
    {
        DragTo("~B", "~M/Bowl");
        // The hand prompt turning on marks when the bottle in the bowl can be taken out with a
        // tap.
        Wait(() => T("hand").gameObject.activeSelf, "take-out prompt", 10f);
        Tap("~B");
        Wait(() => Drag("~B"), "bottle draggable back");
        DragTo("~B", "~M/Bottle/BoyPos");
        Wait(Step.DrinkMilk, () => Drag("~B"), "bottle feedable");
        DragTo("~B", Mouth);
    }

    [Fact]
    public void ChosenFoodRunsItsChainToFeedingAndDoneReturnsToTheMap()
    {
        Open();
        MakeMilk();
        // Traces are cleared between making and finishing, so the eat animation checked below
        // comes from this feed.
        World.traces.Clear();
        FinishMilk();
        // Either eat animation is accepted, so the assertion does not depend on which one the baby
        // plays.
        Assert.Contains(World.traces, t => t == "anim: blackboy(Clone): eat_bottle" || t == "anim: blackboy(Clone): eat_2");
        WaitChoice();
        Assert.False(T("~M/Bottle").gameObject.activeSelf);
        // One feed leaves the mood below 5, so Done has not come and does nothing.
        Assert.InRange(ui.emotionbyBaby.m_curEmotionValue, 0, 4);
        // The click itself lands, but one step later there is no Loading object, so Done did not
        // start a scene change.
        Assert.True(MapScene.Click((RectTransform)ui.AnchorTopRight.FindChild("Done")));
        EngineHost.Step();
        Assert.Null(UnityEngine.Object.FindObjectOfType<Loading>());

        // The second feed always pleases the baby: the gruel chain ends with the mood at 5 or more.
        FeedGruel();
        Spoon();
        Assert.InRange(ui.emotionbyBaby.m_curEmotionValue, 5, 8);
        WaitChoice();

        var doneBtn = ui.AnchorTopRight.FindChild("Done");
        // Done now sits at DoneShowPos, which is local zero under AnchorTopRight.
        Assert.Equal(Vector3.zero, doneBtn.localPosition);
        Assert.True(MapScene.Click((RectTransform)doneBtn));
        // Each key is read with a default of 0, so an unset key fails. Done must store MyLv 2 and
        // set the emotionByNew and rateUs flags to 1.
        Assert.Equal(2, PlayerPrefs.GetInt("MyLv", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("emotionByNew", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("rateUs", 0));
        // Done's scene change must reach the map module within five seconds.
        World.Until(() => ModuleManager.Instance.currentModule == "dailycare1.0_map", 5f, "map entered");
        World.NoExceptions();
    }

    /// <summary>
    /// A first feed rolled to "not" makes the baby angry and ends the food; in its next round the tool
    /// taken to the mouth before it is ready feeds nothing and waits in that step.
    /// </summary>
    static void DislikedThenEarlyAtTheMouth(Action make, Action finish, string tool, Step waiting)
    {
        Open();
        // Seeding Unity's random generator right after Open makes the first feed's roll repeat on
        // every run.
        UnityEngine.Random.InitState(2);
        World.traces.Clear();
        make();
        finish();
        Assert.Contains("anim: blackboy(Clone): eat_2", World.traces);
        WaitChoice();

        make();
        // The tool goes to the mouth straight after the making helper, skipping the finishing
        // steps.
        DragTo(tool, Mouth);
        EngineHost.RunSeconds(5f);
        Assert.Equal(waiting, feed.CurrentStep);
        // The tool is still active five seconds later, so it was not used up.
        Assert.True(T(tool).gameObject.activeSelf);
    }

    [Fact]
    public void ADislikedMilkEndsTheFeedAndTheNextBottleCoolsBeforeTheMouth()
    {
        // MakeMilk leaves the chain in BoilMilk, and a bottle taken to the mouth before cooling
        // must stay in that step.
        DislikedThenEarlyAtTheMouth(MakeMilk, FinishMilk, "~B", Step.BoilMilk);
        World.NoExceptions();
    }

    [Fact]
    public void ADislikedGruelMakesTheBabyAngryAndEndsTheFeedAndTheNextWaitsForAScoop()
    {
        // FeedGruel ends in EatGruel with an empty spoon, so the early drag must leave the step
        // unchanged.
        DislikedThenEarlyAtTheMouth(FeedGruel, Spoon, "~G/Spoon", Step.EatGruel);
        // Scooped, the same spoon feeds the baby.
        Spoon();
        WaitChoice();
        World.NoExceptions();
    }

    [Fact]
    public void JuiceStaysLockedUntilItsVideoUnlockThenItsChainFeedsTheBaby()
    {
        Open();
        var juiceLock = Choice("Juice").FindChild("lock").gameObject;
        MapScene.Tap(Choice("Juice").position);
        // While locked, tapping juice opens the unlock popup under Canvas instead of starting its
        // chain.
        Assert.Equal("Canvas", Popup.transform.parent.name);
        Popup.OnClickVideo();
        EngineHost.RunSeconds(1f);
        // rewardVideoGranted has not been set, so the video is counted but the lock stays and
        // nothing is stored.
        Assert.Equal(1, PluginManager.Instance.rewardVideoCount);
        Assert.True(juiceLock.activeSelf);
        Assert.False(UnlockManager.instance.GetFoodContentUnlockStatus(FeedManager.JUICE_CONTENT));
        Popup.OnClickClose();
        World.Until(() => Popup == null, 2f, "popup closed");
        // A second tap while still locked keeps the step at ChooseFood and the panel in place. It
        // also brings the popup back, which the OnClickVideo below uses.
        MapScene.Tap(Choice("Juice").position);
        EngineHost.RunSeconds(3f);
        Assert.Equal(Step.ChooseFood, feed.CurrentStep);
        Assert.True(Choice("Juice").gameObject.activeInHierarchy);

        PluginManager.Instance.rewardVideoGranted = true;
        Popup.OnClickVideo();
        // One engine step after a granted video, the lock child is hidden and the unlock is
        // stored.
        EngineHost.Step();
        Assert.False(juiceLock.activeSelf);
        Assert.True(UnlockManager.instance.GetFoodContentUnlockStatus(FeedManager.JUICE_CONTENT));

        MapScene.Tap(Choice("Juice").position);
        Wait(Step.OpenJuiceLid, () => Col("~J/Mixer/lid"), "juice lid tappable");
        Tap("~J/Mixer/lid");
        Wait(Step.AddFruit, () => Col("~J/Fruit/f0/fruit"), "fruits draggable");
        // f0 and f1 are dropped in one second apart; f2 is never used.
        DragTo("~J/Fruit/f0/fruit", "~J/Mixer/lidUpPos");
        EngineHost.RunSeconds(1f);
        DragTo("~J/Fruit/f1/fruit", "~J/Mixer/lidUpPos");
        Wait(() => Col("~J/Mixer/lid"), "lid tappable again");
        Tap("~J/Mixer/lid");
        Wait(() => Drag("~J/Mixer/lid"), "lid draggable");
        DragTo("~J/Mixer/lid", "~J/Mixer/lidUpPos");
        OnOff(Step.MixJuice, "~J/Mixer/Switch");
        // Pouring needs both the juice bottle armed and the cup at CupShowPos.
        Wait(Step.PourJuice, () => Drag("~J/WaterBottle") && At("~J/Cup", "~J/CupShowPos"), "juice bottle draggable");
        DragTo("~J/WaterBottle", "~J/Cup/Boy/PourPos");
        Wait(Step.DrinkJuice, () => Drag("~J/Cup/Boy"), "cup feedable");
        DragTo("~J/Cup/Boy", Mouth);
        WaitChoice();
        // After feeding, the juice tool set is hidden again and the choice panel is back.
        Assert.False(T("~J").gameObject.activeSelf);
        World.NoExceptions();
    }
}
