/*
 * Opens the dress-up page for a chosen baby through a Loading into a scene that BuildScene makes
 * in code, then changes clothes, checks mood rolls and locks, and presses Finish. Open resets the
 * world and lets a caller act before the load. It adds clothes renderers to both baby prefabs and
 * makes sure the _1 image of each part exists under streaming assets. BuildScene runs during that
 * load and fills the static dress, view and ui fields. Change opens a category bar, waits for it
 * to settle, taps an icon and returns the clip the baby plays, which is how the tests read each
 * mood roll.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Bone2D;
using Xunit;
using static World;

/// <summary>The Dress-up page (LV3): clothes flying on, the mood rolls, locked icons, Finish saving the dressed baby.</summary>
public class DressupPageTests
{
    internal static DressupManager dress;
    internal static DressupViewController view;
    static DressupUIController ui;

    /// <summary>
    /// Odd ids read the boy and even ids the girl: id 1 gives the boy's BodyPart, id 2 the girl's.
    /// </summary>
    static BodyPart Baby { get { return (GameManager.Instance.curBabyId % 2 == 1 ? view.boyTrans : view.girlTrans).GetComponentInChildren<BodyPart>(); } }
    static int Mood { get { return ui.emotionbyBaby.m_curEmotionValue; } }
    static RectTransform Ui(string icon) { return (RectTransform)ui.firstIconBar.FindChild(icon); }

    /// <summary>
    /// Null when none of the three clips is playing; dressup_1 is the neutral result of a roll.
    /// </summary>
    static string Clip() { return new[] { "dressup_1", "dressup_unhappy", "dressup_happy" }.FirstOrDefault(c => Plays(Baby.transform.parent, c)); }

    /// <summary>Opens the page for the given baby and waits until the first bar is in.</summary>
    internal static void Open(int babyId = 1, System.Action before = null)
    {
        World.Reset();
        // Runs right after the reset, before the prefabs and scene are set up, so a purchase made
        // here is already in place when the page opens.
        if (before != null) before();
        RegisterBaby("blackboy");
        RegisterBaby("blackgirl");
        foreach (var who in new[] { "Boy", "Girl" })
            foreach (var part in new[] { "Cloth", "Onepiece", "Hip", "Shoe" }) Image("Dressup/" + who + "/" + part + "/" + part.ToLower() + "_1.png");
        EngineHost.RegisterScene("Dressup", BuildScene);
        GameManager.Instance.curBabyId = babyId;
        MapScene.manager = null;
        Loading.Create("Dressup", 0f);
        Alert("Task 3");
        // The meter starts 200 to the left of its resting spot and slides in after the first bar.
        Assert.Equal(ui.m_emotionPos + Vector2.left * 200, ui.emotionObj.anchoredPosition);
        World.Until(() => ui.uiBar.anchoredPosition.y == 0f, 5f, "first bar in");
        World.Until(() => ui.emotionObj.anchoredPosition == ui.m_emotionPos, 1f, "meter in");
    }

    /// <summary>Opens a category bar and taps its icon; returns the clip the baby plays.</summary>
    static string Change(string category, string icon)
    {
        Assert.True(MapScene.Click(Ui(category)));
        var list = ui.secondContent.GetChild(0);
        // A bar counts as in once its list sits at x 0 and the second bar is back to scale 1.
        World.Until(() => Mathf.Abs(list.localPosition.x) < 0.01f && ui.secondIconBar.localScale.x == 1f, 3f, category + " bar in");
        Assert.True(MapScene.Click((RectTransform)list.FindChild(icon)));
        return Clip();
    }

    static void Landed(SpriteRenderer part, string url)
    {
        World.Until(() => part.sprite != null && part.sprite.name == url, 1f, url + " on the baby");
        Assert.True(part.gameObject.activeSelf);
    }

    [Fact]
    public void ClothesFlyOnEveryThirdChangeCheersAndFinishSavesTheBabyAndGoesBack()
    {
        Open();
        // DontDestroyOnLoad keeps both saves through the scene change: the boy's old save must be
        // destroyed by Finish, while the girl's must survive.
        var old = new GameObject("old save");
        Object.DontDestroyOnLoad(old);
        GameManager.Instance.savedBoy = old;
        var girl = GameManager.Instance.savedGirl = new GameObject("girl save");
        Object.DontDestroyOnLoad(girl);

        Change("bbIc02", "Onepiece_1");
        // secondContent holds a single list at a time.
        Assert.Single(ui.secondContent.Cast<Transform>());
        Landed(Baby.onepiece, "Dressup/Boy/Onepiece/onepiece_1.png");
        // Putting on a one-piece hides the cloth and the hip.
        Assert.False(Baby.cloth.gameObject.activeSelf || Baby.hip.gameObject.activeSelf);
        Assert.True(view.boyParticles.FindChild("OnePieceParticle").GetComponent<ParticleSystem>().isPlaying);
        // The icon copy that flies to the baby is removed within a second of landing.
        World.Until(() => ui.transform.FindChild("Icon(Clone)") == null, 1f, "flying copy gone");

        // A new top takes the one-piece off; the previous bar is parked.
        var onepieces = ui.secondContent.GetChild(0);
        Change("bbIc01", "Cloth_1");
        // The one-piece list is moved back under the UI root and turned off, not destroyed.
        Assert.Equal(ui.transform, onepieces.parent);
        Assert.False(onepieces.gameObject.activeSelf);
        Landed(Baby.cloth, "Dressup/Boy/Cloth/cloth_1.png");
        Assert.False(Baby.onepiece.gameObject.activeSelf);

        // A boy's third change is always happy, as the mood test also asserts, so Finish can be
        // reached here.
        Assert.Equal("dressup_happy", Change("bbIc03", "Hip_1"));
        Assert.True(Mood >= 5);
        Landed(Baby.hip, "Dressup/Boy/Hip/hip_1.png");
        World.Until(() => ui.buttonFinish.enabled, 2f, "finish shown");

        Finished(ui.buttonFinish, 3);
        // The bars drop back to y -210 before the map loads.
        World.Until(() => ui.uiBar.anchoredPosition.y == -210f, 1.5f, "bars hidden");
        World.Until(() => MapScene.manager != null, 5f, "map");
        Assert.True(old == null);
        // The boy's slot takes the dressed boy; the girl's keeps its own save.
        var saved = GameManager.Instance.savedBoy;
        Assert.False(saved.activeSelf);
        // The saved boy is kept inactive and far away at (3000, 3000, 0), and carries the hip just
        // put on.
        Assert.Equal(new Vector3(3000, 3000, 0), saved.transform.position);
        Assert.True(Plays(saved.transform, "breath"));
        Assert.Equal("Dressup/Boy/Hip/hip_1.png", saved.GetComponentInChildren<BodyPart>(true).hip.sprite.name);
        Assert.True(girl != null && girl == GameManager.Instance.savedGirl);
        World.NoExceptions();
    }

    /// <summary>Each change rolls neutral, unhappy or happy (every boy's third is happy); Finish follows the mood; a missing image changes nothing.</summary>
    [Fact]
    public void MoodRollOfEachChangeForBoyAndGirlAndFinishLimits()
    {
        // Each case is (babyId, own prefix, other prefix, folder). The girl runs first, then the
        // boy, each seeded with 7 before its load.
        foreach (var (babyId, prefix, other, who) in new[] { (2, "gb", "bb", "Girl"), (1, "bb", "gb", "Boy") })
        {
            Random.InitState(7);
            Open(babyId);
            // Only the current baby's first-bar icons show.
            Assert.True(Ui(prefix + "Ic01").gameObject.activeSelf && !Ui(other + "Ic01").gameObject.activeSelf);
            var thirds = 0;
            for (int i = 1; i <= 12; i++)
            {
                int before = Mood;
                // The first icon has no image: the roll still counts, the clothes stay.
                var clip = Change(prefix + "Ic01", i == 1 ? "Cloth_3" : "Cloth_1");
                if (babyId == 1 && i % 3 == 0) Assert.Equal("dressup_happy", clip);
                else if (clip == "dressup_1") Assert.Equal(before, Mood);
                else if (clip == "dressup_unhappy") Assert.True(Mood < before || Mood == 0);
                else Assert.True(clip == "dressup_happy" && (Mood > before || Mood == 9));
                if (i % 3 == 0 && clip == "dressup_happy") thirds++;
                if (Mood >= 5) World.Until(() => ui.buttonFinish.enabled, 2f, "finish shown");
                // A second after the Cloth_3 change, which has no image, the cloth still has no
                // sprite.
                if (i == 1) { EngineHost.RunSeconds(1f); Assert.Null(Baby.cloth.sprite); }
            }
            // Thirds are i = 3, 6, 9 and 12, four in all. A girl gets no rule for them, and with
            // this seed fewer than four are happy.
            Assert.True(babyId == 1 || thirds < 4);
            Landed(Baby.cloth, "Dressup/" + who + "/Cloth/cloth_1.png");
            World.NoExceptions();
        }
        // Finish keeps a higher level and caps the stored mood at 9.
        PlayerPrefs.SetInt("MyLv", 5);
        GameManager.Instance.newEmotionValue = 9;
        Finished(ui.buttonFinish, 5);
    }

    [Fact]
    public void LockedIconsOpenOnlyWhenTheFullVersionIsBought()
    {
        Open();
        var shoes = Ui("bbIc04");
        // bbIc04 is built locked (i % 4 == 3 in BuildScene), so clicking it opens no list.
        MapScene.Click(shoes);
        Assert.Equal(0, ui.secondContent.childCount);
        // Cloth_2 is the locked icon in each list, so this change does nothing and the baby plays
        // no clip.
        Change("bbIc01", "Cloth_2");
        EngineHost.RunSeconds(1f);
        Assert.Null(Baby.cloth.sprite);
        Assert.Null(Clip());

        var shop = Object.Instantiate(Resources.Load<IapPopUp>("IapPopUp"));
        shop.OnClickBuy();
        EngineHost.Step();
        // The first buy fails: it counts as one purchase, the popup stays open and the lock still
        // shows.
        Assert.Equal(1, PluginManager.Instance.purchaseCount);
        Assert.True(shop != null && shoes.FindChild("lock").gameObject.activeSelf);
        PluginManager.Instance.purchaseSucceeds = true;
        shop.OnClickBuy();
        EngineHost.Step();
        // The successful buy closes the popup and sets the full version, which unlocks every
        // ToolIconButton on the page.
        Assert.True(shop == null && UnlockManager.instance.IsFullVersion());
        Assert.False(shoes.FindChild("lock").gameObject.activeSelf);
        Assert.True(ui.GetComponentsInChildren<ToolIconButton>(true).All(b => !b.isLocked));
        Change("bbIc01", "Cloth_2");
        Assert.NotNull(Clip());
        Change("bbIc04", "Shoe_1");
        // shoes[1] is the right shoe, made second in RegisterBaby.
        Landed(Baby.shoes[1], "Dressup/Boy/Shoe/shoe_1.png");

        // Bought before the page opens: the icons start unlocked.
        Open(1, () =>
        {
            PluginManager.Instance.purchaseSucceeds = true;
            Object.Instantiate(Resources.Load<IapPopUp>("IapPopUp")).OnClickBuy();
        });
        Assert.True(ui.GetComponentsInChildren<ToolIconButton>(true).All(b => !b.isLocked));
        World.NoExceptions();
    }

    /// <summary>Writes a stand-in image under the streaming assets when the build has none.</summary>
    static void Image(string path)
    {
        var file = Path.Combine(Application.streamingAssetsPath, path);
        // An existing file is left as it is, so repeat runs copy only the images still absent.
        if (File.Exists(file)) return;
        // File.Copy does not create folders, so the directory is made first.
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.Copy(Path.Combine(Application.streamingAssetsPath, "Bath/bathtub_dirty.png"), file);
    }

    /// <summary>A baby prefab with the clothes renderers on "DressUpInfo"; the one-piece starts off.</summary>
    static void RegisterBaby(string name)
    {
        // Each baby prefab loaded from Resources gets a DressUpInfo child holding the BodyPart.
        var info = World.Go("DressUpInfo", Resources.Load<GameObject>(name).transform).AddComponent<BodyPart>();
        System.Func<string, SpriteRenderer> part = n => World.Go(n, info.transform).AddComponent<SpriteRenderer>();
        info.cloth = part("cloth");
        info.hip = part("hip");
        info.onepiece = part("onepiece");
        // The one-piece starts off, so only cloth and hip show until a one-piece is chosen.
        info.onepiece.gameObject.SetActive(false);
        info.shoes = new[] { part("shoeL"), part("shoeR") };
    }

    static RectTransform Icons(string part, System.Action<GameObject> change)
    {
        var list = Rect(ui.transform, part);
        list.sizeDelta = new Vector2(900, 100);
        // Three icons per list; the second gets true, and that Cloth_2 icon is the one the lock
        // test finds doing nothing until the buy.
        for (int i = 1; i <= 3; i++) Icon(list, part + "_" + i, change, i == 2);
        return list;
    }

    static Transform Spot(float x, float y) { return World.Go("Spot", null, new Vector3(x, y, 0)).transform; }

    static Transform Particles(string name)
    {
        var t = World.Go(name).transform;
        // Each baby gets the same four particle systems; the first test checks OnePieceParticle.
        foreach (var p in new[] { "ClothParticle", "ShoeParticle", "OnePieceParticle", "PantParticle" }) World.Go(p, t).AddComponent<ParticleSystem>();
        return t;
    }

    /// <summary>The scene "Dressup": the objects its page looks up.</summary>
    static void BuildScene()
    {
        var canvas = MapScene.Basics().transform;
        dress = World.Go("DressupManager").AddComponent<DressupManager>();
        view = dress.viewController = World.Go("DressupView").AddComponent<DressupViewController>();
        // The boy stands at x -2 and the girl at 2, each with cloth, hip and shoe spots stacked
        // from 0.5 down to -1.5.
        view.boyTrans = Spot(-2, 0);
        view.girlTrans = Spot(2, 0);
        view.boyClothPos = Spot(-2, 0.5f);
        view.boyHipPos = Spot(-2, -0.5f);
        view.boyShoePos = Spot(-2, -1.5f);
        view.girlClothPos = Spot(2, 0.5f);
        view.girlHipPos = Spot(2, -0.5f);
        view.girlShoePos = Spot(2, -1.5f);
        view.boyParticles = Particles("BoyParticles");
        view.girlParticls = Particles("GirlParticles");

        ui = dress.uiController = Rect(canvas, "DressupUI").gameObject.AddComponent<DressupUIController>();
        ui.boyAboutCloth = World.Go("BoyToggles", ui.transform);
        ui.girlAboutCloth = World.Go("GirlToggles", ui.transform);
        ui.secondIconBar = Rect(ui.transform, "SecondBar");
        ui.secondContent = Rect(ui.secondIconBar, "Content");
        // Boy lists first, then girl lists, each in the order cloth, one-piece, hip, shoe; the
        // first-bar names below depend on this order.
        var cats = new[] {
            ui.boyBodyIcons = Icons("Cloth", view.ChangeBoyCoth), ui.boyDressIcons = Icons("Onepiece", view.ChangeBoyOnepiece),
            ui.boyHipIcons = Icons("Hip", view.ChangeBoyHip), ui.boyShoeIcons = Icons("Shoe", view.ChangeBoyShoe),
            ui.girlBodyIcons = Icons("Cloth", view.ChangeGirlCoth), ui.girlDressIcons = Icons("Onepiece", view.ChangeGirlOnepiece),
            ui.girlHipIcons = Icons("Hip", view.ChangeGirlHip), ui.girlShoeIcons = Icons("Shoe", view.ChangeGirlShoe) };

        ui.uiBar = Rect(ui.transform, "UIBar", 0, -210);
        ui.firstIconBar = Rect(ui.uiBar, "FirstBar");
        // Icon i is named bb for i below 4 and gb after, numbered i % 4 + 1, so i = 5 gives
        // gbIc02. Both shoe icons, i = 3 and 7, get true.
        var ic = cats.Select((bar, i) => Icon(ui.firstIconBar, (i < 4 ? "bb" : "gb") + "Ic0" + (i % 4 + 1), go => ui.ShowSecondIconBar(bar), i % 4 == 3)).ToArray();
        ui.bbIc01 = ic[0]; ui.bbIc02 = ic[1]; ui.bbIc03 = ic[2]; ui.bbIc04 = ic[3];
        ui.gbIc01 = ic[4]; ui.gbIc02 = ic[5]; ui.gbIc03 = ic[6]; ui.gbIc04 = ic[7];

        ui.buttonFinish = Finish(ui.transform, ui.OnClickFinish);
        ui.emotionObj = (RectTransform)(ui.emotionbyBaby = MapScene.Meter(ui.transform)).gameObject.AddComponent<Image>().transform;
    }

}
