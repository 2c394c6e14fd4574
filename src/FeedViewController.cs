/*
 * Runs a baby-feeding scene for three foods (milk powder, fruit juice and gruel) as chains of
 * DOTween animations, drag prompts and callbacks. A step is set up by a public Pre, Show or Turn
 * method, which moves tools in, arms SpriteDrag callbacks and shows a hand or arrow prompt. The
 * matching drag check fires once its target is close enough and runs the action, and the last
 * tween's callback calls FeedManager.Instance.CurrentStepDone. Init must run first, because it
 * spawns the baby and caches every child transform and position the other methods read. Progress
 * inside a step is shared through _currentStatue, _needDragCheck and the _arrows map, and Update
 * drives only the timed juice pour.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;

using DG.Tweening;
using DG.Tweening.Core;
using Bone2D;

public class FeedViewController : MonoBehaviour
{
    /// <summary>
    /// How far the juice mask's y moves between empty and full in MakingJuice and PouringJuice;
    /// ShowShakeGesture also uses it as the hand sweep time in seconds.
    /// </summary>
    private const float JUICE_LENGTH = 0.3f;
    /// <summary>
    /// How far the sauce mask's y rises over the second stage of MixingSauce, taking GRUEL_SAUCE.y
    /// from -1 to -0.5 at full progress.
    /// </summary>
    private const float GRUEL_LENGTH = 0.5f;

    /// <summary>
    /// Seconds Update takes to drain the mixer into the bottle; the bottle juice scale tweens in
    /// BeginPouringToBottle also run 3 seconds, so both finish together.
    /// </summary>
    private const float POURING_TIME = 3f;

    /// <summary>
    /// Juice mask rect at the empty level; MakingJuice and PouringJuice copy it and shift only y,
    /// so x, width and height stay fixed.
    /// </summary>
    private readonly Rect FRUIT_JUICE = new Rect(-0.6f, -0.9f, 1.2f, 1f);

    /// <summary>
    /// Number of milk sprites read from the bottle's milk/0 to milk/3 children; the shake methods
    /// index 0 to 3.
    /// </summary>
    private const int MIX_SPRITE_COUNT = 4;
    /// <summary>
    /// Sauce mask rect when mixing starts; MixingSauce copies it and shifts only y.
    /// </summary>
    private readonly Rect GRUEL_SAUCE = new Rect(-0.7f, -1f, 1.4f, 1f);
    /// <summary>
    /// Compared against squared distances, so a drop counts within about 1.095 units, the square
    /// root of 1.2. For example an offset of (0.8, 0.6, 0) gives 1.0 and passes, while (1, 0.5, 0)
    /// gives 1.25 and fails. It is also reused as a plain scale target of 1.2 in AfterChooseFood
    /// and ChooseBottle.
    /// </summary>
    private const float DISTANCE_CHECK = 1.2f;
    /// <summary>
    /// Filled once in InitTransRef: index 0 is the still milk, 1 and 2 alternate while shaking, 3
    /// is the mixed result shown after a finished shake.
    /// </summary>
    private List<Sprite> _mixSprite = new List<Sprite>();

    /// <summary>
    /// Root transform of the spawned baby, taken from m_obj in InitTransRef; every animation call
    /// goes to its Animator.
    /// </summary>
    private Transform Boy;

    public Transform MilkPowder;
    public Transform FruitJuice;
    public Transform Gruel;

    /// <summary>
    /// Parent the spawned baby is attached to, at local origin and unit scale.
    /// </summary>
    public Transform parentTrans;
    private GameObject m_obj = null;


    /// <summary>
    /// Delay passed to CurrentStepDone after a good feed, leaving the eating animation started by
    /// BabyEat time to play.
    /// </summary>
    private const float WAIT_TIME_AFTER_EACH_COMPLETE = 4f;
    /// <summary>
    /// Shorter delay used after a refused feed, where only the refusal animation and voice play.
    /// </summary>
    private const float WAIT_TIME_AFTER_EACH_COMPLETE2 = 2f;

    private Transform _transform,_zoomZone,_zoomInfo,_choice;
    private GameObject _gameObject;

    // Milk Powder
    private Transform _bottles, _boyBottle, _boyBottlePos, _milkPowderCan, _waterBottle, _kettle, _bowl, _bottleShowPos, _bottleShowPos2;
    /// <summary>
    /// Positions cached once in InitPos. _boyMousePos is a world position, the drop point for every
    /// feeding drag; the others are local positions.
    /// </summary>
    private Vector3 _boyMousePos, _canShowPos, _bowlShowPos, _hotWatershowPart2Pos, _hotWaterFinalPos, _milkToolHidePos;
    private Transform _spoonPosOnCan, _spoonPosOnBoyBottle, _waterBottleOnBoyBottle, _waterBottleOnBowl, _boyCapPos;
    /// <summary>
    /// _needDragCheck gates the drag handlers that read it: a Pre method sets it and the action it
    /// triggers clears it, so the action runs once per prompt. _isShaking keeps RealShakeBottle
    /// looping; _isPrompting guards the tap prompt for lifting the bottle out of hot water.
    /// </summary>
    private bool _isBoy, _needDragCheck,_isShaking,_isPrompting;

    // Fruit Juice
    public List<Transform> _fruits;
    private Transform _juiceMixer, _juiceWaterBottle, _fruit, _switch, _juiceInMixer, _juiceInBottle, _cups, _boyCup, _boyCupPourPos;
    /// <summary>
    /// Stream under the mixer, played and slowed while Update drains the juice.
    /// </summary>
    private ParticleSystem _pouringJuiceInMixer;
    /// <summary>
    /// False until the first fruit lands in the mixer; AddFruitToMixer uses it to make the lid
    /// clickable only once per round.
    /// </summary>
    private bool _couldTurnOn;
    /// <summary>
    /// _juiceMixerHidePos is the shared off-screen spot that most juice and gruel tools, the choice
    /// panel and the vegetable tray slide from and back to.
    /// </summary>
    private Vector3 _juiceMixerHidePos, _juiceLidDownPos,_mixerPos,_fruitPos,_juiceWaterBottlePos,_cupShowPos;
    private Transform _juiceLidUpPos;
    /// <summary>
    /// Set by BeginPouringToBottle; while true Update advances the pour each frame.
    /// </summary>
    private bool _pouringJuice;
    /// <summary>
    /// Fruits dropped in this round; BeginMixFruits shakes them and AfterMixingDone kills their
    /// tweens and clears the list.
    /// </summary>
    private List<Transform> _fruitsInMixer = new List<Transform>();

    // Gruel
    private Transform _gruelMixer, _vegetables, _pot, _spatula, _heaterSwitch, _mixerSwitch, _gruelBowl, _spoon;
    private Transform _vegetableChosedPos, _spatulaInPotPos, _spatulaInPotPos2, _spatulaInMixerPos, _gruelMixerLidupPos,
        _vegetableInMixerPos, _mixerInBowlPos, _gruelInBowlPos, _spoonInBowlPos;
    private Vector3 _vegetablePos, _heaterPos, _gruelMixerPos, _spatulaPos, _vegetableInPotPos, _gruelMixerLidDownPos;
    /// <summary>
    /// Clone of the picked vegetable made in ChooseVegetable; picking again destroys the previous
    /// clone first.
    /// </summary>
    private Transform _currentVegetable;
    private ParticleSystem _steam;
    /// <summary>
    /// Sauce inside the gruel mixer, found in TurnOnGruelMixer. ScoopGruel later clones its spoon
    /// child, so the mixer must have run before the baby is fed gruel.
    /// </summary>
    private Transform _sauce;
    private Sprite _sauceSprite1, _sauceSprite2;
    /// <summary>
    /// _isMixerOn keeps ChangeGruelSprite flipping; _showingRight records which of the two sauce
    /// frames is shown.
    /// </summary>
    private bool _isMixerOn, _showingRight = true;

    /// <summary>
    /// Sub-state shared by the repeated actions. The acting method turns 0 into 3; when its
    /// animation ends, 3 is reset to 0 and the step completes, while any other value re-arms the
    /// same prompt. Values 1 and 2 change which Pre branches subscribe handlers.
    /// </summary>
    private int _currentStatue;

    /// <summary>
    /// Juice pour timer: seconds since BeginPouringToBottle and that time as a fraction of
    /// POURING_TIME.
    /// </summary>
    private float _elapseTime, _progress;
    /// <summary>
    /// _hand is the single pointing hand used by every gesture prompt; _arrow is the hidden
    /// template cloned for each arrow.
    /// </summary>
    private Transform _hand, _arrow;
    /// <summary>
    /// Maps each highlighted target to its arrow clone, so HideArrow can find and destroy the arrow
    /// by target.
    /// </summary>
    private Dictionary<Transform, Transform> _arrows = new Dictionary<Transform, Transform>();
    /// <summary>
    /// Counts feeds across DrinkMilk, DrinkJuice and EatGruel. On the second count the feed is
    /// forced good, the baby goes straight to happy and the count returns to 0.
    /// </summary>
    private int m_feedCount = 0;
    /// <summary>
    /// Order matters: the baby must exist before InitTransRef reads m_obj, and references must be
    /// cached before InitPos and CheckLockState use them.
    /// </summary>
    public void Init()
    {
        CreateBabyById();
        InitTransRef();
        InitPos();
        CheckLockState();
    }
    /// <summary>
    /// Drink prop under the baby's mouth, shown by DrinkJuice and hidden again by StopDrinkAni.
    /// </summary>
    private GameObject m_drinkObj;
    private void CreateBabyById()
    {
        // Ids 1 to 4 pick a baby prefab from Resources; any other id leaves m_obj null and nothing
        // is attached.
        switch(GameManager.Instance.curBabyId)
        {
            case 1:
                m_obj = GameObject.Instantiate(Resources.Load<GameObject>("blackboy")) as GameObject;
                break;
            case 2:
                m_obj = GameObject.Instantiate(Resources.Load<GameObject>("blackgirl")) as GameObject;
                break;
                                            
            case 3:
                m_obj = GameObject.Instantiate(Resources.Load<GameObject>("bcg002_whiteboy")) as GameObject;
                break;
            case 4:
                m_obj = GameObject.Instantiate(Resources.Load<GameObject>("bcg002_whitegirl")) as GameObject;
                break;

        }
        if (null != m_obj)
        {
            // Parenting then resetting local scale and position places the baby exactly at
            // parentTrans whatever pose the prefab was saved with.
            m_obj.transform.parent = this.parentTrans.transform;
            m_obj.transform.localScale = Vector3.one;
            m_obj.transform.localPosition = Vector3.zero;
            // Found by a fixed bone path inside the prefab.
            m_drinkObj = m_obj.transform.FindChild("root/hip/body/face/mouth_1/mouth_1/bottle_2").gameObject;
        }

    }
    /// <summary>
    /// Hides the lock marker on each food choice that has one; choices without a lock child are
    /// skipped.
    /// </summary>
    public void HideFoodLock()
    {
        int childCount = _choice.childCount;
        Transform t;
        for (int i = 0; i < childCount; i++)
        {
            t = _choice.GetChild(i).FindChild("lock");
            if (t != null)
            {
                t.gameObject.SetActive(false);
            }
        }
    }
    #region
    /// <summary>
    /// Zooms the scene to _zoomInfo's scale and position over one second, then slides the choice
    /// panel in from the hide spot to the origin. Only once the panel has arrived does cb run and
    /// every choice get an arrow.
    /// </summary>
    public void PreChooseFood(Action cb)
    {
        _zoomZone.DOScale(_zoomInfo.localScale, 1f);
        _zoomZone.DOLocalMove(_zoomInfo.localPosition, 1f).OnComplete(() =>
        {
            AudioManager.Instance.PlaySoundEffect("Tools/fly");
            _choice.gameObject.SetActive(true);
            // Snapped to the hide spot first so the slide always starts off-screen, even if the
            // panel was left elsewhere.
            _choice.localPosition = _juiceMixerHidePos;
            _choice.DOLocalMove(Vector3.zero, 1f).OnComplete(() =>
            {

                if (cb != null)
                {
                    cb();
                }
                int childCount = _choice.childCount;
                for (int i = 0; i < childCount; i++)
                {
                    // Direction 4 puts the arrow 0.6 below each choice's ArrowPos, pointing up at
                    // it.
                    ShowArrowAtSth(_choice.GetChild(i).FindChild("ArrowPos"), 0.6f, 4);
                }
            });
        });
    }

    /// <summary>
    /// Confirms a pick: sparkles and pulses the food, zooms the scene back out, slides the panel
    /// away and restores the food before calling cb.
    /// </summary>
    public void AfterChooseFood(Transform food, Action cb)
    {
        HideAllArrow();
        // Captured before any tween so the food's scale can be restored once the pulse is over.
        Vector3 orginScale = food.localScale;
        food.GetComponentInChildren<ParticleSystem>().Play();
        AudioManager.Instance.PlaySoundEffect("Tools/particle");
        // Grows to 1.2 in 0.2 s; the two-loop yoyo below then dips to 1.1 and returns to 1.2.
        food.DOScale(DISTANCE_CHECK, 0.2f).OnComplete(() =>
        {
            food.DOScale(1.1f, 0.2f).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
            {

                _zoomZone.DOScale(1f, 1f);
                _zoomZone.DOLocalMove(Vector3.zero, 1f).OnComplete(() =>
                {
                    AudioManager.Instance.PlaySoundEffect("Tools/fly");

                    // The panel leaves only after the zoom-out finishes, and is deactivated on
                    // arrival.
                    _choice.DOLocalMove(_juiceMixerHidePos, 1f).OnComplete(() =>
                    {
                        _choice.gameObject.SetActive(false);
                        // Rotation and scale are reset off-screen, so the next PreChooseFood shows
                        // the food unchanged.
                        food.localEulerAngles = Vector3.zero;
                        food.localScale = orginScale;

                        if (cb != null)
                        {
                            cb();
                        }
                    });
                });
            });
        });
    }
    #endregion
    #region Milk Powder
    /// <summary>
    /// Puts an arrow 1.5 above the baby's bottle.
    /// </summary>
    public void ShowMilkBottleArrow()
    {
        ShowArrowAtSth(_boyBottle, 1.5f, 3);
    }
    /// <summary>
    /// Showing resets the bottle to empty, snaps it to its stand and slides the bottle group in
    /// from the hide spot; the cap becomes clickable only on arrival. Hiding slides the group out
    /// and deactivates it.
    /// </summary>
    public void ShowMilkBottle(bool isShow, Action cb = null)
    {
        if (isShow)
        {
            _bottles.localPosition = _milkToolHidePos;
            _bottles.gameObject.SetActive(true);
            ResetMilkBottle(_boyBottle);

            _boyBottle.localPosition = _boyBottlePos.localPosition;
            // The group takes the first show pose's scale; MoveMilkBottleToSide switches between
            // this pose and BottleShowPos2.
            _bottles.localScale = _bottleShowPos.localScale;
            AudioManager.Instance.PlaySoundEffect("Tools/fly");
            _bottles.DOLocalMove(_bottleShowPos.localPosition, 1f).OnComplete(
                () =>
                {
                    _boyBottle.FindChild("Cap").GetComponent<BoxCollider2D>().enabled = true;
                    if (cb != null)
                    {
                        cb();
                    }
                });
        }
        else
        {
            AudioManager.Instance.PlaySoundEffect("Tools/fly");
            _bottles.DOLocalMove(_milkToolHidePos, 1f).OnComplete(
                () =>
                {
                    _bottles.gameObject.SetActive(false);
                    if (cb != null)
                    {
                        cb();
                    }
                });
        }
    }
    /// <summary>
    /// Slides and rescales the bottle group between its two show poses over one second, then calls
    /// cb.
    /// </summary>
    public void MoveMilkBottleToSide(bool moveTo, Action cb = null)
    {
        if (moveTo)
        {
            _bottles.DOScale(_bottleShowPos2.localScale, 1f);
            _bottles.DOLocalMove(_bottleShowPos2.localPosition, 1f).OnComplete(
                () =>
                {
                    if (cb != null)
                    {
                        cb();
                    }
                });
        }
        else
        {
            _bottles.DOScale(_bottleShowPos.localScale, 1f);
            _bottles.DOLocalMove(_bottleShowPos.localPosition, 1f).OnComplete(
                () =>
                {
                    if (cb != null)
                    {
                        cb();
                    }
                });
        }
    }
    /// <summary>
    /// Opens a cap: its collider goes off so it can't be tapped twice, it lifts 0.2 in half a
    /// second, cb runs, then it moves to the bottle's CapPos.
    /// </summary>
    public void OpenBottleCap(Transform trans, Action cb)
    {
        AudioManager.Instance.PlaySoundEffect("Tools/openbottle");
        trans.GetComponent<BoxCollider2D>().enabled = false;
        // Any arrow belongs to the bottle, the cap's parent, not to the cap.
        if (_arrows.ContainsKey(trans.parent))
        {
            HideArrow(trans.parent);
        }
        trans.DOLocalMoveY(trans.localPosition.y + 0.2f, 0.5f).OnComplete(
                () =>
                {
                    if (cb != null)
                    {
                        cb();
                    }
                    trans.DOLocalMove(trans.parent.FindChild("CapPos").localPosition, 1f).OnComplete(
                        () =>
                        {
                        });

                });
        // Checked straight away, not after the tween: once no arrows remain the step ends 1.5 s
        // later.
        if(_arrows.Count == 0)
        {
            FeedManager.Instance.CurrentStepDone(1.5f);
        }
    }
    /// <summary>
    /// Gruel goes through the spoon flow; milk and juice arm their tool for a drag to the baby's
    /// mouth and play the waiting animation.
    /// </summary>
    public void PreFeedBaby()
    {
        FeedManager.FoodType type = FeedManager.Instance.CurrentType;
        if (type == FeedManager.FoodType.Gruel)
        {
            ShowSpoon(true, () =>
                {
                    PreUseSpoon();
                });
        }
        else
        {
            Transform tool = null;
            Action<SpriteDrag> DragCheck = null;
            // The lambda captures the DragCheck variable, not its current value, so the handler
            // assigned in the switch below is the one subscribed when ToolPrepare runs.
            Action<Transform> ToolPrepare = (target) =>
                {
                    target.GetComponent<BoxCollider2D>().enabled = true;
                    target.GetComponent<SpriteDrag>().enabled = true;
                    target.GetComponent<SpriteDrag>().OnDragAction += DragCheck;
                };
            switch (type)
            {
                case FeedManager.FoodType.MilkPowder:
                    tool = _boyBottle;
                    DragCheck = DragMilkBottleCheck;

                    break;
                case FeedManager.FoodType.FruitJuice:
                    tool = _boyCup;
                    DragCheck = DragCupCheck;

                    break;
                
            }
            
            _needDragCheck = true;
            // Only state 0 subscribes the handler; states 1 and 2 replay the gesture and animation
            // without adding it again.
            switch (_currentStatue)
            {
                case 0:
                {
                    ToolPrepare(tool);
                    ShowDragGesture(tool.position, _boyMousePos);
                    Boy.GetComponent<Animator>().Play("eat_beforeeat");
                }

                break;
                case 1:
                    ShowDragGesture(tool.position, _boyMousePos);
                    Boy.GetComponent<Animator>().Play("eat_beforeeat");
                    break;
                case 2:
                    ShowDragGesture(tool.position, _boyMousePos);
                    Boy.GetComponent<Animator>().Play("eat_beforeeat");
                    break;
            }
        }
    }
    #endregion

    /// <summary>
    /// Before each show the scoop spoon goes back to SpoonInitPos on the can.
    /// </summary>
    public void ShowMilkPowderCan(bool isShow, Action cb = null)
    {
        if (isShow)
        {
            _milkPowderCan.FindChild("Spoon").localPosition = _milkPowderCan.FindChild("SpoonInitPos").localPosition;
            // ShowTool takes the target first and the start second, so showing slides from the
            // hide spot to _canShowPos while hiding starts wherever the can is.
            ShowTool(_milkPowderCan, isShow, _canShowPos, _milkToolHidePos, cb);
        }
        else
        {
            ShowTool(_milkPowderCan, isShow, _milkToolHidePos, _milkPowderCan.localPosition, cb);
        }

    }
    /// <summary>
    /// Resets _currentStatue on both show and hide, so each pour starts a fresh round.
    /// </summary>
    public void ShowWaterBottle(bool isShow, Action cb = null)
    {
        _currentStatue = 0;
        if (isShow)
        {
            ShowTool(_waterBottle, isShow, _canShowPos, _milkToolHidePos, cb);
        }
        else
        {
            ShowTool(_waterBottle, isShow, _milkToolHidePos, _waterBottle.localPosition, cb);
        }
    }
    public void ShowKettle(bool isShow, Action cb = null)
    {
        _currentStatue = 0;
        if (isShow)
        {
            ShowTool(_kettle, isShow, _canShowPos, _milkToolHidePos, cb);
        }
        else
        {
            ShowTool(_kettle, isShow, _milkToolHidePos, _kettle.localPosition, cb);
        }
    }
    /// <summary>
    /// The bowl's hot water is emptied before the bowl is shown.
    /// </summary>
    public void ShowBowl(bool isShow, Action cb = null)
    {
        if (isShow)
        {
            ResetHotWater();
            ShowTool(_bowl, isShow, _bowlShowPos, _milkToolHidePos, cb);
        }
        else
        {
            ShowTool(_bowl, isShow, _milkToolHidePos, _bowl.localPosition, cb);
        }
    }

    /// <summary>
    /// A null spoon marks the first scoop: the can's spoon is used and the state restarts at 0.
    /// PourPowder passes the spoon back for further rounds.
    /// </summary>
    public void PreScoopPowder(Transform spoon = null)
    {
        if (spoon == null)
        {
            spoon = _milkPowderCan.FindChild("Spoon");
            _currentStatue = 0;
        }
        spoon.GetComponent<SpriteDrag>().enabled = true;
        // ScoopPowder removes this handler again once the scoop animation ends.
        spoon.GetComponent<SpriteDrag>().OnDragAction += ScoopPowderCheck;

        ShowDragGesture(spoon.position, _spoonPosOnCan.position);
    }

    /// <summary>
    /// Arms the water bottle to be dragged over the baby bottle's WaterBottlePos.
    /// </summary>
    public void PrePourWater()
    {
        _waterBottle.GetComponent<SpriteDrag>().enabled = true;
        _waterBottle.GetComponent<SpriteDrag>().OnDragAction += DragWaterCheck;
        _needDragCheck = true;
        Vector3 target =  _waterBottleOnBoyBottle.position;
        ShowDragGesture(_waterBottle.position, target);
    }

    /// <summary>
    /// Arms the kettle to be dragged to the bowl's PourPos.
    /// </summary>
    public void PrePourHotWater()
    {
        _kettle.GetComponent<BoxCollider2D>().enabled = true;
        _kettle.GetComponent<SpriteDrag>().enabled = true;
        _kettle.GetComponent<SpriteDrag>().OnDragAction += DragHotWaterCheck;
        _needDragCheck = true;
        ShowDragGesture(_kettle.position, _waterBottleOnBowl.position);
    }

    /// <summary>
    /// Only the first call subscribes DragCapCheck; later calls from PutOnCap just re-enable the
    /// cap collider and replay the gesture.
    /// </summary>
    public void PrePutOnCap(bool isFirst)
    {
        if (isFirst)
        {
            Transform t = _boyBottle.FindChild("Cap");
            t.GetComponent<SpriteDrag>().enabled = true;
            t.GetComponent<SpriteDrag>().OnDragAction += DragCapCheck;
            t.GetComponent<BoxCollider2D>().enabled = true;
        }
        _needDragCheck = true;
        Vector3 pos = _boyCapPos.position;
        Transform trans = _boyBottle.FindChild("Cap");
        trans.GetComponent<BoxCollider2D>().enabled = true;
        ShowDragGesture(trans.position, pos);
    }
    /// <summary>
    /// Makes the bottle clickable and puts an arrow 1.2 above it.
    /// </summary>
    public void PreShakeBottle()
    {
        Action<Transform> shakePrepare = (bottle) =>
        {
            bottle.GetComponent<BoxCollider2D>().enabled = true;

            ShowArrowAtSth(bottle, 1.2f, 3);
        };

        shakePrepare(_boyBottle);
    }

    /// <summary>
    /// Raises the picked bottle to scale 1.2 with an overshoot, hides its shadow, calls cb and
    /// starts the side-to-side shake hint.
    /// </summary>
    public void ChooseBottle(Transform trans,Action cb)
    {
        HideAllArrow();
        _boyBottle.GetComponent<BoxCollider2D>().enabled = true;
        trans.FindChild("shadow").gameObject.SetActive(false);
        trans.DOScale(DISTANCE_CHECK, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            if (cb != null)
            {
                cb();
            }
            ShowShakeGesture(trans.position);
        });
    }
    /// <summary>
    /// Starts a shake unless one is running. The first shake hides the water and powder layers, so
    /// only the milk sprite shows from then on.
    /// </summary>
    public void ShakeBottle(Transform trans)
    {
        if (_isShaking)
        {
            return;
        }
        // Looping audio; AfterShakeBottle and StopShakeBottle stop it.
        AudioManager.Instance.PlayMusic("Tools/shake", 1.0f, true);
        if (trans.FindChild("water").gameObject.activeSelf)
        {
            trans.FindChild("water").gameObject.SetActive(false);
            trans.FindChild("Powder").gameObject.SetActive(false);
        }
        _isShaking = true;

        SpriteRenderer milk = trans.FindChild("milk").GetComponent<SpriteRenderer>();
        RealShakeBottle(trans, milk);
    }

    /// <summary>
    /// Ends a shake successfully: kills the loop tween, straightens the bottle, shows the mixed
    /// sprite and shrinks it back before finishing the step or re-prompting.
    /// </summary>
    public void AfterShakeBottle(Transform trans)
    {
        StopGestureAnim();
        bool isBoy = trans.name.CompareTo("Boy") == 0;
        if (_currentStatue == 0)
        {
            _currentStatue = 3;
        }
        _isShaking = false;
        AudioManager.Instance.StopMusicByPath("Tools/shake");

        trans.GetComponent<BoxCollider2D>().enabled = false;
        trans.FindChild("shadow").gameObject.SetActive(true);
        // Killing the bottle's tweens drops RealShakeBottle's pending callbacks, which would
        // otherwise keep rotating it.
        trans.DOKill();
        trans.DORotate(Vector3.zero, 0.1f).OnComplete(
            () =>
        {
            // Index 3 is the mixed milk, kept from here on.
            trans.FindChild("milk").GetComponent<SpriteRenderer>().sprite = _mixSprite[3];
            trans.DOScale(1f, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                // From state 0 the line above set 3, so this branch ends the step and resets the
                // state.
                if (_currentStatue == 3)
            {
                _currentStatue = 0;
                FeedManager.Instance.CurrentStepDone();
            }
            else
            {
                PreShakeBottle();
            }
            });
        });
    }
    /// <summary>
    /// Aborts a shake: unlike AfterShakeBottle, the collider stays on and the milk returns to the
    /// still sprite, so the player can shake again.
    /// </summary>
    public void StopShakeBottle(Transform trans)
    {
        _boyBottle.GetComponent<BoxCollider2D>().enabled = true;
        _isShaking = false;
        AudioManager.Instance.StopMusicByPath("Tools/shake");

        trans.DOKill();
        trans.DORotate(Vector3.zero, 0.1f).OnComplete(
            () =>
            {
                trans.FindChild("milk").GetComponent<SpriteRenderer>().sprite = _mixSprite[0];
            });
    }

    /// <summary>
    /// Shows a tap hint on the bottle; the flag keeps repeat calls from restarting it.
    /// </summary>
    public void PromptGetBottleOutOfHotWater()
    {
        if (_isPrompting)
        {
            return;
        }
        _isPrompting = true;
        Transform bottle = _boyBottle;
        ShowClickGesture(bottle.position);
    }

    public void StopPromptGetBottleOutOfHotWater()
    {
        if (!_isPrompting)
        {
            return;
        }
        _isPrompting = false;
        StopGestureAnim();
    }

    /// <summary>
    /// Acts only while the prompt is up and the tapped bottle's Boy-name match equals _isBoy, which
    /// PutBottleInBowl recorded.
    /// </summary>
    public void GetBottleOutofHotWater(Transform bottle)
    {
        bool isBoy = bottle.name.CompareTo("Boy") == 0;
        
        if (_isPrompting && isBoy == _isBoy)
        {
            AudioManager.Instance.PlaySoundEffect("Tools/comm_pick");
            _isPrompting = false;
            // The manager is told first, then the bottle lifts 1 unit out before the drag back is
            // armed.
            FeedManager.Instance.AfterBoilMilk();

            StopGestureAnim();
            // Sorting orders rise above the bowl so the bottle draws in front while it lifts;
            // PutBottleBack sets them to 11, 9 and 12.
            bottle.FindChild("naipin_d").GetComponent<SpriteRenderer>().sortingOrder = 14;
            bottle.FindChild("milk").GetComponent<SpriteRenderer>().sortingOrder = 13;
            bottle.FindChild("Cap").GetComponent<SpriteRenderer>().sortingOrder = 15;
            bottle.DOLocalMoveY(bottle.localPosition.y + 1f, 1f).OnComplete(
                () =>
                {
                    PrePutBottleBack(bottle);
                });
        }
    }

    /// <summary>
    /// Puts the bottle back at its stand with normal sorting and re-arms the drag into the bowl;
    /// isReset makes states 1 and 2 subscribe the handler too.
    /// </summary>
    public void ResetForBoilMilk()
    {
        Transform bottle = _boyBottle;
        bottle.position = _boyBottlePos.position;
        bottle.FindChild("naipin_d").GetComponent<SpriteRenderer>().sortingOrder = 11;
        bottle.FindChild("milk").GetComponent<SpriteRenderer>().sortingOrder = 9;
        PrePutBottleInBowl(true);
    }


    #region Juice Mixer

    /// <summary>
    /// Opening enables the fruits, lifts the lid 1.5 and sets it aside at lidDownPos; closing moves
    /// it over the mixer at lidUpPos and lowers it 1.5. Both paths end the step.
    /// </summary>
    public void DealJuiceMixerLid(bool isOpen, Transform lid = null)
    {
        if (lid == null)
        {
            lid = _juiceMixer.FindChild("lid");
        }
        // HideArrow retries once after 0.5 s if the lid has no arrow yet.
        HideArrow(lid);
        lid.GetComponent<BoxCollider2D>().enabled = false;
        
        if (isOpen)
        {
            for (int i = 0; i < _fruits.Count; i++)
            {
                _fruits[i].GetComponent<BoxCollider2D>().enabled = true;
            }
            // Cleared so the first fruit added this round makes the lid clickable again.
            _couldTurnOn = false;
            lid.DOLocalMoveY(lid.localPosition.y + 1.5f, 1f).OnComplete(
                () =>
                {
                    lid.DOLocalMove(_juiceLidDownPos, 1f).OnComplete(
                        () =>
                        {

                            FeedManager.Instance.CurrentStepDone();
                        });
                });
        }
        else
        {
            lid.DOMove(_juiceLidUpPos.position, 1f).OnComplete(
                () =>
                {
                    lid.DOLocalMoveY(lid.localPosition.y - 1.5f, 1f).OnComplete(
                        () =>
                        {
                            FeedManager.Instance.CurrentStepDone();
                        });
                });
        }
    }

    /// <summary>
    /// Cups are reset to empty before they slide in; hiding slides them from their current spot
    /// toward the hide spot.
    /// </summary>
    public void ShowCup(bool isShow, Action cb = null)
    {
        if (isShow)
        {
            ResetCups();
            ShowTool(_cups, isShow, _cupShowPos, _juiceMixerHidePos, cb);
        }
        else
        {
            ShowTool(_cups, isShow, _juiceMixerHidePos, _cupShowPos, cb);
        }
    }

    /// <summary>
    /// Showing resets fruits and bottle, puts mixer, fruit and bottle back at their cached spots,
    /// then slides the whole juice set from the hide spot to the origin.
    /// </summary>
    public void ShowJuiceMixer(bool isShow, Action cb = null)
    {

        if (isShow)
        {
            ResetFruits();
            ResetJuiceWaterBottle();

            _juiceMixer.localPosition = _mixerPos;
            _fruit.localPosition = _fruitPos;
            _juiceWaterBottle.localPosition = _juiceWaterBottlePos;

            ShowTool(FruitJuice, isShow, Vector3.zero, _juiceMixerHidePos, cb);
        }
        else
        {
            ShowTool(FruitJuice, isShow, _juiceMixerHidePos, FruitJuice.localPosition, cb);
        }
    }
    public void PreUseJuiceMixer()
    {
        Transform lid = _juiceMixer.FindChild("lid");
        // Arrow 1.3 above the lid.
        lid.GetComponent<BoxCollider2D>().enabled = true;
        ShowArrowAtSth(lid, 1.3f, 3);
    }

    /// <summary>
    /// Skipped while a hand gesture is showing, which keeps repeated calls from replacing it and
    /// from stacking another DragLidCheck subscription.
    /// </summary>
    public void PrePutLidBack()
    {
        if(_hand.gameObject.activeSelf)
        {
            return;
        }
        Transform lid = _juiceMixer.FindChild("lid");
        HideArrow(lid);
        ShowDragGesture(lid.position, _juiceLidUpPos.position);
        lid.GetComponent<SpriteDrag>().enabled = true;
        lid.GetComponent<SpriteDrag>().OnDragAction += DragLidCheck;
    }

    /// <summary>
    /// The switch turns to -70 degrees over 0.5 s before mixing starts; its collider stays off
    /// until PreUseSwitch enables it.
    /// </summary>
    public void TurnOnJucieMixer()
    {
        AudioManager.Instance.PlayMusic("Tools/Mixer", 1.0f, true);
        AudioManager.Instance.PlaySoundEffect("Tools/ovan on");
        HideArrow(_switch);
        _switch.GetComponent<BoxCollider2D>().enabled = false;
        _switch.DOLocalRotate(new Vector3(0, 0, -70), 0.5f).OnComplete(
            () =>
            {

                BeginMixFruits();

            });
    }

    /// <summary>
    /// Turning off starts the pour into the bottle, which Update then times.
    /// </summary>
    public void TurnOffJucieMixer()
    {
        HideArrow(_switch);
        AudioManager.Instance.StopMusicByPath("Tools/Mixer");
        AudioManager.Instance.PlaySoundEffect("Tools/ovan on");
        _switch.GetComponent<BoxCollider2D>().enabled = false;
        _switch.DOLocalRotate(Vector3.zero, 0.5f).OnComplete(
            () =>
            {
                BeginPouringToBottle();
            });
    }

    /// <summary>
    /// Each fruit gets its drag handlers and an arrow. With 5 fruits half is 2, so fruits 0 and 1
    /// get arrows above and fruits 2 to 4 get arrows below.
    /// </summary>
    public void PreAddFruit()
    {
        _fruitsInMixer.Clear();
        int count = _fruits.Count;
        int half = count/2;
        Transform fruit;
        for (int i = 0; i < count; i++)
        {
            fruit = _fruits[i];
            fruit.GetComponent<BoxCollider2D>().enabled = true;
            fruit.GetComponent<SpriteDrag>().OnDragAction += DragFruitCheck;
            // BeginDragFruit removes itself after its first run, so it fires once per fruit.
            fruit.GetComponent<SpriteDrag>().OnBeginDragAction += BeginDragFruit;
            if(i < half)
            {
                ShowArrowAtSth(fruit, 1, 3);
            }
            else
            {
                ShowArrowAtSth(fruit, 1, 4);
            }
            
        }
    }

    public void PreUseSwitch()
    {
        _switch.GetComponent<BoxCollider2D>().enabled = true;
        ShowArrowAtSth(_switch, 1f, 3);
    }

    /// <summary>
    /// Ends the mix: the fruits' endless shake tweens are killed before they are hidden, and the
    /// switch is offered again for turning off. With no fruits in the mixer nothing happens.
    /// </summary>
    public void AfterMixingDone()
    {
        int count = _fruitsInMixer.Count;
        if (count == 0)
        {
            return;
        }
        for (int i = 0; i < count; i++)
        {
            _fruitsInMixer[i].DOKill();
            _fruitsInMixer[i].gameObject.SetActive(false);
        }
        _fruitsInMixer.Clear();
        PreUseSwitch();
    }

    /// <summary>
    /// Raises the juice level as progress goes from 0 to 1: y moves from -0.9 to -0.6. Past about
    /// two thirds the sprite moves up to order 6; for example progress 0.7 gives y -0.69, which is
    /// at least -0.7.
    /// </summary>
    public void MakingJuice(float progress)
    {
        progress *= JUICE_LENGTH;

        Rect temp = FRUIT_JUICE;
        temp.y += progress;
        int order = _juiceInMixer.GetComponent<SpriteRenderer>().sortingOrder;

        if (order == 5 && temp.y >= -0.7f)
        {
            _juiceInMixer.GetComponent<SpriteRenderer>().sortingOrder = 6;
        }

        _juiceInMixer.GetComponent<SpriteMask>().maskSize = temp;

    }
    #endregion

    #region Juice
    /// <summary>
    /// Arms the juice bottle for a drag to the cup's PourPos; only state 0 subscribes the handlers,
    /// the others replay the gesture.
    /// </summary>
    public void PrePourJuiceToCup()
    {
        _juiceWaterBottle.GetComponent<BoxCollider2D>().enabled = true;
        _juiceWaterBottle.GetComponent<SpriteDrag>().enabled = true;
        switch (_currentStatue)
        {
            case 0:

                _juiceWaterBottle.GetComponent<SpriteDrag>().OnBeginDragAction += PreDragJuiceWaterBottle;
                _juiceWaterBottle.GetComponent<SpriteDrag>().OnDragAction += DragJuiceWaterBottleCheck;
                ShowDragGesture(_juiceWaterBottle.position, _boyCupPourPos.position);
                break;
            case 1:
                ShowDragGesture(_juiceWaterBottle.position, _boyCupPourPos.position);
                break;
            case 2:
                ShowDragGesture(_juiceWaterBottle.position, _boyCupPourPos.position);
                break;
        }
        _needDragCheck = true;
    }
    #endregion

    #region Gruel
    /// <summary>
    /// Slides the vegetable tray in from the hide spot, then enables each vegetable's third child
    /// collider and adds arrows: above the first three, below the rest.
    /// </summary>
    public void ShowVegetables()
    {
        _vegetables.localPosition = _juiceMixerHidePos;
        _vegetables.gameObject.SetActive(true);
        AudioManager.Instance.PlaySoundEffect("Tools/fly");
        _vegetables.DOLocalMove(_vegetablePos, 1f).OnComplete(
            () =>
            {
                int count = _vegetables.childCount;
                for (int i = 0; i < count; i++)
                {
                    _vegetables.GetChild(i).GetChild(2).GetComponent<BoxCollider2D>().enabled = true;
                    if(i < 3)
                    {
                        ShowArrowAtSth(_vegetables.GetChild(i), 1f, 3);
                    }
                    else
                    {
                        ShowArrowAtSth(_vegetables.GetChild(i), 1f, 4);
                    }
                }
            });
    }

    /// <summary>
    /// Clones the picked vegetable's group to carry into the pot, and hides the original while the
    /// tray slides away.
    /// </summary>
    public void ChooseVegetable(Transform vegetable)
    {
        if (_currentVegetable != null)
        {
            Destroy(_currentVegetable.gameObject);
        }
        HideAllArrow();
        _currentVegetable = Instantiate(vegetable.parent);
        // Parented under the tray's parent first so position and scale are set in that space, then
        // reparented to Gruel keeping the world pose.
        _currentVegetable.SetParent(vegetable.parent.parent);
        _currentVegetable.position = vegetable.parent.position;
        _currentVegetable.localScale = Vector3.one;
        _currentVegetable.SetParent(Gruel, true);
        // The clone's collider stays off; only the spatula interacts with it.
        _currentVegetable.GetComponentInChildren<BoxCollider2D>().enabled = false;

        vegetable.parent.gameObject.SetActive(false);
        // Every sprite on the clone drops two sorting orders relative to the original.
        SpriteRenderer[] srr = _currentVegetable.GetComponentsInChildren<SpriteRenderer>();
        foreach (var item in srr)
        {
            item.sortingOrder -= 2;
        }
        AudioManager.Instance.PlaySoundEffect("Tools/fly");
        _vegetables.DOLocalMove(_juiceMixerHidePos, 1f).OnComplete(
           () =>
           {
               // The original reappears inside the now hidden tray, ready for the next
               // ShowVegetables.
               vegetable.parent.gameObject.SetActive(true);
               _vegetables.gameObject.SetActive(false);
               FeedManager.Instance.CurrentStepDone();
           });
    }

    /// <summary>
    /// Brings in pot and spatula and moves the clone to chosedPos; only then is the spatula armed
    /// to scoop it.
    /// </summary>
    public void PrePutVegetableInPot()
    {
        ShowPot(true, null);
        ShowSpatula(true, null);
        // Read before the move; the gesture later points at this part's position.
        BoxCollider2D cookPart = _currentVegetable.GetComponentInChildren<BoxCollider2D>();
        _currentVegetable.DOMove(_vegetableChosedPos.position, 1f).OnComplete(
            () =>
            {
                ShowDragGesture(_spatula.position, cookPart.transform.position);
                _needDragCheck = true;
                _spatula.GetComponent<SpriteDrag>().OnDragAction += DragSpatulaToVegetableCheck;
            });
    }

    /// <summary>
    /// Swaps the heater to its On child's sprite and starts the steam after a delay.
    /// </summary>
    public void TurnOnHeater()
    {
        AudioManager.Instance.PlaySoundEffect("Tools/ovan on");
        HideArrow(_heaterSwitch);
        Transform heater = _pot.FindChild("Heater");
        _heaterSwitch.GetComponent<BoxCollider2D>().enabled = false;
        heater.GetComponent<SpriteRenderer>().sprite = heater.FindChild("On").GetComponent<SpriteRenderer>().sprite;
        // DelayShowSteam waits 2.5 s, then plays the steam and attaches it to the pot's CookPart.
        StartCoroutine(DelayShowSteam());
    }

    /// <summary>
    /// Ends the cooking step; the heater shows its Off child's sprite and the switch is disabled
    /// again.
    /// </summary>
    public void TurnOffHeater()
    {
        AudioManager.Instance.PlaySoundEffect("Tools/ovan on");
        Transform heater = _pot.FindChild("Heater");
        _heaterSwitch.GetComponent<BoxCollider2D>().enabled = false;
        heater.GetComponent<SpriteRenderer>().sprite = heater.FindChild("Off").GetComponent<SpriteRenderer>().sprite;
        HideArrow(_heaterSwitch);
        FeedManager.Instance.CurrentStepDone();
    }

    /// <summary>
    /// Returns if the switch is already enabled, so repeated calls don't add a second arrow for it;
    /// ShowArrowAtSth adds to _arrows, which throws on a duplicate key.
    /// </summary>
    public void PreTurnOffHeater()
    {
        if(_heaterSwitch.GetComponent<BoxCollider2D>().enabled)
        {
            return;
        }
        _heaterSwitch.GetComponent<BoxCollider2D>().enabled = true;
        ShowArrowAtSth(_heaterSwitch, 0.6f, 3);
    }

    /// <summary>
    /// Showing first puts the lid back to its closed spot; hiding slides from the mixer's cached
    /// spot.
    /// </summary>
    public void ShowGruelMixer(bool isShow, Action cb)
    {

        if (isShow)
        {
            ResetGruelMixer();
            ShowTool(_gruelMixer, isShow, _gruelMixerPos, _juiceMixerHidePos, cb);
        }
        else
        {
            ShowTool(_gruelMixer, isShow, _juiceMixerHidePos, _gruelMixerPos, cb);
        }
    }

    public void PreUseGruelMixerLid()
    {
        Transform lid = _gruelMixer.FindChild("lid");
        lid.GetComponent<BoxCollider2D>().enabled = true;
        ShowArrowAtSth(lid, 0.6f, 3);
    }

    /// <summary>
    /// Lifts the lid to lidUpPos in 0.5 s, sets it down at lidDownPos in 1 s, then calls cb; its
    /// sorting order is set to 5 before it moves.
    /// </summary>
    public void OpenGruelMixerLid(Transform lid, Action cb)
    {
        HideArrow(lid);
        lid.GetComponent<BoxCollider2D>().enabled = false;
        lid.GetComponent<SpriteRenderer>().sortingOrder = 5;
        lid.DOLocalMove(_gruelMixerLidupPos.localPosition, 0.5f).OnComplete(
            () =>
            {
                lid.DOLocalMove(_gruelMixerLidDownPos, 1f).OnComplete(
                    () =>
                    {
                        if (cb != null)
                        {
                            cb();
                        }

                    });
            });
    }



    /// <summary>
    /// Slides the pot away and brings the bowl to the heater spot; once the bowl lands, the mixer
    /// is armed to be dragged to the bowl's MixerPos.
    /// </summary>
    public void PrePourGruelToBowl()
    {
        _pot.DOLocalMove(_juiceMixerHidePos, 1f);
        ShowGruelBowl(true, () =>
        {
            _needDragCheck = true;
            _gruelMixer.GetComponent<BoxCollider2D>().enabled = true;
            _gruelMixer.GetComponent<SpriteDrag>().enabled = true;
            _gruelMixer.GetComponent<SpriteDrag>().OnDragAction += DragMixerToBowlCheck;
            ShowDragGesture(_gruelMixer.FindChild("DragPart").position, _mixerInBowlPos.position);
        });
    }

    /// <summary>
    /// Straightens the spatula and brings it in; the drag to the pot's second spot is armed when it
    /// arrives.
    /// </summary>
    public void PreAddVegetableToMixer()
    {
        _spatula.localEulerAngles = Vector3.zero;
        ShowSpatula(true, () =>
        {
            _spatula.GetComponent<SpriteDrag>().enabled = true;
            _needDragCheck = true;
            _spatula.GetComponent<SpriteDrag>().OnDragAction += DragSpatulaToPotCheck2;
            ShowDragGesture(_spatula.position, _spatulaInPotPos2.position);
        });
    }

    /// <summary>
    /// Enables the mixer switch; TurnOnGruelMixer checks that collider, so the mixer can't start
    /// before this.
    /// </summary>
    public void PreMixing()
    {
        _isMixerOn = false;
        _mixerSwitch.GetComponent<BoxCollider2D>().enabled = true;
        ShowArrowAtSth(_mixerSwitch, 0.6f, 3);
    }

    /// <summary>
    /// Starts mixing: the sauce starts fully transparent with its mask at GRUEL_SAUCE, the base
    /// vegetable fades out over 5 s, and a coroutine flips the sauce sprite while the mixer runs.
    /// </summary>
    public void TurnOnGruelMixer()
    {
        if (!_mixerSwitch.GetComponent<BoxCollider2D>().enabled)
        {
            return;
        }
        AudioManager.Instance.PlayMusic("Tools/Mixer", 1f, true);
        AudioManager.Instance.PlaySoundEffect("Tools/ovan on");
        _isMixerOn = true;
        HideArrow(_mixerSwitch);
        _mixerSwitch.GetComponent<BoxCollider2D>().enabled = false;
        Transform mixer = _gruelMixer.FindChild("MixBase");
        mixer.GetComponent<SpriteRenderer>().sprite = mixer.FindChild("On").GetComponent<SpriteRenderer>().sprite;
        Transform cookPart = _gruelMixer.FindChild("DragPart/CookPart");
        // Kept in a field so MixingSauce, TurnOffGruelMixer and ScoopGruel use the same sauce.
        _sauce = cookPart.FindChild("sauce");
        Color orginColor = _sauce.GetComponent<SpriteRenderer>().color;
        orginColor.a = 0;
        _sauce.GetComponent<SpriteRenderer>().color = orginColor;
        _sauce.GetComponent<SpriteMask>().maskSize = GRUEL_SAUCE;
        // Both frames come from child sprites so ChangeGruelSprite can alternate them.
        _sauceSprite1 = _sauce.FindChild("left").GetComponent<SpriteRenderer>().sprite;
        _sauceSprite2 = _sauce.FindChild("right").GetComponent<SpriteRenderer>().sprite;
        Transform normal = cookPart.FindChild("Normal");
        normal.GetComponent<SpriteRenderer>().DOFade(0f, 5f);
        StartCoroutine(ChangeGruelSprite());
    }

    /// <summary>
    /// Two stages. Below 0.2 the sauce fades in, so 0.1 gives alpha 0.5. From 0.2 to 1 the mask y
    /// rises by up to 0.5; for example 0.6 gives 0.5 × 0.4 × 1.25 = 0.25, so y is -0.75.
    /// </summary>
    public void MixingSauce(float progress)
    {
        if (progress < 0.2f)
        {
            Color color = _sauce.GetComponent<SpriteRenderer>().color;
            color.a = progress * 5;
            _sauce.GetComponent<SpriteRenderer>().color = color;
        }
        else
        {
            Rect temp = GRUEL_SAUCE;
            temp.y += GRUEL_LENGTH * ((progress - 0.2f) * 1.25f);
            _sauce.GetComponent<SpriteMask>().maskSize = temp;
        }
    }

    /// <summary>
    /// The guard avoids a second arrow on the switch, as in PreTurnOffHeater.
    /// </summary>
    public void PreTurnOffMixer()
    {
        if (_mixerSwitch.GetComponent<BoxCollider2D>().enabled)
        {
            return;
        }
        _mixerSwitch.GetComponent<BoxCollider2D>().enabled = true;
        ShowArrowAtSth(_mixerSwitch, 0.6f, 3);
    }

    /// <summary>
    /// Works only while PreTurnOffMixer has enabled the switch. Clearing _isMixerOn ends
    /// ChangeGruelSprite on its next tick, and the final sprite replaces the flipping frames.
    /// </summary>
    public void TurnOffGruelMixer()
    {
        if (!_mixerSwitch.GetComponent<BoxCollider2D>().enabled)
        {
            return;
        }
        AudioManager.Instance.StopMusicByPath("Tools/Mixer");
        AudioManager.Instance.PlaySoundEffect("Tools/ovan on");
        _isMixerOn = false;
        _sauce.GetComponent<SpriteRenderer>().sprite = _sauce.FindChild("final").GetComponent<SpriteRenderer>().sprite;
        // Fixed local spot for the final sauce sprite, z -1 in front.
        _sauce.localPosition = new Vector3(0, -0.065f, -1);
        HideArrow(_mixerSwitch);
        _mixerSwitch.GetComponent<BoxCollider2D>().enabled = false;
        Transform mixer = _gruelMixer.FindChild("MixBase");
        mixer.GetComponent<SpriteRenderer>().sprite = mixer.FindChild("Off").GetComponent<SpriteRenderer>().sprite;

        FeedManager.Instance.CurrentStepDone();

    }

    /// <summary>
    /// Destroys every arrow. If none exist yet, one retry runs 0.5 s later so arrows added by tween
    /// callbacks shortly after are still removed; isSelfCall stops the retry from retrying.
    /// </summary>
    public void HideAllArrow(bool isSelfCall = false)
    {
        if (_arrows.Count == 0)
        {
            if (!isSelfCall)
            {
                StartCoroutine(DelayHideAll());
            }
            return;
        }
        foreach (var item in _arrows)
        {
            item.Value.DOKill();
            Destroy(item.Value.gameObject);

        }
        _arrows.Clear();
    }
    private System.Collections.IEnumerator DelayHideAll()
    {
        yield return new WaitForSeconds(0.5f);
        HideAllArrow(true);
    }
    #endregion

    #region Common

    /// <summary>
    /// Kills the hand's looping tween before hiding it, so the next gesture starts clean.
    /// </summary>
    public void StopGestureAnim()
    {
        _hand.DOKill();
        _hand.gameObject.SetActive(false);
    }
    #endregion
    #region Milk
    /// <summary>
    /// Empties a bottle: water at scale y 0, cap not clickable, milk sprite cleared at sorting
    /// order 10.
    /// </summary>
    private void ResetMilkBottle(Transform Bottle)
    {
        Bottle.gameObject.SetActive(true);
        Transform water = Bottle.FindChild("water");
        water.localScale = new Vector3(1, 0, 1);
        water.gameObject.SetActive(true);
        Transform cap = Bottle.FindChild("Cap");
        cap.GetComponent<BoxCollider2D>().enabled = false;
        Transform milk = Bottle.FindChild("milk");
        milk.GetComponent<SpriteRenderer>().sortingOrder = 10;
        milk.GetComponent<SpriteRenderer>().sprite = null;
    }

    /// <summary>
    /// Empties the bowl's hot water to scale 0 at y -0.9 with its top layer hidden; PourHotWater
    /// grows it back.
    /// </summary>
    private void ResetHotWater()
    {
        Transform part2 = _bowl.FindChild("Water");
        part2.localPosition = new Vector3(0, -0.9f, 0);
        part2.localScale = Vector3.zero;
        part2.FindChild("water_1").gameObject.SetActive(false);
    }

    /// <summary>
    /// Arms the lifted bottle for a drag back to its stand.
    /// </summary>
    private void PrePutBottleBack(Transform bottle)
    {
        _needDragCheck = true;
        bottle.GetComponent<SpriteDrag>().enabled = true;
        bottle.GetComponent<SpriteDrag>().OnDragAction += DragBottleBackCheck;
        ShowDragGesture(bottle.position,_boyBottlePos.position);
    }
    /// <summary>
    /// Arms the bottle for a drag into the bowl. State 0 subscribes the handler; states 1 and 2
    /// subscribe it only when isReset is true. The gesture starts at the bottle.
    /// </summary>
    private void PrePutBottleInBowl(bool isReset = false)
    {
        Action<Transform> ResetBottleDrag = (bottle) =>
        {
            bottle.GetComponent<BoxCollider2D>().enabled = true;
            bottle.GetComponent<SpriteDrag>().enabled = true;
            bottle.GetComponent<SpriteDrag>().OnDragAction += DragBottleToBowlCheck;
        };
        _needDragCheck = true;
        Vector3 target = Vector3.zero;
        switch (_currentStatue)
        {
            case 0:

                ResetBottleDrag(_boyBottle);
                target = _boyBottle.position;
                break;
            case 1:
            case 2:
                _boyBottle.GetComponent<BoxCollider2D>().enabled = true;
                _boyBottle.GetComponent<SpriteDrag>().enabled = true;
                target = _boyBottle.position;
                if(isReset)
                {
                    _boyBottle.GetComponent<SpriteDrag>().OnDragAction += DragBottleToBowlCheck;
                }

                break;
        }
        ShowDragGesture(target, _bowl.position);
    }
    /// <summary>
    /// Each cycle tilts to 30 and then -30 degrees in 0.1 s steps, switching the milk sprite, and
    /// calls itself from the last callback until _isShaking is false or the tweens are killed.
    /// </summary>
    private void RealShakeBottle(Transform bottle, SpriteRenderer milk)
    {
        if (!_isShaking)
        {
            return;
        }


        bottle.DORotate(new Vector3(0, 0, 30), 0.1f).OnComplete(
            () =>
            {
                milk.sprite = _mixSprite[2];
                bottle.DORotate(new Vector3(0, 0, -30), 0.1f).OnComplete(
                    () =>
                    {
                        milk.sprite = _mixSprite[1];
                        RealShakeBottle(bottle, milk);
                    });
            });
    }

    /// <summary>
    /// Shared slide for tools: the tool is snapped to beginPos and tweened to position in one
    /// second. Showing activates it first; hiding deactivates it on arrival before cb.
    /// </summary>
    private void ShowTool(Transform tool, bool isShow, Vector3 position,Vector3 beginPos,Action cb = null)
    {
        // Killing any running tween first keeps an earlier slide from fighting this one.
        tool.DOKill();
        tool.localPosition = beginPos;
        if (isShow)
        {
            tool.gameObject.SetActive(true);
            AudioManager.Instance.PlaySoundEffect("Tools/fly");
            tool.DOLocalMove(position, 1f).OnComplete(
            () =>
            {
                if (cb != null)
                {
                    cb();
                }
            });
        }
        else
        {
            AudioManager.Instance.PlaySoundEffect("Tools/fly");
            tool.DOLocalMove(position, 1f).OnComplete(
                () =>
                {
                    tool.gameObject.SetActive(false);
                    if (cb != null)
                    {
                        cb();
                    }
                });


        }
    }

    /// <summary>
    /// This check reads no _needDragCheck; disabling the drag stops further checks once the spoon
    /// reaches the can.
    /// </summary>
    private void ScoopPowderCheck(SpriteDrag drag)
    {
        if ((drag.transform.position - _spoonPosOnCan.position).sqrMagnitude < DISTANCE_CHECK)
        {
            drag.enabled = false;
            ScoopPowder(drag.transform);
        }
    }
    /// <summary>
    /// Only the bottle named Boy counts; a match starts DrinkMilk, which clears _needDragCheck so
    /// this fires once.
    /// </summary>
    private void DragMilkBottleCheck(SpriteDrag drag)
    {
        if (!_needDragCheck)
        {
            return;
        }
        if (_currentStatue != 1 && drag.transform.name.CompareTo("Boy") == 0)
        {
            if ((drag.transform.position - _boyMousePos).sqrMagnitude < DISTANCE_CHECK)
            {
                DrinkMilk(drag.transform, true);
            }
        }

    }
    /// <summary>
    /// z is zeroed so depth doesn't add to the distance, unlike DragMilkBottleCheck.
    /// </summary>
    private void DragCupCheck(SpriteDrag drag)
    {
        if (!_needDragCheck)
        {
            return;
        }
        if (_currentStatue != 1 && drag.transform.name.CompareTo("Boy") == 0)
        {
            Vector3 temp = drag.transform.position - _boyMousePos;
            temp.z = 0;
            if (temp.sqrMagnitude < DISTANCE_CHECK)
            {
                DrinkJuice(drag.transform, true);
            }
        }

    }

    /// <summary>
    /// The loaded spoon near the bottle's SpoonPos pours the powder.
    /// </summary>
    private void DragPowderCheck(SpriteDrag drag)
    {
        if (!_needDragCheck)
        {
            return;
        }
        if (_currentStatue != 1)
        {
            if ((drag.transform.position - _spoonPosOnBoyBottle.position).sqrMagnitude < DISTANCE_CHECK)
            {
                drag.enabled = false;
                PourPowder(drag.transform, true);
            }
        }
    }

    /// <summary>
    /// Passes whether the dragged bottle is named Boy; PutBottleInBowl stores it as _isBoy for the
    /// pickup check.
    /// </summary>
    private void DragBottleToBowlCheck(SpriteDrag drag)
    {
        if (!_needDragCheck)
        {
            return;
        }
        if ((drag.transform.position - _bowl.position).sqrMagnitude < DISTANCE_CHECK)
        {
            drag.enabled = false;
            PutBottleInBowl(drag.transform, drag.name.CompareTo("Boy") == 0);
        }
    }

    private void DragBottleBackCheck(SpriteDrag drag)
    {
        if (!_needDragCheck)
        {
            return;
        }
        Vector3 target =  _boyBottlePos.position;
        if ((drag.transform.position - target).sqrMagnitude < DISTANCE_CHECK)
        {
            drag.enabled = false;
            PutBottleBack(drag.transform);
        }
    }

    private void DragWaterCheck(SpriteDrag drag)
    {
        if (!_needDragCheck)
        {
            return;
        }
        if (_currentStatue != 1)
        {
            if ((drag.transform.position - _waterBottleOnBoyBottle.position).sqrMagnitude < DISTANCE_CHECK)
            {
                drag.enabled = false;
                PourWater(drag.transform, true);
            }
        }
    }

    private void DragHotWaterCheck(SpriteDrag drag)
    {
        if (!_needDragCheck)
        {
            return;
        }
        if ((drag.transform.position - _waterBottleOnBowl.position).sqrMagnitude < DISTANCE_CHECK)
        {
            drag.enabled = false;
            PourHotWater(drag.transform);
        }
    }

    /// <summary>
    /// Tests the cap's parent name, because the cap is a child of the bottle.
    /// </summary>
    private void DragCapCheck(SpriteDrag drag)
    {
        if (!_needDragCheck)
        {
            return;
        }
        if (_currentStatue != 1 && drag.transform.parent.name.CompareTo("Boy") == 0)
        {
            if ((drag.transform.position - _boyCapPos.position).sqrMagnitude < DISTANCE_CHECK)
            {
                drag.enabled = false;
                PutOnCap(drag.transform, true);
            }
        }

    }

    /// <summary>
    /// Scoop animation: the spoon sinks 0.7 into the can, tilts 20 to take powder, straightens and
    /// rises, is raised in sorting order, then is armed for the drag to the bottle.
    /// </summary>
    private void ScoopPowder(Transform trans)
    {
        StopGestureAnim();
        Transform powder = trans.FindChild("Powder");

        // The powder starts at the spoon's BeginPos and stays hidden until the tilt.
        powder.localPosition = trans.FindChild("BeginPos").localPosition;
        trans.localPosition = _spoonPosOnCan.localPosition;
        // Spoon and powder get orders 9 and 10 while inside the can and 13 and 14 once it rises.
        trans.GetComponent<SpriteRenderer>().sortingOrder = 9;
        powder.GetComponent<SpriteRenderer>().sortingOrder = 10;
        trans.DOLocalMoveY(_spoonPosOnCan.localPosition.y - 0.7f, 1f).OnComplete(
            () =>
            {

                trans.DORotate(new Vector3(0, 0, 20), 0.5f).OnComplete(
                    () =>
                    {
                        powder.gameObject.SetActive(true);
                        trans.DORotate(Vector3.zero, 0.5f).OnComplete(
                                () =>
                                {
                                    trans.DOLocalMoveY(_spoonPosOnCan.localPosition.y, 1f).OnComplete(
                                        () =>
                                        {
                                            trans.GetComponent<SpriteRenderer>().sortingOrder = 13;
                                            powder.GetComponent<SpriteRenderer>().sortingOrder = 14;
                                            trans.GetComponent<SpriteDrag>().OnDragAction -= ScoopPowderCheck;
                                            PreDragPowder(trans);
                                        });

                                });
                    });

            });
    }

    /// <summary>
    /// Snaps the cap to CapPos2 and lowers it 0.2; its colliders go off first so it can't be
    /// dragged again.
    /// </summary>
    private void PutOnCap(Transform cap, bool isBoy)
    {
        _needDragCheck = false;
        if (_currentStatue == 0)
        {
            _currentStatue = 3;
        }
        StopGestureAnim();
        cap.GetComponent<SpriteDrag>().OnDragAction -= DragCapCheck;
        cap.position = _boyCapPos.position;
        cap.GetComponent<BoxCollider2D>().enabled = false;
        _boyBottle.FindChild("Cap").GetComponent<BoxCollider2D>().enabled = false;
        cap.DOLocalMoveY(_boyCapPos.localPosition.y - 0.2f, 1f).OnComplete(
            () =>
            {

                if (_currentStatue == 3)
                {
                    _currentStatue = 0;
                    FeedManager.Instance.CurrentStepDone();
                }
                else
                {
                    PrePutOnCap(false);
                }
            });
    }

    /// <summary>
    /// Snaps the kettle to the bowl's pour spot and tilts it 40; the stream and the bowl's part2
    /// get orders 21 and 22 while pouring.
    /// </summary>
    private void PourHotWater(Transform waterBottle)
    {
        _needDragCheck = false;
        StopGestureAnim();
        waterBottle.position = _waterBottleOnBowl.position;
        ParticleSystem pouringWater = waterBottle.FindChild("Pouring").GetComponent<ParticleSystem>();
        pouringWater.GetComponent<Renderer>().sortingOrder = 21;
        Transform part2 = _bowl.FindChild("part2");
        part2.GetComponent<SpriteRenderer>().sortingOrder = 22;
        waterBottle.DORotate(new Vector3(0, 0, 40), 1f).OnComplete(
            () =>
            {
                pouringWater.Play();
                AudioManager.Instance.PlayMusic("Tools/drink_use",1f,true);
                waterBottle.GetComponent<SpriteDrag>().OnDragAction -= DragHotWaterCheck;
                Transform water = _bowl.FindChild("Water");
                // Water grows to scale 1 while rising to ShowPart2Pos in 2 s, then its surface
                // shows and it rises to FinalPos in 3 s.
                water.DOScale(1f, 2f);
                water.DOLocalMoveY(_hotWatershowPart2Pos.y, 2f).OnComplete(
                    () =>
                    {
                        water.GetComponentInChildren<ParticleSystem>().Play();
                        water.GetChild(0).gameObject.SetActive(true);
                    water.DOLocalMoveY(_hotWaterFinalPos.y, 3f).OnComplete(
                            () =>
                            {
                                StartCoroutine(StopPouringHotWater(pouringWater, waterBottle));

                            });

                    });

            });
    }

    /// <summary>
    /// Stops stream and audio, waits 0.1 s, then tilts the kettle back, restores orders 10 and 9,
    /// hides the kettle, resets the state and arms the bottle-to-bowl drag.
    /// </summary>
    private System.Collections.IEnumerator StopPouringHotWater(ParticleSystem pouringWater, Transform waterBottle)
    {
        pouringWater.Stop();
        AudioManager.Instance.StopMusicByPath("Tools/drink_use");
        yield return new WaitForSeconds(0.1f);
        waterBottle.DORotate(Vector3.zero, 1f).OnComplete(
            () =>
            {
                pouringWater.GetComponent<Renderer>().sortingOrder = 10;
                _bowl.FindChild("part2").GetComponent<SpriteRenderer>().sortingOrder = 9;
                ShowKettle(false, null);
                _currentStatue = 0;
                PrePutBottleInBowl();
            });
    }

    /// <summary>
    /// Seats the bottle at the bowl's BottlePos, lowers its sorting to 7 and 6, sinks it 0.5 and
    /// then calls PreBoilMilk.
    /// </summary>
    private void PutBottleInBowl(Transform bottle, bool isBoy)
    {
        _isBoy = isBoy;

        StopGestureAnim();
        _needDragCheck = false;
        
        Transform temp2 = _boyBottle;
        temp2.GetComponent<BoxCollider2D>().enabled = true;
        bottle.GetComponent<SpriteDrag>().OnDragAction -= DragBottleToBowlCheck;

        bottle.position = _bowl.FindChild("BottlePos").position;
        bottle.FindChild("naipin_d").GetComponent<SpriteRenderer>().sortingOrder = 7;
        bottle.FindChild("milk").GetComponent<SpriteRenderer>().sortingOrder = 6;
        bottle.DOMoveY(bottle.position.y - 0.5f, 1f).OnComplete(
            () =>
            {
                FeedManager.Instance.PreBoilMilk();
            });
    }

    /// <summary>
    /// Returns the bottle to its stand in 0.5 s and restores sorting. The 0-to-3 promotion and the
    /// 3 check run back to back, so from state 0 the step ends at once.
    /// </summary>
    private void PutBottleBack(Transform bottle)
    {
        _needDragCheck = false;
        bottle.GetComponent<BoxCollider2D>().enabled = false;
        bottle.GetComponent<SpriteDrag>().OnDragAction -= DragBottleBackCheck;
        Vector3 target = _boyBottlePos.position;
        bottle.DOMove(target, 0.5f).OnComplete(
            () =>
            {
                bottle.FindChild("naipin_d").GetComponent<SpriteRenderer>().sortingOrder = 11;
                bottle.FindChild("milk").GetComponent<SpriteRenderer>().sortingOrder = 9;
                bottle.FindChild("Cap").GetComponent<SpriteRenderer>().sortingOrder = 12;
                if (_currentStatue == 0)
                {
                    _currentStatue = 3;
                }
                if (_currentStatue == 3)
                {
                    _currentStatue = 0;
                    FeedManager.Instance.CurrentStepDone();
                }
                else
                {
                    PrePutBottleInBowl();
                }
            });
    }

    /// <summary>
    /// Pours water: tilt 60, swap to the Slope sprite, then fill the bottle's water from scale y 0
    /// to 1 in 2 s.
    /// </summary>
    private void PourWater(Transform waterBottle, bool isBoy)
    {
        _needDragCheck = false;
        if (_currentStatue == 0)
        {
            _currentStatue = 3;
        }
        StopGestureAnim();
        Transform bottle = _boyBottle;
        waterBottle.position = _waterBottleOnBoyBottle.position;
        ParticleSystem pouringWater = waterBottle.FindChild("Pouring").GetComponent<ParticleSystem>();
        // Starts at 2 so the stream falls fast before the bottle has any water.
        pouringWater.gravityModifier = 2f;
        waterBottle.DORotate(new Vector3(0, 0, 60), 1f).OnComplete(
            () =>
            {
                pouringWater.Play();
                AudioManager.Instance.PlayMusic("Tools/drink_use", 1f, true);
                waterBottle.GetComponent<SpriteRenderer>().sprite = waterBottle.FindChild("Slope").GetComponent<SpriteRenderer>().sprite;
                Transform water = bottle.FindChild("water");
                waterBottle.GetComponent<SpriteDrag>().OnDragAction -= DragWaterCheck;
                water.DOScaleY(1f, 2f).OnUpdate(
                    () =>
                    {
                        // Stream gravity falls as the bottle fills: half full gives 2 - 0.5 = 1.5,
                        // and full gives 1.
                        pouringWater.gravityModifier = 2f - (water.localScale).y;
                    }).
                    OnComplete(
                    () =>
                    {
                        StartCoroutine(StopPouringWater(pouringWater, waterBottle));
                    });

            });
    }

    /// <summary>
    /// After stopping, the Horizontal sprite returns and the bottle straightens; in state 3 the
    /// water bottle leaves and the cap step is armed, otherwise the pour is offered again.
    /// </summary>
    private System.Collections.IEnumerator StopPouringWater(ParticleSystem pouringWater,Transform waterBottle)
    {
        pouringWater.Stop();
        AudioManager.Instance.StopMusicByPath("Tools/drink_use");
        yield return new WaitForSeconds(0.1f);
        waterBottle.GetComponent<SpriteRenderer>().sprite = waterBottle.FindChild("Horizontal").GetComponent<SpriteRenderer>().sprite;
        waterBottle.DORotate(Vector3.zero, 1f).OnComplete(
            () =>
            {
                if (_currentStatue == 3)
                {
                    ShowWaterBottle(false, null);
                    PrePutOnCap(true);
                    _currentStatue = 0;
                }
                else
                {
                    PrePourWater();
                }
            });
    }
    /// <summary>
    /// One attempt at feeding milk; the emotion bar moves up or down and the step usually ends
    /// after a delay.
    /// </summary>
    private void DrinkMilk(Transform bottle,bool isBoy)
    {
        StopGestureAnim();
        _needDragCheck = false;
        if (_currentStatue == 0)
        {
            _currentStatue = 3;
        }
        // Range(1, 3) on ints returns 1 or 2, so a plain attempt is good half the time.
        bool isGood = UnityEngine.Random.Range(1, 3) == 1;

        m_feedCount++;

        // The second counted attempt is forced good. For example a refused first feed leaves the
        // count at 1; the next feed makes it 2, so it is good, the baby goes happy and the count
        // resets.
        if (m_feedCount >= 2)
        {
            isGood = true; 
        }



        StringBuilder sb = new StringBuilder();
        Transform boy = Boy;
        float delay;
        if (isGood)
        {
            if (m_feedCount >= 2)
            {
                FeedManager.Instance.UIController.emotionbyBaby.GoToHappy();
                m_feedCount = 0;
            }
            else
            {
                FeedManager.Instance.UIController.emotionbyBaby.AddValue();
            }
            
            // The bottle is hidden and detached from the drag while the eating animation plays.
            bottle.GetComponent<SpriteDrag>().enabled = false;
            bottle.GetComponent<BoxCollider2D>().enabled = false;
            bottle.GetComponent<SpriteDrag>().OnDragAction -= DragMilkBottleCheck;
            bottle.gameObject.SetActive(false);
            sb.Append("eat_bottle");
            boy.GetComponent<Animator>().Play(sb.ToString());
            StartCoroutine(BabyEat(isBoy));
            delay = WAIT_TIME_AFTER_EACH_COMPLETE;

                // Reaching emotion value 5 shows the done button.
                if (FeedManager.Instance.UIController.emotionbyBaby.m_curEmotionValue >= 5)
                {
                    Debug.LogError("yes");
                    FeedManager.Instance.UIController.ShowDoneBtn(true);
                }
        }
        else
        {
           FeedManager.Instance.UIController.emotionbyBaby.SubValue();
           sb.Append("eat_2");
           boy.GetComponent<Animator>().Play(sb.ToString());
           sb.Length = 0;
           sb.Append("Voices/Baby angry ");
           // The int range 1 to 3 picks one of three angry clips.
           sb.Append(UnityEngine.Random.Range(1, 4));
           FeedManager.Instance.PlayAudio(sb.ToString(), true);
           delay = WAIT_TIME_AFTER_EACH_COMPLETE2;
        }

        // _currentStatue became 3 above when it was 0, so the step ends after the delay and the
        // bottle slides out; any other value re-prompts.
        if (_currentStatue != 3)
        {
            PreFeedBaby();
        }
        else
        {
            _currentStatue = 0;
            bottle.GetComponent<SpriteDrag>().OnDragAction -= DragMilkBottleCheck;
            FeedManager.Instance.CurrentStepDone(delay, ()=>
            {
                _boyBottle.GetComponent<SpriteDrag>().enabled = false;
                ShowTool(_boyBottle, false, _milkToolHidePos, _boyBottle.localPosition);
            });
            
        }

    }

    /// <summary>
    /// Same scoring as DrinkMilk; a good drink also shows the drink prop for 3 s.
    /// </summary>
    private void DrinkJuice(Transform cup, bool isBoy)
    {
        StopGestureAnim();
        _needDragCheck = false;
        if (_currentStatue == 0)
        {
            _currentStatue = 3;
        }
        
        int rndValue = UnityEngine.Random.Range(1, 3);
        bool isGood = rndValue == 1;

        m_feedCount++;

        if (m_feedCount >= 2)
        {
            isGood = true;
        }

        Debug.LogError("drindHappValue:" + rndValue);
        StringBuilder sb = new StringBuilder();
        Transform boy = Boy;
        float delay;
        if (isGood)
        {
            if (m_feedCount >= 2)
            {
                FeedManager.Instance.UIController.emotionbyBaby.GoToHappy();
                m_feedCount = 0;
            }
            else
            {
                FeedManager.Instance.UIController.emotionbyBaby.AddValue();
            }
            
            cup.GetComponent<SpriteDrag>().enabled = false;
            cup.GetComponent<BoxCollider2D>().enabled = false;
            cup.GetComponent<SpriteDrag>().OnDragAction -= DragCupCheck;
            cup.gameObject.SetActive(false);
            sb.Append("eat_bottle_2");

            // The prop shows during eat_bottle_2 and StopDrinkAni hides it after 3 s.
            m_drinkObj.SetActive(true);
            boy.GetComponent<Animator>().Play(sb.ToString());
            StartCoroutine(StopDrinkAni());
            StartCoroutine(BabyEat(isBoy));
            delay = WAIT_TIME_AFTER_EACH_COMPLETE;

                if (FeedManager.Instance.UIController.emotionbyBaby.m_curEmotionValue >= 5)
                {
                    Debug.LogError("yes");
                    FeedManager.Instance.UIController.ShowDoneBtn(true);
                }

        }
        else
        {
           FeedManager.Instance.UIController.emotionbyBaby.SubValue();
           sb.Append("eat_2");
           boy.GetComponent<Animator>().Play(sb.ToString());
           sb.Length = 0;
           sb.Append("Voices/Baby angry ");
           sb.Append(UnityEngine.Random.Range(1, 4));
           FeedManager.Instance.PlayAudio(sb.ToString(), true);
           delay = WAIT_TIME_AFTER_EACH_COMPLETE2;
        }

        if (_currentStatue != 3)
        {
            PreFeedBaby();
        }
        else
        {
            _currentStatue = 0;
            cup.GetComponent<SpriteDrag>().OnDragAction -= DragCupCheck;
            FeedManager.Instance.CurrentStepDone(delay, () =>
            {
                _boyCup.GetComponent<SpriteDrag>().enabled = false;
                ShowTool(_boyCup, false, _juiceMixerHidePos, _boyCup.localPosition);
            });

        }

    }

    /// <summary>
    /// Hides the drink prop once the juice animation has had 3 seconds.
    /// </summary>
    private System.Collections.IEnumerator StopDrinkAni()
    {
        yield return new WaitForSeconds(3f);
        m_drinkObj.SetActive(false);

    }

    /// <summary>
    /// Tilts the spoon over the bottle's SpoonPos, moves the powder into the bottle, swaps it for
    /// the bottle's own powder layer, then ends the step in state 3 or goes back to scooping.
    /// </summary>
    private void PourPowder(Transform spoon, bool isBoy)
    {
        _needDragCheck = false;

        if (_currentStatue == 0)
        {
            _currentStatue = 3;
        }

        StopGestureAnim();
        Transform bottle = _boyBottle;
        spoon.position = bottle.FindChild("SpoonPos").position;
        Transform powder = spoon.FindChild("Powder");
        Transform powderOnBottle = bottle.FindChild("Powder");
        powder.GetComponent<SpriteRenderer>().sortingOrder = 10;
        spoon.GetComponent<SpriteRenderer>().sortingOrder = 9;


        spoon.DORotate(new Vector3(0, 0, 30), 0.5f).OnComplete(
            () =>
            {

                powder.DOMove(powderOnBottle.position, 0.5f).OnComplete(
                    () =>
                    {
                        powder.gameObject.SetActive(false);
                        spoon.GetComponent<SpriteRenderer>().sortingOrder = 12;
                        powder.GetComponent<SpriteRenderer>().sortingOrder = 14;
                        powderOnBottle.gameObject.SetActive(true);
                        spoon.GetComponent<SpriteDrag>().OnDragAction -= DragPowderCheck;
                        spoon.DORotate(Vector3.zero, 0.5f).OnComplete(
                            () =>
                            {
                                if (_currentStatue == 3)
                                {
                                    FeedManager.Instance.CurrentStepDone();
                                }
                                else
                                {
                                    PreScoopPowder(spoon);
                                }
                            });
                    });

            });
    }

    /// <summary>
    /// Arms the loaded spoon for the drag to the bottle's SpoonPos.
    /// </summary>
    private void PreDragPowder(Transform trans)
    {
        trans.GetComponent<SpriteDrag>().enabled = true;
        trans.GetComponent<SpriteDrag>().OnDragAction += DragPowderCheck;
        Vector3 target = _spoonPosOnBoyBottle.position;
        _needDragCheck = true;
        ShowDragGesture(trans.position, target);

    }

    /// <summary>
    /// Puts each fruit back at its InitPos, unrotated, at unit scale, with its collider off until
    /// PreAddFruit and its Chosed marker hidden.
    /// </summary>
    private void ResetFruits()
    {
        for (int i = 0; i < _fruits.Count; i++)
        {
            _fruits[i].gameObject.SetActive(true);
            _fruits[i].GetComponent<BoxCollider2D>().enabled = false;
            _fruits[i].GetComponent<SpriteDrag>().enabled = true;
            Transform temp = _fruits[i].parent.FindChild("InitPos");
            _fruits[i].localPosition = temp.localPosition;
            _fruits[i].localEulerAngles = Vector3.zero;
            _fruits[i].localScale = Vector3.one;
            _fruits[i].parent.FindChild("Chosed").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Bottle juice at scale (0.8, 0, 0) is empty; BeginPouringToBottle grows both axes to 1.
    /// </summary>
    private void ResetJuiceWaterBottle()
    {
        _juiceWaterBottle.localScale = Vector3.one;
        _juiceWaterBottle.GetComponent<SpriteDrag>().enabled = true;
        Transform temp = _juiceWaterBottle.FindChild("juice");
        temp.localScale = new Vector3(0.8f, 0, 0);
    }

    /// <summary>
    /// Empties the cup and places it at the BoyPos spot in the cup group.
    /// </summary>
    private void ResetCups()
    {

        ResetCup(_boyCup);
        
        _boyCup.localPosition = _boyCup.parent.FindChild("BoyPos").localPosition;
    }

    /// <summary>
    /// The cup's juice is hidden at scale y 0; PouringJuiceToCup refills it.
    /// </summary>
    private void ResetCup(Transform cup)
    {
        cup.gameObject.SetActive(true);
        Transform temp = cup.FindChild("juice");
        temp.gameObject.SetActive(false);
        temp.localScale = new Vector3(1, 0, 1);
    }

    /// <summary>
    /// Starts the timed pour: the mixer's top surface returns to TopPos and the bottle juice grows
    /// over 3 s, while Update lowers the mixer level on the same timer.
    /// </summary>
    private void BeginPouringToBottle()
    {
        Transform top = _juiceMixer.FindChild("Juice/juiceTop");
        Transform topPos = top.parent.FindChild("TopPos");
        top.DOLocalMoveY(topPos.localPosition.y, 3f).SetEase(Ease.Linear);

        Transform juiceInfo = _juiceInBottle.parent.FindChild("juiceInfo");
        // The juice copies juiceInfo's rotation before it scales.
        _juiceInBottle.localEulerAngles = juiceInfo.localEulerAngles;
        _juiceInBottle.DOScaleX(1f, 3f);
        _juiceInBottle.DOScaleY(1f, 3f);
        _pouringJuiceInMixer.gravityModifier = 2;
        _pouringJuiceInMixer.Play();
        AudioManager.Instance.PlayMusic("Tools/drink_use", 1f, true);
        // Resetting the timer here lets Update start the pour from zero each time.
        _pouringJuice = true;
        _progress = 0;
        _elapseTime = 0;
    }

    /// <summary>
    /// Shakes each dropped fruit, resets the mixer juice to empty at order 5, shows it and calls
    /// BeginMixJuice; the top surface then descends over 5 s.
    /// </summary>
    private void BeginMixFruits()
    {
        int count = _fruitsInMixer.Count;
        Transform fruit;
        for (int i = 0; i < count; i++)
        {
            fruit = _fruitsInMixer[i];
            MixingFruit(fruit);
        }

        Transform temp = _juiceMixer.FindChild("Juice");
        Transform topTemp = temp.FindChild("juiceTop");
        topTemp.position = temp.FindChild("TopPos").position;
        Transform aTemp = temp.FindChild("Juice");
        aTemp.position = temp.FindChild("JuicePos").position;
        aTemp.GetComponent<SpriteRenderer>().sortingOrder = 5;
        aTemp.GetComponent<SpriteMask>().maskSize = FRUIT_JUICE;
        temp.gameObject.SetActive(true);
        FeedManager.Instance.BeginMixJuice();
        topTemp.DOLocalMoveY(0, 5f).SetEase(Ease.Linear);
    }

    /// <summary>
    /// From a start x0: +0.2 to x0+0.2, a two-loop yoyo to x0-0.2 and back, then an endless yoyo
    /// between x0+0.2 and x0-0.2 every 0.1 s, which AfterMixingDone kills.
    /// </summary>
    private void MixingFruit(Transform fruit)
    {
        fruit.DOLocalMoveX(fruit.localPosition.x + 0.2f, 0.2f).OnComplete(
            () =>
            {
                fruit.DOLocalMoveX(fruit.localPosition.x - 0.4f, 0.2f).SetLoops(2, LoopType.Yoyo).OnComplete(
                    () =>
                    {
                        fruit.DOLocalMoveX(fruit.localPosition.x - 0.4f, 0.1f).SetLoops(-1, LoopType.Yoyo);
                    });
            });
    }

    /// <summary>
    /// Runs once per fruit: after hiding arrows and showing the path to the lid, it unsubscribes
    /// itself.
    /// </summary>
    private void BeginDragFruit(SpriteDrag fruit)
    {
        HideAllArrow();
        ShowDragGesture(fruit.transform.position, _juiceLidUpPos.position);
        fruit.OnBeginDragAction -= BeginDragFruit;
    }

    /// <summary>
    /// A fruit near the open top is dropped in; disabling its drag stops more checks.
    /// </summary>
    private void DragFruitCheck(SpriteDrag fruit)
    {
        if ((fruit.transform.position - _juiceLidUpPos.position).sqrMagnitude < DISTANCE_CHECK)
        {
            fruit.enabled = false;
            AddFruitToMixer(fruit.transform);
        }
    }

    /// <summary>
    /// The lid near lidUpPos closes the mixer, and no fruit can be picked after that.
    /// </summary>
    private void DragLidCheck(SpriteDrag lid)
    {
        Vector3 temp = lid.transform.position - _juiceLidUpPos.position;
        if (temp.sqrMagnitude < DISTANCE_CHECK)
        {
            lid.enabled = false;
            lid.OnDragAction -= DragLidCheck;
            lid.GetComponent<BoxCollider2D>().enabled = false;
            StopGestureAnim();
            for (int i = 0; i < _fruits.Count; i++)
            {
                _fruits[i].GetComponent<BoxCollider2D>().enabled = false;
            }
            DealJuiceMixerLid(false, lid.transform);
            
        }
    }

    /// <summary>
    /// Enlarges the bottle to 1.5 while it is dragged.
    /// </summary>
    private void PreDragJuiceWaterBottle(SpriteDrag bottle)
    {
        bottle.transform.localScale = Vector3.one*1.5f;
    }

    private void DragJuiceWaterBottleCheck(SpriteDrag bottle)
    {
        if (!_needDragCheck)
        {
            return;
        }
        if (_currentStatue != 1)
        {
            if ((bottle.transform.position - _boyCupPourPos.position).sqrMagnitude < DISTANCE_CHECK)
            {
                bottle.enabled = false;
                PouringJuiceToCup(bottle.transform, true);
            }
        }

    }

    /// <summary>
    /// The first fruit makes the lid clickable again with an arrow. Each fruit snaps to the opening
    /// at z -1, shrinks to half, spins to a random angle and drops 2.1 into the mixer.
    /// </summary>
    private void AddFruitToMixer(Transform fruit)
    {
        if (!_couldTurnOn)
        {
            _couldTurnOn = true;
            Transform lid = _juiceMixer.FindChild("lid");
            ShowArrowAtSth(lid, 1f, 3);
            lid.GetComponent<BoxCollider2D>().enabled = true;
        }
        _fruitsInMixer.Add(fruit);
        StopGestureAnim();
        fruit.position = _juiceLidUpPos.position;
        fruit.GetComponent<BoxCollider2D>().enabled = false;
        fruit.GetComponent<SpriteDrag>().OnDragAction -= DragFruitCheck;
        // The Chosed marker shows which fruit was used.
        fruit.parent.FindChild("Chosed").gameObject.SetActive(true);
        Vector3 temp = fruit.localPosition;
        temp.z = -1;
        fruit.localPosition = temp;
        fruit.DOScale(0.5f, 0.5f).OnComplete(
            () =>
            {
                fruit.DOLocalRotate(new Vector3(0, 0, UnityEngine.Random.Range(0, 360)), 0.5f);
                fruit.DOLocalMoveY(fruit.localPosition.y - 2.1f, 0.5f);
            });
    }

    /// <summary>
    /// Mirror of MakingJuice: y = -0.6 - 0.3 × progress, so full at 0 and -0.9 at 1; once y is at
    /// or below -0.7, past a third, the sprite drops back to order 5.
    /// </summary>
    private void PouringJuice(float progress)
    {
        progress *= JUICE_LENGTH;

        Rect temp = FRUIT_JUICE;
        temp.y += JUICE_LENGTH - progress;
        int order = _juiceInMixer.GetComponent<SpriteRenderer>().sortingOrder;

        if (order == 6 && temp.y <= -0.7f)
        {
            _juiceInMixer.GetComponent<SpriteRenderer>().sortingOrder = 5;
        }

        _juiceInMixer.GetComponent<SpriteMask>().maskSize = temp;

    }

    /// <summary>
    /// Snaps the bottle over the cup, tilts 60, swaps the bottle's juice for juice2 and fills the
    /// cup from scale y 0 to 1.5 in 3 s.
    /// </summary>
    private void PouringJuiceToCup(Transform bottle, bool isBoy)
    {
        StopGestureAnim();
        if (_currentStatue == 0)
        {
            _currentStatue = 3;
        }
        _needDragCheck = false;
        bottle.GetComponent<BoxCollider2D>().enabled = false;
        Vector3 target = _boyCupPourPos.position;
        ParticleSystem pourWater = bottle.GetComponentInChildren<ParticleSystem>();
        _juiceWaterBottle.position = target;
        Transform cup = _boyCup;
        Transform juice = cup.FindChild("juice");

        _juiceWaterBottle.DORotate(new Vector3(0, 0, 60), 1f).OnComplete(
            () =>
            {
                bottle.FindChild("juice").gameObject.SetActive(false);
                bottle.FindChild("juice2").gameObject.SetActive(true);
                pourWater.Play();
                AudioManager.Instance.PlayMusic("Tools/drink_use", 1f, true);
                juice.localScale = new Vector3(0.9f, 0, 1);
                juice.gameObject.SetActive(true);
                juice.DOScaleY(1.5f, 3f).OnComplete(
                    () =>
                    {
                        bottle.FindChild("juice").gameObject.SetActive(true);
                        bottle.FindChild("juice2").gameObject.SetActive(false);

                        StartCoroutine(StopPouringJuiceToCup(pourWater));
                    });
            });
    }
    /// <summary>
    /// Stops stream and audio, waits 0.5 s and straightens the bottle; state 3 removes both
    /// handlers and finishes, otherwise the pour is offered again.
    /// </summary>
    private System.Collections.IEnumerator StopPouringJuiceToCup(ParticleSystem pourWater)
    {
        pourWater.Stop();
        AudioManager.Instance.StopMusicByPath("Tools/drink_use");
        yield return new WaitForSeconds(0.5f);
        _juiceWaterBottle.DORotate(Vector3.zero, 1f).OnComplete(
                            () =>
                            {
                                if (_currentStatue != 3)
                                {
                                    PrePourJuiceToCup();
                                }
                                else
                                {
                                    _currentStatue = 0;
                                    _juiceWaterBottle.GetComponent<SpriteDrag>().OnBeginDragAction -= PreDragJuiceWaterBottle;
                                    _juiceWaterBottle.GetComponent<SpriteDrag>().OnDragAction -= DragJuiceWaterBottleCheck;
                                    AfterPouringJuiceToCup();
                                }

                            });
    }

    /// <summary>
    /// Called by Update when the pour ends: stops stream and audio, hides the mixer juice, slides
    /// mixer and fruit away and ends the step.
    /// </summary>
    private void AfterPouringJuiceToBottle()
    {
        _pouringJuiceInMixer.Stop();
        AudioManager.Instance.StopMusicByPath("Tools/drink_use");
        _juiceMixer.FindChild("Juice").gameObject.SetActive(false);
        _juiceMixer.DOLocalMove(_juiceMixerHidePos, 1f);
        _fruit.DOLocalMove(_juiceMixerHidePos, 1f);
        _currentStatue = 0;
        AudioManager.Instance.PlaySoundEffect("VO/dress/7 - Great job");
        FeedManager.Instance.CurrentStepDone();
    }

    /// <summary>
    /// The bottle leaves before the step ends.
    /// </summary>
    private void AfterPouringJuiceToCup()
    {
        _currentStatue = 0;
        _juiceWaterBottle.DOLocalMove(_juiceMixerHidePos, 1f).OnComplete(
            () =>
            {
                FeedManager.Instance.CurrentStepDone();
            });
    }
    #endregion

    #region Gruel

    private void ResetSpatula()
    {
        _spatula.localEulerAngles = Vector3.zero;
        _spatula.GetComponent<SpriteDrag>().enabled = true;
    }

    /// <summary>
    /// The lid starts 0.2 below lidUpPos, the same closed spot AfterPutLidBack lowers it to.
    /// </summary>
    private void ResetGruelMixer()
    {
        Transform lid = _gruelMixer.FindChild("lid");
        Vector3 temp = _gruelMixerLidupPos.localPosition;
        temp.y -= 0.2f;
       lid.localPosition = temp;
    }
    /// <summary>
    /// Removes gruel left in the bowl by AddGruelToBowl, which reparents its cook part there as
    /// CookPart.
    /// </summary>
    private void ResetGruelBowl()
    {
        Transform temp = _gruelBowl.FindChild("CookPart");
        if (temp != null)
        {
            temp.gameObject.SetActive(false);
            Destroy(temp.gameObject);
        }

    }

    /// <summary>
    /// Arms the spoon for a drag to the bowl's SpoonPos.
    /// </summary>
    private void PreUseSpoon()
    {
        _needDragCheck = true;
        _spoon.GetComponent<BoxCollider2D>().enabled = true;
        _spoon.GetComponent<SpriteDrag>().enabled = true;
        _spoon.GetComponent<SpriteDrag>().OnDragAction += DragSpoonToBowlCheck;
        ShowDragGesture(_spoon.position, _spoonInBowlPos.position);
    }

    /// <summary>
    /// The bowl uses the heater's spot once the pot has slid away.
    /// </summary>
    private void ShowGruelBowl(bool isShow, Action cb = null)
    {
        if (isShow)
        {
            ResetGruelBowl();
            ShowTool(_gruelBowl, isShow, _heaterPos, _juiceMixerHidePos, cb);
        }
        else
        {
            ShowTool(_gruelBowl, isShow, _juiceMixerHidePos, _heaterPos, cb);
        }
    }

    /// <summary>
    /// Flips the sauce sprite every 0.1 s by restarting itself; it stops once _isMixerOn is false.
    /// </summary>
    private System.Collections.IEnumerator ChangeGruelSprite()
    {
        yield return new WaitForSeconds(0.1f);
        if (!_isMixerOn)
        {
            yield break;
        }
        _showingRight = !_showingRight;
        _sauce.GetComponent<SpriteRenderer>().sprite = _showingRight ? _sauceSprite2 : _sauceSprite1;
        StartCoroutine(ChangeGruelSprite());
    }

    /// <summary>
    /// Waits 2.5 s, plays the steam and reparents it to the pot's CookPart keeping its world
    /// position; AfterPutLidBack stops it.
    /// </summary>
    private System.Collections.IEnumerator DelayShowSteam()
    {
        float delay = 2.5f;
        yield return new WaitForSeconds(delay);
        _steam.Play();
        Transform cookPart = _pot.FindChild("CookPart");
        _steam.transform.SetParent(cookPart, true);

    }

    private void ShowPot(bool isShow, Action cb = null)
    {
        if (isShow)
        {
            ShowTool(_pot, isShow, _heaterPos, _juiceMixerHidePos, cb);
        }
        else
        {
            ShowTool(_pot, isShow, _juiceMixerHidePos, _pot.localPosition, cb);
        }
    }

    /// <summary>
    /// A shown spatula is straightened with drag enabled and becomes clickable only on arrival;
    /// hiding disables its collider at once.
    /// </summary>
    private void ShowSpatula(bool isShow, Action cb = null)
    {
        if (isShow)
        {
            ResetSpatula();
            Action prepareGetBack = () =>
                {
                    _spatula.GetComponent<BoxCollider2D>().enabled = true;
                    if (cb != null)
                    {
                        cb();
                    }
                };
            ShowTool(_spatula, isShow, _spatulaPos, _juiceMixerHidePos, prepareGetBack);
        }
        else
        {
            _spatula.GetComponent<BoxCollider2D>().enabled = false;
            ShowTool(_spatula, isShow, _juiceMixerHidePos, _spatula.localPosition, cb);
        }
    }

    private void DragSpoonToBowlCheck(SpriteDrag spoon)
    {
        if (!_needDragCheck)
        {
            return;
        }
        Vector3 temp = spoon.transform.position - _spoonInBowlPos.position;
        temp.z = 0;
        if (temp.sqrMagnitude < DISTANCE_CHECK)
        {
            spoon.enabled = false;
            ScoopGruel(spoon);
        }

    }

    /// <summary>
    /// Tests spatula.triggerPos, not its pivot, against the vegetable clone.
    /// </summary>
    private void DragSpatulaToVegetableCheck(SpriteDrag spatula)
    {
        if (!_needDragCheck)
        {
            return;
        }
        Vector3 temp = spatula.triggerPos.position - _currentVegetable.position;
        temp.z = 0;
        if (temp.sqrMagnitude < DISTANCE_CHECK)
        {
            spatula.enabled = false;
            AddVegetableToSpatula();
        }
    }

    private void DragSpatulaToPotCheck(SpriteDrag spatula)
    {
        if (!_needDragCheck)
        {
            return;
        }
        Vector3 temp = spatula.transform.position - _spatulaInPotPos.position;
        temp.z = 0;
        if (temp.sqrMagnitude < DISTANCE_CHECK)
        {
            spatula.enabled = false;
            AddVegetableToPot();
        }
    }

    /// <summary>
    /// Uses a looser threshold, 2.7 or about 1.64 units, than DISTANCE_CHECK.
    /// </summary>
    private void DragSpatulaToPotCheck2(SpriteDrag spatula)
    {
        if (!_needDragCheck)
        {
            return;
        }
        Vector3 temp = spatula.transform.position - _spatulaInPotPos2.position;
        temp.z = 0;
        if (temp.sqrMagnitude < 2.7f)
        {
            spatula.enabled = false;
            AddVegetableToSpatulaFromPot();
        }
    }
    private void DragVegetableToMixerCheck(SpriteDrag spatula)
    {
        if (!_needDragCheck)
        {
            return;
        }
        Vector3 temp = spatula.transform.position - _spatulaInMixerPos.position;
        temp.z = 0;
        if (temp.sqrMagnitude < DISTANCE_CHECK)
        {
            spatula.enabled = false;
            AddVegetableToMixer();
        }
    }
    /// <summary>
    /// Compares local positions; lid and lidUpPos are both direct children of the mixer, so they
    /// share a space.
    /// </summary>
    private void DragLidBackToMixerCheck(SpriteDrag spatula)
    {
        if (!_needDragCheck)
        {
            return;
        }
        Vector3 temp = spatula.transform.localPosition - _gruelMixerLidupPos.localPosition;
        temp.z = 0;
        if (temp.sqrMagnitude < DISTANCE_CHECK)
        {
            spatula.enabled = false;
            AfterPutLidBack();
        }
    }

    /// <summary>
    /// Tests the mixer's dragTarget position rather than the component's own transform.
    /// </summary>
    private void DragMixerToBowlCheck(SpriteDrag mixer)
    {
        if (!_needDragCheck)
        {
            return;
        }
        Vector3 temp = mixer.dragTarget.position - _mixerInBowlPos.position;
        temp.z = 0;
        if (temp.sqrMagnitude < DISTANCE_CHECK)
        {
            mixer.enabled = false;
            AddGruelToBowl(mixer);
        }
    }

    /// <summary>
    /// Dips the spoon 0.7, tilts 20, clones the sauce's spoon sprite as gruel at GruelPos,
    /// straightens and rises, then arms feeding.
    /// </summary>
    private void ScoopGruel(SpriteDrag drag)
    {
        _needDragCheck = false;
        StopGestureAnim();
        _spoon.position = _spoonInBowlPos.position;
        drag.OnDragAction -= DragSpoonToBowlCheck;
        _spoon.DOLocalMoveY(_spoon.localPosition.y - 0.7f, 1f).OnComplete(
            () =>
            {
                _spoon.DORotate(new Vector3(0, 0, 20), 0.5f).OnComplete(
                    () =>
                    {
                        Transform gruel = Instantiate(_sauce.FindChild("spoon"));
                        gruel.SetParent(_spoon);
                        gruel.position = _spoon.FindChild("GruelPos").position;
                        // Named so EatGruel can find it on the spoon.
                        gruel.name = "gruel";
                        gruel.localScale = Vector3.one;
                        gruel.localEulerAngles = Vector3.zero;
                        gruel.GetComponent<SpriteRenderer>().sortingOrder = 5;
                        gruel.gameObject.SetActive(true);
                        _spoon.DORotate(Vector3.zero, 0.5f).OnComplete(
                            () =>
                            {
                                _spoon.DOLocalMoveY(_spoon.localPosition.y + 0.7f, 1f).OnComplete(
                                    () =>
                                    {
                                        PreFeedBabyGruel();
                                    });
                            });
                    });

            });
    }
    /// <summary>
    /// Arms the loaded spoon for a drag to the baby's mouth; the gesture shows only in state 0.
    /// </summary>
    private void PreFeedBabyGruel()
    {
        _needDragCheck = true;
        _spoon.GetComponent<BoxCollider2D>().enabled = true;
        _spoon.GetComponent<SpriteDrag>().enabled = true;
        _spoon.GetComponent<SpriteDrag>().OnDragAction += DragGruelToBabyCheck;
        if (_currentStatue == 0)
        {
            ShowDragGesture(_spoon.position, _boyMousePos);
        }
    }

    private void DragGruelToBabyCheck(SpriteDrag drag)
    {
        if (!_needDragCheck)
        {
            return;
        }
        if (_currentStatue != 1)
        {
            Vector3 temp = drag.transform.position - _boyMousePos;
            temp.z = 0;
            if (temp.sqrMagnitude < DISTANCE_CHECK)
            {
                drag.enabled = false;
                EatGruel(drag.transform, true);
            }
        }
    }

    /// <summary>
    /// Same scoring as DrinkMilk, but a good bite finishes through ShowSpoonAnim; a refused one
    /// ends the step here after 2 s and destroys the gruel on the spoon.
    /// </summary>
    private void EatGruel(Transform spoon, bool isBoy)
    {
        _needDragCheck = false;
        StopGestureAnim();
        if (_currentStatue == 0)
        {
            _currentStatue = 3;
        }

        bool isGood = UnityEngine.Random.Range(1, 3) == 1;

        m_feedCount++;

        if (m_feedCount >= 2)
        {
            isGood = true;
        }

        StringBuilder sb = new StringBuilder();
        Transform boy = Boy;
        if (isGood)
        {
            if (m_feedCount >= 2)
            {
                FeedManager.Instance.UIController.emotionbyBaby.GoToHappy();
                m_feedCount = 0;
            }
            else
            {
                FeedManager.Instance.UIController.emotionbyBaby.AddValue();
            }

            spoon.position = _boyMousePos;
            spoon.GetComponent<SpriteDrag>().OnDragAction -= DragGruelToBabyCheck;
            Transform food = spoon.FindChild("gruel");

            StartCoroutine(ShowSpoonAnim(boy, spoon, food, isBoy));
            if (FeedManager.Instance.UIController.emotionbyBaby.m_curEmotionValue >= 5)
            {
                Debug.LogError("yes");
                FeedManager.Instance.UIController.ShowDoneBtn(true);
            }
        }
        else
        {
            FeedManager.Instance.UIController.emotionbyBaby.SubValue();
            sb.Append("eat_2");
           boy.GetComponent<Animator>().Play(sb.ToString());
            sb.Length = 0;
           sb.Append("Voices/Baby angry ");
           sb.Append(UnityEngine.Random.Range(1, 4));
           FeedManager.Instance.PlayAudio(sb.ToString(), true);
            if (_currentStatue != 3)
            {
                PreFeedBabyGruel();
            }
            else
            {
                ShowGruelBowl(false, null);
                ShowSpoon(false, null);
                spoon.GetComponent<SpriteDrag>().OnDragAction -= DragGruelToBabyCheck;
                Destroy(spoon.FindChild("gruel").gameObject);
                _currentStatue = 0;
                FeedManager.Instance.CurrentStepDone(2f);
            }
        }
    }

    /// <summary>
    /// Waits a frame, tilts the spoon, destroys the gruel and schedules eat_happy 2 s later, then
    /// straightens and ends the step with a 4 s delay or offers another scoop. Meanwhile eat_1
    /// plays after 0.4 s, or 0.6 s when isBoy is false.
    /// </summary>
    private System.Collections.IEnumerator ShowSpoonAnim(Transform baby, Transform spoon, Transform gruel, bool isBoy)
    {
        yield return new WaitForEndOfFrame();
        spoon.DOLocalRotate(new Vector3(0, 0, 20), 1f).OnComplete(
             () =>
             {
                 gruel.gameObject.SetActive(false);
                 Destroy(gruel.gameObject);
                 StartCoroutine(BabyEat(isBoy, 2));
                 spoon.DOLocalRotate(Vector3.zero, 1f).OnComplete(
                     () =>
                     {
                         if (_currentStatue != 3)
                         {
                             PreUseSpoon();
                         }
                         else
                         {
                             ShowGruelBowl(false, null);
                             ShowSpoon(false, null);
                             _currentStatue = 0;
                            FeedManager.Instance.CurrentStepDone(4f);
                         }

                     });

             });
        yield return new WaitForSeconds(isBoy ? 0.4f : 0.6f);
        StringBuilder sb = new StringBuilder();
        sb.Append("eat_1");
       baby.GetComponent<Animator>().Play(sb.ToString());
    }
    /// <summary>
    /// Pours the mixer into the bowl: tilts it -120, lifts the cook part, flips it and moves it
    /// into the bowl as a child of the bowl, then hides the mixer and resets its drag part before
    /// ending the step.
    /// </summary>
    private void AddGruelToBowl(SpriteDrag drag)
    {
        _needDragCheck = false;
        StopGestureAnim();
        drag.OnDragAction -= DragMixerToBowlCheck;
        Transform mixer = drag.dragTarget;
        mixer.position = _mixerInBowlPos.position;
        Transform cookPart = mixer.FindChild("CookPart");
        Transform sauce = cookPart.FindChild("sauce");
        // With the mask off the whole sauce sprite draws, not just the mixed level.
        sauce.GetComponent<SpriteMask>().enabled = false;
        sauce.GetComponent<SpriteRenderer>().sharedMaterial = cookPart.FindChild("Normal").GetComponent<SpriteRenderer>().sharedMaterial;
        mixer.DORotate(new Vector3(0, 0, -120), 2f).OnComplete(
            () =>
            {
                cookPart.DOLocalMoveY(cookPart.localPosition.y + 1, 1f).OnComplete(
                    () =>
                    {
                        cookPart.DORotate(new Vector3(0, 0, 175), 1f);
                        // Reparented keeping its world pose so it stays in place while the mixer
                        // hides; ResetGruelBowl destroys it before the next bowl.
                        cookPart.SetParent(_gruelBowl, true);
                        AudioManager.Instance.PlaySoundEffect("Tools/fly");
                        cookPart.DOMove(_gruelInBowlPos.position, 1f).OnComplete(
                            () =>
                            {
                                AudioManager.Instance.PlaySoundEffect("VO/kitchen/Yummy");
                                    ShowGruelMixer(false, () =>
                                    {
                                        // The drag part returns to DragPartPos unrotated after the
                                        // mixer has hidden, ready for the next gruel.
                                        mixer.localPosition = mixer.parent.FindChild("DragPartPos").localPosition;
                                        mixer.localEulerAngles = Vector3.zero;
                                        FeedManager.Instance.CurrentStepDone();
                                    });
                            
                          });
                    });

            });
    }

    /// <summary>
    /// The spoon uses the mixer's cached spot on screen.
    /// </summary>
    private void ShowSpoon(bool isShow, Action cb = null)
    {
        if (isShow)
        {
            ShowTool(_spoon, isShow, _gruelMixerPos, _juiceMixerHidePos, cb);
        }
        else
        {
            ShowTool(_spoon, isShow, _juiceMixerHidePos, _gruelMixerPos, cb);
        }
    }

    /// <summary>
    /// The spatula slides under the vegetable, tips 15 and back, then takes the cook part as a
    /// child with all its sprites at order 7, matching the spatula.
    /// </summary>
    private void AddVegetableToSpatula()
    {
        _needDragCheck = false;
        StopGestureAnim();
        _spatula.GetComponent<SpriteDrag>().OnDragAction -= DragSpatulaToVegetableCheck;
        BoxCollider2D cookPart = _currentVegetable.GetComponentInChildren<BoxCollider2D>();
        Vector3 pos = _currentVegetable.FindChild("SpatulaPos").position;
        _spatula.position = pos;
        _spatula.DOLocalMoveX(_spatula.localPosition.x + 0.2f, 0.5f);
        _spatula.DOLocalRotate(new Vector3(0, 0, 15), 0.5f).OnComplete(
            () =>
            {
                _spatula.GetComponent<SpriteRenderer>().sortingOrder = 5;
                pos = _spatula.localPosition;
                pos.z = 1f;
                _spatula.localPosition = pos;
                _spatula.DOLocalMoveX(_spatula.localPosition.x - 0.2f, 0.5f);
                _spatula.DOLocalRotate(Vector3.zero, 0.5f).OnComplete(
                    () =>
                    {
                        _spatula.GetComponent<SpriteRenderer>().sortingOrder = 7;

                        cookPart.transform.SetParent(_spatula, true);
                        SpriteRenderer[] srr = cookPart.GetComponentsInChildren<SpriteRenderer>();
                        for (int i = 0; i < srr.Length; i++)
                        {
                            srr[i].sortingOrder = 7;
                        }
                        ShowDragGesture(_spatula.position, _spatulaInPotPos.position);

                        _spatula.GetComponent<SpriteDrag>().enabled = true;
                        _spatula.GetComponent<SpriteDrag>().OnDragAction += DragSpatulaToPotCheck;
                        _needDragCheck = true;



                    });
            });
    }
    /// <summary>
    /// Lifts the cooked vegetable out of the pot: the spatula tips 50 at SpatulaPos2, sinks 0.6,
    /// then moves to 0.6 above SpatulaPos while the cook part rises 1.1, and ends as the spatula's
    /// child.
    /// </summary>
    private void AddVegetableToSpatulaFromPot()
    {
        _needDragCheck = false;
        StopGestureAnim();
        _spatula.GetComponent<SpriteDrag>().OnDragAction -= DragSpatulaToPotCheck2;
        Vector3 np = new Vector3(_spatulaInPotPos.position.x, _spatulaInPotPos.position.y + 0.6f, _spatulaInPotPos.position.z);
        _spatula.position = _spatulaInPotPos2.position;
        Transform cookPart = _pot.FindChild("CookPart");
        _spatula.GetComponent<SpriteRenderer>().sortingOrder = 4;
        _spatula.DOLocalRotate(new Vector3(0, 0, 50), 1f).OnComplete(
            () =>
            {
                _spatula.DOLocalMoveY(_spatula.localPosition.y - 0.6f, 1f).OnComplete(
                    () =>
                    {
                        _spatula.DOMove(np, 1f);
                        Vector3 temp = cookPart.localPosition;
                        temp.z = -0.6f;
                        cookPart.localPosition = temp;
                        cookPart.DOLocalMoveX(-0.31f, 1f);
                        cookPart.DOLocalMoveY(cookPart.localPosition.y + 1.1f, 1f);
                        _spatula.DOLocalRotate(Vector3.zero, 1f).OnComplete(
                            () =>
                            {
                                cookPart.SetParent(_spatula, true);
                                PreDragVegetableToMixer();
                            });
                    });

            });
    }


    /// <summary>
    /// Drops the cook part into the mixer's DragPart and names it CookPart, so TurnOnGruelMixer
    /// finds DragPart/CookPart.
    /// </summary>
    private void AddVegetableToMixer()
    {
        _needDragCheck = false;
        StopGestureAnim();
        _spatula.GetComponent<SpriteDrag>().OnDragAction -= DragVegetableToMixerCheck;
        _spatula.position = _spatulaInMixerPos.position;
        // Index 1 is taken as the cook part attached by AddVegetableToSpatulaFromPot.
        Transform cookPart = _spatula.GetChild(1);
        _spatula.DOLocalMoveX(_spatula.localPosition.x + 0.2f, 0.5f);
        _spatula.DOLocalRotate(new Vector3(0, 0, 15), 0.5f).OnComplete(
            () =>
            {

                cookPart.SetParent(_gruelMixer.FindChild("DragPart"), true);
                cookPart.name = "CookPart";
                _spatula.GetComponent<SpriteRenderer>().sortingOrder = 4;
                SpriteRenderer[] spr = cookPart.GetComponentsInChildren<SpriteRenderer>();
                for (int i = 0; i < spr.Length; i++)
                {

                    spr[i].sortingOrder = 4;
                }
                cookPart.DOMove(_vegetableInMixerPos.position, 0.5f).OnComplete(
                    () =>
                    {
                        ShowSpatula(false, null);
                        _spatula.GetComponent<SpriteRenderer>().sortingOrder = 7;
                        PreDragLidBackToMixer();
                    });
                cookPart.DOLocalRotate(Vector3.zero, 0.5f);
            });
    }

    /// <summary>
    /// Drops the vegetable into the pot and arms the heater. The clone slides away and is
    /// destroyed; the cook part on the spatula goes into the pot as CookPart, where DelayShowSteam
    /// and AddVegetableToSpatulaFromPot find it.
    /// </summary>
    private void AddVegetableToPot()
    {
        _needDragCheck = false;
        StopGestureAnim();
        _spatula.GetComponent<SpriteDrag>().OnDragAction -= DragSpatulaToPotCheck;
        _currentVegetable.DOLocalMove(_juiceMixerHidePos, 1f).OnComplete(
            () =>
            {
                Destroy(_currentVegetable.gameObject);

            });
        _spatula.position = _spatulaInPotPos.position;
        // Index 1 is taken as the cook part attached in AddVegetableToSpatula.
        Transform cookPart = _spatula.GetChild(1);
        _spatula.DOLocalMoveX(_spatula.localPosition.x + 0.2f, 0.5f);
        _spatula.DOLocalRotate(new Vector3(0, 0, 15), 0.5f).OnComplete(
            () =>
            {

                cookPart.SetParent(_pot, true);
                cookPart.name = "CookPart";
                _spatula.GetComponent<SpriteRenderer>().sortingOrder = 4;
                cookPart.DOLocalMove(_vegetableInPotPos, 0.5f).OnComplete(
                    () =>
                    {
                        AudioManager.Instance.PlaySoundEffect("VO/kitchen/Cook");
                        ShowSpatula(false, null);
                        _heaterSwitch.GetComponent<BoxCollider2D>().enabled = true;
                        ShowArrowAtSth(_heaterSwitch, 0.6f, 3);
                        _spatula.GetComponent<SpriteRenderer>().sortingOrder = 7;
                    });
                cookPart.DOLocalRotate(Vector3.zero, 0.5f);
                SpriteRenderer[] spr = cookPart.GetComponentsInChildren<SpriteRenderer>();
                for (int i = 0; i < spr.Length;i++ )
                {
                    spr[i].sortingOrder = 4;
                }
            });
    }

    private void PreDragVegetableToMixer()
    {
        _needDragCheck = true;
        _spatula.GetComponent<SpriteDrag>().enabled = true;
        _spatula.GetComponent<SpriteDrag>().OnDragAction += DragVegetableToMixerCheck;
        ShowDragGesture(_spatula.position, _spatulaInMixerPos.position);
    }
    /// <summary>
    /// Arms the lid for a drag back onto the mixer's lidUpPos.
    /// </summary>
    private void PreDragLidBackToMixer()
    {
        _needDragCheck = true;
        Transform lid = _gruelMixer.FindChild("lid");
        lid.GetComponent<BoxCollider2D>().enabled = true;
        lid.GetComponent<SpriteDrag>().enabled = true;
        lid.GetComponent<SpriteDrag>().OnDragAction += DragLidBackToMixerCheck;
        ShowDragGesture(lid.position, _gruelMixerLidupPos.position);
    }
    /// <summary>
    /// Closes the mixer: the steam stops and the lid lowers 0.2 from lidUpPos before the step ends.
    /// </summary>
    private void AfterPutLidBack()
    {
        _needDragCheck = false;
        StopGestureAnim();
        _steam.Stop();

        Transform lid = _gruelMixer.FindChild("lid");
        lid.GetComponent<BoxCollider2D>().enabled = false;

        lid.position = _gruelMixerLidupPos.position;
        lid.GetComponent<SpriteDrag>().OnDragAction -= DragLidBackToMixerCheck;
        lid.DOLocalMoveY(lid.localPosition.y - 0.2f, 1.0f).OnComplete(
        () =>
        {
            FeedManager.Instance.CurrentStepDone();
        });
    }

    /// <summary>
    /// Plays the happy animation and a random sound after delay seconds, 3 by default.
    /// </summary>
    private System.Collections.IEnumerator BabyEat(bool isBoy,float delay = 3f)
    {
        yield return new WaitForSeconds(delay);

        Transform baby = Boy;
        baby.GetComponent<Animator>().Play("eat_happy");
        FeedManager.Instance.PlayRandomSoundImmediately();
    }

    /// <summary>
    /// The hand wiggles 0.1 left and up every 0.2 s until StopGestureAnim.
    /// </summary>
    private void ShowClickGesture(Vector3 pos)
    {
        _hand.position = pos;
        _hand.gameObject.SetActive(true);
        _hand.DOMove(new Vector3(pos.x - 0.1f, pos.y + 0.1f, pos.z), 0.2f).SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// The hand sweeps from 1 left of pos to 1 right of it in JUICE_LENGTH, 0.3 s, back and forth.
    /// </summary>
    private void ShowShakeGesture(Vector3 pos)
    {
        pos.x-=1;
        _hand.position = pos;
        _hand.gameObject.SetActive(true);
        _hand.DOMoveX(pos.x + 2, JUICE_LENGTH).SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// The hand moves from begin to end at 1.5 units per second and restarts; for example 3 units
    /// apart gives a 2 s loop.
    /// </summary>
    private void ShowDragGesture(Vector3 begin, Vector3 end)
    {
        _hand.DOKill();
        _hand.position = begin;
        _hand.gameObject.SetActive(true);
        Vector3 dis = end - begin;
        _hand.DOMove(end, dis.magnitude / 1.5f).SetLoops(-1, LoopType.Restart);
    }

    /// <summary>
    /// Shows the juice lock unless juice content is unlocked.
    /// </summary>
    private void CheckLockState()
    {
        bool isUnlockjuice = UnlockManager.instance.GetFoodContentUnlockStatus("JuiceContent");
        _choice.FindChild("Juice/lock").gameObject.SetActive(!isUnlockjuice);
        
    }
    #endregion

    #region INIT
    /// <summary>
    /// Caches child transforms by name; every later method reads these, so the names here must
    /// match the scene's children.
    /// </summary>
    private void InitTransRef()
    {
        _transform = transform;
        _gameObject = gameObject;
        Boy = m_obj.transform;
        Boy.GetComponent<Armature>().sortingOrder = 1;

        _arrow  = _transform.FindChild("Arrow");
        _hand = _transform.FindChild("hand");

        _zoomZone = _transform.FindChild("ZoomZone");
        _zoomInfo = _transform.FindChild("ZoomInfo");
        _choice = _zoomZone.FindChild("Choice");


        //MilkPowder
        
        _bottles = MilkPowder.FindChild("Bottle");
        _boyBottle = _bottles.FindChild("Boy");
        _boyBottlePos = _boyBottle.parent.FindChild("BoyPos");
        _bottleShowPos = MilkPowder.FindChild("BottleShowPos");
        _bottleShowPos2 = MilkPowder.FindChild("BottleShowPos2");
        _milkPowderCan = MilkPowder.FindChild("MilkPowderCan");
        _waterBottle = MilkPowder.FindChild("WaterBottle");
        _kettle = MilkPowder.FindChild("Kettle");
        _bowl = MilkPowder.FindChild("Bowl");
        _waterBottleOnBowl = _bowl.FindChild("PourPos");
        _spoonPosOnCan = _milkPowderCan.FindChild("SpoonPos");
        _spoonPosOnBoyBottle = _boyBottle.FindChild("SpoonPos");
        _waterBottleOnBoyBottle = _boyBottle.FindChild("WaterBottlePos");
        _boyCapPos = _boyBottle.FindChild("CapPos2");
        StringBuilder sb = new StringBuilder();
        // Milk sprites come from children milk/0 to milk/3 in order, so a sprite's index in
        // _mixSprite matches its child name.
        for (int i = 0; i < MIX_SPRITE_COUNT; i++)
        {
            sb.Length = 0;
            sb.Append("milk/");
            sb.Append(i);
            _mixSprite.Add(_boyBottle.FindChild(sb.ToString()).GetComponent<SpriteRenderer>().sprite);
        }
        //Fruits
        _juiceMixer = FruitJuice.FindChild("Mixer");
        _juiceWaterBottle = FruitJuice.FindChild("WaterBottle");
        _fruit = FruitJuice.FindChild("Fruit");
        _juiceLidUpPos = _juiceMixer.FindChild("lidUpPos");

        _switch = _juiceMixer.FindChild("Switch");
        _juiceInMixer = _juiceMixer.FindChild("Juice/Juice");
        _juiceInBottle = _juiceWaterBottle.FindChild("juice");
        _pouringJuiceInMixer = _juiceMixer.FindChild("PouringJuice").GetComponent<ParticleSystem>();

        _cups = FruitJuice.FindChild("Cup");

        _boyCup = _cups.FindChild("Boy");
        _boyCupPourPos = _boyCup.FindChild("PourPos");
        //Gruel
        _gruelMixer = Gruel.FindChild("Mixer");
        _vegetables = Gruel.FindChild("vegetable");
        _spatula = Gruel.FindChild("Spatula");
        _pot = Gruel.FindChild("PotAndHeater");
        _heaterSwitch = _pot.FindChild("Heater/HeaterSwitch");
        _mixerSwitch = _gruelMixer.FindChild("MixerSwitch");
        _vegetableChosedPos = Gruel.FindChild("chosedPos");
        _spatulaInPotPos = _pot.FindChild("SpatulaPos");
        _spatulaInPotPos2 = _pot.FindChild("SpatulaPos2");
        _gruelMixerLidupPos = _gruelMixer.FindChild("lidUpPos");
        _spatulaInMixerPos = _gruelMixer.FindChild("SpatulaPos");
        _vegetableInMixerPos = _gruelMixer.FindChild("VegetablePos");
        _steam = _pot.FindChild("Steam").GetComponent<ParticleSystem>();




        _gruelBowl = Gruel.FindChild("Bowl");
        _mixerInBowlPos = _gruelBowl.FindChild("MixerPos");
        _gruelInBowlPos = _gruelBowl.FindChild("GruelPos");
        _spoonInBowlPos = _gruelBowl.FindChild("SpoonPos");
        _spoon = Gruel.FindChild("Spoon");
    }

    /// <summary>
    /// _boyMousePos is stored in world space and read once; the other positions are local to their
    /// parents.
    /// </summary>
    private void InitPos()
    {
        _boyMousePos = Boy.FindChild("MousePos").position;

        _milkToolHidePos = MilkPowder.parent.FindChild("HidePos").localPosition;
        _canShowPos = MilkPowder.FindChild("CanShowPos").localPosition;
        _bowlShowPos = MilkPowder.FindChild("BowlShowPos").localPosition;
        _hotWaterFinalPos = _bowl.FindChild("FinalPos").localPosition;
        _hotWatershowPart2Pos = _bowl.FindChild("ShowPart2Pos").localPosition;



        _juiceMixerHidePos = FruitJuice.parent.FindChild("HidePos").localPosition;
        _juiceLidDownPos = _juiceMixer.FindChild("lidDownPos").localPosition;
        _mixerPos = FruitJuice.FindChild("MixerPos").localPosition;
        _fruitPos = FruitJuice.FindChild("FruitPos").localPosition;
        _cupShowPos = FruitJuice.FindChild("CupShowPos").localPosition;
        _juiceWaterBottlePos = FruitJuice.FindChild("BottlePos").localPosition;

        _vegetablePos = Gruel.FindChild("VegetablePos").localPosition;
        _heaterPos = Gruel.FindChild("HeaterPos").localPosition;
        _gruelMixerPos = Gruel.FindChild("MixerPos").localPosition;
        _spatulaPos = Gruel.FindChild("SpatulaPos").localPosition;
        _vegetableInPotPos = _pot.FindChild("VegetablePos").localPosition;
        _gruelMixerLidDownPos = _gruelMixer.FindChild("lidDownPos").localPosition;




    }

    /// <summary>
    /// Clones the arrow template next to trans, offset by dis: 1 puts it left turned 90 degrees, 2
    /// right turned -90, 4 below turned 180, and any other value above. It bobs 0.1 every 0.5 s.
    /// Each target takes one arrow, because Dictionary.Add throws on a second.
    /// </summary>
    private void ShowArrowAtSth(Transform trans,float dis = 1,int direction = 3)
    {
        Vector3 tarPos = trans.position;
        Transform arrow = Instantiate(_arrow);
        arrow.SetParent(_arrow.parent);
        arrow.localScale = Vector3.one;
        _arrows.Add(trans, arrow);
        switch(direction)
        {
            case 1:
                tarPos.x -= dis;
                arrow.localEulerAngles = new Vector3(0, 0, 90  );
                arrow.position = tarPos;
                arrow.gameObject.SetActive(true);
                arrow.DOMoveX(tarPos.x + 0.1f, 0.5f).SetLoops(-1, LoopType.Yoyo);
                break;
            case 2:
                tarPos.x += dis;
                arrow.localEulerAngles = new Vector3(0, 0, -90);
                arrow.position = tarPos;
                arrow.gameObject.SetActive(true);
                arrow.DOMoveX(tarPos.x + 0.1f, 0.5f).SetLoops(-1, LoopType.Yoyo);
                break;
            case 4:
                tarPos.y -= dis;
                arrow.localEulerAngles = new Vector3(0, 0, 180);
                arrow.position = tarPos;
                arrow.gameObject.SetActive(true);
                arrow.DOMoveY(tarPos.y + 0.1f, 0.5f).SetLoops(-1, LoopType.Yoyo);
                break;
            default:
                tarPos.y += dis;
                arrow.position = tarPos;
                arrow.gameObject.SetActive(true);
                arrow.DOMoveY(tarPos.y + 0.1f, 0.5f).SetLoops(-1, LoopType.Yoyo);
                break;
        }
    }

    /// <summary>
    /// Removes the arrow for trans, or retries once after 0.5 s if none exists yet; isSelfCall
    /// stops a second retry.
    /// </summary>
    private void HideArrow(Transform trans,bool isSelfCall = false)
    {
        if (!_arrows.ContainsKey(trans))
        {
            if (!isSelfCall)
            {
                StartCoroutine(BeginHideArrow(trans));
            }
            return;
        }
        _arrows[trans].DOKill();
        _arrows[trans].gameObject.SetActive(false);
        Destroy(_arrows[trans].gameObject);
        _arrows.Remove(trans);
    }
    private System.Collections.IEnumerator BeginHideArrow(Transform trans)
    {
        yield return new WaitForSeconds(0.5f);
        HideArrow(trans,true);
    }
    #endregion

    /// <summary>
    /// While pouring, progress is elapsed time over 3 s; at 1.5 s it is 0.5, so stream gravity is 1
    /// and the mixer level is halfway down. At 1 or more the pour ends.
    /// </summary>
    void Update()
    {
        if (_pouringJuice)
        {
            _elapseTime += Time.deltaTime;
            _progress = _elapseTime / POURING_TIME;
            _pouringJuiceInMixer.gravityModifier = 2 * (1 - _progress);
            PouringJuice(_progress);
            if (_progress >= 1)
            {
                _pouringJuice = false;
                AfterPouringJuiceToBottle();
            }

        }
    }

    #region Camera About Kaka
    /// <summary>
    /// Listens for CAMERA_ABOUT only while enabled; OnDisable removes the same delegate.
    /// </summary>
    void OnEnable()
    {
        Messenger.AddListener("CAMERA_ABOUT", CameraAboutKaKa);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("CAMERA_ABOUT", CameraAboutKaKa);
    }
    /// <summary>
    /// Plays one of five animations at random, but only if layer 0 is in one of the breath states,
    /// so any other animation keeps playing.
    /// </summary>
    public void CameraAboutKaKa()
    {
        string[] amins = new string[] { "home_surprise", "home_play", "select_unhappy", "select_happy", "sr_play" };
        // Int Range excludes the maximum, giving an index from 0 to 4.
        int rammax = UnityEngine.Random.Range(0, amins.Length);
        Animator animtor = m_obj.GetComponentInChildren<Animator>();
        if (null == animtor)
        {
            return;
        }
        int hashOne = Animator.StringToHash("bath_breath");
        int hashTwo = Animator.StringToHash("eat_breath");
        int hashThr = Animator.StringToHash("dress_breath");
        int hashFou = Animator.StringToHash("diapers_breath");
        int hashFive = Animator.StringToHash("toy_breath");

        int hash = animtor.GetCurrentAnimatorStateInfo(0).shortNameHash;

        if (hash == hashOne || hash == hashTwo || hash == hashThr || hash == hashFou || hash == hashFive)
        {
            animtor.Play(amins[rammax]);
        }
    }
    #endregion
}
