// Replacement for the sprite-tool library's SpriteCollisionTriggerTool: while enabled and dragged by its SpriteDrag,
// when this object's position enters one of cols it sends OnToolHover() to the scene's receivers
// (DiaperViewController), once per entry.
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
        {
            Vector3 p = drag.dragTarget != null ? drag.dragTarget.position : transform.position;
            foreach (Collider2D c in cols) inside |= SpriteLayerInputManager.Contains(c, p);
        }
        bool entered = inside && !m_inside;
        m_inside = inside;
        if (entered) SpriteLayerInputManager.SendToReceivers("OnToolHover", null);
    }

    void OnDisable()
    {
        m_inside = false;
    }
}
