// Stand-in for the Unity engine: UI controls (Selectable, Button, Toggle) with runtime-only event listeners.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    /// <summary>Nothing clicks it here: a test or host calls onClick.Invoke().</summary>
    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public bool isOn { get; set; }
    }
}
