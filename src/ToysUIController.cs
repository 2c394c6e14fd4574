/*
 * Drives the toy scene's top UI: a progress bar that slides in and out and grows by tween, a
 * finish button and an emotion panel. Bar updates arrive as Messenger events, subscribed in
 * OnEnable and removed in OnDisable. When a tween reaches full width it calls
 * ToysManager.Instance.DoProgressAbout, which counts finished tools. Widths for two bear states
 * are remembered, so switching between Tool01 and Tool03 restores partial progress.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ToysUIController : MonoBehaviour
{
    /// <summary>
    /// Full bar width. Checks compare against 379, one unit lower, so a tween that ends just under
    /// 380 still counts as full.
    /// </summary>
    private const float BAR_FULL_LENGTH = 380;
    public Button buttonFinish;
    private Transform m_progress;
    private Transform m_transform;
    public Transform AnchorTop;
    private Transform m_topshowPos;
    private Transform m_topHidePos;
    private GameObject m_obj;
    private RectTransform m_progressBar;

    /// <summary>
    /// Bar widths saved after each tween in BearClearAsh and BearCarding, and restored for Tool01
    /// and Tool03 respectively.
    /// </summary>
    private Vector2 m_ashProcessInfo;
    private Vector2 m_furProcessInfo;
    /// <summary>
    /// Captured in Awake before the 200-unit shift; ToysManager slides the panel back to it after
    /// the tip alert.
    /// </summary>
    public Vector2 m_emotionPos;
    //emotion
    public EmotionProgress emotionbyBaby;
    public RectTransform emotionObj;

    public Button btn1;
    public Button btn2;
    public Button btn3;

    void Awake()
    {
        m_emotionPos = emotionObj.anchoredPosition;
        emotionObj.anchoredPosition += Vector2.left * 200;
        emotionObj.DOLocalMove(Vector3.zero, 1f, false);
        m_transform = transform;
        m_obj = gameObject;
        BindUITrans();
    }

    void OnEnable()
    {
        // The three events map to SetProgress, MoreProgressStartJudge and MoreProgressOverJudge;
        // OnDisable removes the same three.
        Messenger.AddListener<float>("EVENT_UIEVENT_SET_PROGRESS", SetProgress);
        Messenger.AddListener<string>("EVENT_UIEVENT_BEGIN_PROGRESS", MoreProgressStartJudge);
        Messenger.AddListener<string>("EVENT_UIEVENT_END_PROGRESS", MoreProgressOverJudge);
    }

    void OnDisable()
    {
        Messenger.RemoveListener<float>("EVENT_UIEVENT_SET_PROGRESS", SetProgress);
        Messenger.RemoveListener<string>("EVENT_UIEVENT_BEGIN_PROGRESS", MoreProgressStartJudge);
        Messenger.RemoveListener<string>("EVENT_UIEVENT_END_PROGRESS", MoreProgressOverJudge);
    }

    /// <summary>
    /// Looks up children of AnchorTop; the bar is looked up only when a Progress child exists.
    /// </summary>
    void BindUITrans()
    {
        m_progress = AnchorTop.FindChild("Progress");
        if (m_progress)
        {
            m_progressBar = m_progress.FindChild("Bar").GetComponent<RectTransform>();
        }
        m_topshowPos = AnchorTop.FindChild("ShowPos");
        m_topHidePos = AnchorTop.FindChild("HidePos");
    }

    /// <summary>
    /// DOKill stops any running hide tween. The button stays disabled until the slide-in ends,
    /// after a 0.5s delay plus 0.75s.
    /// </summary>
    public void ShowFinishBtn()
    {
        buttonFinish.enabled = false;
        buttonFinish.transform.DOKill();
        (buttonFinish.transform as RectTransform).DOAnchorPosX(-60, 0.75f).SetDelay(0.5f).SetEase(Ease.OutCubic).OnComplete(()=> { buttonFinish.enabled = true; });
    }

    /// <summary>
    /// Slides out to x=60 and leaves the button disabled.
    /// </summary>
    public void HideFinishBtn()
    {
        buttonFinish.enabled = false;
        buttonFinish.transform.DOKill();
        (buttonFinish.transform as RectTransform).DOAnchorPosX(60, 0.5f).SetEase(Ease.InCubic);
    }

    /// <summary>
    /// When the baby's emotion is at least 5, GameManager's emotion value plus 1 is capped at 9 (9
    /// gives 10, stored as 9) and the rateUs counter goes up. MyLv is raised to 6 only when it is 6
    /// or lower, and then SelectLv starts loading.
    /// </summary>
    public void OnClickFinish()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_pop up close");
        buttonFinish.transform.DOLocalMoveX(60, 0.5f).SetEase(Ease.InBack);
        buttonFinish.enabled = false;
        if (emotionbyBaby.m_curEmotionValue >= 5)
        {
            var random = 1;
            var emotionV = GameManager.Instance.newEmotionValue + random;
            if (emotionV > 9)
            {
                emotionV = 9;
            }
            int tempN = PlayerPrefs.GetInt("rateUs", 0);
            PlayerPrefs.SetInt("rateUs", tempN + 1);
            PlayerPrefs.SetInt("emotionByNew", emotionV);
        }
        var myLv = PlayerPrefs.GetInt("MyLv", 0);
        if (myLv <= 6)
        {
            PlayerPrefs.SetInt("MyLv", 6);
        }
        Loading.Create("SelectLv", 1.5f);
    }

    //设置游戏进度条
    public void SetProgress(float progress)
    {
        // 0.00263 is about 1/380, turning the current width back into a 0–1 fraction (190 → 0.5).
        // Smaller values are ignored, so the bar only grows, and a full bar takes no more. A new
        // value replaces the running tween, so only one of them counts the tool as done.
        float curProgress = m_progressBar.sizeDelta.x * 0.00263f;
        if (progress > curProgress && m_progressBar.sizeDelta.x < 379)
        {
            if (progress > 1)
                progress = 1;
            m_progressBar.DOKill();
            // Tweens the width from its current value to progress×380 over 0.15s; for example 0.5
            // gives 190. SetTarget ties the tween to the bar, so the DOKill above can stop it.
            DOTween.To((float x) => { m_progressBar.sizeDelta = new Vector2(x, m_progressBar.sizeDelta.y); }, m_progressBar.sizeDelta.x, progress * BAR_FULL_LENGTH, 0.15f).SetTarget(m_progressBar).OnComplete(() =>
            {
                if (m_progressBar.sizeDelta.x >= 379)
                {
                    ToysManager.Instance.DoProgressAbout();
                }
                // Saves the width reached for the current bear state so MoreProgressStartJudge can
                // restore it.
                if (ToysManager.Instance.SceneState.CurState == ScenarioState.BearClearAsh)
                    m_ashProcessInfo = m_progressBar.sizeDelta;
                if (ToysManager.Instance.SceneState.CurState == ScenarioState.BearCarding)
                    m_furProcessInfo = m_progressBar.sizeDelta;
            });
        }
    }
    //显示或隐藏游戏进度条
    public void ShowProgress(bool isShow)
    {
        // Kills any running slide so show and hide don't fight. Showing starts from the hide
        // position with an empty bar; hiding deactivates the bar when the slide ends.
        m_progress.DOKill();
        if (isShow)
        {
            m_progress.localPosition = m_topHidePos.localPosition;
            m_progress.gameObject.SetActive(true);
            Vector3 temp = m_progressBar.sizeDelta;
            temp.x = 0;
            m_progressBar.sizeDelta = temp;
            m_progress.DOLocalMove(m_topshowPos.localPosition, 0.5f).OnComplete(() =>
            {
            });
        }
        else
        {
            m_progress.DOLocalMove(m_topHidePos.localPosition, 0.5f).OnComplete(() =>
            {
                m_progress.gameObject.SetActive(false);
            });
        }
    }
    //多个进度条显示
    public void MoreProgressStartJudge(string name)
    {
        // Only names containing "Tool" act. Tool01 restores the ash width and Tool03 the fur
        // width, both at height 50; other tool names keep the current width. A full bar is emptied
        // so a finished tool starts again at 0.
        if (name.Contains("Tool"))
        {
            m_progress.DOKill();
            m_progress.localPosition = m_topHidePos.localPosition;
            m_progress.gameObject.SetActive(true);
            if(name.Contains("Tool01"))
            {
                Vector2 old = new Vector2(m_ashProcessInfo.x, 50);
                m_progressBar.sizeDelta = old;
            }
            if (name.Contains("Tool03"))
            {
                Vector2 old = new Vector2(m_furProcessInfo.x, 50);
                m_progressBar.sizeDelta = old;
            }
            if(m_progressBar.sizeDelta.x >= 379)
            {
                Vector3 temp = m_progressBar.sizeDelta;
                temp.x = 0;
                m_progressBar.sizeDelta = temp;
            }
            m_progress.DOLocalMove(m_topshowPos.localPosition, 0.5f).OnComplete(() =>
            {
            });
        }
    }
    public void MoreProgressOverJudge(string name)
    {
        // Slides the bar out and deactivates it when the slide ends.
        if (name.Contains("Tool"))
        {
            m_progress.DOKill();
            m_progress.DOLocalMove(m_topHidePos.localPosition, 0.5f).OnComplete(() =>
            {
                m_progress.gameObject.SetActive(false);
            });
        }
    }

    /// <summary>
    /// StopAllCoroutines affects only this component's coroutines. A Loading instance is created
    /// and pointed at SelectLv.
    /// </summary>
    public void OnClickBack()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        StopAllCoroutines();
        Loading loading = Instantiate(Resources.Load<Loading>("Loading"));
        loading.nextScene = "SelectLv";
    }
}
