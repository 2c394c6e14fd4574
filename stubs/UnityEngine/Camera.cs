// Stand-in for the Unity engine: the orthographic Camera (screen <-> world mapping) and the UI Canvas.
namespace UnityEngine
{
    /// <summary>Always orthographic and unrotated: the Screen maps onto a world rect of height 2*orthographicSize centred on the camera.</summary>
    public sealed class Camera : Behaviour
    {
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] bool m_Orthographic = true;

        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }

        /// <summary>The first enabled Camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (var cam in FindObjectsOfType<Camera>())
                    if (cam.enabled && cam.gameObject.activeInHierarchy && cam.gameObject.tag == "MainCamera") return cam;
                return null;
            }
        }

        float HalfWidth { get { return m_OrthographicSize * Screen.width / (float)Screen.height; } }

        /// <summary>z of the result is the camera's z plus the screen z.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x / Screen.width * 2f - 1f) * HalfWidth,
                               c.y + (position.y / Screen.height * 2f - 1f) * m_OrthographicSize, c.z + position.z);
        }

        /// <summary>z of the result is the distance in front of the camera (world z minus camera z).</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(((position.x - c.x) / HalfWidth + 1f) / 2f * Screen.width,
                               ((position.y - c.y) / m_OrthographicSize + 1f) / 2f * Screen.height, position.z - c.z);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] float m_PlaneDistance = 100f;

        public float planeDistance { get { return m_PlaneDistance; } set { m_PlaneDistance = value; } }
    }
}
