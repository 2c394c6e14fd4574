/*
 * Drives the dress-up HUD. This covers the first icon bar, which shows boy or girl icons depending
 * on the current baby id, a second bar that holds one category strip at a time, and the finish
 * button that slides in once the baby's emotion reaches 5. Finishing saves the dressed baby
 * through the view controller, updates PlayerPrefs counters and the level value, and then loads
 * "SelectLv". DOTween animations are killed before new ones start so that they do not fight over
 * the same RectTransform.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class DressupUIController : MonoBehaviour
{
    public Button buttonFinish;
    public RectTransform uiBar;
    public RectTransform firstIconBar;
    public RectTransform secondIconBar;
    public RectTransform secondContent;
    public RectTransform girlBodyIcons;
    public RectTransform girlDressIcons;
    public RectTransform girlHipIcons;
    public RectTransform girlShoeIcons;
    public RectTransform boyBodyIcons;
    public RectTransform boyDressIcons;
    public RectTransform boyShoeIcons;
    public RectTransform boyHipIcons;
    public RectTransform gbIc01;
    public RectTransform gbIc02;
    public RectTransform gbIc03;
    public RectTransform gbIc04;
    public RectTransform bbIc01;
    public RectTransform bbIc02;
    public RectTransform bbIc03;
    public RectTransform bbIc04;

    public EmotionProgress emotionbyBaby;
    public RectTransform emotionObj;
    /// <summary>
    /// Holds the emotion widget's designer-placed position, captured in Awake before the widget is
    /// shifted off to the left.
    /// </summary>
    public Vector2 m_emotionPos;

    public GameObject boyAboutCloth;
    public GameObject girlAboutCloth;
 
    void Awake()
    {
        m_emotionPos = emotionObj.anchoredPosition;

        // The widget starts 200 units left of its authored spot; the original is kept in
        // m_emotionPos.
        emotionObj.anchoredPosition = emotionObj.anchoredPosition + Vector2.left * 200;

        girlBodyIcons.gameObject.SetActive(false);
        girlDressIcons.gameObject.SetActive(false);
        girlHipIcons.gameObject.SetActive(false);
        girlShoeIcons.gameObject.SetActive(false);
        boyBodyIcons.gameObject.SetActive(false);
        boyDressIcons.gameObject.SetActive(false);
        boyShoeIcons.gameObject.SetActive(false);
        boyHipIcons.gameObject.SetActive(false);

        // A zero scale marks the second bar as closed, and ShowSecondIconBar checks this to decide
        // whether to scale it up.
        secondIconBar.localScale = Vector3.zero;
    }

    public void ShowFinishBtn()
    {
        // Clicks stay disabled until the slide-in finishes, so the button cannot be pressed
        // mid-animation.
        buttonFinish.enabled = false;
        buttonFinish.transform.DOKill();
        (buttonFinish.transform as RectTransform).DOAnchorPosX(-60f, .75f)
            .SetDelay(.5f)
            .SetEase(Ease.OutCubic)
            .OnComplete(() => buttonFinish.enabled = true);
    }

    public void HideFinishBtn()
    {
        // Disabled at once rather than on completion, so a hiding button cannot be clicked.
        buttonFinish.enabled = false;
        buttonFinish.transform.DOKill();
        (buttonFinish.transform as RectTransform).DOAnchorPosX(60f, .5f)
            .SetEase(Ease.InCubic);
    }

    public void OnClickFinish()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_pop up close", 1);

        buttonFinish.transform.DOLocalMoveX(60, 0.5f).SetEase(Ease.InBack);
        buttonFinish.enabled = false;
        DressupManager.Instance.viewController.StartCoroutine(DressupManager.Instance.viewController.Save());

        HideBottomBar();
        // Only a happy enough baby raises the stored emotion value. For example, a newEmotionValue
        // of 9 plus 1 is clamped back to 9, and the "rateUs" counter grows by one.
        if (emotionbyBaby.m_curEmotionValue >= 5)
        {
            int a = 1;
            int nowvalue = GameManager.Instance.newEmotionValue + a;
            if (nowvalue>9)
            {
                nowvalue = 9;
            }
            int sum = PlayerPrefs.GetInt("rateUs",0);
            PlayerPrefs.SetInt("rateUs", sum + 1);
            PlayerPrefs.SetInt("emotionByNew", nowvalue);
        }
        int lv = PlayerPrefs.GetInt("MyLv",0);
        // Any stored level from 0 to 3 becomes 3; higher values are left alone.
        if (lv <= 3)
        {
            PlayerPrefs.SetInt("MyLv", 3);
        }
        Loading.Create("SelectLv", 1.5f);
    }

    public void HideBottomBar()
    {
        uiBar.DOKill();
        secondIconBar.DOKill();

        secondIconBar.DOScale(0, 0.5f).SetEase(Ease.OutBack);
        // The first bar slides down to -210 only after the second bar has shrunk and been
        // deactivated. The second bar's scale is reset to zero so the next ShowSecondIconBar
        // scales it up again.
        secondIconBar.DOAnchorPosY(0, 0.5f).SetEase(Ease.InCubic).OnComplete(() =>
        {
            secondIconBar.gameObject.SetActive(false);
            secondIconBar.localScale = Vector3.zero;
            uiBar.DOAnchorPosY(-210, .5f).SetEase(Ease.InCubic);
        });
    }

    public void ShowFirstIconBar()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_shop_pop", 1);

        // Ids 1 and 3 are the boys, matching the prefab choice in DressupViewController; any other
        // id shows the girl icons.
        if (GameManager.Instance.curBabyId == 1 || GameManager.Instance.curBabyId == 3)
        {
            bbIc01.gameObject.SetActive(true);
            bbIc02.gameObject.SetActive(true);
            bbIc03.gameObject.SetActive(true);
            bbIc04.gameObject.SetActive(true);
            gbIc01.gameObject.SetActive(false);
            gbIc02.gameObject.SetActive(false);
            gbIc03.gameObject.SetActive(false);
            gbIc04.gameObject.SetActive(false);
        }
        else
        {
            bbIc01.gameObject.SetActive(false);
            bbIc02.gameObject.SetActive(false);
            bbIc03.gameObject.SetActive(false);
            bbIc04.gameObject.SetActive(false);
            gbIc01.gameObject.SetActive(true);
            gbIc02.gameObject.SetActive(true);
            gbIc03.gameObject.SetActive(true);
            gbIc04.gameObject.SetActive(true);
        }
        uiBar.DOKill();
        uiBar.DOAnchorPosY(0, .75f).SetEase(Ease.OutCubic);
        
    }

    public void HideFirstIconBar()
    {
        uiBar.DOKill();
        // This hidden position (y 100) differs from the -210 used by HideBottomBar.
        uiBar.DOAnchorPosY(100, .75f).SetEase(Ease.InCubic);
    }


    public void ShowSecondIconBar(RectTransform bar)
    {
        secondIconBar.gameObject.SetActive(true);

        // The previous strip is moved out before the new one is parented, so secondContent keeps a
        // single child as long as strips are only added here.
        ClearSecondbar();
        bar.gameObject.SetActive(true);
        bar.SetParent(secondContent);
        bar.localScale = Vector3.one;
        // The strip starts a third of its width to the left and then springs to x 0. For example,
        // a width of 900 starts at -300.
        bar.anchoredPosition = new Vector2(-bar.sizeDelta.x / 3, 0);
        // The content width is matched to the strip and its scroll position reset, so each strip
        // opens scrolled to its start.
        secondContent.sizeDelta = new Vector2(bar.sizeDelta.x, secondContent.sizeDelta.y);
        secondContent.anchoredPosition = Vector2.zero;

        secondIconBar.DOKill();
        secondIconBar.DOAnchorPosY(145,0.7f).SetEase(Ease.OutCubic);
        // HideSecondBar leaves the scale at 1, so reopening after that skips the scale-up; after
        // HideBottomBar the scale is 0 and it grows again.
        if (secondIconBar.localScale.x == 0)
        {
            secondIconBar.DOScale(1,0.5f).SetEase(Ease.OutBack);
        }


        bar.DOKill();

        // While the bar is still mostly closed, the strip waits 0.5 s so it slides in after the
        // bar has grown; otherwise it moves at once.
        var d = secondIconBar.localScale.y < 0.5f ? 0.5f : 0;
        bar.DOAnchorPosX(0, 0.7f).SetDelay(d).SetEase(Ease.OutBack);
    }

    void ClearSecondbar()
    {
        // Only child 0 is moved: it goes back under this object, is parked at (2000, 2000) and
        // deactivated.
        if (secondContent.childCount > 0)
        {
            var secondbar = secondContent.GetChild(0) as RectTransform;
            secondbar.SetParent(transform);
            secondbar.anchoredPosition = new Vector2(2000, 2000);
            secondbar.gameObject.SetActive(false);
        }
    }

    public void HideSecondBar()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_pop up close", 1);

        secondIconBar.DOKill();
        // The scale is not touched here, unlike in HideBottomBar.
        secondIconBar.DOAnchorPosY(0,0.75f).OnComplete(()=>
        {
            secondIconBar.gameObject.SetActive(false);
        }); 
    }

    IEnumerator ChangeToolSourceTex(string url ,ScribbleTool tool)
    {
        WWW www = new WWW(FileUtil.streamingAssetPath + url);
        yield return www;

        if (www.isDone)
        {
            // The old texture is destroyed immediately before being replaced, so the previous
            // download is freed rather than left behind.
            if (tool.sourceTex)
            {
                DestroyImmediate(tool.sourceTex, false);
            }

            var tex = www.textureNonReadable;
            tex.wrapMode = TextureWrapMode.Clamp;
            tool.sourceTex = tex;
        }

        if (www.error != null && www.error.Length > 0)
        {
            print(www.error);
        }

        www.Dispose();
    }

    public void UnlockIcons()
    {
        // Passing true includes inactive children, so buttons in category containers hidden by
        // Awake are unlocked too.
        foreach (var tib in girlBodyIcons.GetComponentsInChildren<ToolIconButton>(true))
        {
            tib.Unlock();
        }
        foreach (var tib in girlDressIcons.GetComponentsInChildren<ToolIconButton>(true))
        {
            tib.Unlock();
        }
        foreach (var tib in girlHipIcons.GetComponentsInChildren<ToolIconButton>(true))
        {
            tib.Unlock();
        }
        foreach (var tib in girlShoeIcons.GetComponentsInChildren<ToolIconButton>(true))
        {
            tib.Unlock();
        }
        foreach (var tib in boyBodyIcons.GetComponentsInChildren<ToolIconButton>(true))
        {
            tib.Unlock();
        }
        foreach (var tib in boyDressIcons.GetComponentsInChildren<ToolIconButton>(true))
        {
            tib.Unlock();
        }
        foreach (var tib in boyShoeIcons.GetComponentsInChildren<ToolIconButton>(true))
        {
            tib.Unlock();
        }
        foreach (var tib in boyHipIcons.GetComponentsInChildren<ToolIconButton>(true))
        {
            tib.Unlock();
        }
    }

    public void UnlockLevels()
    {
        foreach (var tib in firstIconBar.GetComponentsInChildren<ToolIconButton>(true))
        {
            tib.Unlock();
        }
    }


    public void ClearTogglesState()
    {
        // Without the includeInactive flag, only toggles that are currently active are switched
        // off.
        Toggle[] ts = boyAboutCloth.GetComponentsInChildren<Toggle>();
        for (int i = 0; i < ts.Length; i++)
        {
            ts[i].isOn = false;
        }
    }

    public void ClearTogglesStateByGril()
    {
        Toggle[] ts = girlAboutCloth.GetComponentsInChildren<Toggle>();
        for (int i = 0; i < ts.Length; i++)
        {
            ts[i].isOn = false;
        }
    }
}
