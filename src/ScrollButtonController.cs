/*
 * Scrolls a horizontal ScrollRect left or right in fixed steps when its button is clicked,
 * animating the move.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ScrollButtonController : MonoBehaviour {

    public ScrollRect scrollRect;
    public Direction direction;

    public enum Direction
    {
        LeftBtn,
        RightBtn
    }

    void Start ()
    {
        // The listener is added in code, so the button needs no handler set up in the scene.
        GetComponent<Button>().onClick.AddListener (OnClickBtn);
    }

    void OnClickBtn ()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        if (scrollRect && scrollRect.enabled)
        {
            if (direction == Direction.LeftBtn)
            {
                // A step is only taken when not already at the edge; it is always 0.3 of the
                // normalized range over 0.4 seconds, so from 0.1 the tween targets -0.2.
                if (scrollRect.horizontalNormalizedPosition > 0f)
                {
                    scrollRect.DOHorizontalNormalizedPos(scrollRect.horizontalNormalizedPosition - 0.3f, 0.4f);
                }
            }
            else if (direction == Direction.RightBtn)
            {
                // Mirror of the left case: from 0.9 the target is 1.2.
                if (scrollRect.horizontalNormalizedPosition < 1f)
                {
                    scrollRect.DOHorizontalNormalizedPos(scrollRect.horizontalNormalizedPosition + 0.3f, 0.4f);
                }
            }
        }
    }
}
