using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Step = FeedManager.FeedStep;

/// <summary>
/// The Feed page (LV2): pick a food from the choice panel and play its chain of tool steps until
/// the baby is fed; the juice stays locked until its video unlock; Done goes back to the map.
/// </summary>
public class FeedPageTests
{
    static FeedManager feed;
    static FeedViewController view;
    static FeedUIController ui;
    static Transform tools;

    /// <summary>
    /// The view's hierarchy under "FeedView": "path[@x,y] tokens", where bW,H / BW,H is a box collider
    /// (off / on), d a SpriteDrag (off), sN a SpriteRenderer with order N, p a particle system,
    /// m a SpriteMask and off deactivates the object; ~M, ~J and ~G stand for the three food tool sets.
    /// </summary>
    static readonly string[] ViewSpec = {
        "Arrow off", "hand off", "ZoomInfo", "BabyPos@0,3", "Tools/HidePos@20,0",
        "ZoomZone/Choice/MilkPowder@-3,0 B2,2 s30", "ZoomZone/Choice/Juice B2,2 s30", "ZoomZone/Choice/Gruel@3,0 B2,2 s30",
        "ZoomZone/Choice/Juice/lock",
        // Milk powder
        "~M/Bottle/Boy@0,-2 b1,2 d s11", "~M/Bottle/BoyPos@0,-2", "~M/Bottle/Boy/Cap@0,1 b.6,.4 d s12", "~M/Bottle/Boy/CapPos@1,.5",
        "~M/Bottle/Boy/CapPos2@0,1", "~M/Bottle/Boy/SpoonPos@0,1.5", "~M/Bottle/Boy/WaterBottlePos@.5,2", "~M/Bottle/Boy/water",
        "~M/Bottle/Boy/Powder s off", "~M/Bottle/Boy/milk s", "~M/Bottle/Boy/milk/0 s", "~M/Bottle/Boy/milk/1 s", "~M/Bottle/Boy/milk/2 s",
        "~M/Bottle/Boy/milk/3 s", "~M/Bottle/Boy/naipin_d s", "~M/Bottle/Boy/shadow", "~M/BottleShowPos@-3,0", "~M/BottleShowPos2@-5,0",
        "~M/MilkPowderCan@20,0", "~M/MilkPowderCan/Spoon B.5,.5 d s13", "~M/MilkPowderCan/Spoon/Powder s off", "~M/MilkPowderCan/Spoon/BeginPos",
        "~M/MilkPowderCan/SpoonInitPos@0,.5", "~M/MilkPowderCan/SpoonPos@0,1.5",
        "~M/WaterBottle@20,0 B1,1 d s13", "~M/WaterBottle/Pouring p", "~M/WaterBottle/Slope s", "~M/WaterBottle/Horizontal s",
        "~M/Kettle@20,0 b1,1 d s13", "~M/Kettle/Pouring p", "~M/Bowl@20,0", "~M/Bowl/PourPos@1.5,1", "~M/Bowl/FinalPos",
        "~M/Bowl/ShowPart2Pos@0,-.3", "~M/Bowl/Water/water_1", "~M/Bowl/Water/steam p", "~M/Bowl/part2 s", "~M/Bowl/BottlePos@0,.5",
        "~M/CanShowPos@3,0", "~M/BowlShowPos@1,-2", "~M/MilkPowderCan off", "~M/WaterBottle off", "~M/Kettle off", "~M/Bowl off", "~M/Bottle off",
        // Fruit juice
        "~J@20,0", "~J/Mixer/lidUpPos@0,2", "~J/Mixer/lidDownPos@2,0", "~J/Mixer/Switch@0,-1.5 b.5,.5 s10", "~J/Mixer/Juice/Juice s5 m",
        "~J/Mixer/Juice/juiceTop", "~J/Mixer/Juice/TopPos", "~J/Mixer/Juice/JuicePos", "~J/Mixer/PouringJuice p", "~J/Mixer/lid@0,1 b1,.4 d s10",
        "~J/WaterBottle b1,1 d s10", "~J/WaterBottle/juice", "~J/WaterBottle/juice2", "~J/WaterBottle/pour p", "~J/WaterBottle/juiceInfo",
        "~J/Cup/Boy b1,1 d s10", "~J/Cup/Boy/PourPos@0,1", "~J/Cup/Boy/juice", "~J/Cup/BoyPos@0,-2",
        "~J/MixerPos", "~J/FruitPos@-3,0", "~J/CupShowPos@3,0", "~J/BottlePos@4,-2",
        "~J/Fruit/f0/fruit b.5,.5 d s10", "~J/Fruit/f0/InitPos", "~J/Fruit/f0/Chosed", "~J/Fruit/f1/fruit b.5,.5 d s10",
        "~J/Fruit/f1/InitPos@0,1", "~J/Fruit/f1/Chosed", "~J/Fruit/f2/fruit b.5,.5 d s10", "~J/Fruit/f2/InitPos@0,2", "~J/Fruit/f2/Chosed",
        // Gruel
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
        var tokens = spec.Replace("~M", "Tools/MilkPowder").Replace("~J", "Tools/FruitJuice").Replace("~G", "Tools/Gruel").Split(' ');
        var at = tokens[0].Split('@');
        Transform t = root;
        foreach (var part in at[0].Split('/'))
            t = t.FindChild(part) ?? MapScene.Child(t, part).transform;
        if (at.Length > 1) t.localPosition = new Vector3(F(at[1].Split(',')[0]), F(at[1].Split(',')[1]), 0);
        foreach (var k in tokens.Skip(1))
        {
            if (k == "off") t.gameObject.SetActive(false);
            else if (k == "d") t.gameObject.AddComponent<SpriteDrag>().enabled = false;
            else if (k == "p") { t.gameObject.AddComponent<ParticleSystemRenderer>(); t.gameObject.AddComponent<ParticleSystem>(); }
            else if (k == "m") t.gameObject.AddComponent<SpriteMask>();
            else if (k[0] == 's') t.gameObject.AddComponent<SpriteRenderer>().sortingOrder = k.Length > 1 ? (int)F(k.Substring(1)) : 0;
            else
            {
                var box = t.gameObject.AddComponent<BoxCollider2D>();
                box.size = new Vector2(F(k.Substring(1).Split(',')[0]), F(k.Split(',')[1]));
                box.enabled = k[0] == 'B';
            }
        }
        return t;
    }

    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static void BuildScene()
    {
        var canvas = MapScene.Basics();
        var uiGo = MapScene.Child(canvas.transform, "FeedUI");
        var topRight = MapScene.Child(uiGo.transform, "AnchorTopRight").transform;
        var done = MapScene.Child(topRight, "Done");
        done.AddComponent<Image>();
        MapScene.Child(topRight, "DoneShowPos");
        MapScene.Child(topRight, "DoneHidePos").transform.localPosition = new Vector3(200, 0, 0);
        var meter = MapScene.Meter(uiGo.transform);
        meter.gameObject.AddComponent<Image>();
        ui = uiGo.AddComponent<FeedUIController>();
        ui.AnchorTopRight = topRight;
        ui.emotionbyBaby = meter;
        ui.emotionObj = (RectTransform)meter.transform;
        done.AddComponent<Button>().onClick.AddListener(ui.OnClickDone);

        var root = new GameObject("FeedView").transform;
        foreach (var spec in ViewSpec) P(root, spec);
        for (int i = 0; i < 3; i++)
        {
            string food = "ZoomZone/Choice/" + new[] { "MilkPowder", "Juice", "Gruel" }[i];
            P(root, food + "/ArrowPos@0,1");
            P(root, food + "/particle p");
            string v = "~G/vegetable/v" + i;
            foreach (var spec in new[] { v + "@" + (2 * i - 2) + ",0", v + "/a s", v + "/SpatulaPos", v + "/CookPart b1,1 s8", v + "/CookPart/Normal s",
                v + "/CookPart/sauce s m", v + "/CookPart/sauce/left s", v + "/CookPart/sauce/right s", v + "/CookPart/sauce/final s", v + "/CookPart/sauce/spoon s" })
                P(root, spec);
        }
        P(root, "ZoomZone/Choice off");
        P(root, "~J off");
        tools = root.FindChild("Tools");
        T("Gruel/Mixer").GetComponent<SpriteDrag>().dragTarget = T("Gruel/Mixer/DragPart");
        T("Gruel/Spatula").GetComponent<SpriteDrag>().triggerPos = T("Gruel/Spatula/tip");

        view = root.gameObject.AddComponent<FeedViewController>();
        view.MilkPowder = T("MilkPowder");
        view.FruitJuice = T("FruitJuice");
        view.Gruel = T("Gruel");
        view.parentTrans = root.FindChild("BabyPos");
        view._fruits = new List<Transform> { T("FruitJuice/Fruit/f0/fruit"), T("FruitJuice/Fruit/f1/fruit"), T("FruitJuice/Fruit/f2/fruit") };
        feed = new GameObject("FeedManager").AddComponent<FeedManager>();
        feed.ViewController = view;
        feed.UIController = ui;
    }

