using UnityEngine;
using UnityEngine.UI;

namespace JigsawPuzzle
{
    /// <summary>Pointer tests against the uGUI controls.</summary>
    public static class InputUtil
    {
        /// <summary>True when the mouse is over an active, interactable button or toggle.</summary>
        public static bool CheckMouseOnUI()
        {
            foreach (var s in Object.FindObjectsOfType<Selectable>())
            {
                if (s.enabled && s.gameObject.activeInHierarchy && s.interactable && IsMouseOver(s.transform as RectTransform))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Whether the mouse is in the rect's screen area, taking the rect as centred on its position
        /// (through the main camera when there is one).
        /// </summary>
        public static bool IsMouseOver(RectTransform rt)
        {
            if (rt == null) return false;
            Vector3 scale = rt.lossyScale;
            Vector3 half = new Vector3(rt.sizeDelta.x * scale.x, rt.sizeDelta.y * scale.y, 0f) * 0.5f;
            Vector3 min = rt.position - half;
            Vector3 max = rt.position + half;
            var cam = Camera.main;
            if (cam != null)
            {
                min = cam.WorldToScreenPoint(min);
                max = cam.WorldToScreenPoint(max);
            }
            Vector3 m = Input.mousePosition;
            return m.x >= Mathf.Min(min.x, max.x) && m.x <= Mathf.Max(min.x, max.x)
                && m.y >= Mathf.Min(min.y, max.y) && m.y <= Mathf.Max(min.y, max.y);
        }
    }
}
