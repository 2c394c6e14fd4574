using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Task tip shown under the "Canvas" object. It closes on its button or after duration seconds,
/// and cb runs once when it closes.
/// </summary>
public class GameTipAlertPopController : MonoBehaviour
{
    public string text;
    Action m_cb;
    bool m_closed;

    public static GameTipAlertPopController CreateAlert()
    {
        var go = new GameObject("GameTipAlertPop");
        var canvas = GameObject.FindGameObjectWithTag("Canvas");
        if (canvas != null) go.transform.SetParent(canvas.transform, false);
        return go.AddComponent<GameTipAlertPopController>();
    }

    public void Show(string text, Action cb = null, float duration = 3f)
    {
        this.text = text;
        m_cb = cb;
        StartCoroutine(CloseLater(duration));
    }

    IEnumerator CloseLater(float duration)
    {
        yield return new WaitForSeconds(duration);
        OnClickClose();
    }

    public void OnClickClose()
    {
        if (m_closed) return;
        m_closed = true;
        Destroy(gameObject);
        if (m_cb != null) m_cb();
    }
}
