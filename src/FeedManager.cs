using System.Collections;
using UnityEngine;

/// <summary>
/// Runs the feed scene: the player picks a food, then that food's chain of steps runs on the view
/// until the baby is fed, and the choice opens again. Taps reach it from SpriteLayerInputManager.
/// </summary>
public class FeedManager : GamePageManager {
    public static FeedManager Instance;
    [Space]
    public FeedViewController ViewController;
    public FeedUIController UIController;
    public enum FoodType {
        MilkPowder = 0,
        FruitJuice = 1,
        Gruel = 2,
    }
    /// <summary>
    /// Each food runs its own block of steps in order, from FIRST_STEP to LAST_STEP, and then goes
    /// back to ChooseFood.
    /// </summary>
    public enum FeedStep {
        None = -1,
        ChooseFood = 0,
        // Milk powder
        OpenBottleCap,
        ScoopPowder,
        PourWater,
        ShakeBottle,
        BoilMilk,
        DrinkMilk,
        // Fruit juice
        OpenJuiceLid,
        AddFruit,
        MixJuice,
        PourJuice,
        DrinkJuice,
        // Gruel
        ChooseVegetable,
        CookVegetable,
        FillGruelMixer,
        MixGruel,
        PourGruel,
        EatGruel,
    }
    static readonly FeedStep[] FIRST_STEP = { FeedStep.OpenBottleCap, FeedStep.OpenJuiceLid, FeedStep.ChooseVegetable };
    static readonly FeedStep[] LAST_STEP = { FeedStep.DrinkMilk, FeedStep.DrinkJuice, FeedStep.EatGruel };
    public const string JUICE_CONTENT = "JuiceContent";
    const float SHAKE_TIME = 2f;
    const float BOIL_TIME = 3f;
    const float COOK_TIME = 4f;
    // The 5 s the view gives the juice top and the gruel's Normal layer.
    const float MIX_TIME = 5f;

    FeedStep _currentStep = FeedStep.None;
    FoodType _currentType;
    public FeedStep CurrentStep {
        get { return _currentStep; }
    }
    public FoodType CurrentType {
        get { return _currentType; }
    }
    bool _canChoose;
    bool _tapped;
    bool _isOn;
    int _shakeState;                // 0 bottle moving, 1 waiting for the pick, 2 growing, 3 ready
    bool _isShaking;
    float _shakeTime;
    Transform _shakeBottle;

    private void Awake () {
        Instance = this;
    }

    protected override void Init () {
        ViewController.Init ();
    }

    protected override void OnLoadingRemoved () {
        ModuleManager.Instance.EnterModule ("dailycare1.0_core_baby_feed", !PluginManager.Instance.IsAdRemovedByIAP);
        GameTipAlertPopController.CreateAlert ().Show ("Task 2 Feed the hungry baby.", () => {
            UIController.FlyEmotionCotroller ();
            StartCoroutine (GetToNextStep (0f, null));
        });
    }

    protected override void OnUnlockContents () {
        ViewController.HideFoodLock ();
    }

    /// <summary>
    /// The view calls this when a step is finished: cb runs after delay, then the next step starts.
    /// </summary>
    public void CurrentStepDone (float delay = 0f, System.Action cb = null) {
        if (_currentStep != FeedStep.ChooseFood)
            AudioManager.Instance.PlaySoundEffect ("UI/congratulations", 1f, 0f);
        StartCoroutine (GetToNextStep (delay, cb));
    }

    /// <summary>The bottle may be taken out of the hot water after BOIL_TIME.</summary>
    public void PreBoilMilk () {
        StartCoroutine (DelayCall (BOIL_TIME, ViewController.PromptGetBottleOutOfHotWater));
    }

    public void AfterBoilMilk () {
        ViewController.ShowBowl (false);
    }

    /// <summary>The juice mixer fills the juice over MIX_TIME, then waits to be switched off.</summary>
    public void BeginMixJuice () {
        StartCoroutine (Progress (MIX_TIME, ViewController.MakingJuice, ViewController.AfterMixingDone));
    }

