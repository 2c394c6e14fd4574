// Replacement for the sprite-tool library's SpriteDrag: while enabled, a press on this object's Collider2D (the
// topmost draggable wins) starts a drag; each pointer move puts dragTarget (or this object) at the pointer, z kept,
// and raises OnDragAction; the release ends it.
using System;
using UnityEngine;

public class SpriteDrag : MonoBehaviour
{
    public Transform dragTarget;
    /// <summary>The tool's acting point (e.g. a spatula's tip).</summary>
    public Transform triggerPos;
    public bool isDragging;

    /// <summary>What the drag moves: dragTarget, else this object.</summary>
    internal Transform Moved { get { return dragTarget != null ? dragTarget : transform; } }

    public event Action<SpriteDrag> OnDragAction;
    public event Action<SpriteDrag> OnBeginDragAction;

    void Update()
    {
        if (isDragging && !Input.GetMouseButton(0)) isDragging = false;
        if (Camera.main == null) return;
        Vector3 p = SpriteLayerInputManager.PointerWorld();
        if (!isDragging)
        {
            if (!Input.GetMouseButtonDown(0) || !IsTopDraggableAt(p)) return;
            isDragging = true;
            if (OnBeginDragAction != null) OnBeginDragAction(this);
            if (!isDragging || !enabled) return;
        }
        Transform t = Moved;
        p.z = t.position.z;
        if (p == t.position) return;
        t.position = p;
        if (OnDragAction != null) OnDragAction(this);
    }

    void OnDisable()
    {
        isDragging = false;
    }

    bool IsTopDraggableAt(Vector3 p)
    {
        Collider2D mine = GetComponent<Collider2D>();
        if (!SpriteLayerInputManager.Contains(mine, p)) return false;
        var cols = new System.Collections.Generic.List<Collider2D>();
        foreach (SpriteDrag d in FindObjectsOfType<SpriteDrag>())
            if (d.enabled && d.gameObject.activeInHierarchy) cols.Add(d.GetComponent<Collider2D>());
        return SpriteLayerInputManager.Topmost(cols, p) == mine;
    }
}
