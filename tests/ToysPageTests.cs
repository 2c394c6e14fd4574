/*
 * These tests drive the Toys page (LV6) on a "Toy" scene that BuildScene assembles in code.
 * BuildScene stores the ToysManager, the view and the UI in static fields that every helper reads,
 * so each test calls Open first. The flow follows ScenarioState: from Start the camera moves from
 * (0, -3, -10) to (0, 0, -10) and the toys fly in. A tapped toy moves to PlayPos while the others
 * hide. Tools are dragged and swung at the toy until the progress bar fills, and the page reaches
 * Over with Finish and the close button shown. Close replaces the whole games set with a fresh
 * one.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static World;
using State = ScenarioState;

/// <summary>The Toys page (LV6): each toy's play and ending, the locked toys' unlocks, a fresh set on close, Finish.</summary>
public class ToysPageTests
{
    /// <summary>
    /// These are set each time BuildScene runs and are replaced when the scene is built again.
    /// </summary>
    static ToysManager toys;
    static ToysViewController view;
    static ToysUIController ui;
    static readonly Vector3 CameraStart = new Vector3(0, -3, -10);

    /// <summary>
    /// Lookups go through the current view.games, so after Close they find the fresh set and not
    /// the destroyed one.
    /// </summary>
    static Transform G(string path) { return view.games.FindChild(path); }
    /// <summary>
    /// The bar's width grows with progress, and Rub treats 379 or more as full.
    /// </summary>
    static RectTransform Bar { get { return (RectTransform)ui.AnchorTop.FindChild("Progress/Bar"); } }
    static State Cur { get { return toys.SceneState.CurState; } }
    static IapPopUp Popup { get { return Object.FindObjectOfType<IapPopUp>(); } }

    static void Tap(string path) { MapScene.Tap(G(path).position); }

    /// <summary>Opens the page (scene lock lifted) and waits for the task alert and the toys.</summary>
    static void Open()
    {
        // The scene builder is registered after Reset, which clears the engine. Clearing
        // MapScene.manager lets the Bear test detect the map's return by waiting for a non-null
        // manager.
        World.Reset();
        EngineHost.RegisterScene("Toy", BuildScene);
        UnlockManager.instance.SaveMapSceneUnlocked("PlayToys");
        MapScene.manager = null;
        Loading.Create("Toy", 0f);
        Alert("Task 6");
        Assert.Equal(CameraStart, view.cameraTrans.position);
        Assert.Equal(State.Start, Cur);
        ToysLand();
    }

    /// <summary>Waits for the camera close-up and for the last toy to land.</summary>
    static void ToysLand()
    {
        // The camera close-up is checked first. After 1.2 s the last toy rests at (4.5, -3, 0),
        // which is where BuildScene puts Toy04: -4.5 + 3 × 3.
        World.Until(() => Cur == State.ToysFlyIn, 6f, "toys fly in");
        Assert.Equal(new Vector3(0, 0, -10), view.cameraTrans.position);
        EngineHost.RunSeconds(1.2f);
        Assert.Equal(new Vector3(4.5f, -3, 0), G("Toys/Toy04").position);
    }

    static void AtPlaySpot(string path)
    {
        var toy = G(path);
        // At the play spot, the toy must also be the only active child of its parent.
        World.Until(() => (toy.position - G("PlayPos").position).magnitude < 0.01f, 2f, path + " at the play spot");
        Assert.Equal(1, toy.parent.Cast<Transform>().Count(t => t.gameObject.activeSelf));
    }

    /// <summary>Brings the tool, once shown, to the toy and swings it there until the bar is full.</summary>
    static void Rub(string name)
    {
        // SpriteDrag is read so that the swinging can stop once the tool's drag turns off.
        var tool = G("Tools/" + name);
        var drag = tool.GetComponent<SpriteDrag>();
        World.Until(() => tool.gameObject.activeInHierarchy, 3f, name + " shown");
        Vector3 from = tool.position, toy = G("PlayPos").position;
        Pointer(from, true);
        Assert.True(Bar.parent.gameObject.activeSelf);
        // Five steps with i/5 from 0.2 to 1 bring the pointer from the tool onto the toy.
        for (int i = 1; i <= 5; i++) Pointer(Vector3.Lerp(from, toy, i / 5f), true);
        // At most 40 alternating swings of ±0.5 around the toy, stopping early once the drag is
        // disabled.
        for (int i = 0; i < 40 && drag.enabled; i++) Pointer(toy + Vector3.right * (i % 2 == 0 ? 0.5f : -0.5f), true);
        Pointer(toy, false);
        World.Until(() => Bar.sizeDelta.x >= 379, 1f, name + " bar full");
        // A reading that comes once the bar is full counts nothing more.
        Messenger.DispatchEvent<float>("EVENT_UIEVENT_SET_PROGRESS", 1f);
        World.Until(() => !tool.gameObject.activeSelf, 2f, name + " put away");
    }

    static void Ends()
    {
        // Finish starts at x = 60 (see World.Finish) and must slide in to −60. The close button
        // must show, the mood must be at least 5, and the baby must play select_happy.
        World.Until(() => ui.buttonFinish.enabled, 6f, "finish shown");
        Assert.Equal(State.Over, Cur);
        Assert.Equal(-60f, ((RectTransform)ui.buttonFinish.transform).anchoredPosition.x);
        Assert.True(view.closeBtn.activeSelf);
        Assert.True(ui.emotionbyBaby.m_curEmotionValue >= 5);
        Assert.True(Plays(view.parentTrans, "select_happy"));
    }

    /// <summary>Taps the close button and waits for the fresh set to land.</summary>
    static void Close()
    {
        // The old set is kept so that, one frame after the swap, its destruction can be checked
        // through Unity's null comparison.
        var played = view.games;
        MapScene.Tap(view.closeBtn.transform.position);
        World.Until(() => view.games != played, 2f, "fresh set");
        EngineHost.Step();
        Assert.True(played == null);
        Assert.False(view.closeBtn.activeSelf);
        // Every toy in the fresh set must be active again before it lands.
        Assert.True(G("Toys").Cast<Transform>().All(t => t.gameObject.activeSelf));
        ToysLand();
    }

    [Fact]
    public void BearPlayFillsThreeBarsThenFinishGoesBackToMap()
    {
        Open();
        Assert.True(Plays(view.parentTrans, "toy_breath"));
        Tap("Toys/Toy02");
        AtPlaySpot("Toys/Toy02");
        // Each of the bear's three states has its own tool, and the close button stays hidden
        // between the bars.
        foreach (var (tool, state) in new[] { ("Tool01", State.BearClearAsh), ("Tool02", State.BearClearGarbage), ("Tool03", State.BearCarding) })
        {
            World.Until(() => Cur == state, 3f, state.ToString());
            Rub(tool);
            Assert.False(view.closeBtn.activeSelf);
        }
        Ends();

        // Finishing level 6 stores MyLv 6, and the page returns to the map.
        Finished(ui.buttonFinish, 6);
        World.Until(() => MapScene.manager != null, 5f, "map");
        World.NoExceptions();
    }

    [Fact]
    public void MusicEndsByItselfCloseDealsAFreshSetAndATappedBlockEnds()
    {
        Open();
        // The music toy needs no tool: it reaches Over on its own after about 2 s at the play
        // spot.
        Tap("Toys/Toy04");
        AtPlaySpot("Toys/Toy04");
        Assert.Equal(State.CombinMusicToy, Cur);
        EngineHost.RunSeconds(2f);
        Assert.False(view.closeBtn.activeSelf);
        Ends();
        Close();

        // The blocks box, opened by a granted video, shows its blocks; the tapped one plays and ends.
        PluginManager.Instance.rewardVideoGranted = true;
        Tap("Toys/Toy03");
        Popup.OnClickVideo();
        Tap("Toys/Toy03");
        AtPlaySpot("Toys/Toy03");
        var bt = G("Blocks/bt02");
        // bt02 lands at x = −4 + 4 × 1 = 0 on the blocks' row.
        World.Until(() => bt.gameObject.activeInHierarchy && bt.position == new Vector3(0, -3, 0), 2f, "blocks landed");
        // Tapping the box again while its blocks are out changes nothing.
        Tap("Toys/Toy03");
        Assert.True(G("Toys/Toy03").gameObject.activeSelf && bt.gameObject.activeSelf);
        Tap("Blocks/bt02");
        AtPlaySpot("Blocks/bt02");
        Assert.False(G("Toys/Toy03").gameObject.activeSelf);
        Ends();
        World.NoExceptions();
    }

    [Fact]
    public void LockedToysOpenOnlyByAGrantedVideoOrTheFullVersion()
    {
        // A refused video is still counted, but it leaves the popup, the lock, the toys_ball
        // unlock and the state as they were.
        Open();
        Assert.True(view.lock1.activeSelf && view.lock2.activeSelf);
        Tap("Toys/Toy01");
        var popup = Popup;
        Assert.Equal("Canvas", popup.transform.parent.name);
        popup.OnClickVideo();
        EngineHost.Step();
        Assert.Equal(1, PluginManager.Instance.rewardVideoCount);
        Assert.True(popup != null && view.lock1.activeSelf && !UnlockManager.instance.GetFoodContentUnlockStatus("toys_ball"));
        Assert.Equal(State.ToysFlyIn, Cur);

        // A granted video closes the popup and lifts only the first lock.
        PluginManager.Instance.rewardVideoGranted = true;
        popup.OnClickVideo();
        EngineHost.Step();
        Assert.True(popup == null && !view.lock1.activeSelf && view.lock2.activeSelf && UnlockManager.instance.GetFoodContentUnlockStatus("toys_ball"));
        Assert.Equal(State.ToysFlyIn, Cur);

        // The balloon: a tool swung away from the toy fills nothing; two bars filled at the toy end it, floating up.
        Tap("Toys/Toy01");
        AtPlaySpot("Toys/Toy01");
        var tool = G("Tools/Tool04");
        World.Until(() => tool.gameObject.activeInHierarchy, 3f, "Tool04 shown");
        Vector3 from = tool.position;
        // Twenty swings right at the tool's own spot must leave the bar empty.
        for (int i = 0; i < 20; i++) Pointer(from + Vector3.right * (i % 2 == 0 ? 0.5f : -0.5f), true);
        Pointer(from, false);
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(0f, Bar.sizeDelta.x);
        Rub("Tool04");
        Assert.Equal(State.BalloonAirInflation, Cur);
        Rub("Tool05");
        Ends();
        // The balloon ends by floating up to y = 2.
        Assert.Equal(2f, G("Toys/Toy01").position.y, 3);

        // The blocks box: the shop stand-in refuses first, then buying the full version lifts every lock.
        Close();
        Assert.True(!view.lock1.activeSelf && view.lock2.activeSelf);
        Tap("Toys/Toy03");
        Popup.OnClickBuy();
        EngineHost.Step();
        // A failed purchase leaves the popup and the second lock in place. A successful one closes
        // the popup and sets the full version.
        Assert.True(Popup != null && view.lock2.activeSelf && !UnlockManager.instance.IsFullVersion());
        PluginManager.Instance.purchaseSucceeds = true;
        Popup.OnClickBuy();
        EngineHost.Step();
        Assert.True(Popup == null && !view.lock2.activeSelf && UnlockManager.instance.IsFullVersion());
        Tap("Toys/Toy03");
        AtPlaySpot("Toys/Toy03");
        World.NoExceptions();
    }

    /// <summary>
    /// The 2D collider is what lets taps at the object's position hit it.
    /// </summary>
    static Transform Box(string name, Transform parent, float x, float y)
    {
        return World.Go(name, parent, new Vector3(x, y, 0)).AddComponent<BoxCollider2D>().transform;
    }

    /// <summary>The scene "Toy": the objects its page looks up.</summary>
    static void BuildScene()
    {
        // Toys are placed at x = −4.5, −1.5, 1.5, 4.5 on y = −3, and Toy01 and Toy03 get a "lock"
        // child. The blocks sit at −4, 0 and 4 and start hidden. The five tools wait hidden at
        // (4.5, 2), each with a SpriteDrag. PlayPos is at (0, 1).
        var canvas = MapScene.Basics().transform;
        var cam = Camera.main.transform;
        cam.position = CameraStart;
        toys = World.Go("ToysManager").AddComponent<ToysManager>();
        view = toys.ViewController = World.Go("ToysView").AddComponent<ToysViewController>();
        view.cameraTrans = cam;
        view.closePos = World.Go("ClosePos").transform;
        view.parentTrans = World.Go("BabyPos", null, new Vector3(-4, 2, 0)).transform;
        view.closeBtn = Box("CloseBtn", null, 5.5f, 4).gameObject;
        view.games = World.Go("games").transform;
        var set = World.Go("Toys", view.games).transform;
        for (int i = 1; i <= 4; i++)
        {
            var toy = Box("Toy0" + i, set, -4.5f + 3 * (i - 1), -3);
            if (i == 1 || i == 3) World.Go("lock", toy);
        }
        var blocks = World.Go("Blocks", view.games);
        for (int i = 1; i <= 3; i++) Box("bt0" + i, blocks.transform, -4 + 4 * (i - 1), -3);
        blocks.SetActive(false);
        var tools = World.Go("Tools", view.games).transform;
        for (int i = 1; i <= 5; i++)
        {
            var tool = Box("Tool0" + i, tools, 4.5f, 2).gameObject;
            tool.AddComponent<SpriteDrag>();
            tool.SetActive(false);
        }
        World.Go("PlayPos", view.games, new Vector3(0, 1, 0));

        ui = toys.UIController = World.Go("ToysUI", canvas).AddComponent<ToysUIController>();
        ui.AnchorTop = World.Go("AnchorTop", ui.transform).transform;
        // The progress bar starts hidden, and Rub expects it to show on the first press. HidePos
        // sits 200 units above ShowPos.
        var progress = Rect(ui.AnchorTop, "Progress");
        Rect(progress, "Bar");
        progress.gameObject.SetActive(false);
        World.Go("ShowPos", ui.AnchorTop);
        World.Go("HidePos", ui.AnchorTop, new Vector3(0, 200, 0));
        ui.buttonFinish = Finish(ui.transform, ui.OnClickFinish);
        // The emotion object is the mood meter's own transform, given an Image.
        ui.emotionObj = (RectTransform)(ui.emotionbyBaby = MapScene.Meter(ui.transform)).gameObject.AddComponent<Image>().transform;
    }
}
