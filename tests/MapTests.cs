using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The map scene "SelectLv" as the host builds it: opening, level taps, Loading, menu, rate-us.</summary>
public class MapTests
{
    /// <summary>
    /// The colour a locked level icon is expected to show: 100/255 on each channel, with alpha left
    /// at 1 by the three-argument Color constructor.
    /// </summary>
    static readonly Color Grey = new Color(100f / 255f, 100f / 255f, 100f / 255f);

    /// <summary>
    /// The order matters: Reset clears prefs, so the prefs are written after it and before
    /// Loading.Create, which lets the map read them when it loads. A zero delay starts the load at
    /// once.
    /// </summary>
    static SelectLvManager OpenMap(int myLv = 0, int mood = 0)
    {
        World.Reset();
        PlayerPrefs.SetInt("MyLv", myLv);
        PlayerPrefs.SetInt("emotionByNew", mood);
        Loading.Create("SelectLv", 0f);
        World.Until(() => ModuleManager.Instance.currentModule == "dailycare1.0_map", 5f, "map entered");
        return MapScene.manager;
    }

    /// <summary>
    /// This reads through MapScene.manager on each access, so after a reload it reports the new
    /// map's meter rather than the first one's.
    /// </summary>
    static int Mood { get { return MapScene.manager.selectLvUiController.emotionProgress.m_curEmotionValue; } }

    [Fact]
    public void MapOpensWithBabyMoodAndLockedLevels()
    {
        // MyLv 0 with mood 7 gives a baby spawned as the first child at the origin and playing
        // lv_happy, grey icons for levels 2 and 6, and an unhappy bear.
        var map = OpenMap(0, 7);
        var baby = map.parentObj.transform.GetChild(0);
        Assert.Equal("blackboy(Clone)", baby.name);
        Assert.Equal(Vector3.zero, baby.localPosition);
        Assert.Equal(7, Mood);
        Assert.Equal(7, GameManager.Instance.newEmotionValue);
        Assert.True(World.Plays(baby, "lv_happy"));
        Assert.Equal(Grey, map.m_lv2M.color);
        Assert.Equal(Grey, map.m_lv6S.color);
        Assert.True(World.Plays(map.playBearTrans, "toy_bear_unhappy"));
        World.NoExceptions();
    }

    [Fact]
    public void LevelUnlockFollowsMyLv()
    {
        // With MyLv 2, level 2 is lit, level 4 stays grey, and level 3 brightens over time with
        // its particle playing. Mood 1 leaves the baby in lv_unhappy.
        var map = OpenMap(2, 1);
        Assert.Equal(Color.white, map.m_lv2M.color);
        Assert.Equal(Grey, map.m_lv4M.color);
        World.Until(() => map.m_lv3M.color.r == 1f, 10f, "LV3 brightened");
        Assert.True(map.m_lv3P.isPlaying);
        Assert.True(Animator.StringToHash("lv_unhappy") == map.parentObj.transform.GetChild(0).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash);

        // With MyLv 5 the pref still reads 5 right after entry and becomes 6 only within the next
        // 10 s, together with level 6's unlock effects.
        map = OpenMap(5);
        Assert.Equal(5, PlayerPrefs.GetInt("MyLv", 0));
        World.Until(() => PlayerPrefs.GetInt("MyLv", 0) == 6, 10f, "LV6 unlock stored");
        Assert.Equal(Color.white, map.m_lv6Ar.color);
        Assert.True(map.m_lv6P.isPlaying);
    }

    [Fact]
    public void RateUsPopUpAfterSixWinsUnlessRated()
    {
        // A stored count of 6 wins shows the popup under "Canvas" and resets the count to 0.
        World.Reset();
        PlayerPrefs.SetInt("rateUs", 6);
        Loading.Create("SelectLv", 0f);
        World.Until(() => Object.FindObjectOfType<RateUsPopUp>() != null, 5f, "rate-us popup");
        Assert.Equal(0, PlayerPrefs.GetInt("rateUs", -1));
        Assert.Equal("Canvas", Object.FindObjectOfType<RateUsPopUp>().transform.parent.name);

        // The same count with rateUsOk set shows no popup.
        World.Reset();
        PlayerPrefs.SetInt("rateUs", 6);
        PlayerPrefs.SetInt("rateUsOk", 1);
        Loading.Create("SelectLv", 0f);
        World.Until(() => ModuleManager.Instance.currentModule == "dailycare1.0_map", 5f, "map entered");
        Assert.Null(Object.FindObjectOfType<RateUsPopUp>());
    }

