/*
 * Runs the bedtime scene: it starts the view controller's setup coroutine, and once loading is
 * removed it registers the module, shows the scene lock, and may show a rate-us popup before the
 * task prompt. After the tip closes, the drag hint and a voice line play. StartChangeDiaper hands
 * control to the diaper controller by sliding the shared container sideways and then starting that
 * game. Unlock callbacks are forwarded to the UI controller.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class BedTimeManager : GamePageManager
{
    /// <summary>
    /// Set in Awake, so it holds the most recently awakened instance.
    /// </summary>
    public static BedTimeManager Instance;
    [Space]

    public BedTimeUIController uiController;
    public BedTimeViewController viewController;
    public DiaperViewController diaperViewController;
    public Transform container;

    void Awake()
    {
        Instance = this;
    }

    protected override void Init()
    {
        viewController.StartCoroutine(viewController.Init());
    }

    protected override void OnLoadingRemoved()
    {
        // The second argument is true only when ads have not been removed by in-app purchase.
        ModuleManager.Instance.EnterModule("dailycare1.0_core_baby_sleep", !PluginManager.Instance.IsAdRemovedByIAP);

        ShowSceneLock("BedTime", () =>
        {
            if(!UnlockManager.instance.GetRateused())
            {
                // A stored count of 0 disables the prompt entirely, because only positive values
                // are advanced.
                int time = PlayerPrefs.GetInt("RateusTime", 0);
                if (time > 0)
                {
                    // The count moves 1→2→…→6 over five scene entries; on the sixth it is reset to
                    // 1 and the popup appears. For example, a stored 5 becomes 6, and the next
                    // entry shows the popup.
                    if (time == 6)
                    {
                        RateUsPopUp popPref = Instantiate(Resources.Load<RateUsPopUp>("RateUsPopUp"));
                        popPref.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
                        popPref.transform.localScale = Vector3.one;
                        popPref.transform.localPosition = Vector3.zero;
                        PlayerPrefs.SetInt("RateusTime", 1);
                        PlayerPrefs.Save();
                        popPref.OnClose = () =>
                        {
                            StartGame();
                        };
                        // Returning here defers StartGame until the popup's OnClose fires, so the
                        // task tip never overlaps the rating popup.
                        return;
                    }
                    else
                    {
                        PlayerPrefs.SetInt("RateusTime", ++time);
                        PlayerPrefs.Save();
                    }
                }
            }
            StartGame();

        });
    }

    void StartGame()
    {
        GameTipAlertPopController.CreateAlert().Show("Task 4 Coax the baby to sleep.", () =>
        {
            viewController.ShowIKDragTip();
            AudioManager.Instance.PlaySoundEffect("VO/bedroom/1 - They slept like angles", 1, .5f);
        });
    }

    public void StartChangeDiaper(bool boyOrGirl)
    {
        uiController.HideBottomBar();
        diaperViewController.Init(boyOrGirl);

        // The diaper game starts only when the slide completes: 0.5 s delay plus 2.5 s of
        // movement, about 3 s after the call.
        container.DOLocalMoveX(-11.2f, 2.5f).SetDelay(.5f)
            .SetEase(Ease.InOutCubic)
            .OnComplete(() => diaperViewController.StartGame());
    }

    protected override void OnUnlockContents()
    {
        uiController.UnlockIcons();
    }

    protected override void OnUnlockLevels()
    {
        uiController.UnlockLevels();
    }
}
