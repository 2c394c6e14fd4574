/*
 * Plays the diaper-change step of a bedtime scene. Init shows one crying baby and moves the other
 * away. StartGame brings in a pulsing diaper with a hint moving toward its target. OnToolHover
 * snaps the diaper into place and fades it out, and a second later Back returns to the room.
 * Update refreshes the diaper's sprite frame while one is set.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class DiaperViewController : MonoBehaviour
{
    public Transform boy;
    public Transform girl;
    public Transform pant;

    public Transform tip;
    Bone2D.SpriteFrame m_Frame;

    public ParticleSystem completeParticle;

    /// <summary>
    /// Start positions are captured in Awake so Init can bring a baby back after moving it
    /// off-screen.
    /// </summary>
    Vector3 m_BoyPos;
    Vector3 m_GirlPos;
    float m_ContainerX;
    void Awake()
    {
        m_BoyPos = boy.localPosition;
        m_GirlPos = girl.localPosition;
    }

    public void Init(bool boyOrGirl)
    {
        // Init runs before StartChangeDiaper pans the room, so Back can pan it back here.
        m_ContainerX = BedTimeManager.Instance.container.localPosition.x;
        tip.gameObject.SetActive(false);
        pant.GetComponent<Collider2D>().enabled = false;
        m_Frame = pant.GetComponent<Bone2D.SpriteFrame>();
        // Opaque white undoes the fade from the previous OnToolHover.
        m_Frame.color = Color.white;

        // Each round resets the diaper to this side spot at half scale; StartGame moves it in from
        // here.
        pant.localPosition = new Vector3(16.5f, -4f, -5f);
        pant.localScale = Vector3.one * 0.5f;
        if (boyOrGirl)
        {
            boy.localPosition = m_BoyPos;
            // The unused baby is parked out of view at x 3000.
            girl.localPosition = new Vector3(3000, 0, 0);
            boy.GetComponentInChildren<Animator>().Play("boybaby_diapers_crying");
        }
        else
        {
			girl.localPosition = m_GirlPos;
            boy.localPosition = new Vector3(3000, 0, 0);
            girl.GetComponentInChildren<Animator>().Play("girlbaby_diapers_crying");
        }
    }

    public void StartGame()
    {
        pant.gameObject.SetActive(true);
        AudioManager.Instance.PlaySoundEffect("VO/bedroom/3 - Change the diaper", 1f, 0f);
        pant.DOLocalMove(new Vector3(13.4f, -2.72f, -5f), 1).SetEase(Ease.OutBack).OnComplete(()=> {
            // After landing, the diaper pulses between 0.5 and 0.55 scale without end, and only
            // then can it be dragged and trigger.
            pant.DOScale(0.55f, 0.5f).SetLoops(-1, LoopType.Yoyo);
            pant.GetComponent<Collider2D>().enabled = true;
            pant.GetComponent<SpriteDrag>().enabled = true;
            pant.GetComponent<SpriteCollisionTriggerTool>().enabled = true;

            tip.DOKill();
            tip.gameObject.SetActive(true);
            tip.position = pant.position;
            // The hint loops from the diaper to the first target collider every 1.2 s to show
            // where to drop it.
            tip.DOMove(pant.GetComponent<SpriteCollisionTriggerTool>().cols[0].transform.position, 1.2f).SetLoops(-1);
        });
    }

    void Update()
    {
        if(m_Frame)
        {
            // Refreshes the sprite frame on every frame once Init has set m_Frame.
            m_Frame.UpdateFrame();
        }
    }

    public void OnToolHover()
    {
        SpriteCollisionTriggerTool tool = pant.GetComponent<SpriteCollisionTriggerTool>();
        // Drag and trigger are switched off at once so the drop fires only one time; the collider
        // is disabled below as well.
        tool.enabled = false;
        tool.GetComponent<SpriteDrag>().enabled = false;

        pant.DOMove(tool.cols[0].transform.position, 0.25f).OnComplete(()=> {

            // Both babies get the happy clip; the one parked off-screen is simply not seen.
            girl.GetComponentInChildren<Animator>().Play("girlbaby_diapers_happyclean");
            boy.GetComponentInChildren<Animator>().Play("boybaby_diapers_happyclean");
            // Random.Range with ints excludes the upper bound, so laughing_1, laughing_2 or
            // laughing_3 plays.
            AudioManager.Instance.PlaySoundEffect("Voices/laughing_" + UnityEngine.Random.Range(1, 4), 1f, 0f);
            DOTween.ToAlpha(() => { return m_Frame.color; }, r => m_Frame.color = r , 0, 0.3f).OnComplete(()=> {
                AudioManager.Instance.PlaySoundEffect("UI/congratulations", 1f, 0f);
                completeParticle.Play();
                // Back runs by name through Invoke, one second after the particles start.
                Invoke("Back", 1f);
            });
            
        });
        pant.GetComponent<Collider2D>().enabled = false;
        AudioManager.Instance.PlaySoundEffect("Tools/comm_place", 1f, 0f);
    }

    /// <summary>
    /// Undoes StartChangeDiaper and RandomCry: the cry stops, the room pans back, the bar returns
    /// and the next cry is scheduled.
    /// </summary>
    void Back()
    {
        BedTimeViewController viewController = BedTimeManager.Instance.viewController;
        viewController.StopCrySound();
        // The pulse and hint loops are killed before the room pans back, since both repeat
        // forever.
        pant.DOKill();
        tip.DOKill();
        tip.gameObject.SetActive(false);
        BedTimeManager.Instance.container.DOLocalMoveX(m_ContainerX, 2.5f).SetEase(Ease.InOutCubic).OnComplete(() =>
        {
            BedTimeManager.Instance.uiController.ShowFirstIconBar();
            viewController.StartCoroutine(viewController.RandomCry(3f));
        });
    }
}
