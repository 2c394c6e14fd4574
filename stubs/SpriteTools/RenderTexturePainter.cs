// Replacement for the sprite-tool library's RenderTexturePainter: a canvas painted (or erased with isErase) along
// DrawingLine strokes. Nothing is drawn: canvasSize (local units, centred; from sourceTexture at 100 px per unit) is a
// grid of cells that count once the brush touched them. A canvas with a sourceTexture starts covered, one without
// blank. The share of cells changed (over FULL_SHARE, capped at 1) goes to Messenger "EVENT_UIEVENT_SET_PROGRESS"
// when it changes. With brush set, it paints at brush while its SpriteDrag drags it.
using UnityEngine;

public class RenderTexturePainter : MonoBehaviour
{
    public Texture sourceTexture;
    public Color penColor = Color.black;
    public float brushScale = 1f;
    public bool isErase;
    public Transform brush;
    public Vector2 canvasSize = new Vector2(2f, 2f);
    const float BRUSH_RADIUS = 0.5f, FULL_SHARE = 0.9f;
    const int COLUMNS = 10, ROWS = 10;

    bool[] m_cells;
    bool m_start, m_hasLast;
    Vector3 m_last;
    float m_progress;

    public void Init()
    {
        if (sourceTexture != null) canvasSize = new Vector2(sourceTexture.width / 100f, sourceTexture.height / 100f);
        m_start = sourceTexture != null;
        m_cells = new bool[COLUMNS * ROWS];
        for (int i = 0; i < m_cells.Length; i++) m_cells[i] = m_start;
        m_hasLast = false;
        m_progress = 0f;
    }

    void Update()
    {
        if (brush == null) return;
        SpriteDrag drag = brush.GetComponent<SpriteDrag>();
        if (drag != null && drag.isDragging) DrawingLine(SpriteLayerInputManager.ToolPoint(brush, drag));
        else if (m_hasLast) EndDraw();
    }

    public void DrawingLine(Vector3 worldPos)
    {
        if (m_cells == null) Init();
        Vector3 p = transform.InverseTransformPoint(worldPos);
        float r = brushScale * BRUSH_RADIUS / Mathf.Max(1e-4f, Mathf.Abs(transform.lossyScale.x));
        Vector3 from = m_hasLast ? m_last : p;
        float step = Mathf.Max(1e-3f, Mathf.Min(Mathf.Min(canvasSize.x / COLUMNS, canvasSize.y / ROWS), r > 0f ? r : float.MaxValue) * 0.5f);
        int n = Mathf.Max(1, Mathf.CeilToInt(new Vector2(p.x - from.x, p.y - from.y).magnitude / step));
        for (int i = 0; i <= n; i++) Stamp(Vector3.Lerp(from, p, i / (float)n), r);
        m_last = p;
        m_hasLast = true;

        int changed = 0;
        foreach (bool c in m_cells) if (c != m_start) changed++;
        float progress = Mathf.Min(1f, changed / (float)m_cells.Length / FULL_SHARE);
        if (progress == m_progress) return;
        m_progress = progress;
        Messenger.DispatchEvent<float>("EVENT_UIEVENT_SET_PROGRESS", progress);
    }

    public void EndDraw()
    {
        m_hasLast = false;
    }

    void Stamp(Vector3 q, float r)
    {
        float cw = canvasSize.x / COLUMNS, ch = canvasSize.y / ROWS;
        float x = q.x + canvasSize.x / 2f, y = q.y + canvasSize.y / 2f;
        int x0 = Mathf.Max(0, Mathf.FloorToInt((x - r) / cw)), x1 = Mathf.Min(COLUMNS - 1, Mathf.FloorToInt((x + r) / cw));
        int y0 = Mathf.Max(0, Mathf.FloorToInt((y - r) / ch)), y1 = Mathf.Min(ROWS - 1, Mathf.FloorToInt((y + r) / ch));
        for (int iy = y0; iy <= y1; iy++)
            for (int ix = x0; ix <= x1; ix++)
            {
                float dx = Mathf.Max(0f, Mathf.Max(ix * cw - x, x - (ix + 1) * cw));
                float dy = Mathf.Max(0f, Mathf.Max(iy * ch - y, y - (iy + 1) * ch));
                if (dx * dx + dy * dy <= r * r) m_cells[iy * COLUMNS + ix] = !isErase;
            }
    }
}
