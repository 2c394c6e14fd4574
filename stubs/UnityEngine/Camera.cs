// Stand-in for the Unity engine: the orthographic Camera (screen <-> world mapping) and the UI Canvas.
namespace UnityEngine
{
    /// <summary>Always orthographic and unrotated: the Screen maps onto a world rect of height 2*orthographicSize centred on the camera.</summary>
    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        /// <summary>The first enabled Camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (var cam in FindObjectsOfType<Camera>())
                    if (cam.enabled && cam.gameObject.tag == "MainCamera") return cam;
                return null;
            }
        }

        float HalfWidth { get { return orthographicSize * Screen.width / (float)Screen.height; } }

        /// <summary>z of the result is the camera's z plus the screen z.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x / Screen.width * 2f - 1f) * HalfWidth,
                               c.y + (position.y / Screen.height * 2f - 1f) * orthographicSize, c.z + position.z);
        }

        /// <summary>z of the result is the distance in front of the camera (world z minus camera z).</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(((position.x - c.x) / HalfWidth + 1f) / 2f * Screen.width,
                               ((position.y - c.y) / orthographicSize + 1f) / 2f * Screen.height, position.z - c.z);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public float planeDistance { get; set; } = 100f;
    }
}
