/*
 * Animates the bed-time screen's UI with DOTween: a bottom icon bar, a second bar that pops up
 * holding one icon group at a time, a finish button and an emotion widget. Awake hides every icon
 * group and collapses the second bar, so a group is seen only after ShowSecondIconBar places it.
 * Finishing saves progress to PlayerPrefs, folds the bars and loads the level-select scene.
 */
using System.Collections;
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BedTimeUIController : MonoBehaviour {

	public Button buttonFinish;
	public RectTransform uiBar; 
    public RectTransform firstIconBar;
	public RectTransform secondIconBar;
	public RectTransform secondContent;

	public RectTransform bedIcons;
	public RectTransform blanketIcons;
	public RectTransform pillowIcons;
	public RectTransform bedToyIcons;
    
    public EmotionProgress emotionbyBaby;
    public RectTransform emotionObj;
    /// <summary>
    /// Holds the widget's laid-out position, taken in Awake before the widget is pushed 200 units
    /// left; the view controller tweens it back here when the blanket is placed.
    /// </summary>
    public Vector2 m_emotionPos;
    /////////////////////////////////////////////////////////////
	void Awake () {
        m_emotionPos = emotionObj.anchoredPosition;
        emotionObj.anchoredPosition += Vector2.left * 200;
        bedIcons.gameObject.SetActive(false);
        blanketIcons.gameObject.SetActive(false);
        pillowIcons.gameObject.SetActive(false);
        bedToyIcons.gameObject.SetActive(false);
        secondIconBar.localScale = Vector3.zero;
	}

    public void ShowFinishBtn()
    {
        // The button stays non-interactive while it slides to x = -60 after a 0.5 s delay and is
        // re-enabled only when the slide completes; DOKill first stops an earlier slide so
        // repeated calls restart it.
        buttonFinish.enabled = false;
        buttonFinish.transform.DOKill();
        (buttonFinish.transform as RectTransform).DOAnchorPosX(-60f, 0.75f).SetDelay(0.5f).SetEase(Ease.OutCubic)
            .OnComplete(() => { buttonFinish.enabled = true; });
    }
    
    public void OnClickFinish()
    {
        // The reward applies only when the emotion value is at least 5: the stored emotion becomes
        // the current value plus one, capped at 9 (8 gives 9, 9 stays 9), and the rateUs counter
        // goes up by one.
        if (emotionbyBaby.m_curEmotionValue >= 5)
        {
            int addNum = 1;
            int emotionvalue = GameManager.Instance.newEmotionValue + addNum;
            if (emotionvalue > 9)
                emotionvalue = 9;
            int rateUs = PlayerPrefs.GetInt("rateUs", 0);
            PlayerPrefs.SetInt("rateUs", rateUs + 1);
            PlayerPrefs.SetInt("emotionByNew", emotionvalue);
        }

        int oldLv = PlayerPrefs.GetInt("MyLv", 0);
        if (oldLv <= 4)
            PlayerPrefs.SetInt("MyLv", 4);

        AudioManager.Instance.PlaySoundEffect("UI/button_pop up close");
        buttonFinish.transform.DOLocalMoveX(60, 0.5f).SetEase(Ease.InBack);
        buttonFinish.enabled = false;
        HideBottomBar();
        Loading.Create("SelectLv", 1.5f);
    }

    public void HideBottomBar()
    {
        uiBar.DOKill();
        secondIconBar.DOKill();
        secondIconBar.DOScale(0, 0.5f).SetEase(Ease.OutBack);
        // The fold runs in order: the second bar shrinks and drops, then on completion it is
        // deactivated with its scale reset to zero, and only then does the first bar slide down to
        // -210.
        secondIconBar.DOAnchorPosY(0f, 0.5f).SetEase(Ease.InCubic).OnComplete(()=> 
        {

            secondIconBar.gameObject.SetActive(false);
            secondIconBar.localScale = Vector3.zero;
            uiBar.DOAnchorPosY(-210, 0.5f).SetEase(Ease.InCubic);
        });
    }
    /////////////////////////////////////////////////////////////
    public void ShowFirstIconBar()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_shop_pop");
        uiBar.DOKill();
        uiBar.DOAnchorPosY(0, 0.75f).SetEase(Ease.OutCubic);
    }
    public void HideFirstIconBar()
    {
        uiBar.DOKill();
        uiBar.DOAnchorPosY(100, 0.75f).SetEase(Ease.InCubic);
    }
    /////////////////////////////////////////////////////////////
	public void ShowSecondIconBar(RectTransform bar)
	{
        secondIconBar.gameObject.SetActive(true);
        // With a bar given, the current content is parked and the new group moves under
        // secondContent; with null, the group already there (child 0) is shown again, so null
        // relies on an earlier call having placed one.
        if (bar)
        {
            ClearSecondbar();
            bar.gameObject.SetActive(true);
            bar.SetParent(secondContent);
        }
        else
        {
            bar = secondContent.GetChild(0) as RectTransform;
            bar.gameObject.SetActive(true);
        }
        
        bar.localScale = Vector3.one;
        // The group starts a third of its width to the left and slides to x = 0, so a 600-wide
        // group starts at -200; secondContent takes the group's width and returns to the origin.
        bar.anchoredPosition = new Vector2(-bar.sizeDelta.x / 3f, 0f);
        secondContent.sizeDelta = new Vector2(bar.sizeDelta.x, secondContent.sizeDelta.y);
        secondContent.anchoredPosition = Vector2.zero;

        secondIconBar.DOKill();
        secondIconBar.DOAnchorPosY(145f, 0.7f).SetEase(Ease.OutCubic);
        if(secondIconBar.localScale.x == 0)
            secondIconBar.DOScale(1f, 0.5f).SetEase(Ease.OutBack);

        bar.DOKill();
        // Read right after the scale tween is started, so a collapsed bar still reports zero here
        // and the slide waits 0.5 s for the pop-in; an open bar slides at once.
        float delay = (secondIconBar.localScale.y < 0.5f) ? 0.5f : 0;
        bar.DOAnchorPosX(0f, 0.7f).SetDelay(delay).SetEase(Ease.OutBack);
    }

    void ClearSecondbar()
    {
        if (secondContent.childCount>0)
        {
            RectTransform child = secondContent.GetChild(0) as RectTransform;
            child.SetParent(this.transform);
            child.anchoredPosition = new Vector2(2000, 2000);
            child.gameObject.SetActive(false);
        }
    }
    /////////////////////////////////////////////////////////////
    IEnumerator ChangeToolSourceTex(string url, ScribbleTool tool)
    {
        WWW www = new WWW(FileUtil.streamingAssetPath + url);

        yield return www;
        // Only a successful load destroys the tool's old texture and replaces it with the clamped
        // new one; on error the old texture stays and the error is printed.
        if (www.isDone && string.IsNullOrEmpty(www.error))
        {
            if (tool.sourceTex)
                DestroyImmediate(tool.sourceTex, false);
            Texture2D t = www.textureNonReadable;
            t.wrapMode = TextureWrapMode.Clamp;
            tool.sourceTex = t;
        }

        if (www.error != null && www.error.Length > 0)
            print(www.error);

        www.Dispose();
    }

    public void UnlockIcons()
    {
        ToolIconButton[] icons = bedIcons.GetComponentsInChildren<ToolIconButton>(true);
        foreach (var i in icons) i.Unlock();

        icons = blanketIcons.GetComponentsInChildren<ToolIconButton>(true);
        foreach (var i in icons) i.Unlock();

        icons = pillowIcons.GetComponentsInChildren<ToolIconButton>(true);
        foreach (var i in icons) i.Unlock();

        icons = bedToyIcons.GetComponentsInChildren<ToolIconButton>(true);
        foreach (var i in icons) i.Unlock();
    }

    public void UnlockLevels()
    {
        ToolIconButton[] icons = firstIconBar.GetComponentsInChildren<ToolIconButton>(true);
        foreach (var i in icons) i.Unlock();
    }
}
