/*
 * Runs the toy-play scene as a small state machine. A SimulationState holds the current and queued
 * ScenarioState. GoToNextState moves the queued state into current, or uses an explicit one, then
 * starts the StateManager coroutine, which acts once on the current state and often calls
 * GoToNextState again. Taps reach OnSelectClick through OnDown while a toy may be picked, and the
 * chosen toy's animation ends by jumping into that toy's states. Filled progress bars report back
 * through DoProgressAbout, which counts finished tools until the Over state plays an ending chosen
 * by m_overType.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;

public class ToysManager : GamePageManager
{
    /// <summary>
    /// Number of filled progress bars the bear needs before DoProgressAbout moves to Over.
    /// </summary>
    private static readonly int BEAR_COUNT = 3;
    /// <summary>
    /// Number of filled progress bars the balloon needs before DoProgressAbout moves to Over.
    /// </summary>
    private static readonly int BALL_COUNT = 2;
    /// <summary>
    /// Assigned in Init; ToysUIController reads SceneState through it and calls DoProgressAbout on
    /// it.
    /// </summary>
    public static ToysManager Instance;
    private SimulationState m_SceneState;
    public SimulationState SceneState
    {
        get { return m_SceneState; }
    }

    /// <summary>
    /// True while a toy may be picked. It is set when the fly-in ends or on reStart, and cleared
    /// when Toy01, Toy02, Toy04 or a bt button is chosen.
    /// </summary>
    private bool m_isSelect;
    /// <summary>
    /// Together with m_isSelect, this stops OnDown from routing taps to OnSelectClick once a toy is
    /// chosen; only reStart clears it.
    /// </summary>
    private bool m_selected;
    /// <summary>
    /// Running counts of finished tools; each goes back to 0 when its target count is reached.
    /// </summary>
    private int m_bearCountCur;
    private int m_ballCountCur;
    /// <summary>
    /// Passed to PlayOverAni: 1 after the bear, 2 after the balloon, 3 after music, the caller's
    /// value from DoBulidAbout, and 0 after reStart.
    /// </summary>
    private int m_overType;
    [Space(20)]
    public ToysViewController ViewController;
    public ToysUIController UIController;

    //判断是否可以点击玩具
    private bool m_isClickToy;

    /// <summary>
    /// Leaves m_isSelect false, so taps select nothing until the fly-in finishes. Nothing starts
    /// the state machine here; OnLoadingRemoved does that after the tip alert.
    /// </summary>
    protected override void Init()
    {
        Instance = this;
        m_SceneState = new SimulationState();
        m_SceneState.CurState = ScenarioState.Start;
        m_SceneState.NextState = ScenarioState.CameraCloseTo;
        m_bearCountCur = 0;
        m_ballCountCur = 0;
        m_isClickToy = true;

        ViewController.Init();
    }

    /// <summary>
    /// Resets the same fields as Init plus the selection flags and m_overType. Unlike the first
    /// run, selection is opened at once rather than after the fly-in, and the machine starts
    /// without waiting for any popup.
    /// </summary>
    public void reStart()
    {
        ViewController.NewGamesObj();
        m_SceneState.CurState = ScenarioState.Start;
        m_SceneState.NextState = ScenarioState.CameraCloseTo;
        m_bearCountCur = 0;
        m_ballCountCur = 0;
        m_isSelect = true;
        m_selected = false;
        m_overType = 0;
        m_isClickToy = true;
        StartCoroutine(StateManager());
    }

    /// <summary>
    /// Steps run in this order: enter the module, show the scene lock, then the tip alert. Only
    /// after the alert's callback does the emotion panel slide back to the position
    /// ToysUIController saved, and StateManager start.
    /// </summary>
    protected override void OnLoadingRemoved()
    {
        ModuleManager.Instance.EnterModule("dailycare1.0_core_baby_babyplay", !PluginManager.Instance.IsAdRemovedByIAP);
        ShowSceneLock("PlayToys", () =>
        {
            GameTipAlertPopController.CreateAlert().Show(@"Task 6 Toy time~Cheer the baby up!", () =>
            {
                UIController.emotionObj.DOAnchorPos(UIController.m_emotionPos, 1f, false);
                StartCoroutine(StateManager());
            });
        });
    }

    protected override void OnUnlockContents()
    {
        // Both unlock hooks hide the same two lock objects.
        ViewController.lock1.SetActive(false);
        ViewController.lock2.SetActive(false);
    }

    protected override void OnUnlockLevels()
    {
        ViewController.lock1.SetActive(false);
        ViewController.lock2.SetActive(false);
    }

    /// <summary>
    /// Each run handles CurState once. States with no case here (SelectToys, BalloonClear,
    /// BearClearAsh, BuildingBlock, MusicToy and others) do nothing, so they stay current until a
    /// progress event, a toy pick or DoMusicAbout/DoBulidAbout moves on. Trace from Init:
    /// Cur=Start, Next=CameraCloseTo; Start calls GoToNextState(ToysFlyIn), giving
    /// Cur=CameraCloseTo, Next=ToysFlyIn; after the camera move, Cur=ToysFlyIn with SelectToys
    /// queued.
    /// </summary>
    IEnumerator StateManager(float delay = 0)
    {
        yield return new WaitForSeconds(delay);
        switch (m_SceneState.CurState)
        {
            case ScenarioState.Start:
                GoToNextState(ScenarioState.ToysFlyIn);
                break;
            case ScenarioState.CameraCloseTo:
                ViewController.DoCameraCloseTo(() =>
                {
                    GoToNextState(ScenarioState.SelectToys);
                });
                break;
            case ScenarioState.ToysFlyIn:
                ViewController.DoToysFlyIn(null, () =>
                {
                    m_isSelect = true;
                });
                break;
            // Picking Toy02 leaves Cur=Bear and Next=BearClearAsh. This call therefore makes
            // BearClearAsh current and queues Over, so the Bear case actually enters the cleaning
            // step. Balloon works the same way with BalloonClear.
            case ScenarioState.Bear:
                GoToNextState(ScenarioState.Over);
                break;
            case ScenarioState.Balloon:
                GoToNextState(ScenarioState.Over);
                break;
            case ScenarioState.Over:
                CleanToysOver();
                break;
        }
    }

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so index 0 to 3 picks one of the four
    /// clips.
    /// </summary>
    public void CleanToysOver()
    {
        string[] str = new string[] { "4 - Perfect", "5 - wow", "6 - Good Job", "7 - Great Job" };
        int a = Random.Range(0, str.Length);
        AudioManager.Instance.PlaySoundEffect("VO/dress/" + str[a]);//好
        ViewController.PlayOverAni(m_overType);
    }

    /// <summary>
    /// Passing Over as curState bypasses the queued state, so Over runs straight away whatever was
    /// current.
    /// </summary>
    public void DoMusicAbout()
    {
        m_overType = 3;
        GoToNextState(ScenarioState.Over, ScenarioState.Over);
    }

    public void DoBulidAbout(int type)
    {
        m_overType = type;
        GoToNextState(ScenarioState.Over, ScenarioState.Over);
    }

    /// <summary>
    /// ToysUIController calls this when a bar reaches full width. The two checks test different
    /// states, so for any single state at most one branch runs; in other states nothing happens.
    /// </summary>
    public void DoProgressAbout()
    {
        if (m_SceneState.CurState == ScenarioState.BearClearAsh
            || m_SceneState.CurState == ScenarioState.BearCarding
            || m_SceneState.CurState == ScenarioState.BearClearGarbage)
        {
            ViewController.DoBearCleanTool(() =>
            {
                // Example: three bars fill in bear states, taking the count 1, 2, 3. At 3 it
                // resets to 0 and the queued Over becomes current.
                m_bearCountCur++;
                if (m_bearCountCur == BEAR_COUNT)
                {
                    m_bearCountCur = 0;
                    m_overType = 1;
                    GoToNextState(ScenarioState.Over);
                }
            });
        }
        if (m_SceneState.CurState == ScenarioState.BalloonClear
            || m_SceneState.CurState == ScenarioState.BalloonAirInflation)
        {
            // The name contains "Tool", so the bar slides out before the balloon tool animation
            // plays.
            UIController.MoreProgressOverJudge("Tool");
            ViewController.DoBallCleanTool(() =>
            {
                m_ballCountCur++;
                if (m_ballCountCur == BALL_COUNT)
                {
                    m_ballCountCur = 0;
                    m_overType = 2;
                    GoToNextState(ScenarioState.Over);
                }
            });
        }
    }

    /// <summary>
    /// Example: with Cur=Start and Next=CameraCloseTo, GoToNextState(ToysFlyIn) gives
    /// Cur=CameraCloseTo and Next=ToysFlyIn. Passing curState skips the queued state instead. Every
    /// call starts a new StateManager run after the given delay.
    /// </summary>
    public void GoToNextState(ScenarioState nextState, ScenarioState curState = ScenarioState.None, float delay = 0)
    {
        if (curState != ScenarioState.None)
            m_SceneState.CurState = curState;
        else
            m_SceneState.CurState = m_SceneState.NextState;
        m_SceneState.NextState = nextState;
        StartCoroutine(StateManager(delay));
    }
    
    /// <summary>
    /// Changes only the current state. NextState stays as it was and no StateManager run is
    /// started.
    /// </summary>
    public void SetCurState(ScenarioState State)
    {
        m_SceneState.CurState = State;
    }

    /// <summary>
    /// Touches with no pressed object are ignored. Selection routing happens first; CloseBtn is
    /// then handled whether or not a toy is selectable.
    /// </summary>
    void OnDown(SpriteLayerInputManager.TouchEvent evt)
    {
        if (evt.pressObject == null)
            return;
        var selectTrans = evt.pressObject.transform;

        if (m_isSelect && !m_selected)
        {
            OnSelectClick(selectTrans);
        }
        switch (evt.pressObject.name)
        {
            case "CloseBtn":
                AudioManager.Instance.PlaySoundEffect("UI/button_common",1,0);
                // The collider stays off during the squash animation, so taps can't restart it; it
                // is turned back on after the window closes.
                evt.pressObject.GetComponent<Collider2D>().enabled = false;
                float s = 1;
                var m_seq = DOTween.Sequence();
                // Squash to 1.05×0.95 in 0.15s, stretch to 0.95×1.05 in 0.2s, then back to 1 in
                // 0.15s, 0.5s in all.
                m_seq.Append(evt.pressObject.transform.DOScale(new Vector3(s + 0.05f, s - 0.05f, 1), 0.15f));
                m_seq.Append(evt.pressObject.transform.DOScale(new Vector3(s - 0.05f, s + 0.05f, 1), 0.2f));
                m_seq.Append(evt.pressObject.transform.DOScale(new Vector3(s, s, 1), 0.15f));
                m_seq.Play();
                m_seq.OnComplete(() =>
                {
                    ViewController.OnCloseGamesWindons();
                    evt.pressObject.GetComponent<Collider2D>().enabled = true;
                });

                break;
        }
    }



    /// <summary>
    /// Picks are matched by the tapped object's name. Toy01 and Toy03 need a saved unlock; when
    /// locked, a popup is shown whose callback hides the "lock" child and saves the unlock.
    /// Selection stays open, so the next tap selects the toy.
    /// </summary>
    void OnSelectClick(Transform selectTrans)
    {
        switch (selectTrans.name)
        {
            case "Toy01":
                if(UnlockManager.instance.GetFoodContentUnlockStatus("toys_ball"))
                {
                    m_isSelect = false;
                    m_selected = true;
                    ViewController.DoSelect(selectTrans, () =>
                    {
                        // The result is Cur=Balloon and Next=BalloonClear; StateManager's Balloon
                        // case then makes BalloonClear current.
                        GoToNextState(ScenarioState.BalloonClear, ScenarioState.Balloon);
                    });
                    AudioManager.Instance.PlaySoundEffect("VO/play/3Rubber");//气球风车对话
                }else
                {
                    ShowVideoAlert("toys_ball", () =>
                    {
                        selectTrans.FindChild("lock").gameObject.SetActive(false);
                        UnlockManager.instance.SaveFoodContentUnlock("toys_ball");
                    });
                }
                break;

            case "Toy02":
                    m_isSelect = false;
                    m_selected = true;
                    AudioManager.Instance.PlaySoundEffect("VO/play/2Toywav");//玩具熊对话
                    ViewController.DoSelect(selectTrans, () =>
                    {
                        GoToNextState(ScenarioState.BearClearAsh, ScenarioState.Bear);
                    });
                break;

            case "Toy03":
                if(UnlockManager.instance.GetFoodContentUnlockStatus("toys_buliding"))
                {
                    // Toy03 leaves m_isSelect and m_selected untouched. m_isClickToy alone stops a
                    // second DoSelect, yet its voice line still plays on every tap.
                    if (m_isClickToy)
                    {
                        m_isClickToy = false;
                        ViewController.DoSelect(selectTrans, () =>
                        {
                            // BuildingBlock has no StateManager case, so the machine rests there
                            // with SelectBuildingBlock queued.
                            GoToNextState(ScenarioState.SelectBuildingBlock, ScenarioState.BuildingBlock);
                        });
                    }
                    AudioManager.Instance.PlaySoundEffect("VO/play/4Building");//模型积木对话
                }else
                {
                    ShowVideoAlert("toys_buliding", () =>
                    {
                        selectTrans.FindChild("lock").gameObject.SetActive(false);
                        UnlockManager.instance.SaveFoodContentUnlock("toys_buliding");
                    });
                }
                break;

            case "Toy04":
                    m_isSelect = false;
                    m_selected = true;
                    AudioManager.Instance.PlaySoundEffect("VO/play/5Music");//音乐访问对话
                    ViewController.DoSelect(selectTrans, () =>
                    {
                        // MusicToy has no StateManager case either; it stays current until
                        // DoMusicAbout jumps to Over.
                        GoToNextState(ScenarioState.CombinMusicToy, ScenarioState.MusicToy);
                    });
                break;

            case "bt01":
            case "bt02":
            case "bt03":
                m_isSelect = false;
                m_selected = true;
                AudioManager.Instance.PlaySoundEffect("VO/play/4Building");//模型积木对话
                ViewController.DoSelect(selectTrans, () =>
                {
                    // Queues Over while BuildingBlock stays current and idle in StateManager.
                    GoToNextState(ScenarioState.Over, ScenarioState.BuildingBlock);
                });
                break;
        }
    }

    /// <summary>
    /// Loads the popup prefab under the object tagged "Canvas", resets its scale and position, and
    /// hands it the id and callback; cb is not called here.
    /// </summary>
    void ShowVideoAlert(string id, System.Action cb)
    {
        Transform alert = Instantiate(Resources.Load<Transform>("MiniIapPopup"));
        alert.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
        alert.localScale = Vector3.one;
        alert.localPosition = Vector3.zero;
        var unlock = alert.GetComponent<IapPopUp>();
        unlock.shopType = IapPopUp.IapShopType.Full_Level;
        unlock.SetVideoUnlockCallback(id, cb);
    }

}

/// <summary>
/// Plain pair read and written by ToysManager. CurState is the state StateManager acts on;
/// NextState becomes current on the next GoToNextState call that has no explicit state.
/// </summary>
public class SimulationState
{
    public ScenarioState CurState;
    public ScenarioState NextState;
}
