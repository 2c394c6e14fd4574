using UnityEngine;
using DG.Tweening;

/// <summary>
/// Dress-up page. Instance is whichever manager woke last; the view and UI controllers reach each
/// other through it.
/// </summary>
public class DressupManager : GamePageManager
{
    public static DressupManager Instance;
    [Space]

    public DressupUIController uiController;
    public DressupViewController viewController;

    void Awake()
    {
        Instance = this;
    }

    protected override void OnLoadingRemoved()
    {
        ModuleManager.Instance.EnterModule("dailycare1.0_core_baby_dressup", !PluginManager.Instance.IsAdRemovedByIAP);
        GameTipAlertPopController.CreateAlert().Show("Task 3 Dress the baby up.", () =>
        {
            uiController.ShowFirstIconBar();
            // The meter was pushed 200 units left in DressupUIController.Awake.
            uiController.emotionObj.DOAnchorPos(uiController.m_emotionPos, 1f);
        });
    }

    protected override void OnUnlockContents()
    {
        uiController.UnlockIcons();
    }

    protected override void OnUnlockLevels()
    {
        uiController.UnlockLevels();
    }
}