    [Fact]
    public void TapOnOpenLevelLoadsItsSceneAndLockedLevelDoesNothing()
    {
        // With MyLv 1, level 3 is locked and level 1 is open. The voice clip is registered under
        // the path the map loads, so its play shows up as the trace "audio: map bath".
        var map = OpenMap(1);
        var voice = AudioClip.Create("map bath", 1000, 1, 1000, false);
        EngineHost.RegisterResource("VO/map/map bath", voice);
        // Cleared so the assertions below see only what the taps produce.
        World.traces.Clear();
        MapScene.Tap(MapScene.levels[3].position);
        EngineHost.RunSeconds(2f);
        Assert.Null(Object.FindObjectOfType<Loading>());
        Assert.DoesNotContain(World.traces, t => t.StartsWith("scene: ") || t == "audio: map bath");

        // Tapping the open level plays its voice at once. The Loading appears only after more than
        // 0.8 s and within the following second.
        MapScene.Tap(MapScene.levels[1].position);
        Assert.Contains("audio: map bath", World.traces);
        // A second level tapped during the wait loads nothing more.
        MapScene.Tap(MapScene.levels[2].position);
        EngineHost.RunSeconds(0.8f);
        Assert.Null(Object.FindObjectOfType<Loading>());
        World.Until(() => Object.FindObjectOfType<Loading>() != null, 1f, "Loading created");
        EngineHost.RunSeconds(0.1f);
        // Exactly one Loading exists, aimed at "Bath", and the host then reports that the scene is
        // not available.
        Assert.Equal("Bath", Assert.Single(Object.FindObjectsOfType<Loading>()).nextScene);
        World.Until(() => World.traces.Contains("scene: Scene 'Bath' is not available here"), 3f, "Bath asked");
    }

    [Fact]
    public void ReturningToMapAnimatesTheMoodChange()
    {
        // The map is entered at mood 3, and then emotionByNew is raised to 5 and the map is
        // reloaded after a 1.5 s Loading delay.
        var map = OpenMap(1, 3);
        Assert.False(GameManager.Instance.isFirstInGmae);
        // A page's finish stores the raised mood and goes back to the map through Loading.
        PlayerPrefs.SetInt("emotionByNew", 5);
        Loading.Create("SelectLv", 1.5f);
        // A changed manager with no Loading left means the new map has finished loading.
        World.Until(() => MapScene.manager != map && Object.FindObjectOfType<Loading>() == null, 5f, "map reloaded");
        // The meter starts from the old value 3 and animates up to 5. Marks are indexed by mood
        // value, so value 5 ends on p6 (index 5).
        Assert.Equal(3, Mood);
        World.Until(() => Mood == 5, 3f, "mood raised");
        Assert.Equal(5, GameManager.Instance.newEmotionValue);
        var pointer = MapScene.manager.selectLvUiController.emotionProgress.pointer.transform;
        World.Until(() => Mathf.Abs(pointer.position.y - MapScene.manager.selectLvUiController.emotionProgress.p6.position.y) < 0.01f, 3f, "pointer moved");
        World.NoExceptions();
    }

    [Fact]
    public void MoodPointerStopsOnTheStoredMoodWhenANewMoveCutsInAndDecaysWithTimeAway()
    {
        // The marks array is indexed by mood value: marks[7] is p8.
        var m = OpenMap(0, 9).selectLvUiController.emotionProgress;
        var marks = new[] { m.p1, m.p2, m.p3, m.p4, m.p5, m.p6, m.p7, m.p8, m.p9, m.p10 };
        // A nine-second fall is cut short by a jump, and then by a happy move.
        m.valueSubByAwalys(9);
        // The jump to 7 cuts into the fall from 9, so after 9.5 s the pointer rests on marks[7]
        // and not on a lower mark.
        m.ValueByAwalys(7);
        EngineHost.RunSeconds(9.5f);
        Assert.Equal(marks[7].position.y, m.pointer.transform.position.y, 2);
        m.ValueByAwalys(9);
        m.valueSubByAwalys(9);
        m.GoToHappy();
        EngineHost.RunSeconds(9.5f);
        // After the three stacked moves the test pins only the range 5 to 8, and the pointer must
        // sit on that value's mark.
        Assert.InRange(m.m_curEmotionValue, 5, 8);
        Assert.Equal(marks[m.m_curEmotionValue].position.y, m.pointer.transform.position.y, 2);

        // The first entry of a session loses a point for each 50 minutes since the saved time.
        int now = (int)(System.DateTime.Now.Ticks * 0.0000001f / 60f);
        // Reset makes the next entry the first of a session again. 120 minutes at one point per 50
        // minutes is 2 points, so 5 becomes 3.
        World.Reset();
        PlayerPrefs.SetInt("emotionByNew", 5);
        PlayerPrefs.SetInt("emotionTime", now - 120);
        Loading.Create("SelectLv", 0f);
        World.Until(() => ModuleManager.Instance.currentModule == "dailycare1.0_map", 5f, "map entered");
        Assert.Equal(3, Mood);
    }

