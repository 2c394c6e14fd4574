// Replacement for the sprite-tool library's SpriteMask: only the clip rectangle src/ sets; nothing is clipped.
using UnityEngine;

public class SpriteMask : MonoBehaviour
{
    public Rect maskSize;
}