    static Transform T(string path) { return tools.FindChild(path); }
    static Transform Choice(string food) { return view.transform.FindChild("ZoomZone/Choice/" + food); }
    static bool Col(string path) { return T(path).GetComponent<Collider2D>().enabled; }
    static bool Drag(string path) { return T(path).GetComponent<SpriteDrag>().enabled; }
    static bool At(string path, string pos) { return T(path).localPosition == T(pos).localPosition; }
    static IapPopUp Popup { get { return UnityEngine.Object.FindObjectOfType<IapPopUp>(); } }

    static void Wait(Func<bool> cond, string what, float seconds = 20f) { World.Until(cond, seconds, what + " (step " + feed.CurrentStep + ")"); }
    static void Wait(Step step, Func<bool> cond, string what, float seconds = 20f) { Wait(() => feed.CurrentStep == step && cond(), what, seconds); }

    static void Pointer(Vector3 world, bool held)
    {
        EngineHost.SetMouse(Camera.main.WorldToScreenPoint(world), held);
        EngineHost.Step();
    }

    static void Tap(string path) { MapScene.Tap(T(path).position); }

    static void Hold(string path, float seconds)
    {
        Pointer(T(path).position, true);
        EngineHost.RunSeconds(seconds);
        Pointer(T(path).position, false);
    }

