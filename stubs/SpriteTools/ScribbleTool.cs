// Replacement for the sprite-tool library's ScribbleTool: only the source texture that src/ sets.
using UnityEngine;

public class ScribbleTool : MonoBehaviour
{
    public Texture2D sourceTex;
}
