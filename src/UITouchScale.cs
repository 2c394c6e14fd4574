using UnityEngine;
using JigsawPuzzle;

/// <summary>
/// Press feedback for a UI control: while enabled, a press on its rect scales it to pressScale
/// times its size, and the release scales it back.
/// </summary>
public class UITouchScale : MonoBehaviour
{
    public float pressScale = 0.9f;

    Vector3 m_scale;
    bool m_pressed;

    void Update()
    {
        if (!m_pressed && Input.GetMouseButtonDown(0) && InputUtil.IsMouseOver(transform as RectTransform))
        {
            m_pressed = true;
            m_scale = transform.localScale;
            transform.localScale = m_scale * pressScale;
        }
        else if (m_pressed && !Input.GetMouseButton(0))
        {
            Release();
        }
    }

    void OnDisable()
    {
        if (m_pressed) Release();
    }

    void Release()
    {
        m_pressed = false;
        transform.localScale = m_scale;
    }
}
