/*
 * Runs the diaper-care scene. It fills the base page's sound list, enters the module once loading
 * is gone, and shows a scene lock that leads to a task alert, which slides the emotion panel in.
 * Each frame, while drawing is allowed and the shared m_isCanDoit flag is off, a held mouse press
 * that is not over UI becomes a pen stroke in world space. Releasing the button ends the stroke.
 */
using DG.Tweening;
using JigsawPuzzle;
using UnityEngine;
using UnityEngine.UI;

public class CareForManager : GamePageManager {
    public static CareForManager Instance;

    public bool canDraw;
    public DrawTool pen;

    [Space]
    public CareForUiController uiController;
    public CareForViewController viewController;

    void Awake()
    {
        // Set in Awake so the UI controller can reach the view controller through Instance.
        Instance = this;
    }



    protected override void Init()
    {
        sounds = new string[] 
        {
            "common 1",//通用音频1
            "common 2",
            "common 3",
            "common 4",
            "common 5",
        };
        
    }

    protected override void OnLoadingRemoved()
    {
        ModuleManager.Instance.EnterModule("dailycare1.0_core_baby_disperchange", !PluginManager.Instance.IsAdRemovedByIAP);
        ShowSceneLock("CareFor", () => {
            AudioManager.Instance.PlaySoundEffect("VO/diaper/0Woops", 1f, 0);
            StartGame();

          });
    }

    //开始游戏
    void StartGame()
    {
        GameTipAlertPopController.CreateAlert().Show("Task 5 Help change the baby's diaper.", () =>
        {
            //emotion 滑入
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

    void Update()
    {
        // The UI controller's second-bar switch sets canDraw and m_isCanDoit together, and drawing
        // needs both.
        if (!GameManager.Instance.m_isCanDoit && canDraw)
        {
            if (Input.GetMouseButton(0) && !InputUtil.CheckMouseOnUI())
            {
                if (Instance != null && Instance.viewController.step5.activeSelf)
                {
                    Instance.viewController.step5.SetActive(false);
                }
                Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                // Zeroing z puts the point on the sprite plane instead of at the camera's depth.
                pos.z = 0;
                pen.Draw(pos);
            }
        }

        // EndDraw runs on every release, even when drawing is off.
        if (Input.GetMouseButtonUp(0))
            pen.EndDraw();
    }
}
