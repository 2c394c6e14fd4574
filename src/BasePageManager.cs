using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base of the page managers. Holds the sprites made from streaming-asset images, by file key.
/// </summary>
public class BasePageManager : MonoBehaviour
{
    public static Dictionary<string, Sprite> cacheSprite = new Dictionary<string, Sprite>();
}