    [Fact]
    public void SettingsMenuFansOutTogglesMusicResetsAndOpensPopups()
    {
        OpenMap(3);
        var menu = MapScene.menu;
        var shopPos = new Vector2(0, -120);
        // While the menu is closed, the shop button sits stacked on the menu button and a click on
        // it does not land.
        Assert.Equal(menu.btnMenu.anchoredPosition, menu.btnShop.anchoredPosition);
        Assert.False(MapScene.Click(menu.btnShop));

        Assert.True(MapScene.Click(menu.btnMenu));
        EngineHost.RunSeconds(0.7f);
        // After opening the menu and waiting 0.7 s, the shop button sits at (0, -120) and its
        // Button is enabled.
        Assert.Equal(shopPos, menu.btnShop.anchoredPosition);
        Assert.True(menu.btnShop.GetComponent<Button>().enabled);

        // Muting writes audio 0, sets the listener volume to 0 and swaps to the off button, and
        // the off button restores audio 1.
        Assert.True(MapScene.Click(menu.btnMusic));
        EngineHost.RunSeconds(0.7f);
        Assert.Equal(0, PlayerPrefs.GetInt("audio", 1));
        Assert.Equal(0f, AudioListener.volume);
        Assert.False(menu.btnMusic.gameObject.activeSelf);
        Assert.True(MapScene.Click(menu.btnMusicOff));
        EngineHost.RunSeconds(0.7f);
        Assert.Equal(1, PlayerPrefs.GetInt("audio", 0));

        // Cancel keeps MyLv at 3. OK sets it to 0 immediately, with no extra frame run.
        Assert.True(MapScene.Click(menu.btnReset));
        World.Until(() => Object.FindObjectOfType<ConfirmPopUpController>() != null, 2f, "confirm popup");
        Object.FindObjectOfType<ConfirmPopUpController>().OnClickCancel();
        EngineHost.Step();
        Assert.Equal(3, PlayerPrefs.GetInt("MyLv", 0));
        Assert.True(MapScene.Click(menu.btnReset));
        World.Until(() => Object.FindObjectOfType<ConfirmPopUpController>() != null, 2f, "confirm popup");
        Object.FindObjectOfType<ConfirmPopUpController>().OnClickOk();
        Assert.Equal(0, PlayerPrefs.GetInt("MyLv", 3));

        Assert.True(MapScene.Click(menu.btnShop));
        World.Until(() => Object.FindObjectOfType<IapPopUp>() != null, 2f, "shop popup");
        Assert.True(MapScene.Click(menu.btnRateus));
        World.Until(() => Object.FindObjectOfType<RateUsPopUp>() != null, 2f, "rate popup");

        // Closing the menu stacks the shop button back on the menu button and disables it.
        Assert.True(MapScene.Click(menu.btnMenu));
        EngineHost.RunSeconds(0.7f);
        Assert.Equal(menu.btnMenu.anchoredPosition, menu.btnShop.anchoredPosition);
        Assert.False(menu.btnShop.GetComponent<Button>().enabled);
        World.NoExceptions();
    }

    [Fact]
    public void RateUsPopUpRatesThenClosesAndReportsIt()
    {
        // The popup is instantiated directly, with only the scene basics and no map, and it is
        // fully scaled after 1 s of its opening.
        World.Reset();
        EngineHost.BuildScene(() => MapScene.Basics());
        var popUp = Object.Instantiate(Resources.Load<RateUsPopUp>("RateUsPopUp"));
        bool closed = false;
        popUp.OnClose = () => closed = true;
        EngineHost.RunSeconds(1f);
        Assert.Equal(Vector3.one, popUp.container.localScale);

        // One rate tap reports once to the SDK, stores rateUsOk and marks the unlock manager as
        // rated.
        popUp.OnClickRateUs();
        Assert.Equal(1, PluginManager.Instance.internalSDk.rateUsCount);
        Assert.Equal(1, PlayerPrefs.GetInt("rateUsOk", 0));
        Assert.True(UnlockManager.instance.GetRateused());

        // A second close while the first is still running must leave no exception. The removal
        // runs the OnClose callback.
        popUp.OnClickClose();
        popUp.OnClickClose();
        World.Until(() => popUp == null, 2f, "popup removed");
        Assert.True(closed);
        World.NoExceptions();
    }
}
