using UnityEngine;
using DG.Tweening;

/// <summary>
/// Runs the toy scene for ToysManager: camera move, toys flying in, the chosen toy's play and its
/// ending. games holds Toys (Toy01..04), Blocks (bt01..03), Tools (Tool01..05) and PlayPos; a copy
/// kept in Init gives a fresh set for each restart.
/// </summary>
public class ToysViewController : MonoBehaviour
{
    /// <summary>
    /// World units a tool must be rubbed within RUB_RANGE of the toy to fill the bar.
    /// </summary>
    private const float RUB_LENGTH = 8f;
    private const float RUB_RANGE = 1.5f;
    private static readonly string[] BABIES = { "blackboy", "blackgirl", "bcg002_whiteboy", "bcg002_whitegirl" };
    private static readonly string[] BEAR_TOOLS = { "Tool01", "Tool02", "Tool03" };
    private static readonly ScenarioState[] BEAR_STATES = { ScenarioState.BearClearAsh, ScenarioState.BearClearGarbage, ScenarioState.BearCarding };
    private static readonly string[] BALL_TOOLS = { "Tool04", "Tool05" };
    private static readonly ScenarioState[] BALL_STATES = { ScenarioState.BalloonClear, ScenarioState.BalloonAirInflation };

    public GameObject lock1;
    public GameObject lock2;
    public Transform games;
    public GameObject closeBtn;
    public Transform cameraTrans;
    public Transform closePos;
    public Transform parentTrans;

    private GameObject m_obj;
    private GameObject m_template;
    private Transform m_toys;
    private Transform m_blocks;
    private Transform m_tools;
    private Transform m_playPos;
    private Transform m_toy;
    private Transform m_tool;
    private int m_round;
    private float m_rub;
    private int m_step;
    private bool m_begun;
    private Vector3 m_lastPos;

    public void Init()
    {
        m_template = Instantiate(games.gameObject);
        m_template.SetActive(false);
        Bind();
        lock1.SetActive(!UnlockManager.instance.GetFoodContentUnlockStatus("toys_ball"));
        lock2.SetActive(!UnlockManager.instance.GetFoodContentUnlockStatus("toys_buliding"));
        closeBtn.SetActive(false);
        CreateBabyById();
    }

    void CreateBabyById()
    {
        int id = GameManager.Instance.curBabyId;
        if (id >= 1 && id <= BABIES.Length)
            m_obj = Instantiate(Resources.Load<GameObject>(BABIES[id - 1]));
        if (null != m_obj)
        {
            m_obj.transform.parent = parentTrans;
            m_obj.transform.localScale = Vector3.one;
            m_obj.transform.localPosition = Vector3.zero;
            m_obj.GetComponentInChildren<Animator>().Play("toy_breath");
        }
    }

    void Bind()
    {
        m_toys = games.FindChild("Toys");
        m_blocks = games.FindChild("Blocks");
        m_tools = games.FindChild("Tools");
        m_playPos = games.FindChild("PlayPos");
        lock1 = m_toys.FindChild("Toy01/lock").gameObject;
        lock2 = m_toys.FindChild("Toy03/lock").gameObject;
        for (int i = 0; i < m_tools.childCount; i++)
        {
            SpriteDrag drag = m_tools.GetChild(i).GetComponent<SpriteDrag>();
            drag.OnBeginDragAction += OnToolBeginDrag;
            drag.OnDragAction += OnToolDrag;
        }
        m_toy = null;
    }

    /// <summary>
    /// Swaps the played set for a copy of the one kept in Init. Locks stay as they were.
    /// </summary>
    public void NewGamesObj()
    {
        Transform old = games;
        bool l1 = lock1.activeSelf;
        bool l2 = lock2.activeSelf;
        games = Instantiate(m_template).transform;
        games.name = old.name;
        games.SetParent(old.parent);
        games.localPosition = old.localPosition;
        games.localScale = old.localScale;
        games.gameObject.SetActive(true);
        old.gameObject.SetActive(false);
        Destroy(old.gameObject);
        Bind();
        lock1.SetActive(l1);
        lock2.SetActive(l2);
        if (m_obj)
            m_obj.GetComponentInChildren<Animator>().Play("toy_breath");
    }

    public void DoCameraCloseTo(System.Action cb)
    {
        Vector3 pos = closePos.position;
        pos.z = cameraTrans.position.z;
        cameraTrans.DOMove(pos, 1f).SetEase(Ease.InOutCubic).OnComplete(cb);
    }

    /// <summary>
    /// Each child of toys (the four toys when null) drops in, 0.15 s apart; cb runs when the last lands.
    /// </summary>
    public void DoToysFlyIn(Transform toys, System.Action cb)
    {
        if (toys == null)
            toys = m_toys;
        toys.gameObject.SetActive(true);
        for (int i = 0; i < toys.childCount; i++)
        {
            Transform t = toys.GetChild(i);
            Vector3 pos = t.localPosition;
            t.localPosition = pos + Vector3.up * 10;
            var tw = t.DOLocalMove(pos, 0.5f).SetDelay(0.15f * i).SetEase(Ease.OutCubic);
            if (i == toys.childCount - 1)
                tw.OnComplete(cb);
        }
    }

