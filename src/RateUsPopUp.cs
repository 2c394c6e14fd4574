/*
 * Animates a rate prompt in, sends the rate request and stores flags when rated, and on close
 * scales out, fades, destroys itself and then calls OnClose.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class RateUsPopUp : MonoBehaviour {

    public Image mask;
    public Transform container;
    public Action OnClose;

	void Start () {
        Messenger.DispatchEvent("event_popup");
        // The authored scale is saved so the pop-in tween grows back to it from zero.
        var sc = container.localScale;

        mask.color = new Color(0,0,0,0);
        container.localScale = Vector3.zero;
        mask.DOFade(0.5f, 0.25f);
        container.DOScale(sc, 0.7f).SetDelay(0.1f).SetEase(Ease.OutBack);
	}

    public void OnClickRateUs ()
    {
        if (!enabled) return;
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        PluginManager.Instance.internalSDk.rateUs();
        UnlockManager.instance.SaveRateused();
        // Stored alongside the unlock manager's record so the rated state persists.
        PlayerPrefs.SetInt("rateUsOk", 1);

    }

    public void OnClickClose ()
    {
        if (!enabled) return;
        // Disabling first stops repeated close or rate clicks during the closing animation.
        enabled = false;

        AudioManager.Instance.PlaySoundEffect("UI/button_pop up close");
        container.DOScale(0f, 0.5f).SetEase(Ease.InBack);
        mask.DOFade(0f, 0.3f).SetDelay(0.3f).OnComplete(()=>{Destroy(gameObject); if(OnClose!=null)OnClose();});
    }
}