    /// <summary>Presses on a tool, moves it in ten frames to the (moving) target and lets go there.</summary>
    static void DragTo(string path, Func<Vector3> to)
    {
        Vector3 from = T(path).position;
        Pointer(from, true);
        for (int i = 1; i <= 10; i++) Pointer(Vector3.Lerp(from, to(), i / 10f), true);
        Pointer(to(), false);
    }

    static void DragTo(string path, string target) { DragTo(path, () => T(target).position); }
    static Vector3 Mouth() { return view.parentTrans.position; }

    /// <summary>Opens the page as the map does, sees the task alert close and the choice panel fly in.</summary>
    static void Open()
    {
        World.Reset();
        EngineHost.RegisterScene("Feed", BuildScene);
        // The baby's mouth prop and the feeding spot the view looks up.
        var baby = Resources.Load<GameObject>("blackboy").transform;
        P(baby, "root/hip/body/face/mouth_1/mouth_1/bottle_2");
        P(baby, "MousePos");
        feed = null;
        Loading.Create("Feed", 0f);
        GameTipAlertPopController alert = null;
        World.Until(() => (alert = UnityEngine.Object.FindObjectOfType<GameTipAlertPopController>()) != null, 5f, "task alert");
        Assert.Equal("Task 2 Feed the hungry baby.", alert.text);
        Assert.Equal("dailycare1.0_core_baby_feed", ModuleManager.Instance.currentModule);
        Assert.Equal("blackboy(Clone)", view.parentTrans.GetChild(0).name);
        EngineHost.RunSeconds(2.9f);
        Assert.Equal(Step.None, feed.CurrentStep);
        WaitChoice();
        Assert.Equal(Vector2.zero, ui.emotionObj.anchoredPosition);
    }

