/*
 * Runs the diaper-care scene. It spawns the baby chosen in GameManager, then walks the player
 * through a gated sequence of taps, handled by OnDown and timed coroutines: take the diaper off,
 * wipe, put a new one on, and fasten the left and right sides. Afterwards, tapping a clothing or
 * sticker icon flies a copy onto the hip and hands the item to the baby's PantsAboutPart. Tapping
 * a pen recolors the shared DrawTool and reloads its sprite. Each action rolls the baby's mood
 * through PlayAniByCareHappyOrUnHappy, while the step flags and m_compeleteCount carry progress
 * between handlers.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class CareForViewController : MonoBehaviour {

    /// <summary>
    /// Last pen index chosen. ChangePenColor(null) reuses it, and LoadTextureAndReplace reads it to
    /// pick the eraser pivot.
    /// </summary>
    private string m_saveIndex = "1";
    public Transform hipPos;
    public Transform Particles;
    public Transform shitParticles;
    public Transform parentTrans;
    public Transform arrow;
    private GameObject m_obj;
    private PantsAboutPart m_pap;
    public GameObject step1;
    public GameObject step2;
    public GameObject step3;
    public GameObject step4;
    public GameObject shit;
    public GameObject towel;
    public GameObject l1Obj;
    public GameObject l3obj;
    private GameObject l2obj;
    public GameObject r1Obj;
    public GameObject r3obj;
    private GameObject r2obj;
    public GameObject myPen;
    public Transform room;
    public GameObject step5;
    /// <summary>
    /// Counts fastened diaper sides. OverStep1 resets it to 0 and BabyLeft and BabyRight each add
    /// one, so it reaches 2 only after both sides are done.
    /// </summary>
    private int m_compeleteCount;
    private bool m_step1Compelete;
    private bool m_step2Compelete;
    private bool m_step3Compelete;
    private bool m_step4Compelete;
    public GameObject drag;
    public GameObject rotate;
    public GameObject zoom;
    /// <summary>
    /// Mood-roll counter. It starts at 1, so the fourth roll after a reset brings it to 5 and is
    /// forced happy.
    /// </summary>
    private int m_myCareCount = 1;

    void Start () {
        CreateBabyById();
    }
    /// <summary>
    /// Lets the drag-and-zoom hint play only the first time StartFinger is called.
    /// </summary>
    private bool m_isFirstFinger = true;
    /// <summary>
    /// Shows the drag hint for 2 seconds, then the zoom hint for 2 seconds, then hides both.
    /// </summary>
    IEnumerator Finger()
    {
        drag.SetActive(true);
        yield return new WaitForSeconds(2f);
        drag.SetActive(false);
        zoom.SetActive(true);
        yield return new WaitForSeconds(2f);
        zoom.SetActive(false);
    }

    public void StartFinger()
    {
        if (m_isFirstFinger)
        {
            StartCoroutine(Finger());
            m_isFirstFinger = false;
        }
    }

    /// <summary>
    /// StopAllCoroutines also halts any running step or texture-load coroutine on this component,
    /// not only the hint.
    /// </summary>
    public void StopFinger()
    {
        StopAllCoroutines();
        drag.SetActive(false);
        zoom.SetActive(false);
    }

    /// <summary>
    /// Ids 1 to 4 pick a baby prefab from Resources. Any other id leaves m_obj null and skips the
    /// setup below.
    /// </summary>
    private void CreateBabyById()
    {
        switch (GameManager.Instance.curBabyId)
        {
            case 1:
                m_obj = Instantiate(Resources.Load<GameObject>("blackboy")) as GameObject;
                break;
            case 2:
                m_obj = Instantiate(Resources.Load<GameObject>("blackgirl")) as GameObject;
                break;
            case 3:
                m_obj = Instantiate(Resources.Load<GameObject>("bcg002_whiteboy")) as GameObject;
                break;
            case 4:
                m_obj = Instantiate(Resources.Load<GameObject>("bcg002_whitegirl")) as GameObject;
                break;
        }
        if (null != m_obj)
        {
            // Parenting first and then resetting local scale and position puts the baby at
            // parentTrans's origin at unit scale.
            m_obj.transform.parent = parentTrans.transform;
            m_obj.transform.localScale = Vector3.one;
            m_obj.transform.localPosition = Vector3.zero;
            m_pap = m_obj.transform.FindChild("CareForInfo").GetComponent<PantsAboutPart>();
            m_obj.transform.GetComponent<Bone2D.Armature>().sortingOrder = 0;
            m_obj.transform.GetComponent<Animator>().Play("diapers_crying");
            // The two pants pieces that BabyLeft and BabyRight hide when the diaper sides are
            // fastened.
            l2obj = m_obj.transform.FindChild("root/ass/pants_04/pants_04").gameObject;
            r2obj = m_obj.transform.FindChild("root/ass/pants_05/pants_05").gameObject;
            // Points the pen at the hip's render-texture painter, so strokes land on the diaper.
            myPen.GetComponent<DrawTool>().PainterCanvas = m_obj.transform.FindChild("root/hip/pants/careCopy/CareHip4").GetComponent<RenderTexturePainter>();
        }
    }

    /// <summary>
    /// Takes the pen index from the tapped object's name, e.g. "pen_3" gives "3". A name with no
    /// underscore yields the whole name because IndexOf returns -1. Index 9 is the eraser, and any
    /// index outside 1 to 8 keeps black.
    /// </summary>
    public void ChangePenColor(GameObject go = null)
    {
        CareForManager.Instance.PlayRandomSound();
        // Switches input from dragging parts (PantsAboutPart.Update checks m_isCanDoit) to
        // drawing.
        GameManager.Instance.m_isCanDoit = false;
        CareForManager.Instance.canDraw = true;
        string index = m_saveIndex;
        if (null != go)
        {
            index = go.name.Substring(go.name.IndexOf("_") + 1);
        }
        m_saveIndex = index;
        string url = "Care/pen/pen" + index + ".png";
        SpriteRenderer sr = myPen.GetComponent<SpriteRenderer>();
        DrawTool dt = myPen.GetComponent<DrawTool>();
        Color penColor = Color.black;

        switch (index)
        {
            case "1":
                penColor = new Color(255.0f / 255.0f, 57.0f / 255.0f, 56.0f / 255.0f);
                break;
            case "2":
                penColor = new Color(43.0f / 255.0f, 169.0f / 255.0f, 111.0f / 255.0f);
                break;
            case "3":
                penColor = new Color(213.0f / 255.0f, 105.0f / 255.0f, 1.0f / 255.0f);
                break;
            case "4":
                penColor = new Color(224.0f / 255.0f, 56.0f / 255.0f, 186.0f / 255.0f);
                break;
            case "5":
                penColor = new Color(1.0f / 255.0f, 195.0f / 255.0f, 85.0f / 255.0f);
                break;
            case "6":
                penColor = new Color(249.0f / 255.0f, 63.0f / 255.0f, 122.0f / 255.0f);
                break;
            case "7":
                penColor = new Color(164.0f / 255.0f, 82.0f / 255.0f, 1.0f);
                break;
            case "8":
                penColor = new Color(32.0f / 255.0f, 151.0f / 255.0f, 242.0f / 255.0f);
                break;
        }
        // The eraser gets a larger brush (0.5) than the colored pens (0.1).
        if (index == "9")
        {
            CareForManager.Instance.pen.SetErase(true);
            myPen.transform.FindChild("TriggerPos").localPosition = Vector3.zero;
            myPen.GetComponent<DrawTool>().PenScale = 0.5f;
        }
        else
        {
            CareForManager.Instance.pen.SetErase(false);
            myPen.transform.FindChild("TriggerPos").localPosition = Vector3.zero;
            myPen.GetComponent<DrawTool>().PenScale = 0.1f;
        }

        // ChangeColor also copies PenScale into the painter's brush scale, so PenScale has to be
        // set above before this call.
        dt.ChangeColor(penColor);
        // Swaps the pen's own sprite to match the chosen color. The callback ignores the loaded
        // texture.
        StartCoroutine(LoadTextureAndReplace(url, sr, t =>
        {
        }
        ));
        PlayAniByCareHappyOrUnHappy();
    }
    /// <summary>
    /// Handles a tap on a clothing or sticker icon. It re-enables part dragging, disables drawing,
    /// and flies the icon to the hip, where PantsAboutPart.ChangePart applies the item and the
    /// particles play.
    /// </summary>
    public void ChangeBabyPart(GameObject go)
    {
        CareForManager.Instance.PlayRandomSound();
        GameManager.Instance.m_isCanDoit = true;
        CareForManager.Instance.canDraw = false;
        FlyIcon(go, hipPos.position, m_pap.ChangePart, null, Particles.GetComponent<ParticleSystem>());
        BabyPlayAnim();
        PlayAniByCareHappyOrUnHappy();
    }

    /// <summary>
    /// Rolls the baby's reaction. Random.Range(1, 10) gives 1 to 9, and the even values (4 of 9)
    /// make it unhappy. The counter is bumped first, so starting from 1 the fourth call reaches 5,
    /// is forced to the odd value 1, jumps the mood to happy and resets the counter.
    /// </summary>
    public void PlayAniByCareHappyOrUnHappy()
    {
        int randomValue = Random.Range(1, 10);
        m_myCareCount++;
        if (m_myCareCount >= 5)
        {
            randomValue = 1;
        }
        if (randomValue % 2 == 0)
        {
            m_obj.transform.GetComponent<Animator>().Play("diapers_unhappy");
            CareForManager.Instance.uiController.emotionbyBaby.SubValue();
        }
        else
        {
            if (m_myCareCount >= 5)
            {
                CareForManager.Instance.uiController.emotionbyBaby.GoToHappy();
                m_myCareCount = 1;
            }
            else
            {
                CareForManager.Instance.uiController.emotionbyBaby.AddValue();
            }
            m_obj.transform.GetComponent<Animator>().Play("diapers_happy");
        }
        // Checked after every roll: once the mood value reaches 5 the finish button is shown.
        if (CareForManager.Instance.uiController.emotionbyBaby.m_curEmotionValue >= 5)
        {
            CareForManager.Instance.uiController.ShowFinishBtn();
        }
    }
    /// <summary>
    /// Takes the old diaper off. It waits for the 2.46 s animation mark to show the mess, and 2.88
    /// s later slides the towel in. When the slide ends it shows the wipe progress and a bobbing
    /// arrow.
    /// </summary>
    public IEnumerator BabyChangeShitStep1()
    {
        step1.SetActive(false);
        m_obj.transform.GetComponent<Animator>().Play("diapers_off");
        yield return new WaitForSeconds(2.46f);
        shit.SetActive(true);
        yield return new WaitForSeconds(2.88f);
        towel.SetActive(true);

        // 播放手帕擦拭的声音
        AudioManager.Instance.PlaySoundEffect("VO/diaper/2Clean");
        AudioManager.Instance.PlaySoundEffect("Tools/fly");
        towel.transform.DOLocalMove(new Vector3(3.15f, 0, 0), 1f)
            .OnComplete(() =>
            {
                CareForManager.Instance.uiController.ShowProgress(true);
                arrow.gameObject.SetActive(true);
                float originY = arrow.position.y;
                arrow.DOMoveY(originY + 0.1f, 0.5f).SetLoops(-1, LoopType.Yoyo);
            });
    }
    /// <summary>
    /// Ends the wiping step. It slides the towel off to local x 15 and removes the arrow and
    /// progress bar. Only when that slide finishes does it unlock step 2 and zero the side counter.
    /// </summary>
    public void OverStep1()
    {
        Vector3 temp;
        temp.x = 15;
        temp.y = towel.transform.localPosition.y;
        temp.z = towel.transform.localPosition.z;
        arrow.gameObject.SetActive(false);

        DestroyImmediate(arrow.gameObject);
        CareForManager.Instance.uiController.ShowProgress(false);
        shitParticles.GetComponent<ParticleSystem>().Play();
        AudioManager.Instance.PlaySoundEffect("Tools/particle");
        towel.transform.DOLocalMove(temp, 1f).
        OnComplete(() =>
        {
            towel.SetActive(false);
            step2.SetActive(true);
            m_step1Compelete = true;
            m_compeleteCount = 0;
        });
    }
    /// <summary>
    /// Runs once both sides are fastened. It cheers, adds mood, moves the baby to a new spot and
    /// scales the room to full size, then shows the first icon bar.
    /// </summary>
    public void OverStep2()
    {
        AudioManager.Instance.PlaySoundEffect("VO/dress/6 - Good Job");
        m_obj.transform.GetComponent<Animator>().Play("diapers_happyclean");
        CareForManager.Instance.uiController.emotionbyBaby.AddValue();
        parentTrans.DOMove(new Vector3(0.19f, -1.5f, 0), 1f);
        room.DOScale(Vector3.one, 1f).OnComplete(() =>
        {
            CareForManager.Instance.uiController.ShowFirstIconBar();
        });
    }
    /// <summary>
    /// Puts the new diaper on, waiting 5.34 s for the animation before showing the two fastening
    /// buttons and marking step 2 done.
    /// </summary>
    public IEnumerator BabyChangeShitStep2()
    {
        step2.SetActive(false);
        m_obj.transform.GetComponent<Animator>().Play("diapers_on");
        yield return new WaitForSeconds(5.34f);
        AudioManager.Instance.PlaySoundEffect("Voices/laughing_3");
        step3.SetActive(true);
        step4.SetActive(true);
        m_step2Compelete = true;
    }
    /// <summary>
    /// Fastens the left side by stepping through three frames 0.1 s apart: pants_04 off, l1Obj
    /// briefly on, then l3obj left on.
    /// </summary>
    public IEnumerator BabyLeft()
    {
        step3.SetActive(false);
        yield return new WaitForSeconds(0.1f);
        l2obj.SetActive(false);
        l1Obj.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        l1Obj.SetActive(false);
        l3obj.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        // Whichever of BabyLeft or BabyRight finishes second brings the count to 2 and triggers
        // OverStep2.
        m_compeleteCount++;
        if (m_compeleteCount == 2)
        {
            OverStep2();
        }
    }
    /// <summary>
    /// Mirror of BabyLeft for the right side, using the r objects.
    /// </summary>
    public IEnumerator BabyRight()
    {
        step4.SetActive(false);
        yield return new WaitForSeconds(0.1f);
        r2obj.SetActive(false);
        r1Obj.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        r1Obj.SetActive(false);
        r3obj.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        m_compeleteCount++;
        if (m_compeleteCount == 2)
        {
            OverStep2();
        }
    }
    void BabyPlayAnim()
    {
    }

    /// <summary>
    /// Tap dispatcher keyed on the pressed object's name. Every tap on an object plays the button
    /// sound, even if no case matches.
    /// </summary>
    void OnDown(SpriteLayerInputManager.TouchEvent evt)
    {
        if (evt.pressObject == null)
        {
            return;
        }
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        switch (evt.pressObject.name)
        {
            // Each step is gated on the earlier steps' flags, and its button is hidden so it
            // cannot be started twice.
            case "ClickStep1":
                if (!m_step1Compelete)
                {
                    AudioManager.Instance.PlaySoundEffect("VO/diaper/1Change");
                    StartCoroutine(BabyChangeShitStep1());
                    evt.pressObject.SetActive(false);
                }
                break;
            case "ClickStep2":
                if (m_step1Compelete && !m_step2Compelete)
                {
                    evt.pressObject.SetActive(false);
                    StartCoroutine(BabyChangeShitStep2());
                }
                break;
            case "ClickStep3":
                if (m_step1Compelete && m_step2Compelete && !m_step3Compelete)
                {
                    evt.pressObject.SetActive(false);
                    StartCoroutine(BabyLeft());
                }
                break;
            // Steps 3 and 4 share the same gate because they are the two independent sides, and
            // both must be tapped.
            case "ClickStep4":
                if (m_step1Compelete && m_step2Compelete && !m_step3Compelete)
                {
                    evt.pressObject.SetActive(false);
                    StartCoroutine(BabyRight());
                }
                break;
            // The first towel press strips its DOTweenAnimation and resets its scale. Later
            // presses find none and do nothing.
            case "towel":
                DOTweenAnimation towelAnim = evt.pressObject.GetComponent<DOTweenAnimation>();
                if (towelAnim != null)
                {
                    evt.pressObject.transform.localScale = Vector3.one;
                    DestroyImmediate(towelAnim);
                    towelAnim = null;
                }
                break;
        }
    }

    /// <summary>
    /// Clones the tapped item's Icon child into the UI and tweens it to target in 0.6 s. On arrival
    /// it passes the item index and its list name (the parent object's name) to the callbacks, then
    /// cleans up.
    /// </summary>
    void FlyIcon(GameObject go, Vector3 target, System.Action<string, string> call = null, System.Action<string, bool> call2 = null, ParticleSystem particle = null)
    {
        string index = go.name.Substring(go.name.IndexOf("_") + 1);
        string compareName = go.transform.parent.name;
        Transform icon = Instantiate(go.transform.FindChild("Icon"));
        icon.SetParent(CareForManager.Instance.uiController.transform);
        icon.localScale = Vector3.one;
        icon.position = go.transform.position;
        icon.SetAsFirstSibling();
        icon.transform.DOMove(target, 0.6f).OnComplete(() =>
            {
                if (call != null)
                {
                    call(index, compareName);
                }
                if (call2 != null)
                {
                    call2(index, true);
                }
                // Only the flying copy is destroyed on arrival. The original icon stays in place.
                Destroy(icon.gameObject);
                if (particle)
                {
                    particle.Play();
                }
                // Choosing a new diaper hides the fastened-side sprites, and choosing a sticker
                // starts the one-time drag and zoom hint.
                if (compareName.Equals("pantsList"))
                {
                    l3obj.SetActive(false);
                    r3obj.SetActive(false);
                }

                if(compareName.Equals("StickerList"))
                {
                    StartFinger();
                }
            });
    }

    /// <summary>
    /// Waits 0.1 s and does nothing else.
    /// </summary>
    public IEnumerator Save()
    {
        yield return new WaitForSeconds(0.1f);
    }
    /// <summary>
    /// Loads a PNG from streaming assets with WWW and replaces the renderer's sprite. The callback
    /// gets the texture, or null when the request reports an error.
    /// </summary>
    private IEnumerator LoadTextureAndReplace(string url, SpriteRenderer sr, System.Action<Texture2D> callBack = null)
    {
        WWW www = new WWW(FileUtil.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            // 先清除掉原来的生成好的纹理sprite,除非有原纹理
            if (sr.sprite && !sr.sprite.packed && sr.sprite.texture)
            {
                DestroyImmediate(sr.sprite.texture, false);
                DestroyImmediate(sr.sprite, false);
            }
            else
            {
                sr.sprite = null;
            }
            if (www.error == null || www.error.Length == 0)
            {
                Texture2D t = www.textureNonReadable;
                t.wrapMode = TextureWrapMode.Clamp;
                // Colored pens pivot near the top (0.9), so most of the sprite sits below the
                // transform position. The eraser pivots at its centre.
                if (m_saveIndex != "9")
                {
                    sr.sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.9f), 100f);//创建sprite
                }
                else
                {
                    sr.sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.one * 0.5f, 100f);//创建sprite
                }
                t.name = url;
                if (callBack != null)
                {
                    callBack(t);
                }
            }
            else
            {
                if (callBack != null)
                {
                    callBack(null);
                }
            }
        }
        // Disposed whether or not the load succeeded.
        www.Dispose();
    }

    /// <summary>
    /// Leaves the scene: stops all coroutines here and spawns the Loading prefab set to load
    /// SelectLv.
    /// </summary>
    public void OnClickSkip()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        StopAllCoroutines();
        Loading loading = UnityEngine.Object.Instantiate(Resources.Load<Loading>("Loading"));
        loading.nextScene = "SelectLv";
    }

    /// <summary>
    /// The listener is added on enable and removed on disable, so messages reach this component
    /// only while it is active.
    /// </summary>
    void OnEnable()
    {
        Messenger.AddListener("CAMERA_ABOUT", CameraAboutKaKa);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("CAMERA_ABOUT", CameraAboutKaKa);
    }

    /// <summary>
    /// Plays a random reaction when the camera message arrives. It does so only if the base layer
    /// is in one of the five breathing idle states; otherwise the current animation is left alone.
    /// </summary>
    public void CameraAboutKaKa()
    {
        string[] playState = { "home_surprise", "home_play", "select_unhappy", "select_happy", "sr_play" };
        // Integer Random.Range excludes the maximum, giving an index from 0 to 4.
        int playVal = Random.Range(0, playState.Length);
        Animator anim = m_obj.GetComponentInChildren<Animator>();
        if (null == anim)
        {
            return;
        }
        int bathId = Animator.StringToHash("bath_breath");
        int feedId = Animator.StringToHash("eat_breath");
        int dressId = Animator.StringToHash("dress_breath");
        int careId = Animator.StringToHash("diapers_breath");
        int playId = Animator.StringToHash("toy_breath");
        int shortV = anim.GetCurrentAnimatorStateInfo(0).shortNameHash;
        if (shortV == bathId || shortV == feedId || shortV == dressId || shortV == careId || shortV == playId)
        {
            anim.Play(playState[playVal]);
        }
    }
}
