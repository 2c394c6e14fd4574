/*
 * Runs the bed-time scene: it spawns the chosen baby, lets the player drag five limb targets into
 * place, then the blanket, and after that alternates crying between two click zones that lead to a
 * diaper change. Arrival callbacks from dragged tools advance the stages, and one shared dragTip
 * marker is moved and tweened by each stage, so every stage kills its tweens before reusing it.
 * Icon taps fly a copy of the icon to the bed, pillow, toy or blanket, load the matching texture
 * from streaming assets and nudge the baby's emotion value.
 */
using System;
using Bone2D;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Random = UnityEngine.Random;

public class BedTimeViewController : MonoBehaviour
{
    public Transform boy;
    public SpriteRenderer pillow;
    public SpriteRenderer bed;
    public SpriteRenderer blanket;
    public SpriteRenderer toy;

    public Transform dragTip;
    public Collider2D boyClickZone;
    public Collider2D girlClickZone;

    /// <summary>
    /// Filled by CreateBabyById at indices 0 to 4 (feet, arms, head), so it needs at least five
    /// slots.
    /// </summary>
    public BoneIK[] iKs;

    /// <summary>
    /// Counts limb targets that have arrived; the fifth opens the blanket stage.
    /// </summary>
    private int m_IKCompCount;

    public Transform particles;


    public Transform parentTrans; // 父节点
    private GameObject m_obj;
    public Vector3 v3 = new Vector3(-3.733f,-6.8f,0f);
    private int m_count;

    public Transform IKHead;
    public Transform IKFootL;
    public Transform IKFootR;
    public Transform IKAramL;
    public Transform IKAramR;

    /// <summary>
    /// Flips after every cry; it starts false, so the first cry uses the girl click zone.
    /// </summary>
    private bool m_CryBaby;
    private string m_cryVoicePath;

    ///////////////////////////////////////////////////////////////
    public IEnumerator Init()
    {
        // Default sprites come from the page's sprite cache; the blanket collider stays off so it
        // cannot be dragged until ShowBlanketTip.
        CreateBabyById();
        pillow.sprite = BasePageManager.cacheSprite["BedTime/Pillow/pillow_1.png"];
        bed.sprite = BasePageManager.cacheSprite["BedTime/Bed/bed_1.png"];
        blanket.sprite = BasePageManager.cacheSprite["BedTime/Blanket/blanket3_1.png"];
        blanket.GetComponent<SpriteDistanceTool>().usedSprite = BasePageManager.cacheSprite["BedTime/Blanket/blanket1_1.png"];
        blanket.GetComponent<Collider2D>().enabled = false;
        yield return new WaitForSeconds(0.1f);
        boy.GetComponentInChildren<Animator>().Play("newbreath");
    }

    private void CreateBabyById()
    {
        // Only ids 1 to 4 spawn a baby; any other id leaves m_obj null and skips the parenting and
        // IK setup below.
        switch (GameManager.Instance.curBabyId)
        {
            case 1:
                m_obj = GameObject.Instantiate(Resources.Load<GameObject>("blackboy"));
                break;
            case 2:
                m_obj = GameObject.Instantiate(Resources.Load<GameObject>("blackgirl"));
                break;
            case 3:
                m_obj = GameObject.Instantiate(Resources.Load<GameObject>("bcg002_whiteboy"));
                break;
            case 4:
                m_obj = GameObject.Instantiate(Resources.Load<GameObject>("bcg002_whitegirl"));
                break;
        }
        if (null != m_obj)
        {
            m_obj.transform.parent = parentTrans.transform;
            m_obj.transform.localScale = Vector3.one;
            m_obj.transform.localPosition = v3;
            m_obj.transform.GetComponent<Armature>().sortingOrder = 0;
            setIks("root/leg_l/foreleg_l", 0,IKFootL);
            setIks("root/leg_r/foreleg_r", 1, IKFootR);
            setIks("root/hip/body/arm_l", 2, IKAramL);
            setIks("root/hip/body/arm_r", 3, IKAramR);
            setIks("root/hip/body/face", 4, IKHead);
        }
    }