    IEnumerator GetToNextStep (float delay, System.Action cb) {
        yield return new WaitForSeconds (delay);
        if (cb != null) cb ();
        switch (_currentStep) {
            case FeedStep.ScoopPowder:
                ViewController.ShowMilkPowderCan (false);
                break;
            case FeedStep.DrinkMilk:
                ViewController.ShowMilkBottle (false);
                break;
            case FeedStep.DrinkJuice:
                ViewController.ShowJuiceMixer (false);
                break;
        }
        if (_currentStep == FeedStep.ChooseFood) {
            _currentStep = FIRST_STEP[(int) _currentType];
        } else if (_currentStep == FeedStep.None || _currentStep == LAST_STEP[(int) _currentType]) {
            _currentStep = FeedStep.ChooseFood;
        } else {
            _currentStep++;
        }
        _tapped = false;
        _isOn = false;
        switch (_currentStep) {
            case FeedStep.ChooseFood:
                ViewController.PreChooseFood (() => _canChoose = true);
                break;
            case FeedStep.OpenBottleCap:
                ViewController.ShowMilkBottle (true, ViewController.ShowMilkBottleArrow);
                break;
            case FeedStep.ScoopPowder:
                ViewController.MoveMilkBottleToSide (true);
                ViewController.ShowMilkPowderCan (true, () => ViewController.PreScoopPowder ());
                break;
            case FeedStep.PourWater:
                ViewController.ShowWaterBottle (true, ViewController.PrePourWater);
                break;
            case FeedStep.ShakeBottle:
                _shakeState = 0;
                ViewController.MoveMilkBottleToSide (false, () => {
                    _shakeState = 1;
                    ViewController.PreShakeBottle ();
                });
                break;
            case FeedStep.BoilMilk:
                ViewController.MoveMilkBottleToSide (true);
                ViewController.ShowBowl (true);
                ViewController.ShowKettle (true, ViewController.PrePourHotWater);
                break;
            case FeedStep.OpenJuiceLid:
                ViewController.ShowJuiceMixer (true, ViewController.PreUseJuiceMixer);
                break;
            case FeedStep.AddFruit:
                ViewController.PreAddFruit ();
                break;
            case FeedStep.MixJuice:
                ViewController.PreUseSwitch ();
                break;
            case FeedStep.PourJuice:
                ViewController.ShowCup (true, ViewController.PrePourJuiceToCup);
                break;
            case FeedStep.ChooseVegetable:
                ViewController.ShowVegetables ();
                break;
            case FeedStep.CookVegetable:
                ViewController.PrePutVegetableInPot ();
                break;
            case FeedStep.FillGruelMixer:
                ViewController.ShowGruelMixer (true, ViewController.PreUseGruelMixerLid);
                break;
            case FeedStep.MixGruel:
                ViewController.PreMixing ();
                break;
            case FeedStep.PourGruel:
                ViewController.PrePourGruelToBowl ();
                break;
            case FeedStep.DrinkMilk:
            case FeedStep.DrinkJuice:
            case FeedStep.EatGruel:
                ViewController.PreFeedBaby ();
                break;
        }
    }

    IEnumerator DelayCall (float delay, System.Action cb) {
        yield return new WaitForSeconds (delay);
        cb ();
    }

    /// <summary>Reports progress 0..1 every frame for duration seconds, then calls done.</summary>
    IEnumerator Progress (float duration, System.Action<float> progress, System.Action done) {
        float time = 0f;
        while (time < duration) {
            yield return null;
            time += Time.deltaTime;
            progress (time < duration ? time / duration : 1f);
        }
        done ();
    }

