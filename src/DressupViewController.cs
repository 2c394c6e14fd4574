/*
 * Builds the dressed baby and reacts to each clothing pick. On Start it instantiates one of four
 * baby prefabs chosen by GameManager's current id and takes the BodyPart from its "DressUpInfo"
 * child. Each Change method clones the picked icon, flies it to the matching body anchor and, on
 * arrival, applies the item through a BodyPart callback. It then plays a random reaction that can
 * raise or lower the emotion meter owned by the UI controller; the UI shows the finish button at
 * 5. Save copies the baby into a persistent per-gender slot, and a "CAMERA_ABOUT" message triggers
 * idle reactions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using Bone2D;

public class DressupViewController : MonoBehaviour
{
    public BodyPart boy;
    public BodyPart girl;

    public Transform boyClothPos;
    public Transform boyShoePos;
    public Transform boyHipPos;

    public Transform girlClothPos;
    public Transform girlShoePos;
    public Transform girlHipPos;

    public Transform boyParticles;
    public Transform girlParticls;

    Transform parentTrans;
    GameObject m_obj;
    public Transform boyTrans;
    public Transform girlTrans;
    /// <summary>
    /// Counts boy changes only; it makes every third boy change end in the happy reaction.
    /// </summary>
    int m_dressCount;

    void Start()
    {
        CreateBabyById();
    }
    void CreateBabyById()
    {
        // Odd ids are boys and even ids are girls. An id outside 1–4 leaves m_obj null, so nothing
        // is parented.
        switch (GameManager.Instance.curBabyId)
        {
            case 1:
                m_obj = Instantiate(Resources.Load<GameObject>("blackboy"));
                parentTrans = boyTrans;
                // This replaces whatever BodyPart was assigned in the inspector with the one on
                // the spawned prefab.
                boy = m_obj.transform.FindChild("DressUpInfo").GetComponent<BodyPart>();
                break;
            case 2:
                m_obj = Instantiate(Resources.Load<GameObject>("blackgirl"));
                parentTrans = girlTrans;
                girl = m_obj.transform.FindChild("DressUpInfo").GetComponent<BodyPart>();
                break;
            case 3:
                m_obj = Instantiate(Resources.Load<GameObject>("bcg002_whiteboy"));
                parentTrans = boyTrans;
                boy = m_obj.transform.FindChild("DressUpInfo").GetComponent<BodyPart>();
                break;
            case 4:
                m_obj = Instantiate(Resources.Load<GameObject>("bcg002_whitegirl"));
                parentTrans = girlTrans;
                girl = m_obj.transform.FindChild("DressUpInfo").GetComponent<BodyPart>();
                break;
        }
        if (null != m_obj)
        {
            m_obj.transform.parent = parentTrans.transform;
            m_obj.transform.localScale = Vector3.one;
            m_obj.transform.localPosition = Vector3.zero;
            // A sorting order of 0 puts the baby on the base render layer.
            m_obj.transform.GetComponent<Armature>().sortingOrder = 0;
        }
    }
    public void ChangeBoyCoth(GameObject go)
    {
        // Only cloth and hip picks clear the cloth toggles; shoe and one-piece picks leave them as
        // they are.
        DressupManager.Instance.uiController.ClearTogglesState();
       
        FlyIcon(go, boyClothPos.position, boy.ChangeBoyCloth, null, boyParticles.FindChild("ClothParticle").GetComponent<ParticleSystem>());
        BoyPlayAnim();
    }

    public void ChangeBoyShoe(GameObject go)
    {        
        FlyIcon(go, boyShoePos.position, boy.ChangeBoyShoe, null, boyParticles.FindChild("ShoeParticle").GetComponent<ParticleSystem>());
        BoyPlayAnim();
    }

    public void ChangeBoyOnepiece(GameObject go)
    {
        FlyIcon(go, boyClothPos.position, boy.ChangeBoyOnepiece, null, boyParticles.FindChild("OnePieceParticle").GetComponent<ParticleSystem>());
        BoyPlayAnim();
    }

    public void ChangeBoyHip(GameObject go)
    {
        DressupManager.Instance.uiController.ClearTogglesState();
        
        FlyIcon(go, boyHipPos.position, boy.ChangeBoyHip, null, boyParticles.FindChild("PantParticle").GetComponent<ParticleSystem>());
        BoyPlayAnim();
    }

    public void ChangeGirlCoth(GameObject go)
    {
        DressupManager.Instance.uiController.ClearTogglesStateByGril();
 
        // Girl cloth and hip use the two-argument callback, which FlyIcon calls with true; the
        // other girl items use the one-argument form.
        FlyIcon(go, girlClothPos.position, null, girl.ChangeGirlCloth, girlParticls.FindChild("ClothParticle").GetComponent<ParticleSystem>());
        GirlPlayAnim();
    }

    public void ChangeGirlShoe(GameObject go)
    {
        FlyIcon(go, girlShoePos.position, girl.ChangeGirlShoe, null, girlParticls.FindChild("ShoeParticle").GetComponent<ParticleSystem>());
        GirlPlayAnim();
    }

    public void ChangeGirlOnepiece(GameObject go)
    {
        FlyIcon(go, girlClothPos.position, girl.ChangeGirlOnepiece, null, girlParticls.FindChild("OnePieceParticle").GetComponent<ParticleSystem>());
        GirlPlayAnim();
    }

    public void ChangeGirlHip(GameObject go)
    {
        DressupManager.Instance.uiController.ClearTogglesStateByGril();
  
        FlyIcon(go, girlHipPos.position, null, girl.ChangeGirlHip, girlParticls.FindChild("PantParticle").GetComponent<ParticleSystem>());
        GirlPlayAnim();
    }

    void BoyPlayAnim()
    {
        var anim = boyTrans.GetComponentInChildren<Animator>();

        string[] clips = new string[]
            {"dressup_1", "dressup_unhappy", "dressup_happy"};

        // With Random.value in [0, 1], above 0.8 gives the unhappy clip, 0.6 to 0.8 the happy
        // clip, and the rest the plain clip.
        var ran = Random.value;

        int index = 0;
        if (ran > .8f)  // 0.2
            index = 1;
        else if (ran > .6f) // 0.2
            index = 2;
        // 0.6 概率播 普通动画

        m_dressCount++;
        // Trace: the first two changes are random, then the third forces happy via GoToHappy and
        // resets the count to 0, so the cycle repeats.
        if (m_dressCount < 3)
        {
            if (index == 0)
            {
                GamePageManager.gamePageInstance.PlayRandomSound();
            }
            else if (index == 1)
            {
                DressupManager.Instance.uiController.emotionbyBaby.SubValue();
                // The integer overload of Random.Range excludes its upper bound, so this picks
                // clip 1, 2 or 3.
                GamePageManager.gamePageInstance.PlayAudio("Voices/Baby angry " + Random.Range(1, 4), true);
            }
            else if (index == 2)
            {
                DressupManager.Instance.uiController.emotionbyBaby.AddValue();
                GamePageManager.gamePageInstance.PlayAudio("Voices/laughing_" + Random.Range(1, 4), true);
            }
            anim.Play(clips[index]);
        }
        else
        {
            m_dressCount = 0;
            DressupManager.Instance.uiController.emotionbyBaby.GoToHappy();
            GamePageManager.gamePageInstance.PlayAudio("Voices/laughing_" + Random.Range(1, 4), true);
            anim.Play(clips[2]);
        }
        // The check runs after every change, so the finish button appears as soon as the meter
        // reaches 5 by either path.
        if (DressupManager.Instance.uiController.emotionbyBaby.m_curEmotionValue >= 5)
        {
            DressupManager.Instance.uiController.ShowFinishBtn();
        }
    }

    void GirlPlayAnim()
    {
        var anim = girlTrans.GetComponentInChildren<Animator>();

        string[] clips = new string[]
            {"dressup_1", "dressup_unhappy", "dressup_happy"};

        var ran = Random.value;

        int index = 0;
        if (ran > .8f)  // 0.2
            index = 1;
        else if (ran > .6f) // 0.2
            index = 2;
        // 0.6 概率播 普通动画

        if (index == 0)
        {
            // Unlike the boy path, there is no counter here, so every girl change gets a random
            // reaction.
            GamePageManager.gamePageInstance.PlayRandomSound();
        }
        else if (index == 1)
        {
            DressupManager.Instance.uiController.emotionbyBaby.SubValue();
            GamePageManager.gamePageInstance.PlayAudio("Voices/Baby angry " + Random.Range(1, 4), true);
        }
        else if (index == 2)
        {
            DressupManager.Instance.uiController.emotionbyBaby.AddValue();
            GamePageManager.gamePageInstance.PlayAudio("Voices/laughing_" + Random.Range(1, 4), true);
        }

        anim.Play(clips[index]);
        if (DressupManager.Instance.uiController.emotionbyBaby.m_curEmotionValue >= 5)
        {
            DressupManager.Instance.uiController.ShowFinishBtn();
        }
    }

    void FlyIcon(GameObject go, Vector3 target, System.Action<string> call = null, System.Action<string, bool> call2 = null, ParticleSystem particle = null)
    {
        // The item key is the text after the first underscore; for example, "Cloth_12" gives "12".
        // A name with no underscore gives IndexOf -1, so the whole name is used.
        var index = go.name.Substring(go.name.IndexOf("_") + 1);

        var icon = Instantiate(go.transform.FindChild("Icon")) as Transform;
        icon.SetParent(DressupManager.Instance.uiController.transform);
        icon.localScale = Vector3.one;
        icon.position = go.transform.position;
        // As the first sibling, the flying clone is drawn behind the rest of the UI controller's
        // children.
        icon.SetAsFirstSibling();

        // The item is applied only on arrival after 0.6 s; the clone is then destroyed and the
        // particle and a random sound play.
        icon.DOMove(target, .6f).OnComplete(() =>
        {
            if (call != null)
                call(index);
            if (call2 != null)
                call2(index, true);
            Destroy(icon.gameObject);

            if (particle)
                particle.Play();

            GamePageManager.gamePageInstance.PlayRandomSoundEffect();
        });
    }

    public IEnumerator Save()
    {
        // Only the slot of the chosen baby's gender (ids 1 and 3 are boys) is replaced; the other
        // slot keeps its saved baby. The replaced copy is destroyed so one per slot persists
        // across scene loads.
        bool isBoy = GameManager.Instance.curBabyId == 1 || GameManager.Instance.curBabyId == 3;
        if (isBoy && GameManager.Instance.savedBoy)
        {
            Destroy(GameManager.Instance.savedBoy);
        }
        if (!isBoy && GameManager.Instance.savedGirl)
        {
            Destroy(GameManager.Instance.savedGirl);
        }

        // save boy
        GameObject newBoy = null, newGirl = null;
        if (isBoy)
        {
            newBoy = Instantiate(m_obj);
            // The copy is parked far off screen at (3000, 3000) and marked DontDestroyOnLoad so it
            // survives the switch to "SelectLv".
            newBoy.transform.position = new Vector3(3000, 3000, 0);
            GameManager.Instance.savedBoy = newBoy;
            DontDestroyOnLoad(newBoy);

            newBoy.GetComponentInChildren<Animator>().Play("breath");
        }

        // save girl
        else
        {
            newGirl = Instantiate(m_obj);
            newGirl.transform.position = new Vector3(3000, 3000, 0);
            GameManager.Instance.savedGirl = newGirl;
            DontDestroyOnLoad(newGirl);

            newGirl.GetComponentInChildren<Animator>().Play("breath");
        }

        // The copy stays active for 0.1 s with "breath" playing, then it is deactivated.
        yield return new WaitForSeconds(.1f);

        if (newBoy) newBoy.SetActive(false);
        if (newGirl) newGirl.SetActive(false);
    }

    void OnEnable()
    {
        // Subscribing in OnEnable and removing in OnDisable keeps the handler registered only
        // while this object is enabled.
        Messenger.AddListener("CAMERA_ABOUT", CameraAboutKaKa);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("CAMERA_ABOUT", CameraAboutKaKa);
    }

    public void CameraAboutKaKa()
    {
        string[] clips = new string[]
            {"home_surprise", "home_play", "select_unhappy", "select_happy","sr_play"};

        // The integer overload returns 0 to 4, one index for each of the five clips.
        var ran = Random.Range(0, clips.Length);
        var anim = m_obj.GetComponentInChildren<Animator>();
        if (null == anim)
        {
            return;
        }
        int nn_bath = Animator.StringToHash("bath_breath");
        int nn_eat = Animator.StringToHash("eat_breath");
        int nn_dress = Animator.StringToHash("dress_breath");
        int nn_diapers = Animator.StringToHash("diapers_breath");
        int nn_toy = Animator.StringToHash("toy_breath");
        // A reaction plays only when base layer 0 is in one of the five breath states; other
        // animations are not interrupted.
        int currentHash = anim.GetCurrentAnimatorStateInfo(0).shortNameHash;
        if (currentHash == nn_bath || currentHash == nn_eat || currentHash == nn_dress || currentHash == nn_diapers ||
            currentHash == nn_toy)
        {
            anim.Play(clips[ran]);
        }
    }
}
