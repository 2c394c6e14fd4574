/*
 * Moves the pen to a point and has the painter draw a line to the TriggerPos child's position.
 * EndDraw finishes the stroke and hides the pen, and color, brush size and erase mode are pushed
 * into the painter.
 */
using UnityEngine;
using DG.Tweening;

public class DrawTool : MonoBehaviour
{
    public RenderTexturePainter PainterCanvas;
    public Color PenColor;
    public float PenScale = 1f;
    private Transform _triggerPos;

    public void Draw(Vector3 position)
    {
        transform.position = position;
        gameObject.SetActive(true);
        PainterCanvas.DrawingLine(_triggerPos.position);
    }

    public void EndDraw()
    {
        if (gameObject.activeSelf)
        {
            PainterCanvas.EndDraw();
            gameObject.SetActive(false);
        }
    }

    private void Awake()
    {
        PainterCanvas.penColor = PenColor;
        PainterCanvas.brushScale = PenScale;
        _triggerPos = transform.FindChild("TriggerPos");
    }

    public void ChangeColor(Color color)
    {
        PenColor = color;
        PainterCanvas.penColor = PenColor;
        PainterCanvas.brushScale = PenScale;
    }

    /// <summary>
    /// Erasing uses a brush 0.3 larger than PenScale, e.g. 0.5 becomes 0.8.
    /// </summary>
    public void SetErase(bool isErase)
    {
        PainterCanvas.isErase = isErase;
        PainterCanvas.brushScale = isErase ? PenScale + 0.3f : PenScale;
    }
}
