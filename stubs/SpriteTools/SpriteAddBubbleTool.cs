// Replacement for the sprite-tool library's SpriteAddBubbleTool (shampoo, bath foam): dragging its acting point inside
// one of cols raises progress (the bubbles) to 1 over rubDistance world units, sending OnBubbleToolChange(this) to the
// scene's receivers on each rise and OnBubbleComplete(this) at 1. SpriteRemoveBubbleTool lowers it.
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
        float moved = SpriteLayerInputManager.Rubbed(this, cols, ref m_rubbing, ref m_last);
        if (moved <= 0f || progress >= 1f) return;
        progress = Mathf.Min(1f, progress + moved / rubDistance);
        SpriteLayerInputManager.SendToReceivers("OnBubbleToolChange", this);
        if (progress >= 1f) SpriteLayerInputManager.SendToReceivers("OnBubbleComplete", this);
    }
}
