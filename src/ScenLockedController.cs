/*
 * Shows a lock overlay over a locked scene: Start fades in the mask, pops in the lock button,
 * loops a pulse, opens a purchase popup with a video unlock callback, then enables the button and
 * listens for the unlock event. Unlocking by video saves the unlock id; either path then runs
 * Remove, which stops listening and the pulse, animates out, calls removed, destroys the object
 * and clears the static Instance.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using System;

public class ScenLockedController : MonoBehaviour {

    public static ScenLockedController Instance;
    Tween m_yoyoTween;

    public Image mask;
    public Transform lockBtn;

    [HideInInspector]
    public string unlockId;
    public Action removed;
    Vector3 m_LockSc;

	IEnumerator Start () {
        Instance = this;
        m_LockSc = lockBtn.localScale;

        mask.color = new Color(0,0,0,0);
        lockBtn.localScale = Vector3.zero;
        lockBtn.GetComponent<Button>().enabled = false;

        // The button stays disabled until both intro tweens finish.
        yield return mask.DOFade(0.7f, 0.25f).WaitForCompletion();
        yield return lockBtn.DOScale(m_LockSc, 0.5f).SetEase(Ease.OutBack).WaitForCompletion();
        // Loops of -1 repeat forever, pulsing between the authored scale and 1.1 times it.
        m_yoyoTween = lockBtn.transform.DOScale(m_LockSc * 1.1f, 1f).SetLoops(-1, LoopType.Yoyo);
        yield return new WaitForSeconds(0.25f);

        ShowVideoAlert();

        lockBtn.GetComponent<Button>().enabled = true;
        Messenger.AddListener("event_unlock_level", Remove);
	}

    void ShowVideoAlert ()
    {
        var alertstr = "MiniIapPopup";
        Transform alert = Instantiate(Resources.Load<Transform>(alertstr));
        alert.SetParent(transform.parent);
        alert.localScale = Vector3.one;
        alert.localPosition = Vector3.zero;
        var ui = alert.GetComponent<IapPopUp>();
        ui.shopType = IapPopUp.IapShopType.Full_Level;
        ui.SetVideoUnlockCallback(unlockId, OnUnlock);
    }

    void OnUnlock ()
    {
        // unlockId must be set before Start shows the popup, since that call passes it on.
        UnlockManager.instance.SaveMapSceneUnlocked(unlockId);
        Remove();
    }

    public void OnClickLock ()
    {
        // The pulse tween is unset until the intro ends and null after Remove, so clicks outside
        // that window are ignored.
        if (!enabled || m_yoyoTween == default(Tween)) return;
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        ShowVideoAlert();
    }

    public void Remove ()
    {
        AudioManager.Instance.PlaySoundEffect("UI/congratulations");
        // Stops listening first so a repeated unlock event cannot run Remove twice.
        Messenger.RemoveListener("event_unlock_level", Remove);
        enabled = false;
        m_yoyoTween.Kill();
        m_yoyoTween = null;
        lockBtn.DOScale(0f, 0.4f).SetEase(Ease.InBack);
        mask.DOFade(0f, 0.25f).SetDelay(0.3f).OnComplete(()=>{if(removed!=null)removed();Destroy(gameObject);Instance=null;});
    }
}