    private void setIks(string path, int index, Transform trans)
    {
        // Looks up the bone by its path under the spawned baby, binds it to the scene target and
        // stores it in iKs so later steps can find which bone a target drives.
        BoneIK boneIK = m_obj.transform.FindChild(path).GetComponent<BoneIK>();
        boneIK.targetIK = trans;
        iKs[index] = boneIK;
    }

    public void ShowIKDragTip()
    {
        dragTip.gameObject.SetActive(false);
        List<BoneIK> list = new List<BoneIK>();
        for (int i = 0; i < iKs.Length; i++)
        {
            BoneIK boneIK = iKs[i];
            if (boneIK && boneIK.targetIK && !dragTip.gameObject.activeSelf)
            {
                // SpriteDrag is destroyed when a target arrives, so finished limbs drop out here;
                // only targets not being dragged are candidates.
                SpriteDrag drag = boneIK.targetIK.GetComponent<SpriteDrag>();
                if (drag && drag.isDragging == false)
                {
                    list.Add(boneIK);
                }
            }
        }
        if (list.Count>0)
        {
            BoneIK boneIK = list[UnityEngine.Random.Range(0, list.Count)];
            dragTip.DOKill();
            dragTip.gameObject.SetActive(true);
            SpriteDragLine dragLine = boneIK.targetIK.GetComponent<SpriteDragLine>();
            dragTip.position = dragLine.dragStartPos.position;
            // The tip runs from the target's start to end marker three times, then picks again;
            // once no candidate is left the list is empty and the tip stays hidden.
            dragTip.DOMove(dragLine.dragEndPos.position, 1.0f).SetLoops(3).OnComplete(() =>
            {
                ShowIKDragTip();
            });
        }
    }
    public void OnSpriteDistanceToolArrived(SpriteDistanceTool tool)
    {
        AudioManager.Instance.PlaySoundEffect("Tools/comm_place");

        // Removing the collider and drag stops the arrived tool from being dragged again; Destroy
        // acts at the end of the frame, so tool is still readable below.
        Destroy(tool.GetComponent<Collider2D>());
        Destroy(tool.GetComponent<SpriteDrag>());

        SpriteDragLine dragLine = tool.GetComponent<SpriteDragLine>();
        Transform start = dragLine.dragStartPos;
        Transform end = dragLine.dragEndPos;

        Destroy(tool);
        start.DOMove(end.position, 0.2f);

        if (tool.gameObject == blanket.gameObject)
        {
            BlanketOver();
        }
        else
        {
            SpriteRenderer sr = start.GetComponentInChildren<SpriteRenderer>();
            sr.DOFade(0, 0.5f).OnComplete(() =>
            {
                // Removes the bone whose target is this start marker so the limb no longer follows
                // the destroyed object.
                for (int i = 0; i < iKs.Length; i++)
                {
                    BoneIK boneIK = iKs[i];
                    if (boneIK && boneIK.targetIK == start)
                        Destroy(boneIK);
                }
                Destroy(start.gameObject);
                Destroy(end.gameObject);

                // finish
                m_IKCompCount++;
                // Five is the number of IK targets set up in CreateBabyById; the fifth arrival
                // hides the limb tip and calls ShowBlanketTip half a second later.
                if (m_IKCompCount == 5)
                {
                    dragTip.gameObject.SetActive(false);
                    dragTip.DOKill();

                    Invoke("ShowBlanketTip", .5f);
                }
            });
        }
    }
    /////////////////////////////////////////////////////////////
    public void ShowBlanketTip()
    {
        blanket.GetComponent<Collider2D>().enabled = true;
        dragTip.gameObject.SetActive(true);
        dragTip.DOKill();
        SpriteDragLine dragLine = blanket.GetComponent<SpriteDragLine>();
        dragTip.position = dragLine.dragStartPos.position;
        // Loops without end (-1) until a later stage kills the tween.
        dragTip.DOMove(dragLine.dragEndPos.position, 1.0f).SetLoops(-1);
        blanket.GetComponent<SpriteDrag>().OnBeginDragAction += (obj) =>
        {
            // Once dragging begins, the blanket's box collider is resized to 4.4 by 3.3.
            obj.GetComponent<BoxCollider2D>().size = new Vector2(4.4f, 3.3f);
        };
    }
    void BlanketOver()
    {
        blanket.transform.DOScale(1f,0.5f);
        BedTimeManager.Instance.uiController.ShowFirstIconBar();
        // Returns the emotion widget to the spot saved in the UI controller's Awake, and 3 s is
        // passed to RandomCry as the base delay.
        BedTimeManager.Instance.uiController.emotionObj.DOAnchorPos(BedTimeManager.Instance.uiController.m_emotionPos, 1f);
        boy.GetComponentInChildren<Animator>().Play("sleep_breath_1");
        StartCoroutine(RandomCry(3f));
    }
    /////////////////////////////////////////////////////////////
    public IEnumerator RandomCry(float delay)
    {
        boyClickZone.enabled = false;
        girlClickZone.enabled = false;
        boy.GetComponentInChildren<Animator>().Play("sleep_breath_1");
        // Waits the base delay plus up to 5 s, e.g. 3 to 8 s after the blanket; both zones stay
        // off until then so the baby cannot be tapped early.
        yield return new WaitForSeconds(delay + Random.value * 5f);
        if(m_CryBaby)
        {
            boy.GetComponentInChildren<Animator>().Play("diapers_crying");
            boyClickZone.enabled = true;
            dragTip.gameObject.SetActive(true);
            dragTip.position = boyClickZone.transform.position - Vector3.up * 0.5f;
            dragTip.DOKill();
            dragTip.localScale = Vector3.one;
            dragTip.DOScale(0.85f, 0.5f).SetLoops(-1);
        }
        else
        {
            girlClickZone.enabled = true;
            dragTip.gameObject.SetActive(true);
            dragTip.position = girlClickZone.transform.position - Vector3.up * 0.5f;
            dragTip.DOKill();
            dragTip.localScale = Vector3.one;
            dragTip.DOScale(0.85f, 0.4f).SetLoops(-1);
        }
        m_CryBaby = !m_CryBaby;
        // Random.Range with ints excludes the upper bound, so the voice is upset_1, upset_2 or
        // upset_3; the path is kept so StopCrySound can stop that loop.
        m_cryVoicePath = "Voices/upset_" + Random.Range(1, 4);
        AudioManager.Instance.PlayMusic(m_cryVoicePath, loop: true, forceLoopAll: true);
        AudioManager.Instance.PlaySoundEffect("VO/bedroom/2 - Woops, somebody popped");
    }
    public void OnClickBaby(bool boyOrGirl)
    {
        // Both zones are turned off and the pulsing tip stopped before the diaper change starts
        // for the tapped side.
        dragTip.gameObject.SetActive(false);
        boyClickZone.enabled = false;
        girlClickZone.enabled = false;

        AudioManager.Instance.PlaySoundEffect("UI/button_common");

        dragTip.DOKill();

        dragTip.gameObject.SetActive(false);
        BedTimeManager.Instance.StartChangeDiaper(boyOrGirl);
    }
    public void StopCrySound()
    {
        AudioManager.Instance.StopMusicByPath(m_cryVoicePath);
    }
    /////////////////////////////////////////////////////////////
    public void ChangeBed(GameObject go)
    {
        // FlyIcon hands the icon's name suffix to the callback, so an icon named bed_3 loads
        // BedTime/Bed/bed_3.png.
        FlyIcon(go,
            bed.transform.position,
            (i) =>
            {
                string url = "BedTime/Bed/bed_" + i + ".png";
                StartCoroutine(LoadTextureAndReplace(url, bed));

                particles.FindChild("BedParticle").GetComponent<ParticleSystem>().Play();
                GamePageManager.gamePageInstance.PlayRandomSoundEffect();
            });
    }
    public void ChangePillow(GameObject go)
    {
        FlyIcon(go,
            pillow.transform.position,
            (i) =>
            {
                string url = "BedTime/Pillow/pillow_" + i + ".png";
                StartCoroutine(LoadTextureAndReplace(url, pillow));

                particles.FindChild("PillowParticle").GetComponent<ParticleSystem>().Play();
                GamePageManager.gamePageInstance.PlayRandomSoundEffect();
            });
    }
    public void ChangeToy(GameObject go)
    {
        FlyIcon(go,
            toy.transform.position,
            (i) =>
            {
                // The toy file name has no underscore: suffix 3 gives BedTime/Toy/toy3.png.
                string url = "BedTime/Toy/toy" + i + ".png";
                StartCoroutine(LoadTextureAndReplace(url, toy));

                particles.FindChild("ToyParticle").GetComponent<ParticleSystem>().Play();
                GamePageManager.gamePageInstance.PlayRandomSoundEffect();
                PlayToyAnim(false);
            });
    }

