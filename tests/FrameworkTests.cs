/*
 * Covers the map page's scene lock, the full-version purchase and three standalone widgets, each
 * test rebuilding its world after World.Reset. OpenPage registers a lock-overlay prefab, loads the
 * map module and returns the page manager. The lock tests drive the IapPopUp through a declined
 * and a granted video, and through a failed and a successful purchase; PluginManager flags choose
 * each outcome. The widget tests build a canvas directly with EngineHost.BuildScene and check
 * scroll buttons, a filled progress bar, the mood meter's limits and pointer, and a bobbing arrow.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Scene lock, the shop's full-version purchase, and the shared widgets.</summary>
public class FrameworkTests
{
    /// <summary>The map page with the lock overlay and unlock popup prefabs registered.</summary>
    static GamePageManager OpenPage()
    {
        World.Reset();
        // Registers the overlay as a resource named ScenLockedController, with its mask image and
        // lock button filled in before the page loads it.
        EngineHost.RegisterResource("ScenLockedController", MapScene.Prefab("ScenLockedController", go =>
        {
            var lockUi = go.AddComponent<ScenLockedController>();
            lockUi.mask = MapScene.Child(go.transform, "mask").AddComponent<Image>();
            lockUi.lockBtn = MapScene.Child(go.transform, "lockBtn").transform;
            lockUi.lockBtn.gameObject.AddComponent<Button>();
        }));
        Loading.Create("SelectLv", 0f);
        // Loading SelectLv must reach the map module within five seconds, or the wait fails.
        World.Until(() => ModuleManager.Instance.currentModule == "dailycare1.0_map", 5f, "map entered");
        return GamePageManager.gamePageInstance;
    }

    [Fact]
    public void SceneLockRefusesTheVideoThenOpensThePageWhenGranted()
    {
        var page = OpenPage();
        int opened = 0;
        // The callback counts how often the page is opened.
        page.ShowSceneLock("BedTime", () => opened++);
        World.Until(() => Object.FindObjectOfType<IapPopUp>() != null, 3f, "unlock offer");
        var overlay = Object.FindObjectOfType<ScenLockedController>();
        Assert.Equal("BedTime", overlay.unlockId);
        Assert.True(overlay.lockBtn.GetComponent<Button>().enabled);

        // Without a granted reward the video is counted, but nothing unlocks and the overlay
        // stays.
        Object.FindObjectOfType<IapPopUp>().OnClickVideo();
        EngineHost.RunSeconds(1f);
        Assert.Equal(1, PluginManager.Instance.rewardVideoCount);
        Assert.Equal(0, opened);
        Assert.False(UnlockManager.instance.GetMapSceneUnlocked("BedTime"));
        Assert.NotNull(Object.FindObjectOfType<ScenLockedController>());

        PluginManager.Instance.rewardVideoGranted = true;
        Object.FindObjectOfType<IapPopUp>().OnClickVideo();
        // Unity's == null also holds for a destroyed object, so this waits for the overlay to be
        // destroyed.
        World.Until(() => overlay == null, 2f, "overlay removed");
        Assert.Equal(1, opened);
        Assert.True(UnlockManager.instance.GetMapSceneUnlocked("BedTime"));
        // Only the requested scene is unlocked; CareFor stays locked.
        Assert.False(UnlockManager.instance.GetMapSceneUnlocked("CareFor"));

        // BedTime is unlocked now, so the callback runs at once, with no popup and no engine step.
        page.ShowSceneLock("BedTime", () => opened++);
        Assert.Equal(2, opened);
        World.NoExceptions();
    }

    [Fact]
    public void BoughtFullVersionRemovesTheLockAndUnlocksEverything()
    {
        var page = OpenPage();
        int opened = 0;
        page.ShowSceneLock("PlayToys", () => opened++);
        World.Until(() => Object.FindObjectOfType<IapPopUp>() != null, 3f, "unlock offer");

        // purchaseSucceeds has not been set, so this first buy leaves the full version off and the
        // page closed.
        Object.FindObjectOfType<IapPopUp>().OnClickBuy();
        EngineHost.RunSeconds(0.5f);
        Assert.False(UnlockManager.instance.IsFullVersion());
        Assert.Equal(0, opened);

        PluginManager.Instance.purchaseSucceeds = true;
        Object.FindObjectOfType<IapPopUp>().OnClickBuy();
        World.Until(() => Object.FindObjectOfType<ScenLockedController>() == null, 2f, "overlay removed");
        Assert.Equal(1, opened);
        Assert.True(UnlockManager.instance.IsFullVersion());
        // The full version also reports the juice content and the other map scenes as unlocked,
        // and the popup is gone.
        Assert.True(UnlockManager.instance.GetFoodContentUnlockStatus("JuiceContent"));
        Assert.True(UnlockManager.instance.GetMapSceneUnlocked("CareFor"));
        Assert.Null(Object.FindObjectOfType<IapPopUp>());
        World.NoExceptions();
    }

    [Fact]
    public void ScrollButtonsMoveTheScrollRectByAThird()
    {
        World.Reset();
        ScrollRect scroll = null;
        Button left = null, right = null;
        EngineHost.BuildScene(() =>
        {
            var canvas = MapScene.Basics();
            scroll = MapScene.Child(canvas.transform, "scroll").AddComponent<ScrollRect>();
            // One button per direction, each a Button plus a ScrollButtonController pointed at the
            // same ScrollRect.
            foreach (var dir in new[] { ScrollButtonController.Direction.LeftBtn, ScrollButtonController.Direction.RightBtn })
            {
                var go = MapScene.Child(canvas.transform, dir.ToString());
                var button = go.AddComponent<Button>();
                var ctl = go.AddComponent<ScrollButtonController>();
                ctl.scrollRect = scroll;
                ctl.direction = dir;
                if (dir == ScrollButtonController.Direction.LeftBtn) left = button; else right = button;
            }
        });
        EngineHost.Step();
        // A left click at position 0 leaves it at 0.
        left.onClick.Invoke();
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(0f, scroll.horizontalNormalizedPosition);
        right.onClick.Invoke();
        EngineHost.RunSeconds(0.5f);
        // One right click moves the position to 0.3, checked to three decimals.
        Assert.Equal(0.3f, scroll.horizontalNormalizedPosition, 3);
        right.onClick.Invoke();
        // Two clicks in the same frame must settle beyond 0.55 after half a second.
        right.onClick.Invoke();
        EngineHost.RunSeconds(0.5f);
        Assert.True(scroll.horizontalNormalizedPosition > 0.55f);
        // With the ScrollRect disabled, a left click leaves the position unchanged.
        scroll.enabled = false;
        left.onClick.Invoke();
        EngineHost.RunSeconds(0.5f);
        Assert.True(scroll.horizontalNormalizedPosition > 0.55f);
    }

    [Fact]
    public void ProgressBarArrowAndMoodMeterWidgets()
    {
        World.Reset();
        ProgressBar bar = null;
        Transform arrow = null;
        EmotionProgress meter = null;
        EngineHost.BuildScene(() =>
        {
            var canvas = MapScene.Basics();
            bar = MapScene.Child(canvas.transform, "bar").AddComponent<ProgressBar>();
            bar.bar = MapScene.Child(bar.transform, "fill").AddComponent<Image>();
            arrow = World.Go("arrow", null, new Vector3(0, 1, 0)).transform;
            arrow.gameObject.AddComponent<ArrowMove>();
            meter = MapScene.Meter(canvas.transform);
        });
        EngineHost.Step();
        // After the first frame the bar image is Filled, and setting progress sets fillAmount
        // directly.
        Assert.Equal(Image.Type.Filled, bar.bar.type);
        bar.progress = 0.4f;
        Assert.Equal(0.4f, bar.bar.fillAmount);

        // The meter starts at a value of 1 or 2.
        Assert.InRange(meter.m_curEmotionValue, 1, 2);
        meter.ValueByAwalys(3);
        Assert.Equal(meter.p4.position, meter.pointer.transform.position);
        // The test expects 12 to leave the value at 3. Adding 9 to 3 then gives 9, and subtracting
        // 20 stops at 0.
        meter.ValueByAwalys(12);
        Assert.Equal(3, meter.m_curEmotionValue);
        meter.valueAddByAwalys(9);
        Assert.Equal(9, meter.m_curEmotionValue);
        meter.valueSubByAwalys(20);
        Assert.Equal(0, meter.m_curEmotionValue);
        // After 20 seconds at 0, the pointer has settled at p1's height.
        EngineHost.RunSeconds(20f);
        Assert.Equal(meter.p1.position.y, meter.pointer.transform.position.y, 3);
        meter.GoToHappy();
        Assert.InRange(meter.m_curEmotionValue, 5, 8);
        int happy = meter.m_curEmotionValue;
        // A second GoToHappy keeps the happy value it already has.
        meter.GoToHappy();
        Assert.Equal(happy, meter.m_curEmotionValue);

        float top = 0f;
        // Tracks the highest y over 30 frames: the arrow starting at y = 1 peaks at 1.1 and stays
        // between 1 and 1.1.
        for (int i = 0; i < 30; i++) { EngineHost.Step(); top = Mathf.Max(top, arrow.position.y); }
        Assert.Equal(1.1f, top, 2);
        Assert.True(arrow.position.y >= 1f && arrow.position.y <= 1.1f);
        World.NoExceptions();
    }
}
