/*
 * Runs a collapsible menu. Start records each button's designed anchored position, stacks all the
 * buttons on the menu button and disables their Button components, and OnMenuClick then
 * alternately fans them out or collapses them. Each action button plays the same half-second
 * squash animation before doing its work, such as opening a popup from Resources or confirming a
 * progress reset. Sound on or off is stored in PlayerPrefs under "audio" (1 on, 0 off) and
 * mirrored to AudioListener.volume. MusicShow keeps one of btnMusic and btnMusicOff active to
 * match it.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class SelectCUIController : MonoBehaviour {

	//btns
	public RectTransform btnShop;
	/// <summary>
	/// btnMusic and btnMusicOff share one spot, m_posMusic, and MusicShow keeps only one of them
	/// active.
	/// </summary>
	public RectTransform btnMusic;
	public RectTransform btnRateus;
	public RectTransform btnReset;
	public RectTransform btnMenu;
	public RectTransform btnHome;
	public RectTransform btnMusicOff;


    /// <summary>
    /// Layout positions captured in Start before the buttons are collapsed. ShowBtn tweens back to
    /// these, and HideBtn stacks the buttons on m_posMenu.
    /// </summary>
    private Vector2 m_posShop;
    private Vector2 m_posMusic;
    private Vector2 m_posRateus;
    private Vector2 m_posReset;
    private Vector2 m_posHome;
    private Vector2 m_posMenu;

    /// <summary>
    /// True while the menu is expanded; only OnMenuClick changes it.
    /// </summary>
    private bool m_isShow;

    /// <summary>
    /// Mirrors the "audio" preference, with true meaning sound on; MusicShow reloads it from
    /// PlayerPrefs.
    /// </summary>
    private bool m_flag;

    void Start () {
        MusicShow();

        // These must be read before the next block overwrites the positions, or the expanded
        // layout would be lost.
        m_posShop = btnShop.anchoredPosition;
        m_posMusic = btnMusic.anchoredPosition;
        m_posRateus = btnRateus.anchoredPosition;
        m_posReset = btnReset.anchoredPosition;
        m_posHome = btnHome.anchoredPosition;
        m_posMenu = btnMenu.anchoredPosition;

        btnShop.anchoredPosition = m_posMenu;
        btnMusic.anchoredPosition = m_posMenu;
        btnMusicOff.anchoredPosition = m_posMenu;
        btnRateus.anchoredPosition = m_posMenu;
        btnReset.anchoredPosition = m_posMenu;
        btnHome.anchoredPosition = m_posMenu;

        // Only the Button component is disabled, so collapsed buttons stay visible under the menu
        // button but ignore clicks.
        SetEnabled(btnShop.transform, false);
        SetEnabled(btnMusic.transform, false);
        SetEnabled(btnRateus.transform, false);
        SetEnabled(btnReset.transform, false);
        SetEnabled(btnHome.transform, false);
        SetEnabled(btnMusicOff.transform, false);
    }

    //传进动画速度
    public void ShowBtn(float Speed)
    {
        // Speed is passed to DOTween as the duration in seconds, so larger values are slower.
        // Killing first lets a quick second menu click restart movement from wherever each button
        // currently is.
        btnShop.DOKill();
        btnMusic.DOKill();
        btnRateus.DOKill();
        btnReset.DOKill();
        btnHome.DOKill();

        // OutBack overshoots slightly before settling, and each button is re-enabled only when its
        // own tween finishes.
        btnShop.DOAnchorPos(m_posShop, Speed).SetEase(Ease.OutBack).OnComplete(()=> 
        {
            SetEnabled(btnShop.transform,true);
        });

        btnMusic.DOAnchorPos(m_posMusic, Speed).SetEase(Ease.OutBack).OnComplete(() =>
        {
            SetEnabled(btnMusic.transform, true);
        });

        btnMusicOff.DOAnchorPos(m_posMusic, Speed).SetEase(Ease.OutBack).OnComplete(() =>
        {
            SetEnabled(btnMusicOff.transform, true);
        });

        btnRateus.DOAnchorPos(m_posRateus, Speed).SetEase(Ease.OutBack).OnComplete(()=> 
        {
            SetEnabled(btnRateus.transform, true);
        });

        btnReset.DOAnchorPos(m_posReset, Speed).SetEase(Ease.OutBack).OnComplete(() =>
        {
            SetEnabled(btnReset.transform, true);
        });

        btnHome.DOAnchorPos(m_posHome, Speed).SetEase(Ease.OutBack).OnComplete(()=> 
        {
            SetEnabled(btnHome.transform, true);
        });
    }

    public void HideBtn(float Speed)
    {
        btnShop.DOKill();
        btnMusic.DOKill();
        btnRateus.DOKill();
        btnReset.DOKill();
        btnHome.DOKill();

        // Collapsing uses the default ease and disables each button on arrival, so stacked buttons
        // stop responding.
        btnShop.DOAnchorPos(m_posMenu, Speed).OnComplete(() =>
        {
            SetEnabled(btnShop.transform, false);
        });

        btnMusic.DOAnchorPos(m_posMenu, Speed).OnComplete(() =>
        {
            SetEnabled(btnMusic.transform, false);
        });

        btnMusicOff.DOAnchorPos(m_posMenu, Speed).OnComplete(() =>
        {
            SetEnabled(btnMusicOff.transform, false);
        });

        btnRateus.DOAnchorPos(m_posMenu, Speed).OnComplete(() =>
        {
            SetEnabled(btnRateus.transform, false);
        });

        btnReset.DOAnchorPos(m_posMenu, Speed).OnComplete(() =>
        {
            SetEnabled(btnReset.transform, false);
        });

        btnHome.DOAnchorPos(m_posMenu, Speed).OnComplete(() =>
        {
            SetEnabled(btnHome.transform, false);
        });
    }

    public void SetEnabled(Transform trans, bool flag = false)
    {
        // Transforms without a Button component are left untouched.
        if(trans.GetComponent<Button>() != null)
        {
            trans.GetComponent<Button>().enabled = flag;
        }
    }

    /// <summary>
    /// Here flag true means mute: it stores 0 and sets the volume to 0, the opposite polarity from
    /// m_flag.
    /// </summary>
    void OnAudioChange(bool flag)
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");

        PlayerPrefs.SetInt("audio", flag ? 0 : 1);
        AudioListener.volume = flag ? 0 : 1;
        PlayerPrefs.Save();
    }

    public void OnMenuClick()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        // A half-second expand or collapse, toggling m_isShow on each click.
        if (!m_isShow)
        {
            ShowBtn(.5f);
            m_isShow = true;
        }
        else
        {
            HideBtn(.5f);
            m_isShow = false;
        }
    }

    public void OnShopClick()
    {
        // Squash and stretch around a resting scale of 2: 2.05×1.95 over 0.15s, then 1.95×2.05
        // over 0.2s, then 2×2 over 0.15s. That totals 0.5s before the action runs.
        float targetScale = 2;
        Sequence seq = DOTween.Sequence();
        seq.Append(btnShop.transform.DOScale(new Vector3(targetScale + 0.05f, targetScale - 0.05f, 1), 0.15f));
        seq.Append(btnShop.transform.DOScale(new Vector3(targetScale - 0.05f, targetScale + 0.05f, 1), 0.2f));
        seq.Append(btnShop.transform.DOScale(new Vector3(targetScale, targetScale, 1), 0.15f));
        seq.Play().OnComplete(() =>
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
            // The prefab is loaded by name from Resources and parented to the object tagged
            // "Canvas". Scale and position are reset afterwards because SetParent keeps world
            // transform values by default.
            var iapPopUp = GameObject.Instantiate(Resources.Load<Transform>("IapPopUp"));
            iapPopUp.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
            iapPopUp.localScale = Vector3.one;
            iapPopUp.localPosition = Vector3.zero;
        });
    }

	public void OnRateusClick()
	{
        float targetScale = 2;
        Sequence seq = DOTween.Sequence();
        seq.Append(btnRateus.transform.DOScale(new Vector3(targetScale + 0.05f, targetScale - 0.05f, 1), 0.15f));
        seq.Append(btnRateus.transform.DOScale(new Vector3(targetScale - 0.05f, targetScale + 0.05f, 1), 0.2f));
        seq.Append(btnRateus.transform.DOScale(new Vector3(targetScale, targetScale, 1), 0.15f));
        seq.Play().OnComplete(() =>
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
            var rateUsPopUp = GameObject.Instantiate(Resources.Load<RateUsPopUp>("RateUsPopUp"));
            rateUsPopUp.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
            rateUsPopUp.transform.localScale = Vector3.one;
            rateUsPopUp.transform.localPosition = Vector3.zero;
        });
    }

    public void OnResetClick()
    {
        float targetScale = 2;
        Sequence seq = DOTween.Sequence();
        seq.Append(btnReset.transform.DOScale(new Vector3(targetScale + 0.05f, targetScale - 0.05f, 1), 0.15f));
        seq.Append(btnReset.transform.DOScale(new Vector3(targetScale - 0.05f, targetScale + 0.05f, 1), 0.2f));
        seq.Append(btnReset.transform.DOScale(new Vector3(targetScale, targetScale, 1), 0.15f));
        seq.Play().OnComplete(() =>
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
            // The reset is written only if the player confirms: it sets the level to 0 and emotion
            // to GameManager's maximum, then saves. Nothing is reloaded here.
            ConfirmPopUpController.CreateAlert().Show("Are you sure you want to reset this game?", (resut) =>
            {
                if (resut)
                {
                    PlayerPrefs.SetInt("MyLv",0);
                    PlayerPrefs.SetInt("emotion", GameManager.Instance.EMOTION_MAX_VALUE);
                    PlayerPrefs.Save();
                }
            });
        });
    }

    public void OnMusicClick()
    {
        // Unlike the other buttons, the click sound plays at once, before the animation.
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        float targetScale = 2;
        // Animates whichever music button is showing, which is the off button while sound is off
        // (m_flag false).
        var target = !m_flag ? btnMusicOff.transform : btnMusic.transform;
        Sequence seq = DOTween.Sequence();
        seq.Append(target.transform.DOScale(new Vector3(targetScale + 0.05f, targetScale - 0.05f, 1), 0.15f));
        seq.Append(target.transform.DOScale(new Vector3(targetScale - 0.05f, targetScale + 0.05f, 1), 0.2f));
        seq.Append(target.transform.DOScale(new Vector3(targetScale, targetScale, 1), 0.15f));
        seq.Play().OnComplete(() =>
        {
            // Toggles the state, saves it, and applies it to AudioListener.volume. MusicShow then
            // swaps which button is active and rereads m_flag from the saved value.
            m_flag = !m_flag;
            PlayerPrefs.SetInt("audio", m_flag ? 1 : 0);
            AudioListener.volume = m_flag ? 1 : 0;
            PlayerPrefs.Save();
            MusicShow();
        });
    }

    public void MusicShow()
    {
        // A missing key defaults to 1, so sound starts on.
        m_flag = PlayerPrefs.GetInt("audio", 1) == 1;
        if (m_flag)
        {
            btnMusicOff.gameObject.SetActive(false);
            btnMusic.gameObject.SetActive(true);
        }
        else
        {
            btnMusicOff.gameObject.SetActive(true);
            btnMusic.gameObject.SetActive(false);
        }
    }

	public void OnHomeClick()
	{
        float targetScale = 2;
        Sequence seq = DOTween.Sequence();
        seq.Append(btnHome.transform.DOScale(new Vector3(targetScale + 0.05f, targetScale - 0.05f, 1), 0.15f));
        seq.Append(btnHome.transform.DOScale(new Vector3(targetScale - 0.05f, targetScale + 0.05f, 1), 0.2f));
        seq.Append(btnHome.transform.DOScale(new Vector3(targetScale, targetScale, 1), 0.15f));
        seq.Play().OnComplete(() =>
        {
            // Only the animation and click sound run here; this method does no navigation.
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
        });
    }
}