    static void WaitChoice()
    {
        var choice = view.transform.FindChild("ZoomZone/Choice");
        Wait(Step.ChooseFood, () => choice.gameObject.activeSelf && choice.localPosition == Vector3.zero, "choice shown");
    }

    [Fact]
    public void ChosenFoodRunsItsChainToFeedingAndDoneReturnsToTheMap()
    {
        Open();
        MapScene.Tap(Choice("MilkPowder").position);
        Wait(Step.OpenBottleCap, () => Col("MilkPowder/Bottle/Boy/Cap"), "cap tappable");
        Tap("MilkPowder/Bottle/Boy/Cap");
        Wait(Step.ScoopPowder, () => Drag("MilkPowder/MilkPowderCan/Spoon"), "spoon draggable");
        DragTo("MilkPowder/MilkPowderCan/Spoon", "MilkPowder/MilkPowderCan/SpoonPos");
        Wait(() => Drag("MilkPowder/MilkPowderCan/Spoon"), "spoon scooped");
        Assert.True(T("MilkPowder/MilkPowderCan/Spoon/Powder").gameObject.activeSelf);
        DragTo("MilkPowder/MilkPowderCan/Spoon", "MilkPowder/Bottle/Boy/SpoonPos");
        Wait(Step.PourWater, () => Drag("MilkPowder/WaterBottle") && At("MilkPowder/WaterBottle", "MilkPowder/CanShowPos"), "water bottle ready");
        Assert.False(T("MilkPowder/MilkPowderCan").gameObject.activeSelf);
        DragTo("MilkPowder/WaterBottle", "MilkPowder/Bottle/Boy/WaterBottlePos");
        Wait(() => Drag("MilkPowder/Bottle/Boy/Cap") && Col("MilkPowder/Bottle/Boy/Cap"), "cap draggable");
        DragTo("MilkPowder/Bottle/Boy/Cap", "MilkPowder/Bottle/Boy/CapPos2");
        Wait(Step.ShakeBottle, () => Col("MilkPowder/Bottle/Boy") && At("MilkPowder/Bottle", "MilkPowder/BottleShowPos"), "bottle pickable");
        Tap("MilkPowder/Bottle/Boy");
        EngineHost.RunSeconds(0.7f);
        // Letting go before two seconds of shaking stops it; the bottle has to be held again.
        Hold("MilkPowder/Bottle/Boy", 1.5f);
        EngineHost.RunSeconds(1.5f);
        Assert.Equal(Step.ShakeBottle, feed.CurrentStep);
        Hold("MilkPowder/Bottle/Boy", 2.2f);
        Wait(Step.BoilMilk, () => Drag("MilkPowder/Kettle") && At("MilkPowder/Kettle", "MilkPowder/CanShowPos"), "kettle draggable");
        DragTo("MilkPowder/Kettle", "MilkPowder/Bowl/PourPos");
        Wait(() => Drag("MilkPowder/Bottle/Boy"), "bottle draggable to the bowl");
        DragTo("MilkPowder/Bottle/Boy", "MilkPowder/Bowl");
        Wait(() => view.transform.FindChild("hand").gameObject.activeSelf, "take-out prompt", 10f);
        Tap("MilkPowder/Bottle/Boy");
        Wait(() => Drag("MilkPowder/Bottle/Boy"), "bottle draggable back");
        DragTo("MilkPowder/Bottle/Boy", "MilkPowder/Bottle/BoyPos");
        Wait(Step.DrinkMilk, () => Drag("MilkPowder/Bottle/Boy"), "bottle feedable");
        World.traces.Clear();
        DragTo("MilkPowder/Bottle/Boy", Mouth);
        Assert.Contains(World.traces, t => t == "anim: blackboy(Clone): eat_bottle" || t == "anim: blackboy(Clone): eat_2");
        WaitChoice();
        Assert.False(T("MilkPowder/Bottle").gameObject.activeSelf);
        // One feed leaves the mood below 5, so Done has not come and does nothing.
        Assert.InRange(ui.emotionbyBaby.m_curEmotionValue, 0, 4);
        Assert.True(MapScene.Click((RectTransform)ui.AnchorTopRight.FindChild("Done")));
        EngineHost.Step();
        Assert.Null(UnityEngine.Object.FindObjectOfType<Loading>());

        // The second feed always pleases the baby: the gruel chain ends with the mood at 5 or more.
        MapScene.Tap(Choice("Gruel").position);
        Wait(Step.ChooseVegetable, () => Col("Gruel/vegetable/v0/CookPart") && At("Gruel/vegetable", "Gruel/VegetablePos"), "vegetables tappable");
        Tap("Gruel/vegetable/v0/CookPart");
        Wait(Step.CookVegetable, () => T("Gruel/v0(Clone)") != null && T("Gruel/v0(Clone)").position == T("Gruel/chosedPos").position
            && Drag("Gruel/Spatula") && Col("Gruel/Spatula"), "spatula draggable");
        DragTo("Gruel/Spatula", () => T("Gruel/v0(Clone)").position);
        Wait(() => Drag("Gruel/Spatula") && T("Gruel/Spatula").childCount == 2, "spatula loaded");
        DragTo("Gruel/Spatula", "Gruel/PotAndHeater/SpatulaPos");
        Wait(() => Col("Gruel/PotAndHeater/Heater/HeaterSwitch"), "heater on-able");
        Tap("Gruel/PotAndHeater/Heater/HeaterSwitch");
        Wait(() => Col("Gruel/PotAndHeater/Heater/HeaterSwitch"), "heater off-able", 10f);
        Tap("Gruel/PotAndHeater/Heater/HeaterSwitch");
        Wait(Step.FillGruelMixer, () => Col("Gruel/Mixer/lid"), "gruel lid tappable");
        Tap("Gruel/Mixer/lid");
        Wait(() => Drag("Gruel/Spatula") && Col("Gruel/Spatula") && At("Gruel/Spatula", "Gruel/SpatulaPos"), "spatula draggable to the pot");
        DragTo("Gruel/Spatula", "Gruel/PotAndHeater/SpatulaPos2");
        Wait(() => Drag("Gruel/Spatula") && T("Gruel/Spatula").childCount == 2, "spatula loaded from the pot");
        DragTo("Gruel/Spatula", "Gruel/Mixer/SpatulaPos");
        Wait(() => Drag("Gruel/Mixer/lid"), "gruel lid draggable");
        DragTo("Gruel/Mixer/lid", "Gruel/Mixer/lidUpPos");
        Wait(Step.MixGruel, () => Col("Gruel/Mixer/MixerSwitch"), "mixer on-able");
        Tap("Gruel/Mixer/MixerSwitch");
        Wait(() => Col("Gruel/Mixer/MixerSwitch"), "mixer off-able", 10f);
        Tap("Gruel/Mixer/MixerSwitch");
        Wait(Step.PourGruel, () => Drag("Gruel/Mixer"), "mixer draggable");
        DragTo("Gruel/Mixer", "Gruel/Bowl/MixerPos");
        Wait(Step.EatGruel, () => Drag("Gruel/Spoon"), "spoon draggable");
        DragTo("Gruel/Spoon", "Gruel/Bowl/SpoonPos");
        Wait(() => Drag("Gruel/Spoon"), "spoon loaded");
        DragTo("Gruel/Spoon", Mouth);
        Assert.InRange(ui.emotionbyBaby.m_curEmotionValue, 5, 8);
        WaitChoice();

        var doneBtn = ui.AnchorTopRight.FindChild("Done");
        Assert.Equal(Vector3.zero, doneBtn.localPosition);
        Assert.True(MapScene.Click((RectTransform)doneBtn));
        Assert.Equal(2, PlayerPrefs.GetInt("MyLv", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("emotionByNew", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("rateUs", 0));
        World.Until(() => ModuleManager.Instance.currentModule == "dailycare1.0_map", 5f, "map entered");
        World.NoExceptions();
    }

    [Fact]
    public void JuiceStaysLockedUntilItsVideoUnlockThenItsChainFeedsTheBaby()
    {
        Open();
        var juiceLock = Choice("Juice").FindChild("lock").gameObject;
        Assert.True(juiceLock.activeSelf);
        MapScene.Tap(Choice("Juice").position);
        Assert.NotNull(Popup);
        Assert.Equal("Canvas", Popup.transform.parent.name);
        Popup.OnClickVideo();
        EngineHost.RunSeconds(1f);
        Assert.Equal(1, PluginManager.Instance.rewardVideoCount);
        Assert.True(juiceLock.activeSelf);
        Assert.False(UnlockManager.instance.GetFoodContentUnlockStatus(FeedManager.JUICE_CONTENT));
        Popup.OnClickClose();
        World.Until(() => Popup == null, 2f, "popup closed");
        MapScene.Tap(Choice("Juice").position);
        EngineHost.RunSeconds(3f);
        Assert.Equal(Step.ChooseFood, feed.CurrentStep);
        Assert.True(Choice("Juice").gameObject.activeInHierarchy);

        PluginManager.Instance.rewardVideoGranted = true;
        Popup.OnClickVideo();
        EngineHost.Step();
        Assert.False(juiceLock.activeSelf);
        Assert.True(UnlockManager.instance.GetFoodContentUnlockStatus(FeedManager.JUICE_CONTENT));

        MapScene.Tap(Choice("Juice").position);
        Wait(Step.OpenJuiceLid, () => Col("FruitJuice/Mixer/lid"), "juice lid tappable");
        Tap("FruitJuice/Mixer/lid");
        Wait(Step.AddFruit, () => Col("FruitJuice/Fruit/f0/fruit"), "fruits draggable");
        DragTo("FruitJuice/Fruit/f0/fruit", "FruitJuice/Mixer/lidUpPos");
        EngineHost.RunSeconds(1f);
        DragTo("FruitJuice/Fruit/f1/fruit", "FruitJuice/Mixer/lidUpPos");
        Wait(() => Col("FruitJuice/Mixer/lid"), "lid tappable again");
        Tap("FruitJuice/Mixer/lid");
        Wait(() => Drag("FruitJuice/Mixer/lid"), "lid draggable");
        DragTo("FruitJuice/Mixer/lid", "FruitJuice/Mixer/lidUpPos");
        Wait(Step.MixJuice, () => Col("FruitJuice/Mixer/Switch"), "switch on-able");
        Tap("FruitJuice/Mixer/Switch");
        Wait(() => Col("FruitJuice/Mixer/Switch"), "switch off-able", 10f);
        Tap("FruitJuice/Mixer/Switch");
        Wait(Step.PourJuice, () => Drag("FruitJuice/WaterBottle") && At("FruitJuice/Cup", "FruitJuice/CupShowPos"), "juice bottle draggable");
        DragTo("FruitJuice/WaterBottle", "FruitJuice/Cup/Boy/PourPos");
        Wait(Step.DrinkJuice, () => Drag("FruitJuice/Cup/Boy"), "cup feedable");
        DragTo("FruitJuice/Cup/Boy", Mouth);
        WaitChoice();
        Assert.False(T("FruitJuice").gameObject.activeSelf);
        World.NoExceptions();
    }
}
