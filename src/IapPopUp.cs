using UnityEngine;
using System;

/// <summary>
/// Unlock offer (prefab "MiniIapPopup") and shop (prefab "IapPopUp"). The video button unlocks one
/// id through the caller's callback once the reward is granted; the buy button buys the full
/// version, saves it and dispatches "event_unlock_level".
/// </summary>
public class IapPopUp : MonoBehaviour
{
    public enum IapShopType
    {
        Full_Level,
    }

    public IapShopType shopType;

    Action m_videoCallback;

    void Start()
    {
        Messenger.DispatchEvent("event_popup");
    }

    public void SetVideoUnlockCallback(string id, Action cb)
    {
        m_videoCallback = cb;
    }

    public void OnClickVideo()
    {
        if (!enabled || m_videoCallback == null) return;
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        PluginManager.Instance.ShowRewardVideo((rewarded) =>
        {
            // A refused or skipped video leaves the popup open.
            if (!rewarded || !enabled) return;
            var cb = m_videoCallback;
            Close();
            cb();
        });
    }

    public void OnClickBuy()
    {
        if (!enabled) return;
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        PluginManager.Instance.BuyFullVersion((bought) =>
        {
            if (!bought || !enabled) return;
            UnlockManager.instance.SaveFullVersion();
            Close();
            Messenger.DispatchEvent("event_unlock_level");
        });
    }

    public void OnClickClose()
    {
        if (!enabled) return;
        AudioManager.Instance.PlaySoundEffect("UI/button_pop up close");
        Close();
    }

    void Close()
    {
        enabled = false;
        Destroy(gameObject);
    }
}