    public void PlayToyAnim(bool playSound)
    {
        // Plays a 0.4 s squash and stretch around scale 0.8: to 0.84 by 0.76, then 0.76 by 0.84,
        // then back to 0.8; nothing happens while the toy has no sprite.
        if(toy.sprite != null)
        {
            Sequence loopAnim = DOTween.Sequence();
            float amp = 0.04f;
            float toyOriScale = 0.8f;
            loopAnim.Append(toy.transform.DOScale(new Vector3(toyOriScale+amp, toyOriScale-amp,1), 0.15f));
            loopAnim.Append(toy.transform.DOScale(new Vector3(toyOriScale-amp, toyOriScale+amp,1), 0.15f));
            loopAnim.Append(toy.transform.DOScale(new Vector3(toyOriScale, toyOriScale,1), 0.1f));

            loopAnim.Play();
            
            if(playSound)
                AudioManager.Instance.PlayMusic("Tools/squeak");
        }
    }
    
    public void ChangeBlanket(GameObject go)
    {
        FlyIcon(go,
            blanket.transform.position,
            (i) =>
            {
                // The blanket1_ prefix matches the variant set as usedSprite in Init.
                string url = "BedTime/Blanket/blanket1_" + i + ".png";
                StartCoroutine(LoadTextureAndReplace(url, blanket));

                particles.FindChild("BlanketParticle").GetComponent<ParticleSystem>().Play();
                GamePageManager.gamePageInstance.PlayRandomSoundEffect();
            });
    }
    /////////////////////////////////////////////////////////////
    void FlyIcon(GameObject go, Vector3 target, Action<string> call = null, Action<string, bool> call2 = null)
    {
        // The index is everything after the first underscore in the icon's name; with no
        // underscore IndexOf gives -1, so the whole name is used.
        string index = go.name.Substring(go.name.IndexOf("_") + 1);
        Transform icon = Instantiate(go.transform.FindChild("Icon"));

        icon.SetParent(BedTimeManager.Instance.uiController.transform);
        icon.localScale = Vector3.one;
        icon.position = go.transform.position;
        // As first sibling under the UI controller, the flying copy is drawn behind the other UI
        // elements.
        icon.SetAsFirstSibling();
        icon.DOMove(target, 0.6f).OnComplete(() =>
        {
            if (call != null)
                call(index);

            if (call2 != null)
                call2(index, true);

            Destroy(icon.gameObject);
        });
        // Every fifth fly makes the baby happy and resets the count; otherwise Random.Range(1, 10)
        // gives 1 to 9, so 4 of 9 outcomes (even) lower the value and 5 of 9 raise it.
        m_count++;
        if (m_count >= 5)
        {
            m_count = 0;
            BedTimeManager.Instance.uiController.emotionbyBaby.GoToHappy();
        }
        else
        {
            int rand = Random.Range(1, 10);
            if (rand % 2 == 0)
            {
                BedTimeManager.Instance.uiController.emotionbyBaby.SubValue();
            }
            else
            {
                BedTimeManager.Instance.uiController.emotionbyBaby.AddValue();
            }
        }

        // Checked after each change, so the finish button is shown, and its slide restarted, each
        // time the value is 5 or more.
        if (BedTimeManager.Instance.uiController.emotionbyBaby.m_curEmotionValue >= 5)
        {
            BedTimeManager.Instance.uiController.ShowFinishBtn();
        }
    }
    IEnumerator LoadTextureAndReplace(string url, SpriteRenderer sr, Action<Texture2D> callBack = null)
    {
        WWW www = new WWW(FileUtil.streamingAssetPath + url);

        yield return www;
        if (www.isDone)
        {
            if (sr)
            {
                // Packed sprites share an atlas texture, and cached ones are shared by the page,
                // so only other unpacked ones have their texture and sprite destroyed. Otherwise
                // the reference is just dropped.
                if (sr.sprite && !sr.sprite.packed && sr.sprite.texture && !BasePageManager.cacheSprite.ContainsValue(sr.sprite))
                {
                    DestroyImmediate(sr.sprite.texture, false);
                    DestroyImmediate(sr.sprite, false);
                }
                else
                    sr.sprite = null;
            }
            if (www.error == null || www.error.Length == 0)
            {
                Texture2D t = www.textureNonReadable;
                t.wrapMode = TextureWrapMode.Clamp;
                if (sr)
                    sr.sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.one * .5f, 100);
                t.name = url;
                if (callBack != null)
                    callBack(t);
            }
            else if (callBack != null)
                callBack(null);
        }
        www.Dispose();
    }

    void OnDestroy()
    {
        // The path is set only once RandomCry has run, so before that there is no cry loop to
        // stop.
        if (!string.IsNullOrEmpty(m_cryVoicePath))
        {
            StopCrySound();
        }
    }

    public void OnClickSkip()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        // Stopping coroutines first keeps a pending RandomCry or texture load from firing after
        // the scene change begins.
        StopAllCoroutines();
        Loading l = Instantiate(Resources.Load<Loading>("Loading"));
        l.nextScene = "SelectLv";
    }

    void OnEnable()
    {
        // Added here and removed in OnDisable, so the handler is registered only while this object
        // is enabled.
        Messenger.AddListener("CAMERA_ABOUT", CameraAboutKaKa);
    }
    void OnDisable()
    {
        Messenger.RemoveListener("CAMERA_ABOUT", CameraAboutKaKa);
    }

    public void CameraAboutKaKa()
    {
        string[] action = new string[5] { "home_surprise", "home_play", "select_unhappy", "select_happy", "sr_play" };
        int index = Random.Range(0, action.Length);
        Animator ani = m_obj.GetComponentInChildren<Animator>();
        if (null == ani)
            return;
        int hash = Animator.StringToHash("bath_breath");
        int hash2 = Animator.StringToHash("eat_breath");
        int hash3 = Animator.StringToHash("dress_breath");
        int hash4 = Animator.StringToHash("diapers_breath");
        int hash5 = Animator.StringToHash("toy_breath");
        // Reacts only when layer 0 is in one of these five breath states, playing a random one of
        // the five actions; in any other state the message is ignored.
        int shortHash = ani.GetCurrentAnimatorStateInfo(0).shortNameHash;
        if (shortHash == hash || shortHash == hash2 || shortHash == hash3 || shortHash == hash4 || shortHash == hash5)
            ani.Play(action[index]);
    }
}
