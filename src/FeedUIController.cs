using UnityEngine;
using DG.Tweening;

/// <summary>
/// Drives the feed scene's UI: the mood meter that slides in when the task starts and the Done
/// button that shows once the baby is happy and takes the player back to the map.
/// </summary>
public class FeedUIController : MonoBehaviour
{
    public Transform AnchorTopRight;
    public EmotionProgress emotionbyBaby;
    public RectTransform emotionObj;

    private Vector2 m_emotionPos;
    Transform _doneBtn;
    Transform _doneShowPos;
    Transform _doneHidePos;
    bool _canClickDoneBtn;

    void Awake()
    {
        // FlyEmotionCotroller slides the meter back from 200 units left.
        m_emotionPos = emotionObj.anchoredPosition;
        emotionObj.anchoredPosition += Vector2.left * 200;

        _doneBtn = AnchorTopRight.FindChild("Done");
        _doneShowPos = AnchorTopRight.FindChild("DoneShowPos");
        _doneHidePos = AnchorTopRight.FindChild("DoneHidePos");
        _doneBtn.localPosition = _doneHidePos.localPosition;
    }

    public void FlyEmotionCotroller()
    {
        emotionObj.DOAnchorPos(m_emotionPos, 1);
    }

    /// <summary>Slides the Done button in; it can be tapped once there. Every caller shows it.</summary>
    public void ShowDoneBtn(bool isShow)
    {
        _doneBtn.DOKill();
        _doneBtn.DOLocalMove(_doneShowPos.localPosition, 0.75f).SetEase(Ease.OutCubic).OnComplete(() =>
        {
            _canClickDoneBtn = true;
        });
    }

    /// <summary>
    /// Done button target. A mood of 5 or more raises the stored mood by 1 (up to 9) and counts a
    /// win in "rateUs"; the saved level becomes at least 2. Then it goes back to the map.
    /// </summary>
    public void OnClickDone()
    {
        if (!_canClickDoneBtn) return;
        _canClickDoneBtn = false;
        AudioManager.Instance.PlaySoundEffect("UI/menu_close");
        if (emotionbyBaby.m_curEmotionValue >= 5)
        {
            PlayerPrefs.SetInt("rateUs", PlayerPrefs.GetInt("rateUs", 0) + 1);
            PlayerPrefs.SetInt("emotionByNew", Mathf.Min(GameManager.Instance.newEmotionValue + 1, 9));
        }
        if (PlayerPrefs.GetInt("MyLv", 0) < 2) PlayerPrefs.SetInt("MyLv", 2);
        _doneBtn.DOLocalMove(_doneHidePos.localPosition, 1);
        Loading.Create("SelectLv", 1.5f);
    }
}
