/*
 * Drives an Image's fill amount from a 0 to 1 progress value, updating only when the value
 * changes, and also runs in edit mode.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ProgressBar : MonoBehaviour
{
    public Image bar;

    #region Frontend
    [SerializeField, Range(0f, 1f)]
    private float m_progress;
    public float progress
    {
        get { return m_progress; }
        set
        {
            // Assigning the current value again skips the update.
            if (m_progress != value)
            {
                m_progress = value;
                UpdateProgress();
            }
        }
    }
    #endregion
		
    #region Lifecycle
    void Start()
    {
        // Forcing the Filled type is what makes fillAmount visibly change the bar.
        if (bar) bar.type = Image.Type.Filled;
    }
    #endregion

    #region Main
    void UpdateProgress()
    {  
        if (bar) bar.fillAmount = progress;
    }
    #endregion
}