    /// <summary>Taps by object name. One-shot taps use _tapped; the view's colliders gate the rest.</summary>
    void OnDown (SpriteLayerInputManager.TouchEvent evt) {
        if (evt.pressObject == null) return;
        Transform trans = evt.pressObject.transform;
        string curName = trans.name;
        switch (_currentStep) {
            case FeedStep.ChooseFood:
                if (_canChoose) {
                    ChooseFood (trans);
                }
                break;
            case FeedStep.OpenBottleCap:
                if (curName == "Cap" && !_tapped) {
                    _tapped = true;
                    ViewController.OpenBottleCap (trans, null);
                }
                break;
            case FeedStep.ShakeBottle:
                // The first tap picks the bottle; once it has grown, holding it shakes it.
                if (!IsMilkBottle (trans)) {
                    return;
                }
                if (_shakeState == 1) {
                    _shakeState = 2;
                    ViewController.ChooseBottle (trans, () => _shakeState = 3);
                } else if (_shakeState == 3 && !_isShaking) {
                    _isShaking = true;
                    _shakeTime = 0f;
                    _shakeBottle = trans;
                    ViewController.ShakeBottle (trans);
                }
                break;
            case FeedStep.BoilMilk:
                if (IsMilkBottle (trans)) {
                    ViewController.GetBottleOutofHotWater (trans);
                }
                break;
            case FeedStep.OpenJuiceLid:
                if (curName == "lid" && !_tapped) {
                    _tapped = true;
                    ViewController.DealJuiceMixerLid (true, trans);
                }
                break;
            case FeedStep.AddFruit:
                // A fruit drag hint left showing would make PrePutLidBack return early.
                if (curName == "lid" && !_tapped) {
                    _tapped = true;
                    ViewController.StopGestureAnim ();
                    ViewController.PrePutLidBack ();
                }
                break;
            case FeedStep.MixJuice:
                if (curName == "Switch") {
                    Switch (ViewController.TurnOnJucieMixer, ViewController.TurnOffJucieMixer);
                }
                break;
            case FeedStep.ChooseVegetable:
                // Each vegetable's collider is its third child, under the "vegetable" panel.
                if (!_tapped && trans.parent != null && trans.parent.parent != null && trans.parent.parent.name == "vegetable") {
                    _tapped = true;
                    ViewController.ChooseVegetable (trans);
                }
                break;
            case FeedStep.CookVegetable:
                if (curName == "HeaterSwitch") {
                    Switch (() => {
                        ViewController.TurnOnHeater ();
                        StartCoroutine (DelayCall (COOK_TIME, ViewController.PreTurnOffHeater));
                    }, ViewController.TurnOffHeater);
                }
                break;
            case FeedStep.FillGruelMixer:
                if (curName == "lid" && !_tapped) {
                    _tapped = true;
                    ViewController.OpenGruelMixerLid (trans, ViewController.PreAddVegetableToMixer);
                }
                break;
            case FeedStep.MixGruel:
                if (curName == "MixerSwitch") {
                    Switch (() => {
                        ViewController.TurnOnGruelMixer ();
                        StartCoroutine (Progress (MIX_TIME, ViewController.MixingSauce, ViewController.PreTurnOffMixer));
                    }, ViewController.TurnOffGruelMixer);
                }
                break;
        }
    }

    /// <summary>The first tap on the step's switch turns it on, later taps turn it off.</summary>
    void Switch (System.Action on, System.Action off) {
        if (_isOn) {
            off ();
        } else {
            _isOn = true;
            on ();
        }
    }

    // The milk bottle is "Boy" under "Bottle"; the juice cup is also named "Boy".
    bool IsMilkBottle (Transform trans) {
        return trans.name == "Boy" && trans.parent != null && trans.parent.name == "Bottle";
    }

    /// <summary>Letting go before SHAKE_TIME stops the shake; it must be held again from the start.</summary>
    void OnUp (SpriteLayerInputManager.TouchEvent evt) {
        if (_isShaking) {
            _isShaking = false;
            ViewController.StopShakeBottle (_shakeBottle);
        }
    }

    void Update () {
        if (_isShaking) {
            _shakeTime += Time.deltaTime;
            if (_shakeTime >= SHAKE_TIME) {
                _isShaking = false;
                ViewController.AfterShakeBottle (_shakeBottle);
            }
        }
    }

    /// <summary>
    /// The foods are the children of the view's "Choice" panel, picked by "Milk", "Juice" or
    /// "Gruel" in the name. While the juice's "lock" child shows, a tap opens the video unlock.
    /// </summary>
    void ChooseFood (Transform trans) {
        while (trans.parent != null && trans.parent.name != "Choice") {
            trans = trans.parent;
        }
        if (trans.parent == null) {
            return;
        }
        FoodType type;
        if (trans.name.Contains ("Milk")) {
            type = FoodType.MilkPowder;
        } else if (trans.name.Contains ("Juice")) {
            type = FoodType.FruitJuice;
            Transform juiceLock = trans.FindChild ("lock");
            if (juiceLock != null && juiceLock.gameObject.activeSelf) {
                ShowVideoAlert (JUICE_CONTENT, () => {
                    UnlockManager.instance.SaveFoodContentUnlock (JUICE_CONTENT);
                    ViewController.HideFoodLock ();
                });
                return;
            }
        } else if (trans.name.Contains ("Gruel")) {
            type = FoodType.Gruel;
        } else {
            return;
        }
        _currentType = type;
        _canChoose = false;
        ViewController.AfterChooseFood (trans, () => CurrentStepDone ());
    }

    void ShowVideoAlert (string id, System.Action cb) {
        var iap = Instantiate (Resources.Load<IapPopUp> ("MiniIapPopup"));
        PlaceOnCanvas (iap.transform);
        iap.shopType = IapPopUp.IapShopType.Full_Level;
        iap.SetVideoUnlockCallback (id, cb);
    }
}
