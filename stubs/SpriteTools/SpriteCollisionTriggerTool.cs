// Replacement for the sprite-tool library's SpriteCollisionTriggerTool: while dragged, each entry of the dragged point
// into one of cols sends OnToolHover() to the scene's receivers.
using UnityEngine;

public class SpriteCollisionTriggerTool : MonoBehaviour
{
    public Collider2D[] cols = new Collider2D[1];
    bool m_inside;

    void Update()
    {
        SpriteDrag drag = GetComponent<SpriteDrag>();
        bool inside = false;
        if (drag != null && drag.isDragging)
            inside = SpriteLayerInputManager.ContainsAny(cols, drag.Moved.position);
        bool entered = inside && !m_inside;
        m_inside = inside;
        if (entered) SpriteLayerInputManager.SendToReceivers("OnToolHover", null);
    }

    void OnDisable()
    {
        m_inside = false;
    }
}
