// Replacement for the sprite-tool library's SpriteDragLine: the start and end of a drag path (the drag hint and the
// placement), set in the inspector and read by the callers.
using UnityEngine;

public class SpriteDragLine : MonoBehaviour
{
    public Transform dragStartPos;
    public Transform dragEndPos;
}
