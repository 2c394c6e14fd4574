using UnityEngine;
using DG.Tweening;

/// <summary>
/// Drives the feed scene's UI: the mood meter that slides in when the task starts and the Done
/// button that shows once the baby is happy and takes the player back to the map.
/// </summary>
public class FeedUIController : MonoBehaviour
{
    public Transform AnchorTopRight;

    //情绪
    public EmotionProgress emotionbyBaby;
    public RectTransform emotionObj;

    private Vector2 m_emotionPos;

    //完成按钮
    Transform _doneBtn;
    Transform _doneShowPos;
    Transform _doneHidePos;
    bool _canClickDoneBtn;

    void Awake()
    {
        // The resting position is saved before the meter is pushed 200 units left;
        // FlyEmotionCotroller slides it back there.
        m_emotionPos = emotionObj.anchoredPosition;
        emotionObj.anchoredPosition += Vector2.left * 200;

        _doneBtn = AnchorTopRight.FindChild("Done");
        _doneShowPos = AnchorTopRight.FindChild("DoneShowPos");
        _doneHidePos = AnchorTopRight.FindChild("DoneHidePos");
        _doneBtn.localPosition = _doneHidePos.localPosition;
    }

    //表情
    public void FlyEmotionCotroller()
    {
        emotionObj.DOAnchorPos(m_emotionPos, 1);
    }

    /// <summary>
    /// 显示done按钮
    /// </summary>
    public void ShowDoneBtn(bool isShow)
    {
        _doneBtn.DOKill();
        if (isShow)
        {
            // The Done button counts as clickable only once it has fully arrived.
            _doneBtn.DOLocalMove(_doneShowPos.localPosition, 0.75f).SetEase(Ease.OutCubic).OnComplete(() =>
            {
                _canClickDoneBtn = true;
            });
        }
        else
        {
            _canClickDoneBtn = false;
            _doneBtn.DOLocalMove(_doneHidePos.localPosition, 0.5f).SetEase(Ease.InCubic);
        }
    }

    /// <summary>
    /// Done button target. Saves the result and goes back to the map.
    /// </summary>
    public void OnClickDone()
    {
        if (!_canClickDoneBtn)
        {
            return;
        }
        _canClickDoneBtn = false;
        AudioManager.Instance.PlaySoundEffect("UI/menu_close");
        // A mood of 5 or more raises the stored mood by 1, capped at 9, and counts the win in
        // "rateUs".
        if (emotionbyBaby.m_curEmotionValue >= 5)
        {
            int emotionV = GameManager.Instance.newEmotionValue + 1;
            if (emotionV > 9)
            {
                emotionV = 9;
            }
            int tempN = PlayerPrefs.GetInt("rateUs", 0);
            PlayerPrefs.SetInt("rateUs", tempN + 1);
            PlayerPrefs.SetInt("emotionByNew", emotionV);
        }
        // Raises the saved level to at least 2 and never lowers a higher one.
        int level = PlayerPrefs.GetInt("MyLv", 0);
        if (level <= 2)
        {
            PlayerPrefs.SetInt("MyLv", 2);
        }
        _doneBtn.DOLocalMove(_doneHidePos.localPosition, 1);
        Loading.Create("SelectLv", 1.5f);
    }
}
