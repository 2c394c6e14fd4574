// Stand-in for the Unity engine: UI layout helpers (ScrollRect, AspectRatioFitter); positions are stored, no layout is done.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        float m_HorizontalNormalizedPosition;

        public RectTransform content { get; set; }
        /// <summary>Stored and clamped to 0..1 (the content is not moved).</summary>
        public float horizontalNormalizedPosition { get { return m_HorizontalNormalizedPosition; } set { m_HorizontalNormalizedPosition = Math.Clamp(value, 0f, 1f); } }
    }

    public class AspectRatioFitter : UIBehaviour
    {
        public float aspectRatio { get; set; } = 1f;
    }
}
