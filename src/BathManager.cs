/*
 * Runs a baby bath mini-game as a fixed sequence of BathStep stages. CurrentStepDone tears down
 * the finished stage and starts the GetToNextStep coroutine, which advances _currentStep and sets
 * up the next stage's UI and view. The touch handlers and OnClick1stItem act only on whatever
 * stage is current. During SetWaterTemperature, tap clicks set the tap state and Update then fills
 * the tub frame by frame while moving the temperature. When the tub is full, Update either
 * restarts the stage through Reset or allows a final tap click to finish it. WashBubble runs
 * twice: once after WashHair and once after Bath, and _isWashHair tells the two passes apart.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class BathManager : GamePageManager {
    /// <summary>
    /// Assigned in both Awake and Init, so the most recently initialised manager is the one
    /// reachable through this field.
    /// </summary>
    public static BathManager Instance;
    [Space]
    public BathViewController ViewController;
    public BathUIController UIController;
    /// <summary>
    /// The values follow play order because GetToNextStep advances with ++ and OnClick1stItem casts
    /// a UI index straight to this enum.
    /// </summary>
    public enum BathStep {
        None = -1,
        CleanTub = 0,
        ChangeTub = 1,
        SetWaterTemperature = 2,
        ChangeToy = 3,
        PlaceBaby = 4,
        WashHair = 5,
        WashBubble = 6,
        Bath = 7,
        ChangeBlanket = 8,
        TakeBady = 9,
        Packbady = 10,
    }
    /// <summary>
    /// Starts at None in Init, so the first GetToNextStep call lands on CleanTub (0).
    /// </summary>
    BathStep _currentStep;
    /// <summary>
    /// Per-frame cap on how far the temperature moves; the speed grows by _acceleration each frame,
    /// so it reaches this cap after 10 frames.
    /// </summary>
    const float MAX_SPEED = 0.005f;
    /// <summary>
    /// Temperature runs on a -1..1 scale and Update clamps it to this range.
    /// </summary>
    const float MAX_POSITIVE_TEMPERATURE = 1.0f;
    const float MIN_NEGATIVE_TEMPERATURE = -1.0f;
    /// <summary>
    /// Water counts as Suitable inside -0.22..0.22 inclusive; outside it is TooCold or TooHot.
    /// </summary>
    const float MAX_SUITABLE_TEMPERTURE = 0.22f;
    const float MIN_SUITABLE_TEMPERTURE = -0.22f;
    const float MOVE_DIS = 0.2f;
    /// <summary>
    /// True through the first WashBubble pass; set false when Bath begins, so the second WashBubble
    /// pass goes on to ChangeBlanket.
    /// </summary>
    bool _isWashHair = true;
    public bool IsWashHair {
        get { return _isWashHair; }
    }
    public BathStep CurrentStep {
        get { return _currentStep; }
    }
    bool _arrowShowing;
    bool _isBoy;

    public bool AllDone;
    public const string DURK_CONTENT = "DurkContent";
    public enum TapState {
        Stop = 0,
        Hot = 1,
        Cold = 2,
    }
    public enum WaterState {
        Suitable = 0,
        TooCold = 1,
        TooHot = 2,
    }
    private TapState _currentTapState;
    private TapState _lastTapState;
    private WaterState _currentWaterState;
    /// <summary>
    /// Starts fully cold at -1. Example: with the hot tap open, the first 10 frames add
    /// 0.0005×(1+…+10)=0.0275, then 0.005 per frame, so about 161 frames reach -0.22.
    /// </summary>
    private float _currentTemperature = -1.0f;
    /// <summary>
    /// Grows by 0.001 per impounding frame, so the tub fills after about 1000 frames.
    /// </summary>
    private float _currentWaterProgress;
    private float _acceleration = 0.0005f;
    private float _speed;
    private bool _needResetSpeed;
    /// <summary>
    /// Gates all filling and temperature changes in Update; only SetImpoundState switches it, after
    /// a 0.5 s delay.
    /// </summary>
    private bool _shouldImpound;
    private bool _setWaterTemperatureDone;
    private bool _isShowingTapArrow;
    /// <summary>
    /// Armed whenever the water is Suitable, so the corrective tap arrow appears only after the
    /// temperature has been in range and then drifted out.
    /// </summary>
    private bool _couldShowTapArrow;
    private bool _isShowingSteam;
    private bool _pouringWater;
    /// <summary>
    /// Keyed by tap object name; true while that switch's rotation is in progress, which blocks
    /// repeat clicks until the rotation callback clears it.
    /// </summary>
    private Dictionary<string, bool> _tapState = new Dictionary<string, bool> ();
    private Vector3 _lastPosition;
    private bool _isDragging;
    bool _voPlayed;
    /// <summary>
    /// Cleared after the first drag movement in TakeBady, so the background moves once and later
    /// presses no longer start a drag.
    /// </summary>
    bool isMoveTarget = true;

    private void Awake () {
        Instance = this;
    }

    protected override void Init () {
        Instance = this;
        // Starts the view with the dirty-tub texture taken from the page's texture cache.
        ViewController.Init (cacheTexture2D["Bath/bathtub_dirty.png"]);
        _currentStep = BathStep.None;
    }

    protected override void OnLoadingRemoved () {
        // The second argument is true only when ads have not been removed by purchase.
        ModuleManager.Instance.EnterModule ("dailycare1.0_core_baby_bath", !PluginManager.Instance.IsAdRemovedByIAP);
        // Play begins only once this tip is dismissed; its callback moves the stage from None to
        // CleanTub.
        GameTipAlertPopController.CreateAlert ().Show ("Task 1 Help the baby take a nice shower.", () => {
            StartCoroutine (GetToNextStep (0f));
        });
    }

    protected override void OnUnlockContents () {
        UIController.UnlockIcons ();
        UIController.LockDurk.SetActive (false);
    }

    protected override void OnUnlockLevels () {
        UIController.LockDurk.SetActive (false);
    }

    /// <summary>
    /// Restores the current stage to its starting state; for SetWaterTemperature it also stops the
    /// water sound and pouring and reinitialises the filling values.
    /// </summary>
    public void Reset () {
        switch (_currentStep) {
            case BathStep.ChangeTub:
                ViewController.ChangeTub (8);
                break;
            case BathStep.SetWaterTemperature:
                UIController.ShowTapArrow (true, 0);
                AudioManager.Instance.StopMusicByPath ("Tools/water", 0.5f);
                ViewController.ShowPouringWater (false);
                InitForSetWaterTemperature ();
                break;
            case BathStep.ChangeToy:
                ViewController.ResetToy ();
                break;
            case BathStep.ChangeBlanket:
                ViewController.ChangeBlanket (1);
                break;
        }
    }

    /// <summary>
    /// Instantiates the MiniIapPopup prefab under the Canvas-tagged object, centred and at unit
    /// scale, and registers cb as the video-unlock callback for id.
    /// </summary>
    public void ShowVideoAlert (string id, System.Action cb) {
        var popup = Instantiate (Resources.Load<Transform> ("MiniIapPopup"));
        popup.SetParent (GameObject.FindGameObjectWithTag ("Canvas").transform);
        popup.localScale = Vector3.one;
        popup.localPosition = Vector3.zero;
        var iap = popup.GetComponent<IapPopUp> ();
        iap.shopType = IapPopUp.IapShopType.Full_Level;
        iap.SetVideoUnlockCallback (id, cb);
    }

    /// <summary>
    /// Puts the whole filling simulation back to an empty, fully cold tub with the taps stopped and
    /// speed zero, and pushes those values to the gauges and water view.
    /// </summary>
    public void InitForSetWaterTemperature () {
        _currentTapState = TapState.Stop;
        _lastTapState = TapState.Stop;
        _currentWaterState = WaterState.Suitable;
        _isShowingTapArrow = false;
        _couldShowTapArrow = false;
        _shouldImpound = false;
        _currentWaterProgress = 0f;
        _currentTemperature = -1.0f;
        _speed = 0f;
        _acceleration = 0.0005f;
        _needResetSpeed = false;
        UIController.SetTemperature (_currentTemperature);
        UIController.SetScale (0f);
        ViewController.ResetWater ();
    }

    /// <summary>
    /// Hides the hint arrow on the first item click, then opens the second-level panel only when
    /// the clicked item matches the current stage.
    /// </summary>
    public void OnClick1stItem (int index) {
        if (_arrowShowing) {
            UIController.ShowArrow (false);
            _arrowShowing = false;
        }
        // Indices above 8 shift down by one. For example, 9 becomes 8 (ChangeBlanket) and 3 stays
        // ChangeToy; both 8 and 9 map to ChangeBlanket.
        index = index > 8 ? index - 1 : index;
        var step = (BathStep) index;
        if (step == Instance.CurrentStep) {
            UIController.Show2ndSelectPanel (step);
        }
    }

    public void ShowGesture (bool isBoy) {
        if (_currentStep == BathStep.PlaceBaby) {
            UIController.ShowPlaceBabyGesture (isBoy);
        } else if (_currentStep == BathStep.TakeBady) {
            UIController.ShowTakeBabyGesture (isBoy);
        }
    }

    public void HideGesture () {
        UIController.HideGesture ();
    }

    public void ShowDoneBtnArrow (bool isShow) {
        UIController.ShowArrowAtDoneBtn (isShow);
    }

    /// <summary>
    /// Cooldown for the toy squeak: the flag clears 0.5 s later, so taps in between are ignored.
    /// </summary>
    IEnumerator ResetChecker () {
        yield return new WaitForSeconds (.5f);
        _isPlayingToySound = false;
    }
    bool _isPlayingToySound;
    /// <summary>
    /// Handles taps on sprites for the stage that needs them; a tap that hits no object is ignored.
    /// </summary>
    void OnClick (SpriteLayerInputManager.TouchEvent evt) {
        if (evt.pointerOnObject == null) {
            return;
        }
        var curName = evt.pointerOnObject.name;
        switch (_currentStep) {
            case BathStep.ChangeToy:
                if (!_isPlayingToySound) {
                    AudioManager.Instance.PlaySoundEffect ("Tools/squeak", 1f, 0f);
                    ViewController.ClickToy (evt.pointerOnObject.transform);
                    _isPlayingToySound = true;
                    StartCoroutine (ResetChecker ());
                }
                break;
            case BathStep.SetWaterTemperature:
                // Ignores a tap whose switch is still rotating from the previous click.
                if (_tapState.ContainsKey (curName) && _tapState[curName]) {
                    return;
                }
                AudioManager.Instance.PlaySoundEffect ("Tools/TurnSwitch", 1f, 0f);
                UIController.ShowTapArrow (false, 0);
                _isShowingTapArrow = false;
                // Once the tub has filled at a suitable temperature, any tap click completes the
                // stage.
                if (_setWaterTemperatureDone) {
                    CurrentStepDone ();
                    _tapState[curName] = true;
                    ViewController.RotateSwitch (evt.pointerOnObject.transform, () => {
                        _tapState[curName] = false;
                    });
                } else {
                    // Clicking the tap that is already running turns it off; clicking the other
                    // tap, or any tap while stopped, makes that tap the running one.
                    _lastTapState = _currentTapState;
                    var isHot = curName.Contains ("hot");
                    if (isHot && _currentTapState == TapState.Hot || !isHot && _currentTapState == TapState.Cold) {
                        // Stop is never remembered here, so this is always true inside this
                        // branch; filling pauses 0.5 s after the tap closes.
                        if (_lastTapState != TapState.Stop) {
                            StartCoroutine (SetImpoundState (false));
                        }
                        _currentTapState = TapState.Stop;
                        AudioManager.Instance.StopMusicByPath ("Tools/water", 0.5f);
                        ViewController.ShowPouringWater (false);
                    } else {
                        // Filling resumes only when starting from a stopped state; switching
                        // directly from hot to cold keeps it running.
                        if (_lastTapState == TapState.Stop) {
                            StartCoroutine (SetImpoundState (true));
                        }
                        _currentTapState = isHot ? TapState.Hot : TapState.Cold;
                        AudioManager.Instance.PlayMusic ("Tools/water", 1f, true);
                        ViewController.ShowPouringWater (true);
                    }
                    // A change of tap makes Update restart the speed from zero, so the temperature
                    // eases into its new direction.
                    if (_lastTapState != _currentTapState) {
                        _needResetSpeed = true;
                    }
                    _tapState[curName] = true;
                    ViewController.RotateSwitch (evt.pointerOnObject.transform, () => {
                        _tapState[curName] = false;
                    });
                }
                break;
            case BathStep.Packbady:
                ViewController.PackBaby ();
                break;
        }
    }

    /// <summary>
    /// In TakeBady, the first press records the position and prepares the baby for dragging; the
    /// gender flag is always set to boy here.
    /// </summary>
    void OnDown (SpriteLayerInputManager.TouchEvent evt) {
        switch (_currentStep) {
            case BathStep.TakeBady:
                // A press after the first drag has moved the room does not lift the baby again.
                if (!_isDragging && isMoveTarget) {
                    _isDragging = true;
                    _lastPosition = evt.position;
                    _isBoy = true;
                    ViewController.PreDragBaby (_isBoy);
                }
                break;
        }
    }

    /// <summary>
    /// The first movement of an active drag moves the background once and then disables further
    /// moves and lifts.
    /// </summary>
    void OnMove (SpriteLayerInputManager.TouchEvent evt) {
        switch (_currentStep) {
            case BathStep.TakeBady:
                if (_isDragging && isMoveTarget) {
                    ViewController.MoveBG ();
                    isMoveTarget = false;
                }
                break;
        }
    }

    /// <summary>
    /// Delays starting or stopping the fill by 0.5 s after a tap click.
    /// </summary>
    IEnumerator SetImpoundState (bool isOn) {
        yield return new WaitForSeconds (0.5f);
        _shouldImpound = isOn;
    }

    /// <summary>
    /// Ignores the click unless the done button is currently visible.
    /// </summary>
    public void ClickDoneBtn () {
        if (!UIController.CheckIsDoneBtnShowing ()) {
            return;
        }
        AudioManager.Instance.PlaySoundEffect ("UI/button_common", 1f, 0f);
        CurrentStepDone ();
    }

    /// <summary>
    /// Tears down the finished stage, then advances after a delay that depends on the stage. After
    /// Packbady sets AllDone, later calls only show the final UI.
    /// </summary>
    public void CurrentStepDone () {
        if (AllDone) {
            UIController.AllDone ();
            return;
        }
        // Every finishing stage plays the congratulation sound except PlaceBaby.
        if (_currentStep != BathStep.PlaceBaby)
            AudioManager.Instance.PlaySoundEffect ("UI/congratulations", 1f, 0f);
        float delay = 0;
        switch (_currentStep) {
            case BathStep.CleanTub:
                UIController.ShowArrow (false);
                UIController.ShowProgress (false);
                ViewController.ShowTool (false);
                ViewController.ShowParticle ();
                break;
            case BathStep.ChangeTub:
                UIController.ShowSelectUI (false);
                UIController.ShowArrow (false);
                UIController.ShowArrowAtDoneBtn (false);
                break;
            case BathStep.SetWaterTemperature:
                ViewController.EnableTap (false);
                UIController.ShowThermograph (false);
                UIController.ShowScale (false);
                AudioManager.Instance.StopMusicByPath ("Tools/water", 0.5f);
                ViewController.ShowPouringWater (false);
                break;
            case BathStep.ChangeToy:
                UIController.ShowSelectUI (false);
                UIController.ShowArrow (false);
                UIController.ShowArrowAtDoneBtn (false);
                break;
            case BathStep.PlaceBaby:
                ViewController.AfterPlaceBaby ();
                break;
            case BathStep.WashHair:
                ViewController.ShowTool (false);
                UIController.ShowProgress (false);
                ViewController.ShowHairWater ();
                break;
            case BathStep.WashBubble:
                UIController.ShowProgress (false);
                ViewController.ShowTool (false);
                // Only the second bubble pass, after Bath, plays the happy animation, and it waits
                // 2.33 s before advancing.
                if (!_isWashHair) {
                    PlayRandomSoundImmediately ();
                    ViewController.PlayBothBabyAnim ("diapers_happyclean");
                    delay = 2.33f;
                }
                break;
            case BathStep.Bath:
                ViewController.ShowBodyWater ();
                ViewController.ShowTool (false);
                UIController.ShowProgress (false);
                break;
            case BathStep.ChangeBlanket:
                UIController.ShowSelectUI (false);
                UIController.ShowArrow (false);
                UIController.ShowArrowAtDoneBtn (false);
                ViewController.ShowBedRoom (false, () => {
                });
                break;
            // Ends the drag and gives the view 1 s before the next stage starts.
            case BathStep.TakeBady:
                _isDragging = false;
                delay = 1f;
                ViewController.AfterDragBaby ();
                UIController.HideGesture ();
                break;
            case BathStep.Packbady:
                ViewController.AfterPackBaby ();
                AllDone = true;
                ViewController.AllDone ();
                UIController.ShowDoneBtn (true);
                break;
            default:
                break;
        }
        StartCoroutine (GetToNextStep (delay));
    }

    /// <summary>
    /// Chooses the next stage and then sets it up. The order is None, CleanTub … WashHair,
    /// WashBubble, Bath, WashBubble again, ChangeBlanket, TakeBady, Packbady.
    /// </summary>
    IEnumerator GetToNextStep (float delay) {
        yield return new WaitForSeconds (delay);
        if (_currentStep == BathStep.Bath)
            _currentStep = BathStep.WashBubble;
        else if (_currentStep == BathStep.WashBubble && !_isWashHair) {
            _currentStep = BathStep.ChangeBlanket;
        } else {
            _currentStep++;
        }
        switch (_currentStep) {
            case BathStep.CleanTub:
                UIController.ShowArrow (true);
                UIController.ShowProgress (true);
                ViewController.PreShowTowel ();
                ViewController.ShowTool (true);
                break;
            case BathStep.ChangeTub:
                _arrowShowing = true;
                UIController.ShowArrow (true);
                UIController.ShowSelectUI (true);
                break;
            case BathStep.SetWaterTemperature:
                // The tap, arrow and gauges become active only after this tip is dismissed, so the
                // player cannot fill the tub while it is still showing.
                GameTipAlertPopController.CreateAlert ().Show ("Baby need warm water for bathing.Keep the temprature of the water at green range while filling up the bathtub.", duration: 30, cb: () => {
                    AudioManager.Instance.PlaySoundEffect ("VO/bath/Adjust", 1f, 0f);
                    ViewController.EnableTap (true);
                    UIController.ShowTapArrow (true, 0);
                    UIController.ShowThermograph (true);
                    UIController.ShowScale (true);
                });
                break;
            case BathStep.ChangeToy:
                _arrowShowing = true;
                UIController.ShowArrow (true);
                UIController.ShowSelectUI (true);
                break;
            case BathStep.PlaceBaby:
                UIController.FlyEmotionCotroller ();
                ViewController.PrePlaceBaby ();
                break;
            case BathStep.WashHair:
                AudioManager.Instance.PlaySoundEffect ("VO/bath/They", 1f, 0f);
                PlayRandomSoundImmediately ();
                UIController.ShowProgress (true);
                ViewController.ShowTool (true);
                ViewController.AfterShowBathTool ();
                break;
            case BathStep.WashBubble:
                if (!_isWashHair) {
                    ViewController.PlayBothBabyAnim ("breath");
                }
                UIController.ShowProgress (true);
                ViewController.ShowTool (true);
                ViewController.InitRemoveBubbleTool ();
                ViewController.InitRemoveBubbleProgress (UIController.SetProgress);
                // The view reports its progress and completion itself, so this stage finishes
                // without the done button.
                ViewController.InitRemoveBubbleComplete (CurrentStepDone);
                break;
            case BathStep.Bath:
                // Marks that the hair wash is over, so the bubble pass after Bath goes on to
                // ChangeBlanket and plays the happy finish.
                _isWashHair = false;
                AudioManager.Instance.PlaySoundEffect ("VO/bath/Woops", 1f, 0f);
                UIController.ShowProgress (true);
                ViewController.ShowTool (true);
                ViewController.AfterShowBathTool ();
                StringBuilder builder = new StringBuilder ();
                builder.Append ("Voices/upset_");
                // The integer Range excludes its upper bound, so this picks upset_1, upset_2 or
                // upset_3.
                builder.Append (Random.Range (1, 4));
                PlayAudio (builder.ToString (), true);
                ViewController.PlayBothBabyAnim ("diapers_stink");
                break;
            case BathStep.ChangeBlanket:
                ViewController.ShowBedRoom (true, () => {
                    _arrowShowing = true;
                    UIController.ShowArrow (true);
                    UIController.ShowSelectUI (true);
                });
                break;
            case BathStep.TakeBady:
                // The guidance voice plays only the first time this stage is entered.
                if (!_voPlayed) {
                    AudioManager.Instance.PlaySoundEffect ("VO/bath/Gently", 1f, 0f);
                    _voPlayed = true;
                }
                ViewController.PreTakeBaby (() => {
                    UIController.ShowTakeBabyGesture (true);
                });
                break;
            case BathStep.Packbady:
                ViewController.PrePackBaby (true);
                break;
        }
    }

    /// <summary>
    /// Updates the progress bar from the bubble tool each time it changes.
    /// </summary>
    public void OnBubbleToolChange (SpriteAddBubbleTool tool) {
        ViewController.DoneShowBathTool ();
        UIController.SetProgress (tool.progress);
    }

    /// <summary>
    /// Runs the fill simulation only while _shouldImpound is set. Each frame adds water,
    /// accelerates the temperature toward the running tap and classifies it. The result drives the
    /// tap arrow, the steam and the gauges.
    /// </summary>
    void Update () {
        if (_shouldImpound) {
            _currentWaterProgress += 0.001f;
            // Restarts the speed from zero after a tap change so the previous tap's momentum is
            // not carried over.
            if (_needResetSpeed) {
                _speed = 0f;
                _needResetSpeed = false;
            }
            _speed += _acceleration;
            _speed = _speed > MAX_SPEED ? MAX_SPEED : _speed;
            if (_currentTapState == TapState.Hot) {
                _currentTemperature += _speed;
            } else if (_currentTapState == TapState.Cold) {
                _currentTemperature -= _speed;
            }
            // The state is judged before the clamp below; this makes no difference because the
            // clamp limits are well outside the suitable band.
            if (_currentTemperature < MIN_SUITABLE_TEMPERTURE) {
                _currentWaterState = WaterState.TooCold;
            } else if (_currentTemperature > MAX_SUITABLE_TEMPERTURE) {
                _currentWaterState = WaterState.TooHot;
            } else {
                _currentWaterState = WaterState.Suitable;
                _couldShowTapArrow = true;
            }
            if (!_isShowingTapArrow && _couldShowTapArrow && _currentWaterState != WaterState.Suitable) {
                // The WaterState value picks the arrow variant: 1 for TooCold, 2 for TooHot.
                UIController.ShowTapArrow (true, (int) _currentWaterState);
                _isShowingTapArrow = true;
                _couldShowTapArrow = false;
            }
            if (!_isShowingSteam && _currentWaterState == WaterState.TooHot) {
                ViewController.ShowSteam (true);
                _isShowingSteam = true;
            } else if (_isShowingSteam && _currentWaterState != WaterState.TooHot) {
                ViewController.ShowSteam (false);
                _isShowingSteam = false;
            }
            // Keeps the temperature within -1..1 however long a tap runs.
            _currentTemperature = _currentTemperature > MAX_POSITIVE_TEMPERATURE ? MAX_POSITIVE_TEMPERATURE : _currentTemperature;
            _currentTemperature = _currentTemperature < MIN_NEGATIVE_TEMPERATURE ? MIN_NEGATIVE_TEMPERATURE : _currentTemperature;
            UIController.SetTemperature (_currentTemperature);
            UIController.SetScale (_currentWaterProgress);
            ViewController.Impound (_currentWaterProgress);
            // Filling stops at full. An unsuitable temperature brings up a tip whose callback
            // restarts the stage; a suitable one locks the tap and lets the next tap click finish
            // the stage.
            if (_currentWaterProgress >= 1f) {
                _shouldImpound = false;
                if (_currentWaterState != WaterState.Suitable) {
                    GameTipAlertPopController.CreateAlert ().Show ("The temperature is not suitable for baby, let's do it again.", () => {
                        Reset ();
                    });
                } else {
                    ViewController.DisableTap (_currentTapState);
                    UIController.ShowTapArrow (true, (int) _currentTapState);
                    _setWaterTemperatureDone = true;
                }
            }
        }
    }
}
