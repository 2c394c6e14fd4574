// Replacement for the sprite-tool library's SpriteRemoveBubbleTool (sprinkler): rubbing, i.e. moving the tool by its
// SpriteDrag with its acting point inside bubbleTool's cols, lowers bubbleTool.progress (rubDistance world units of
// rubbing remove a full load). The share removed since this tool met that bubbleTool is reported through
// onProgress(p); when 99% are gone the rest goes too and onComplete() is called instead, once. (The game's progress
// bar ends the step by itself when it fills, and onComplete ends it too, so the last report stays below full.)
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
        SpriteDrag drag = GetComponent<SpriteDrag>();
        Vector3 p = SpriteLayerInputManager.ToolPoint(this, drag);
        bool over = false;
        if (drag != null && drag.isDragging)
            foreach (Collider2D c in bubbleTool.cols) over |= SpriteLayerInputManager.Contains(c, p);
        float moved = over && m_rubbing ? new Vector2(p.x - m_last.x, p.y - m_last.y).magnitude : 0f;
        m_rubbing = over;
        m_last = p;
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
