using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Item icon. Its Button calls OnClick, which passes the click on to onClick only while this
/// component is enabled and the icon is not locked. Unlock clears the lock and hides the child "lock".
/// </summary>
public class ToolIconButton : MonoBehaviour
{
    public bool isLocked;
    public UnityEvent onClick = new UnityEvent();

    public void OnClick()
    {
        if (!enabled || isLocked) return;
        onClick.Invoke();
    }

    public void Unlock()
    {
        isLocked = false;
        var t = transform.FindChild("lock");
        if (t != null) t.gameObject.SetActive(false);
    }
}
