/*
 * Drives the bath scene's on-screen UI, sliding the toolbar, its second-level panel, the top
 * progress bar and thermometer, the left scale, the done button, hint arrows and a drag-gesture
 * hand in and out with DOTween. Awake caches child transforms by name through InitTransRef, and
 * every other method relies on those references. BathManager calls in with the current step.
 * Progress arrives through a Messenger event, and once the bar fills, SetProgress reports back
 * through BathManager.CurrentStepDone. The flags _isShowSelectUI, _isShow2ndPanel and
 * _canClickDoneBtn are shared between methods: they stop repeated show or hide calls from
 * re-running and tell callers whether the done button is usable.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening.Plugins.Options;

public class BathUIController : MonoBehaviour
{
    //Common
    Transform _transform;
    GameObject _gameObject;

    public Transform AnchorBottom;
    public Transform AnchorTop;
    public Transform Arrow;                                 // 指示箭头
    public Transform AnchorTopRight;

    //step 0
    public Transform AnchorLeft;
    public Transform Gesture;                               // 手势
    public GameObject LockDurk;

    /// <summary>
    /// The hand sprite under Gesture that ShowDragGesture and ShowHorizontalDragGesture animate;
    /// the three positions below are read once from marker children so gestures can start and end
    /// there.
    /// </summary>
    Transform _gesture;
    Vector3 _gestureBottomPos;
    Vector3 _gestureBoyPos;
    Vector3 _gestureGirlPos;
   
    //step 4, step 5
    Vector3 _tapLeftArrowOriginPos;
    /// <summary>
    /// Laid-out positions of the hot and cold tap arrows, restored by ShowTapArrow on hide because
    /// killing a jump tween mid-air leaves an arrow displaced.
    /// </summary>
    Vector3 _tapRightArrowOriginPos;

    //selectUI
    Transform _selectUI;                                    // 工具栏
    Transform _selectUIHidePos;
    Transform _1stSelectPanel;                              // 工具栏第一板
    Transform _2ndSelectPanel;                              // 工具栏第二板
    Transform _viewPort;                                    // 视界区域
    Transform _2ndSelectPanelShowPos;
    /// <summary>
    /// Full bar width in the same units as the bar's sizeDelta.x; SetProgress treats a width within
    /// 1 of this as full.
    /// </summary>
    const float BAR_FULL_LENGTH = 380f;                     // 进度条满格长度
    const float TEMPERATURE_LENGTH = 180f;                  // 温度计长度
    const float SCALE_LENGTH = 300f;                        // 刻度尺长度

    //top 温度计 & 进度条
    Transform _thermograph;                                 // 温度计
    Transform _pointer;                                     // 温度指针
    Transform _progress;                                    // 进度条
    RectTransform _progressBar;                             // 进度条 面板
    Transform _topshowPos;
    Transform _topHidePos;

    //motions
    bool _isShowSelectUI;                                   // 是否显示工具栏
    /// <summary>
    /// Current state of the second-level panel, compared against the request in Show2ndSelectPanel
    /// so a repeated show or hide is ignored, and flipped by the public one-argument overload.
    /// </summary>
    bool _isShow2ndPanel;                                   // 是否显示二级面板

    //缩放Button
    Transform _doneBtn;                                     // 放缩按钮
    Transform _doneShowPos;
    Transform _doneHidePos;

    //刻度尺
    Transform _scalePointer;                               // 游标
    Vector3 _scaleShowPos;
    Vector3 _scaleHidePos;

    //箭头
    Dictionary<BathManager.BathStep, Transform> _arrows = new Dictionary<BathManager.BathStep, Transform>();
    Vector3 _arrowPos;
    Transform _arrowAtDoneBtn;   //完成按钮提示箭头

    /// <summary>
    /// The three icon groups that can be swapped into the second panel's scroll viewport, keyed by
    /// the step that needs them.
    /// </summary>
    Dictionary<BathManager.BathStep, Transform> _2ndPanelItems = new Dictionary<BathManager.BathStep, Transform>();
    RectTransform _bathtubIcons;
    RectTransform _blanketIcons;
    RectTransform _toyIcons;

    /// <summary>
    /// True only once the done button has finished sliding in; cleared as soon as it starts hiding
    /// or AllDone runs, and exposed through CheckIsDoneBtnShowing.
    /// </summary>
    bool _canClickDoneBtn = true;

    //情绪
    public EmotionProgress emotionbyBaby;
    public RectTransform emotionHidPos;
    public RectTransform emotionShowPos;
    public RectTransform emotionObj;

    private Vector2 m_emotionPos;

    void Awake()
    {
		// Keeps the laid-out anchored position as the target for FlyEmotionCotroller, then pushes
		// the emotion object 200 units left so it can later slide back in.
		m_emotionPos = emotionObj.anchoredPosition;
		emotionObj.anchoredPosition += Vector2.left * 200;

        _transform = transform;
        _gameObject = gameObject;

        // Must run before any other method here is used, since they all dereference the cached
        // transforms.
        InitTransRef();
    }

    /// <summary>
    /// Subscribes here and unsubscribes in OnDisable so a disabled controller receives no progress
    /// updates.
    /// </summary>
    void OnEnable()
    {
        //更新进度条
        Messenger.AddListener<float>("EVENT_UIEVENT_SET_PROGRESS", SetProgress);
    }

    void OnDisable()
    {
        Messenger.RemoveListener<float>("EVENT_UIEVENT_SET_PROGRESS", SetProgress);
    }


    /// <summary>
    /// 初始化控件引用
    /// </summary>
    void InitTransRef()
    {
        // Lookups are by child name and path; a missing child gives null, and only _progress is
        // checked before use, so the hierarchy must contain every name below.
        _thermograph = AnchorTop.FindChild("thermograph");
        _pointer = _thermograph.FindChild("Pointer");
        _progress = AnchorTop.FindChild("Progress");
        if (_progress)
        {
            _progressBar = _progress.FindChild("Bar").GetComponent<RectTransform>();
        }
        _topshowPos = AnchorTop.FindChild("ShowPos");
        _topHidePos = AnchorTop.FindChild("HidePos");

        //selectUI
        _selectUI = AnchorBottom.FindChild("UIBar");
        _selectUIHidePos = AnchorBottom.FindChild("HidePos");
        _1stSelectPanel = _selectUI.FindChild("1stSelectPanel");
        _2ndSelectPanel = _selectUI.FindChild("2ndSelectPanel");
        _viewPort = _2ndSelectPanel.FindChild("ScrollView/Viewport");
        _2ndSelectPanelShowPos = _selectUI.FindChild("ShowPos");

        // Five steps get arrows: two come from under Arrow and three from under
        // AnchorBottom/Arrow.
        _arrows.Add(BathManager.BathStep.CleanTub, Arrow.FindChild("Tub"));
        _arrows.Add(BathManager.BathStep.ChangeTub, AnchorBottom.FindChild("Arrow/ChangeTub"));
        _arrows.Add(BathManager.BathStep.SetWaterTemperature, Arrow.FindChild("Tap"));
        _arrows.Add(BathManager.BathStep.ChangeToy, AnchorBottom.FindChild("Arrow/ChangeToy"));
        _arrows.Add(BathManager.BathStep.ChangeBlanket, AnchorBottom.FindChild("Arrow/ChangeBlanket"));
        // Requires the SetWaterTemperature arrow to have both hot and cold children.
        _tapLeftArrowOriginPos = _arrows[BathManager.BathStep.SetWaterTemperature].FindChild("hot").localPosition;
        _tapRightArrowOriginPos = _arrows[BathManager.BathStep.SetWaterTemperature].FindChild("cold").localPosition;

        _bathtubIcons = _selectUI.FindChild("bathtub") as RectTransform;
        _blanketIcons = _selectUI.FindChild("blanket") as RectTransform;
        _toyIcons = _selectUI.FindChild("toy") as RectTransform;
        // Only ChangeTub, ChangeToy and ChangeBlanket can open a second-level panel; any other
        // step is rejected by Show2ndSelectPanel.
        _2ndPanelItems.Add(BathManager.BathStep.ChangeTub, _bathtubIcons as Transform);
        _2ndPanelItems.Add(BathManager.BathStep.ChangeToy, _toyIcons as Transform);
        _2ndPanelItems.Add(BathManager.BathStep.ChangeBlanket, _blanketIcons as Transform);

        //Done Btn
        _doneBtn = AnchorTopRight.FindChild("Done");
        _doneShowPos = AnchorTopRight.FindChild("DoneShowPos");
        _doneHidePos = AnchorTopRight.FindChild("DoneHidePos");

        //step 0
        _gesture = Gesture.FindChild("gesture");
        _gestureBottomPos = Gesture.FindChild("BottomPos").localPosition;
        _gestureBoyPos = Gesture.FindChild("BoyPos").localPosition;
        _gestureGirlPos = Gesture.FindChild("GirlPos").localPosition;

        //刻度尺
        _scalePointer = AnchorLeft.FindChild("Scale/Pointer");
        _scaleShowPos = AnchorLeft.FindChild("ShowPos").localPosition;
        _scaleHidePos = AnchorLeft.FindChild("HidePos").localPosition;

        //箭头
        _arrowAtDoneBtn = AnchorTopRight.FindChild("Arrow");
        // The arrow's laid-out spot, so each bounce starts from it again.
        _arrowPos = _arrowAtDoneBtn.localPosition;
    }


    /// <summary>
    /// 显示隐藏第二级面板
    /// </summary>
    /// <param name="isShow"></param>
    /// <param name="step"></param>
    void Show2ndSelectPanel(bool isShow, BathManager.BathStep step)
    {
        // Showing needs a panel registered for the step; hiding ignores the step, so ShowSelectUI
        // can pass None.
        if (isShow && !_2ndPanelItems.ContainsKey(step))    //没有对应的面板
        {
            return;
        }

        if (isShow == _isShow2ndPanel)    //显示状态不改变
        {
            return;
        }
        _isShow2ndPanel = isShow;
        Transform trans = null;
        if (isShow)
        {
            _2ndSelectPanel.gameObject.SetActive(true);
            //将已有的2ndPanel item移回panel
            if (_viewPort.childCount > 0)
            {
                // The viewport holds at most the one group placed there last time; it is hidden
                // and moved back under the toolbar before the new group takes its place.
                trans = _viewPort.GetChild(0);
                if (trans != null)
                {
                    trans.gameObject.SetActive(false);
                    trans.SetParent(_selectUI);
                }
            }

            //重新设置视界区域为当前面板
            trans = _2ndPanelItems[step];
            // The ScrollRect must scroll the group that is now shown, or dragging would move the
            // previous one.
            _viewPort.parent.GetComponent<ScrollRect>().content = trans.GetComponent<RectTransform>();
            //将当前面板设置到viewport
            trans.SetParent(_viewPort);
            trans.gameObject.SetActive(true);

            //panel右移出边界
            Vector3 panelShowPos = new Vector3(-220, 0);
            // The group starts at x -220 and, once the panel has arrived, slides to x 220 in the
            // completion callback.
            trans.localPosition = panelShowPos;
        }

        // Hiding moves the panel back to its local origin and deactivates it only after that tween
        // ends.
        Vector3 endValue = isShow ? _2ndSelectPanelShowPos.localPosition : Vector3.zero;

        // Killing first means a second call never leaves two tweens fighting over the panel or
        // lets an old hide callback deactivate a panel that is now showing.
        _2ndSelectPanel.DOKill();
        _2ndSelectPanel.DOLocalMove(endValue, 0.7f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            if (isShow)  //show
            {
                //panel左移，进入边界
                trans.DOLocalMove(new Vector3(220, 0), 0.7f);
            }
            else
            {
                _2ndSelectPanel.gameObject.SetActive(false);
            }
        });
    }

    //表情
    public void FlyEmotionCotroller()
    {
        // Returns the emotion object from the offset set in Awake to its laid-out spot over one
        // second.
        emotionObj.DOAnchorPos(m_emotionPos, 1);
    }

    /// <summary>
    /// 显示第一级面板
    /// </summary>
    void Show1stSelectPanel()
    {
        Show1stSelectPanel(BathManager.Instance.CurrentStep);
    }

    void Show1stSelectPanel(BathManager.BathStep step)
    {
        Transform content = _1stSelectPanel.FindChild("content");
        int btnNumber = content.childCount;
        Transform item;
        // Maps the step value to a toolbar slot as ceil(log base 3): a step value of 2 gives 0.63,
        // so slot 1; a value of 4 gives 1.26, so slot 2. Slots before it are marked done, the slot
        // itself is active, and later ones are greyed out.
        int activeItemID = Mathf.CeilToInt(Mathf.Log((int)step, 3));
        for (int i = 0; i < btnNumber; i++)
        {
            item = content.GetChild(i);
            if (i <= activeItemID)
            {
                item.FindChild("bg").GetComponent<Image>().color = Color.white;
                item.FindChild("Icon").GetComponent<Image>().color = Color.white;
                // Done slots show their tick and stop taking touches; only the current slot stays
                // clickable.
                bool done = (i < activeItemID) ? true : false;
                item.GetComponent<UITouchScale>().enabled = !done;
                item.GetComponent<ToolIconButton>().enabled = !done;
                item.FindChild("done").gameObject.SetActive(done);

                var s = item.FindChild("lock/img");
                if (s != null)
                {
                    s.GetComponent<Image>().color = Color.white;
                    // The lock button's state follows whichever slot with a lock/img child is
                    // visited last in the loop.
                    LockDurk.GetComponent<Button>().enabled = true;
                }               
            }
            else
            {
                item.FindChild("bg").GetComponent<Image>().color = Color.gray;
                item.FindChild("Icon").GetComponent<Image>().color = Color.gray;
                item.GetComponent<UITouchScale>().enabled = false;
                item.GetComponent<ToolIconButton>().enabled = false;
                item.FindChild("done").gameObject.SetActive(false);
                var k = item.FindChild("lock/img");
                if (k != null)
                {
                    k.GetComponent<Image>().color = Color.gray;
                    LockDurk.GetComponent<Button>().enabled = false;
                }
            }
        }
    }



    /// <summary>
    /// 手拖拽
    /// </summary>
    /// <param name="isShow"></param>
    /// <param name="beginPos"></param>
    /// <param name="endPos"></param>
    void ShowDragGesture(bool isShow, Vector3 beginPos, Vector3 endPos)
    {
        if (isShow)
        {
            _gesture.DOKill();
            _gesture.localPosition = beginPos;
            _gesture.gameObject.SetActive(true);
            // An infinite loop with the default restart type, so the hand jumps back to beginPos
            // each cycle and repeats the two-second stroke.
            _gesture.DOLocalMove(endPos, 2f).SetLoops(-1);
        }
        else
        {
            _gesture.DOKill();
            _gesture.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 抱起boy/girl
    /// </summary>
    /// <param name="pos"></param>
    void ShowHorizontalDragGesture(bool isBoy, Vector3 pos)
    {
        _gesture.DOKill();
        _gesture.localPosition = pos;
        _gesture.gameObject.SetActive(true);
        // Repeats a one-second sweep 200 units to the right of pos, restarting from pos each time.
        _gesture.DOLocalMoveX(pos.x + 200, 1f).SetLoops(-1);
    }

    //----------------
    public void AllDone()
    {
        AudioManager.Instance.PlaySoundEffect("UI/menu_close");

		int baseEmotion = 1;

		// Stored emotion is the game's new emotion value plus 1, capped at 9: a value of 5 stores
		// 6, and a value of 10 gives 11, which is clamped to 9.
		int tempIndex = GameManager.Instance.newEmotionValue + baseEmotion;
		if (tempIndex > 9)
		{
			tempIndex = 9;
		}

        int coop = PlayerPrefs.GetInt("rateUs", 0);
        // Counts completed baths under the rateUs key.
        coop += 1;
        PlayerPrefs.SetInt("rateUs", coop);
        PlayerPrefs.SetInt("emotionByNew", tempIndex);

        int level = PlayerPrefs.GetInt("MyLv", 0);
        // Raises MyLv from 0 to 1; any stored level above 1 is kept as it is.
        if (level <= 1)
        {
            PlayerPrefs.SetInt("MyLv", 1);
        }

        // Blocks the done button before it slides away, then calls Loading.Create with SelectLv
        // and 1.5.
        _canClickDoneBtn = false;
        _doneBtn.DOLocalMove(_doneHidePos.localPosition, 1);
        Loading.Create("SelectLv", 1.5f);
    }

    //---------------
    public bool CheckIsDoneBtnShowing()
    { 
        // Reports whether the done button has finished showing and has not been hidden since, not
        // whether its object is active.
        return _canClickDoneBtn;
    }

    //------------
    public void SetProgress(float progress)
    {
        // 0.00263 is about 1/380, so this turns the current bar width into a 0–1 fraction; a width
        // of 190 gives about 0.5. Only a larger progress value animates, so the bar never shrinks
        // until ShowProgress resets it, and a full bar takes no more progress. A new value replaces
        // the running tween, so only one of them can finish the step.
        float spaceLength = _progressBar.sizeDelta.x * 0.00263f;

        if (progress > spaceLength && _progressBar.sizeDelta.x < BAR_FULL_LENGTH - 1)
        {
            if (progress > 1)
            {
                progress = 1;
            }
            _progressBar.DOKill();
            DOTween.To((x) =>
            {
                // Only the width changes; the bar's height is kept from its current sizeDelta.
                _progressBar.sizeDelta = new Vector2(x, _progressBar.sizeDelta.y);
               
            }, _progressBar.sizeDelta.x, progress * BAR_FULL_LENGTH, 0.15f).SetTarget(_progressBar).OnComplete(() =>
            {
                // Checked only after the tween ends, so a newer SetProgress that kills this tween
                // also drops its completion check.
                if (_progressBar.sizeDelta.x >= BAR_FULL_LENGTH - 1)
                {
                    //至此，该步骤完成
                    BathManager.Instance.CurrentStepDone();

                    
                }
            });
        }
    }

    /// <summary>
    /// 宝宝图标上显示游戏手势 拖动时
    /// </summary>
    public void ShowPlaceBabyGesture(bool isBoy)
    {
        // Loops the hand from the bottom marker up to the boy's or girl's marker.
        ShowDragGesture(true, _gestureBottomPos, isBoy ? _gestureBoyPos : _gestureGirlPos);
    }

    /// <summary>
    /// 宝宝游戏 拖动时
    /// </summary>
    public void ShowTakeBabyGesture(bool isBoy)
    {
        ShowHorizontalDragGesture(isBoy, isBoy ? _gestureBoyPos : _gestureGirlPos);
    }

    /// <summary>
    /// 隐藏游戏手势
    /// </summary>
    public void HideGesture()
    {
        ShowDragGesture(false, Vector3.zero, Vector3.zero);
    }

    public void Reset2ndSelect()
    {
        var items = _viewPort.GetComponentsInChildren<Toggle>();
        int count = items.Length;
        for (int i = 0; i < count; i++)
        {
            if (items[i].isOn)
            {
                return;
            }
        }
    }
    /// <summary>
    /// 显示隐藏工具栏
    /// </summary>
    /// <param name="isShow"></param>
    public void ShowSelectUI(bool isShow)
    {
        // A request matching the current state is ignored, so the done button and panels are not
        // re-animated.
        if (isShow == _isShowSelectUI)    //显示状态不改变
        {
            return;
        }

        //同步显示隐藏完成按钮
        ShowDoneBtn(isShow);

        _isShowSelectUI = isShow;
        Vector3 endValue = isShow ? Vector3.zero : _selectUIHidePos.localPosition;
        if (isShow)
        {
            // Showing rebuilds the first panel from the current step, so slot states are fresh
            // each time the bar appears.
            Show1stSelectPanel();
        }
        else
        {
            Show2ndSelectPanel(false, BathManager.BathStep.None);
        }

        // Local zero is the toolbar's shown position; the hide spot comes from the HidePos marker.
        _selectUI.DOLocalMove(endValue, 0.7f).SetEase(Ease.OutBack);
    }

    public void ShowArrowAtDoneBtn(bool isShow) {
        if (isShow) {
            // Resetting to the stored spot first keeps the yoyo between x and x minus 15 even
            // after a hide stopped it mid-swing.
            _arrowAtDoneBtn.localPosition = _arrowPos;
            _arrowAtDoneBtn.gameObject.SetActive(true);

            _arrowAtDoneBtn.DOLocalMoveX(_arrowPos.x - 15, 1f).SetLoops(-1, LoopType.Yoyo);
        }
        else {
            _arrowAtDoneBtn.DOKill();
            _arrowAtDoneBtn.gameObject.SetActive(false);
        }
    }

    public void ShowArrow(bool isShow) {
        ShowArrow(isShow, BathManager.Instance.CurrentStep);
    }

    /// <summary>
    /// 提示下一步箭头
    /// </summary>
    /// <param name="isShow"></param>
    /// <param name="step"></param>
    public void ShowArrow(bool isShow, BathManager.BathStep step)
    {
        if (!_arrows.ContainsKey(step))
        {
            return;
        }
        if (isShow)
        {
            _arrows[step].gameObject.SetActive(true);
            // Jumps in place, 10 units high once per second, forever. The start point is the
            // arrow's position when this is called.
            _arrows[step].DOLocalJump(_arrows[step].localPosition, 10, 1, 1f).SetLoops(-1);
        }
        else
        {
            _arrows[step].DOKill();
            _arrows[step].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 显示hot box，cold  box上的箭头显示，用于提示调节水龙头
    /// </summary>
    /// <param name="isShow">true or false</param>
    /// <param name="state">0:hot/or cold都显示箭头，1： 只显示hot， 2：只显示cold</param>
    public void ShowTapArrow(bool isShow, int state)
    {
        // Assumes InitTransRef has registered the SetWaterTemperature arrow; a missing key would
        // throw here.
        Transform hot = _arrows[BathManager.BathStep.SetWaterTemperature].FindChild("hot");
        Transform cold = _arrows[BathManager.BathStep.SetWaterTemperature].FindChild("cold");
        if (isShow)
        {

            System.Action<Transform> showTap = (trans) =>
            {
                // An arrow that is already visible keeps its running jump, so repeated calls do
                // not stack a second tween on it.
                if (trans.gameObject.activeSelf)
                {
                    return;
                }
                trans.gameObject.SetActive(true);
                trans.DOLocalJump(trans.localPosition, 10, 1, 1f).SetLoops(-1);
            };

            // State 0 shows both arrows, 1 only hot, 2 only cold; any other value shows nothing.
            // An arrow already showing is left alone when the other one is added.
            if (state == 0) {
                showTap(hot);
                showTap(cold);
            }
            else if (state == 1) {
                showTap(hot);
            }
            else if (state == 2) {
                showTap(cold);
            }
            
        }
        else
        {
            // Both arrows are always stopped, put back at their laid-out spots and hidden,
            // whatever state was shown.
            hot.DOKill();
            hot.localPosition = _tapLeftArrowOriginPos;
            hot.gameObject.SetActive(false);

            cold.DOKill();
            cold.localPosition = _tapRightArrowOriginPos;
            cold.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 显示第二级面板
    /// </summary>
    /// <param name="step"></param>
    public void Show2ndSelectPanel(BathManager.BathStep step)
    {
        // Toggles the panel: a call while it is shown hides it, even if a different step is
        // passed.
        Show2ndSelectPanel(!_isShow2ndPanel, step);
    }

    public void UnlockIcons()
    {
        // Passing true includes inactive icons, so groups not currently in the viewport are
        // unlocked too.
        var bathtubIcons = _bathtubIcons.GetComponentsInChildren<ToolIconButton>(true);
        foreach (var item in bathtubIcons)
        {
            item.Unlock();
        }
        var blanketIcons = _blanketIcons.GetComponentsInChildren<ToolIconButton>(true);
        foreach (var item in blanketIcons)
        {
            item.Unlock();
        }
        var toyIcons = _toyIcons.GetComponentsInChildren<ToolIconButton>(true);
        foreach (var item in toyIcons)
        {
            item.Unlock();
        }
    }

    public void OnLockClick() {
       
		// The callback hides the lock overlay and saves the DurkContent unlock through
		// UnlockManager.
		BathManager.Instance.ShowVideoAlert("DurkContent", delegate {
			BathManager.Instance.UIController.LockDurk.SetActive(false);

			UnlockManager.instance.SaveFoodContentUnlock("DurkContent");
		});
    }

    //----------
    /// <summary>
    /// 显示隐藏进度条
    /// </summary>
    /// <param name="isShow"></param>
    public void ShowProgress(bool isShow)
    {
        // Killing any running move first stops an earlier hide's completion callback from
        // deactivating a bar that is being shown again.
        _progress.DOKill();
        if (isShow)
        {
            _progress.localPosition = _topHidePos.localPosition;
            _progress.gameObject.SetActive(true);
            Vector2 sizeDelta = _progressBar.sizeDelta;
            // Showing always empties the bar, which is what lets SetProgress grow it again for the
            // next step.
            sizeDelta.x = 0;
            _progressBar.sizeDelta = sizeDelta;
            _progress.DOLocalMove(_topshowPos.localPosition, 0.5f).OnComplete(() =>
            {
            });
        }
        else
        {
            _progress.DOLocalMove(_topHidePos.localPosition, 0.5f).OnComplete(() =>
            {
                _progress.gameObject.SetActive(false);
            });
        }
    }

    /// <summary>
    /// 显示done按钮
    /// </summary>
    public void ShowDoneBtn(bool isShow)
    {
        if (isShow)
        {
            _doneBtn.DOKill();
            // Clicks are allowed again only after the slide-in finishes, not while it is moving.
            _doneBtn.DOLocalMove(_doneShowPos.localPosition, 0.75f).SetEase(Ease.OutCubic).OnComplete(() =>
            {
                _canClickDoneBtn = true;
            });
        }
        else
        {
            // Clicks are blocked at once, before the slide-out begins.
            _canClickDoneBtn = false;
            _doneBtn.DOKill();
            _doneBtn.DOLocalMove(_doneHidePos.localPosition, 0.5f).SetEase(Ease.InCubic);
        }
    }

    /// <summary>
    /// 显示隐藏温度计
    /// </summary>
    /// <param name="isShow"></param>
    public void ShowThermograph(bool isShow)
    {
        // Same pattern as ShowProgress: stop any move, then slide from the hide marker to the show
        // marker, or back and deactivate afterwards.
        _thermograph.DOKill();
        if (isShow)
        {
            _thermograph.localPosition = _topHidePos.localPosition;
            _thermograph.gameObject.SetActive(true);
            _thermograph.DOLocalMove(_topshowPos.localPosition, 0.7f).OnComplete(() =>
            {
            });
        }
        else
        {
            _thermograph.DOLocalMove(_topHidePos.localPosition, 0.7f).OnComplete(() =>
            {
                _thermograph.gameObject.SetActive(false);
            });
        }
    }

    /// <summary>
    /// 设置温度计温度 0--1
    /// </summary>
    /// <param name="temperature"></param>
    public void SetTemperature(float temperature)
    { 
        Vector3 pos = _pointer.localPosition;
        // Input is not clamped; the pointer moves left as the value rises, for example 0.5 gives x
        // of -90 and 1 gives -180.
        pos.x = temperature * TEMPERATURE_LENGTH;
        pos.x *= -1;
        _pointer.localPosition = pos;
    }

    /// <summary>
    /// 显示隐藏刻度尺
    /// </summary>
    /// <param name="isShow"></param>
    public void ShowScale(bool isShow)
    {
        // The scale is the pointer's parent, so the whole ruler slides while the pointer keeps its
        // own offset.
        Transform scale = _scalePointer.parent;
        scale.DOKill();
        if (isShow)
        {
            scale.localPosition = _scaleHidePos;
            scale.gameObject.SetActive(true);
            scale.DOLocalMove(_scaleShowPos, 0.7f).OnComplete(() =>
            {
            });
        }
        else
        {
            scale.DOLocalMove(_scaleHidePos, 0.7f).OnComplete(() =>
            {
                scale.gameObject.SetActive(false);
            });
        }
    }

    public void SetScale(float progress)
    {
        Vector3 pos = _scalePointer.localPosition;
        // Sets the pointer's height without clamping: 0.25 gives y of 75 and 1 gives 300.
        pos.y = progress * SCALE_LENGTH;
        _scalePointer.localPosition = pos;
    }
   
}
