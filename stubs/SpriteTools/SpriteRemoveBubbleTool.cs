// Replacement for the sprite-tool library's SpriteRemoveBubbleTool (sprinkler): dragging its acting point inside
// bubbleTool's cols lowers bubbleTool.progress (a full load over rubDistance world units). The share removed since it
// met that bubbleTool goes to onProgress; at 99% the rest goes and onComplete() is called instead, once (a full
// report would end the step twice, as the game's bar also ends it when full).
using System;
using UnityEngine;

public class SpriteRemoveBubbleTool : MonoBehaviour
{
    public SpriteAddBubbleTool bubbleTool;
    public Action<float> onProgress;
    public Action onComplete;
    public float rubDistance = 15f;
    SpriteAddBubbleTool m_current;
    float m_start;
    bool m_done, m_rubbing;
    Vector3 m_last;

    void Update()
    {
        if (bubbleTool == null) return;
        if (bubbleTool != m_current)
        {
            m_current = bubbleTool;
            m_start = bubbleTool.progress;
            m_done = false;
        }
        float moved = SpriteLayerInputManager.Rubbed(this, bubbleTool.cols, ref m_rubbing, ref m_last);
        if (moved <= 0f || m_done) return;
        bubbleTool.progress = Mathf.Max(0f, bubbleTool.progress - moved / rubDistance);
        float removed = m_start > 0f ? 1f - bubbleTool.progress / m_start : 1f;
        if (removed < 0.99f)
        {
            if (onProgress != null) onProgress(removed);
            return;
        }
        bubbleTool.progress = 0f;
        m_done = true;
        if (onComplete != null) onComplete();
    }
}
