// Stand-in for the Unity engine: UnityEngine.EventSystems.UIBehaviour, the base of the UI components (puts a RectTransform on its object).
namespace UnityEngine.EventSystems
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class UIBehaviour : MonoBehaviour { }
}
