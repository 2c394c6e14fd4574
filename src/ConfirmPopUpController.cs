/*
 * Holds a question and its callback on a new object under the canvas. OK or Cancel closes it once:
 * it plays the button sound, destroys the object and passes the answer to the callback.
 */
using UnityEngine;
using System;

/// <summary>
/// Yes/no question shown under the "Canvas" object. cb gets true on OK and false on Cancel, once.
/// </summary>
public class ConfirmPopUpController : MonoBehaviour
{
    public string text;
    Action<bool> m_cb;
    bool m_closed;

    public static ConfirmPopUpController CreateAlert()
    {
        var go = new GameObject("ConfirmPopUp");
        var canvas = GameObject.FindGameObjectWithTag("Canvas");
        if (canvas != null) go.transform.SetParent(canvas.transform, false);
        return go.AddComponent<ConfirmPopUpController>();
    }

    public void Show(string text, Action<bool> cb)
    {
        this.text = text;
        m_cb = cb;
    }

    public void OnClickOk()
    {
        Close(true);
    }

    public void OnClickCancel()
    {
        Close(false);
    }

    void Close(bool result)
    {
        // m_closed turns later clicks into no-ops, so the callback can never fire twice.
        if (m_closed) return;
        m_closed = true;
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        Destroy(gameObject);
        if (m_cb != null) m_cb(result);
    }
}
