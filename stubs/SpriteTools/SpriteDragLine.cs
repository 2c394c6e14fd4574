// Replacement for the sprite-tool library's SpriteDragLine: the start and end of a drag path, read by the callers.
using UnityEngine;

public class SpriteDragLine : MonoBehaviour
{
    public Transform dragStartPos;
    public Transform dragEndPos;
}
