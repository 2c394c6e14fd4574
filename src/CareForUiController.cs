/*
 * Drives the diaper scene's UI: a bottom bar, a scalable second bar that holds one tool list at a
 * time, a finish button and a top progress bar. Awake stores the emotion panel's home position and
 * pushes the panel 200 units left so the manager can slide it back, then finds the progress
 * objects under AnchorTop. Picking a list zooms the room in for pen or sticker work and out for
 * any other list, and flips the flags that let CareForManager draw. Progress arrives through a
 * Messenger event, and a full bar ends step one. Finishing writes emotion and level data to
 * PlayerPrefs and loads SelectLv.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CareForUiController : MonoBehaviour {
    /// <summary>
    /// Bar width in UI units at full progress; SetProgress scales values from 0 to 1 by it and
    /// treats 379 as full.
    /// </summary>
    const float BAR_FULL_LENGTH = 380f;
    public Button buttonFinish;

    [Space]
    //底部工具栏
    public RectTransform uiBar;
    public RectTransform firstIconBar;
    public RectTransform secondIconBar;
    public RectTransform secondContent;

    //工具栏按钮
    public RectTransform PenIcons;
    public RectTransform StickerIcons;
    public RectTransform txIcons; 
    public RectTransform pantsIcons;

    //顶部进度条
    Transform m_progress;
    RectTransform m_progressBar;

    //top锚点
    public Transform AnchorTop;

    //进度条
    Transform m_topshowPos;
    Transform m_topHidePos;

    //emotion
    public EmotionProgress emotionbyBaby;

    public RectTransform emotionObj;
    public Vector2 m_emotionPos;
    /// <summary>
    /// Guards OnClickFinish so the finish path runs once; nothing in this class sets it back to
    /// true.
    /// </summary>
    bool m_isClick = true;

    #region Unity methods
    void Awake()
    {
        // The on-screen position is saved before the shift, because the manager's StartGame tweens
        // the panel back to m_emotionPos.
        m_emotionPos = emotionObj.anchoredPosition;
        emotionObj.anchoredPosition += Vector2.left * 200;

        BindUITrans();

        PenIcons.gameObject.SetActive(false);
        StickerIcons.gameObject.SetActive(false);
        txIcons.gameObject.SetActive(false);
        pantsIcons.gameObject.SetActive(false);

        // Zero scale marks the second bar as hidden; ShowSecondIconBar checks it to decide whether
        // to pop the bar in and delay the list.
        secondIconBar.localScale = Vector3.zero;
    }
    #endregion

    #region 功能性
    void BindUITrans()
    {
        // Bar is looked up only when Progress exists; otherwise m_progressBar stays null.
        m_progress = AnchorTop.FindChild("Progress");
        if (m_progress)
        {
            m_progressBar = m_progress.FindChild("Bar").GetComponent<RectTransform>();
        }
        m_topshowPos = AnchorTop.FindChild("ShowPos");
        m_topHidePos = AnchorTop.FindChild("HidePos");
    }

    #endregion
    #region 监听
    void OnEnable()
    {
        // Added on enable and removed on disable, so a disabled or destroyed controller receives
        // no progress events.
        Messenger.AddListener<float>("EVENT_UIEVENT_SET_PROGRESS", SetProgress);
    }

    void OnDisable()
    {
        Messenger.RemoveListener<float>("EVENT_UIEVENT_SET_PROGRESS", SetProgress);
    }

    #endregion

    #region 按钮方法
    public void ShowFinishBtn()
    {
        // The button stays non-interactive until the slide-in ends, so it can't be pressed
        // mid-tween.
        buttonFinish.enabled = false;
        // Killing tweens first stops a pending show or hide, so the two never fight over the same
        // x.
        buttonFinish.transform.DOKill();
        (buttonFinish.transform as RectTransform).DOAnchorPosX(-60, 0.75f).SetDelay(0.5f).SetEase(Ease.OutCubic).OnComplete(() =>
        {
            buttonFinish.enabled = true;
        });
    }

    public void HideFinishBtn()
    {
        buttonFinish.enabled = false;
        buttonFinish.transform.DOKill();
        (buttonFinish.transform as RectTransform).DOAnchorPosX(60, 0.5f).SetEase(Ease.InCubic);
    }

    public void OnClickFinish()
    {
        if (m_isClick)
        {
            // Stops coroutines started on this controller before the scene is left.
            StopAllCoroutines();
            // A scale other than one means a pen or sticker list zoomed the room in, so the room
            // is zoomed back out before GoToLv runs.
            if (CareForManager.Instance.viewController.room.transform.localScale != Vector3.one)
            {
                CareForManager.Instance.viewController.step5.SetActive(false);

                CareForManager.Instance.viewController.room.DOMove(Vector3.zero, 1);
                CareForManager.Instance.viewController.room.DOScale(Vector3.one, 1).OnComplete(() =>
                {
                    GoToLv();
                });
            }
            else
            {
                GoToLv();
            }
            m_isClick = false;
        }
    }

    public void GoToLv()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_pop up close", 1f, 0f);
        buttonFinish.transform.DOLocalMoveX(60, 0.5f).SetEase(Ease.InBack);
        buttonFinish.enabled = false;
        HideBottomBar();
        // A baby emotion of at least 5 raises the global emotion by one, capped at 9, and saves it
        // as emotionByNew. For example, 8 becomes 9 and 9 stays 9. The rateUs counter also goes up
        // by one.
        if (emotionbyBaby.m_curEmotionValue >= 5)
        {
            int addvalue = 1;
            int newEmotionValue = GameManager.Instance.newEmotionValue + addvalue;
            if (newEmotionValue > 9)
            {
                newEmotionValue = 9;
            }


            int rateNum = PlayerPrefs.GetInt("rateUs", 0);
            PlayerPrefs.SetInt("rateUs", rateNum + 1);

            PlayerPrefs.SetInt("emotionByNew", newEmotionValue);
        }
        // MyLv is raised to at least 5: stored values 0 to 5 all become 5, and higher values are
        // left alone.
        int m_MyLv = PlayerPrefs.GetInt("MyLv", 0);
        if (m_MyLv <= 5)
        {
            PlayerPrefs.SetInt("MyLv", 5);
        }
        Loading.Create("SelectLv", 1.5f);
    }

    public void HideBottomBar()
    {
        // Tweens on both bars are killed first so a pending show can't move them back during the
        // hide.
        uiBar.DOKill();
        secondIconBar.DOKill();
        secondIconBar.DOScale(0, 0.5f).SetEase(Ease.OutBack);
        // The second bar shrinks and drops together. Only after both finish is it disabled and
        // reset to zero scale for the next show, and then the main bar slides down to -210.
        secondIconBar.DOAnchorPosY(0, 0.5f).SetEase(Ease.InCubic).OnComplete(()=> {

            secondIconBar.gameObject.SetActive(false);
            secondIconBar.localScale = Vector3.zero;

            uiBar.DOAnchorPosY(-210, 0.5f).SetEase(Ease.InCubic);
        });
    }

    //显示
    public void ShowFirstIconBar()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_shop_pop", 1f, 0);
        uiBar.DOKill();
        uiBar.DOAnchorPosY(0, 0.75f).SetEase(Ease.OutCubic);
    }

    //隐藏
    public void HideFirstIconBar()
    {
        uiBar.DOKill();
        uiBar.DOAnchorPosY(100, 0.75f).SetEase(Ease.InCubic);
    }

    //显示第二栏
    public void ShowSecondIconBar(RectTransform bar)
    {
        // Only the sticker list allows multi-touch; any other list turns it off and stops the
        // view's finger hint.
        if (!bar.name.Equals("StickerList"))
        {
            Input.multiTouchEnabled = false;
            CareForManager.Instance.viewController.StopFinger();
        }
        else
        {
            Input.multiTouchEnabled = true;
        }

        // Pen and sticker lists zoom the room 3x around (0, 0.27) and enable drawing, and after
        // the zoom the step5 hint shows only for the pen list. Any other list restores the room
        // and turns drawing off.
        if (bar.name.Equals("PenList") || bar.name.Equals("StickerList"))
        {
            if (bar.name.Equals("StickerList"))
            {
                CareForManager.Instance.viewController.step5.SetActive(false);
            }

            CareForManager.Instance.viewController.room.DOMove(new Vector3(0, 0.27f, 0), 1);
            CareForManager.Instance.viewController.room.DOScale(new Vector3(3.0f, 3.0f, 3.0f), 1).OnComplete(() => {

                if (bar.name.Equals("PenList"))
                {
                    CareForManager.Instance.viewController.step5.SetActive(true);
                }
                else
                {
                    CareForManager.Instance.viewController.step5.SetActive(false);
                }
            });
            GameManager.Instance.m_isCanDoit = false;
            CareForManager.Instance.canDraw = true;
            CareForManager.Instance.viewController.ChangePenColor(null);
        }
        else
        {
            CareForManager.Instance.viewController.step5.SetActive(false);

            CareForManager.Instance.viewController.room.DOMove(new Vector3(0, 0, 0), 1);
            CareForManager.Instance.viewController.room.DOScale(Vector3.one, 1);
            GameManager.Instance.m_isCanDoit = true;
            CareForManager.Instance.canDraw = false;
        }


        // Each list gets its own voice line except PenList, which plays none.
        switch (bar.name)
        {
            case "PenList"://画笔
                break;
            case "StickerList"://贴贴纸
                AudioManager.Instance.PlaySoundEffect("VO/diaper/5Wow", 1f, 0);
                break;
            case "txList"://粉质
                AudioManager.Instance.PlaySoundEffect("VO/diaper/4Draw", 1f, 0);
                break;
            case "pantsList"://尿布
                AudioManager.Instance.PlaySoundEffect("VO/diaper/3Try", 1f, 0);
                break;
        }

        secondIconBar.gameObject.SetActive(true);
        // The list currently in secondContent is moved out before the new one is added under it.
        ClearSecondbar();
        bar.gameObject.SetActive(true);
        bar.SetParent(secondContent);
        bar.localScale = Vector3.one;
        // The list starts a third of its width to the left, and the content is sized to the list's
        // width. The tween below slides it to x 0; for example, a width of 900 starts at -300.
        bar.anchoredPosition = new Vector2(-bar.sizeDelta.x / 3, 0);
        secondContent.sizeDelta = new Vector2(bar.sizeDelta.x, secondContent.sizeDelta.y);
        secondContent.anchoredPosition = Vector2.zero;

        secondIconBar.DOKill();
        secondIconBar.DOAnchorPosY(145, 0.7f).SetEase(Ease.OutCubic);
        if (secondIconBar.localScale.x == 0)
        {
            secondIconBar.DOScale(1, 0.5f).SetEase(Ease.OutBack);
        }

        bar.DOKill();
        // If the bar is still mostly shrunk (scale y under 0.5, as right after a pop-in from
        // zero), the list waits 0.5 s so it slides in while the bar grows.
        float showDelay = (secondIconBar.localScale.y < 0.5f ? 0.5f : 0);
        bar.DOAnchorPosX(0, 0.7f).SetDelay(showDelay).SetEase(Ease.OutBack);
    }

    void ClearSecondbar()
    {
        if (secondContent.childCount > 0)
        {
            // The old list is moved back under this controller, placed off-screen at (2000, 2000)
            // and disabled, so it can be re-parented on a later show.
            var fs = secondContent.GetChild(0) as RectTransform;
            fs.SetParent(transform);
            fs.anchoredPosition = new Vector2(2000, 2000);
            fs.gameObject.SetActive(false);
        }
    }

    public void HideSecondBar()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_pop up close", 1f, 0);
        secondIconBar.DOKill();
        // Unlike HideBottomBar, this leaves the scale as it is, so the next show skips the pop-in
        // and the list delay.
        secondIconBar.DOAnchorPosY(0, 0.75f).OnComplete(() => {

            secondIconBar.gameObject.SetActive(false);
        });
    }

 

    /// <summary>
    /// Loads a texture from the streaming assets path plus url into tool.sourceTex and prints any
    /// error.
    /// </summary>
    IEnumerator ChangeToolSourceTex(string url, ScribbleTool tool)
    {
        WWW www = new WWW(FileUtil.streamingAssetPath + url);
        yield return www;

        if (www.isDone)
        {
            // The previous texture is destroyed before it is replaced so it does not stay in
            // memory.
            if (tool.sourceTex)
            {
                DestroyImmediate(tool.sourceTex, false);
            }
            Texture2D t = www.textureNonReadable;
            // Clamp stops the edge pixels from tiling when the texture is sampled past its bounds.
            t.wrapMode = TextureWrapMode.Clamp;
            tool.sourceTex = t;
        }

        if (www.error != null && www.error.Length > 0)
        {
            print(www.error);
        }

        www.Dispose();
    }

    public void UnlockIcons()
    {
        ToolIconButton[] icons;
        // Passing true includes inactive children, which matters because Awake hides all four
        // lists.
        icons = PenIcons.GetComponentsInChildren<ToolIconButton>(true);
        foreach (var item in icons)
        {
            item.Unlock();
        }

        icons = StickerIcons.GetComponentsInChildren<ToolIconButton>(true);
        foreach (var item in icons)
        {
            item.Unlock();
        }
        icons = txIcons.GetComponentsInChildren<ToolIconButton>(true);
        foreach (var item in icons)
        {
            item.Unlock();
        }

        icons = pantsIcons.GetComponentsInChildren<ToolIconButton>(true);
        foreach (var item in icons)
        {
            item.Unlock();
        }
    }

    public void UnlockLevels()
    {
        // Only the first bar's buttons are unlocked here; the tool lists are handled by
        // UnlockIcons.
        ToolIconButton[] icons = firstIconBar.GetComponentsInChildren<ToolIconButton>(true);
        foreach (var item in icons)
        {
            item.Unlock();
        }
    }

    public void SetProgress(float progress)
    {
        // 0.00263 is about 1/380, so startX is the bar's current fill fraction; the bar only
        // grows, e.g. width 190 gives 0.5, and lower values are ignored, as is any value once the
        // bar is full. A new value replaces the running tween, so only one of them ends the step.
        float startX = m_progressBar.sizeDelta.x * 0.00263f;
        if (progress > startX && m_progressBar.sizeDelta.x < 379)
        {
            // Values above 1 are capped so the bar never grows past 380.
            if (progress > 1) progress = 1;
            m_progressBar.DOKill();

            DOTween.To(x =>
            {
                m_progressBar.sizeDelta = new Vector2(x, m_progressBar.sizeDelta.y);
            }, m_progressBar.sizeDelta.x, progress * BAR_FULL_LENGTH, 0.15f).SetTarget(m_progressBar).OnComplete(() =>
            {
                // The width is checked again on completion, because only a tween that reaches full
                // width ends step one.
                if (m_progressBar.sizeDelta.x >= 379)
                {
                    CareForManager.Instance.viewController.OverStep1();
                }
            });
        }
    }

    public void ShowProgress(bool isShow)
    {
        // Killing the running move first lets the latest call decide where the bar ends up.
        m_progress.DOKill();

        if (isShow)
        {
            // Showing always starts from the hide spot with an empty bar, so progress restarts at
            // zero.
            m_progress.localPosition = m_topHidePos.localPosition;
            m_progress.gameObject.SetActive(true);
            // The size is copied through a Vector3 only to zero x; the y height is kept.
            Vector3 localScale = m_progressBar.sizeDelta;
            localScale.x = 0;
            m_progressBar.sizeDelta = localScale;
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

    #endregion

    void OnDestroy() {
        // Turns multi-touch off for the next scene, since picking the sticker list turns it on.
        Input.multiTouchEnabled = false;
    }
}
