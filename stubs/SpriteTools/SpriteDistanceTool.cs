// Replacement for the sprite-tool library's SpriteDistanceTool: once dragged within distance (x/y) of target, it shows
// usedSprite (if set) and sends OnSpriteDistanceToolArrived(this) to the scene's receivers, once.
using UnityEngine;

public class SpriteDistanceTool : MonoBehaviour
{
    public Transform target;
    public float distance = 0.5f;
    public Sprite usedSprite;
    bool m_arrived;

    void Update()
    {
        SpriteDrag drag = GetComponent<SpriteDrag>();
        if (m_arrived || target == null || drag == null || !drag.isDragging) return;
        Vector3 d = drag.Moved.position - target.position;
        if (d.x * d.x + d.y * d.y > distance * distance) return;
        m_arrived = true;
        SpriteRenderer sr = GetComponentInChildren<SpriteRenderer>();
        if (usedSprite != null && sr != null) sr.sprite = usedSprite;
        SpriteLayerInputManager.SendToReceivers("OnSpriteDistanceToolArrived", this);
    }
}
