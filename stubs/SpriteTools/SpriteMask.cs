// Replacement for the sprite-tool library's SpriteMask (not UnityEngine's): only the clip rectangle (local units)
// that src/ sets; the clipping itself is the renderer's part.
using UnityEngine;

public class SpriteMask : MonoBehaviour
{
    public Rect maskSize;
}
