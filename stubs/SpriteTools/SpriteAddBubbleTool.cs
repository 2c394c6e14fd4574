// Replacement for the sprite-tool library's SpriteAddBubbleTool (shampoo, bath foam): rubbing, i.e. moving the tool
// by its SpriteDrag with its acting point inside one of cols, raises progress from 0 to 1 (rubDistance world units
// of rubbing fill it). Each rise sends OnBubbleToolChange(this) to the scene's receivers (BathManager), and reaching 1
// sends OnBubbleComplete(this) (BathViewController). progress is the amount of bubbles; SpriteRemoveBubbleTool lowers it.
using UnityEngine;

public class SpriteAddBubbleTool : MonoBehaviour
{
    public Collider2D[] cols = new Collider2D[1];
    public float rubDistance = 15f;
    public float progress;
    bool m_rubbing;
    Vector3 m_last;

    void Update()
    {
        SpriteDrag drag = GetComponent<SpriteDrag>();
        Vector3 p = SpriteLayerInputManager.ToolPoint(this, drag);
        bool over = false;
        if (drag != null && drag.isDragging)
            foreach (Collider2D c in cols) over |= SpriteLayerInputManager.Contains(c, p);
        float moved = over && m_rubbing ? new Vector2(p.x - m_last.x, p.y - m_last.y).magnitude : 0f;
        m_rubbing = over;
        m_last = p;
        if (moved <= 0f || progress >= 1f) return;
        progress = Mathf.Min(1f, progress + moved / rubDistance);
        SpriteLayerInputManager.SendToReceivers("OnBubbleToolChange", this);
        if (progress >= 1f) SpriteLayerInputManager.SendToReceivers("OnBubbleComplete", this);
    }
}