    /// <summary>
    /// The chosen toy moves to PlayPos and the rest hide. Then the bear and balloon get their first
    /// tool, the box shows its blocks, and the music toy and a block play for a moment and end.
    /// </summary>
    public void DoSelect(Transform toy, System.Action cb)
    {
        ToysManager.Instance.UIController.HideFinishBtn();
        if (m_toy)
            m_toy.gameObject.SetActive(false);
        m_toy = toy;
        for (int i = 0; i < toy.parent.childCount; i++)
            if (toy.parent.GetChild(i) != toy)
                toy.parent.GetChild(i).gameObject.SetActive(false);
        toy.DOKill();
        toy.DOMove(m_playPos.position, 0.5f).OnComplete(() =>
        {
            cb();
            m_round = 0;
            switch (toy.name)
            {
                case "Toy01":
                    ShowTool(BALL_TOOLS[0]);
                    break;
                case "Toy02":
                    ShowTool(BEAR_TOOLS[0]);
                    break;
                case "Toy03":
                    DoToysFlyIn(m_blocks, null);
                    break;
                case "Toy04":
                    ToysManager.Instance.SetCurState(ScenarioState.CombinMusicToy);
                    PlaySquash(toy, 4, ToysManager.Instance.DoMusicAbout);
                    break;
                default:
                    // bt01..bt03 end as types 4..6.
                    ToysManager.Instance.SetCurState(ScenarioState.CombinBuildingBlock);
                    PlaySquash(toy, 2, () => ToysManager.Instance.DoBulidAbout(3 + int.Parse(toy.name.Substring(2))));
                    break;
            }
        });
    }

    void ShowTool(string name)
    {
        m_tool = m_tools.FindChild(name);
        m_tool.gameObject.SetActive(true);
        m_rub = 0;
        m_step = 0;
        m_begun = false;
    }

    void OnToolBeginDrag(SpriteDrag drag)
    {
        m_lastPos = drag.transform.position;
        if (!m_begun)
        {
            m_begun = true;
            Messenger.DispatchEvent<string>("EVENT_UIEVENT_BEGIN_PROGRESS", drag.name);
        }
    }

    /// <summary>
    /// A move that starts and ends within RUB_RANGE of the toy fills the bar in tenths, so 1 is
    /// sent once; the drag stops there.
    /// </summary>
    void OnToolDrag(SpriteDrag drag)
    {
        Vector3 pos = drag.transform.position;
        if ((pos - m_toy.position).magnitude < RUB_RANGE && (m_lastPos - m_toy.position).magnitude < RUB_RANGE)
        {
            m_rub += (pos - m_lastPos).magnitude;
            int step = Mathf.Min(10, (int)(m_rub / RUB_LENGTH * 10));
            if (step > m_step)
            {
                m_step = step;
                Messenger.DispatchEvent<float>("EVENT_UIEVENT_SET_PROGRESS", step / 10f);
                if (step == 10)
                    drag.enabled = false;
            }
        }
        m_lastPos = pos;
    }

    public void DoBearCleanTool(System.Action cb)
    {
        NextTool(BEAR_TOOLS, BEAR_STATES, cb);
    }

    public void DoBallCleanTool(System.Action cb)
    {
        NextTool(BALL_TOOLS, BALL_STATES, cb);
    }

    /// <summary>
    /// The state moves on only after the tool shrinks away, so ToysUIController stores the full
    /// bar under the finished tool's state.
    /// </summary>
    void NextTool(string[] tools, ScenarioState[] states, System.Action cb)
    {
        Transform tool = m_tool;
        Messenger.DispatchEvent<string>("EVENT_UIEVENT_END_PROGRESS", tool.name);
        tool.DOScale(0f, 0.3f).OnComplete(() =>
        {
            tool.gameObject.SetActive(false);
            if (++m_round < tools.Length)
            {
                ToysManager.Instance.SetCurState(states[m_round]);
                ShowTool(tools[m_round]);
            }
            cb();
        });
    }

    void PlaySquash(Transform t, int loops, System.Action cb)
    {
        Vector3 s = t.localScale;
        Sequence seq = DOTween.Sequence();
        seq.Append(t.DOScale(new Vector3(s.x * 1.1f, s.y * 0.9f, s.z), 0.2f));
        seq.Append(t.DOScale(new Vector3(s.x * 0.9f, s.y * 1.1f, s.z), 0.2f));
        seq.Append(t.DOScale(s, 0.2f));
        seq.SetLoops(loops).OnComplete(cb);
    }

    /// <summary>
    /// overType 1 bear, 2 balloon (it floats up), 3 music, 4..6 a block. The baby cheers, then the
    /// finish and close buttons show.
    /// </summary>
    public void PlayOverAni(int overType)
    {
        ToysManager.Instance.UIController.emotionbyBaby.GoToHappy();
        if (m_obj)
            m_obj.GetComponentInChildren<Animator>().Play("select_happy");
        if (overType == 2)
            m_toy.DOMoveY(m_toy.position.y + 1f, 1.8f);
        PlaySquash(m_toy, 3, () =>
        {
            ToysManager.Instance.UIController.ShowFinishBtn();
            closeBtn.SetActive(true);
        });
    }

    public void OnCloseGamesWindons()
    {
        closeBtn.SetActive(false);
        ToysManager.Instance.UIController.ShowProgress(false);
        ToysManager.Instance.reStart();
    }
}
