/*
 * Drives the level-select map: Init may show a rating popup, spawns the chosen baby prefab, and
 * reads saved emotion and level progress from PlayerPrefs. GetEmotionValue picks the baby's happy
 * or unhappy animation, moves the emotion bar by the change since the last visit, and greys,
 * restores or fades in level icons according to the saved level. Those same level steps set the
 * per-level click flags that OnDown checks. A tap bounces the icon, plays voice lines, clears the
 * flag and starts GoToNextScene, which spawns a Loading object naming the scene. Update watches
 * the baby's Animator so a laugh or cry plays once each time a mood starts.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using Bone2D;

public class SelectLvManager : GamePageManager {

    /// <summary>
    /// Animator state hashes compared against shortNameHash in Update: m_hash and m_hash1 start a
    /// mood sound, while m_hash3 and m_hash2 re-arm the happy and unhappy sounds.
    /// </summary>
    private int m_hash = Animator.StringToHash("lv_happy");
    private int m_hash1 = Animator.StringToHash("lv_unhappy");
    private int m_hash2 = Animator.StringToHash("lv_breath1");
    private int m_hash3 = Animator.StringToHash("lv_breath2");

    public Transform playBearTrans;
    public Transform babyTrans;
    public GameObject parentObj;
    /// <summary>
    /// Baby instance spawned by CreateBabyById; it stays null for an unknown baby id, and the mood
    /// code checks for that.
    /// </summary>
    GameObject m_obj;

    public Image bar;

    public Armature m_lv2M;
    public Armature m_lv3M;
    public Armature m_lv4M;
    public Armature m_lv5M;

    public ParticleSystem m_lv2P;
    public ParticleSystem m_lv3P;
    public ParticleSystem m_lv4P;
    public ParticleSystem m_lv5P;
    public ParticleSystem m_lv6P;

    public SpriteRenderer m_lv6S;
    public Armature m_lv6Ar;

    /// <summary>
    /// Per-level tap gates: OnDown only loads a scene while the matching flag is true, then clears
    /// it so repeated taps do nothing. Level 1 is opened in Init, levels 2 to 6 in GetEmotionValue.
    /// </summary>
    bool m_isClickLv1;
    bool m_isClickLv2;
    bool m_isClickLv3;
    bool m_isClickLv4;
    bool m_isClickLv5;
    bool m_isClickLv6;

    /// <summary>
    /// Animator of the spawned baby, read every frame by Update.
    /// </summary>
    Animator m_aniThe;

    public SelectLvUIController selectLvUiController;

    public GameObject obj1;
	public GameObject obj2;
	public GameObject obj3;
	public GameObject obj4;
	public GameObject obj5;
	public GameObject obj6;

    protected override void Init()
    {
        // The popup shows only while "rateUsOk" is still 0. Once the "rateUs" counter reaches 6 it
        // is reset to 0 and the popup is parented to the Canvas-tagged object, at unit scale and
        // centred.
        int rateUsOk = PlayerPrefs.GetInt("rateUsOk", 0);
        if (rateUsOk == 0) {
            int openCount = PlayerPrefs.GetInt("rateUs", 0);
            if(openCount>=6) {
                PlayerPrefs.SetInt("rateUs", 0);
                RateUsPopUp popUp = Instantiate<RateUsPopUp>(Resources.Load<RateUsPopUp>("RateUsPopUp"));
                popUp.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
                popUp.transform.localScale = Vector3.one;
                popUp.transform.localPosition = Vector3.zero;
            }
        }
		
        m_isClickLv1 = true;

        // The baby must exist before GetEmotionValue, which plays a mood animation on m_obj.
        CreateBabyById();
        playBearTrans.GetComponent<Animator>().Play("toy_bear_unhappy");
        GetEmotionValue();
    }

    protected override void OnLoadingRemoved()
    {
		ModuleManager.Instance.EnterModule ("dailycare1.0_map",false);
    }

    /// <summary>
    /// Ids 1 to 4 each load one prefab from Resources. Any other id leaves m_obj unset, so
    /// parenting and the Animator lookup are skipped.
    /// </summary>
    void CreateBabyById()
    {
        switch (GameManager.Instance.curBabyId)
        {
            case 1:
                m_obj = (GameObject)Instantiate(Resources.Load<GameObject>("blackboy"));
                break;
            case 2:
                m_obj = (GameObject)Instantiate(Resources.Load<GameObject>("blackgirl"));
                break;
            case 3:
                m_obj = (GameObject)Instantiate(Resources.Load<GameObject>("bcg002_whiteboy"));
                break;
            case 4:
                m_obj = (GameObject)Instantiate(Resources.Load<GameObject>("bcg002_whitegirl"));
                break;
        }
        if (null != m_obj)
        {
            m_obj.transform.parent = parentObj.transform;
            m_obj.transform.localScale = Vector3.one;
            m_obj.transform.localPosition = Vector3.zero;
			// Sorting order 0 places the baby's armature at the base layer.
			m_obj.transform.GetComponent<Armature>().sortingOrder = 0;
            m_aniThe = m_obj.GetComponent<Animator>();
        }
    }

    void OnDown(SpriteLayerInputManager.TouchEvent evt)
    {
        if(evt.pressObject==null)
        {
            return;
        }
        // Icons LV1 to LV5 bounce their child named "1" around a base scale of 1. LV6 bounces its
        // own transform around 1.2.
        Transform evtTran = evt.pressObject.transform.FindChild("1");
        float s = 1f;
        if (evt.pressObject.name.Equals("LV6"))
        {
            evtTran = evt.pressObject.transform;
            s = 1.2f;
        }
        Sequence mSequence = DOTween.Sequence();
        mSequence = DOTween.Sequence();
        // Squash and stretch over 0.55 s, shown for base 1: (1.25, 0.75), then (0.75, 1.25), then
        // back to (1, 1).
        mSequence.Append(evtTran.DOScale(new Vector3(s + .25f, s - .25f, 1), .2f));
        mSequence.Append(evtTran.DOScale(new Vector3(s - .25f, s + .25f, 1), .2f));
        mSequence.Append(evtTran.DOScale(new Vector3(s, s, 1), .15f));

        mSequence.Play();
        AudioManager.Instance.PlaySoundEffect("UI/button_common", 1f, 0f);
        // The tapped object's name picks both the voice line and the scene name handed to the
        // loader.
        switch(evt.pressObject.name)
        {
            
            case "LV1":
                if(m_isClickLv1)
                {
                    AudioManager.Instance.PlaySoundEffect("VO/map/map bath", 1f, 0f);
                    StartCoroutine(GoToNextScene("Bath"));
                    m_isClickLv1 = false;
                }
                break;
            case "LV2":
                if (m_isClickLv2)
                {
                    AudioManager.Instance.PlaySoundEffect("VO/map/map kitchen", 1f, 0f);
                    StartCoroutine(GoToNextScene("Feed"));
                    m_isClickLv2 = false;
                }
                break;
            case "LV3":
                if (m_isClickLv3)
                {
                    AudioManager.Instance.PlaySoundEffect("VO/map/map dress up", 1f, 0f);
                    StartCoroutine(GoToNextScene("Dressup"));
                    m_isClickLv3 = false;
                }
                break;
            case "LV4":
                if (m_isClickLv4)
                {
                    AudioManager.Instance.PlaySoundEffect("VO/map/map sleep", 1f, 0f);
                    StartCoroutine(GoToNextScene("BedTime"));
                    m_isClickLv4 = false;
                }
                break;
            case "LV5":
                if (m_isClickLv5)
                {
                    AudioManager.Instance.PlaySoundEffect("VO/map/map diaper change", 1f, 0f);
                    StartCoroutine(GoToNextScene("care"));
                    m_isClickLv5 = false;
                }
                break;
            case "LV6":
                if (m_isClickLv6)
                {
                    AudioManager.Instance.PlaySoundEffect("VO/map/map play", 1f, 0f);
                    StartCoroutine(GoToNextScene("Toy"));
                    m_isClickLv6 = false;
                }
                break;
        }
    }

    /// <summary>
    /// The one-second delay lets the bounce and voice play. If a Loading object already exists, no
    /// second one is spawned, so only one scene change starts.
    /// </summary>
    IEnumerator GoToNextScene(string sceneName)
    {
        yield return new WaitForSeconds (1f);
        if (FindObjectOfType<Loading>() != null) yield break;
		Loading loading = (Loading)Instantiate (Resources.Load <Loading>("Loading"));
        loading.nextScene = sceneName;
    }

    public void GetEmotionValue()
    {
        // The branches below are chosen by the isFirstInGmae flag: the first visit sets the bar
        // straight to the saved value less time decay, and later visits animate from the previous
        // value to the saved one.
        selectLvUiController.emotionProgress.m_isInit=true;
        int emotionValue = PlayerPrefs.GetInt("emotionByNew", GameManager.Instance.NEW_EMOTION_MIN_VALUE);
        if (GameManager.Instance.isFirstInGmae)
        {
            // Ticks are 100 ns units, so Ticks × 1e-7 gives seconds and dividing by 60 gives whole
            // minutes.
            float times = (int)(System.DateTime.Now.Ticks * 0.0000001f / 60f);
            int historyTimes = PlayerPrefs.GetInt("emotionTime", (int)times);
            // The decay is one point per 50 minutes since the stored "emotionTime" (/5 then /10,
            // both integer division). For example, 120 minutes gives 120/5 = 24, then 24/10 = 2
            // points.
            int jianTimes = Mathf.Abs((int)times - historyTimes) / 5 / 10;
            emotionValue -= jianTimes;
            // A value at or below the minimum is stored as 0, not as the minimum.
            if (emotionValue <= GameManager.Instance.NEW_EMOTION_MIN_VALUE)
            {
                emotionValue = 0;
            }
            GameManager.Instance.newEmotionValue = emotionValue;
            selectLvUiController.emotionProgress.ValueByAwalys(emotionValue);

                
            GameManager.Instance.isFirstInGmae = false;
        }
        else
        {
            selectLvUiController.emotionProgress.ValueByAwalys(GameManager.Instance.newEmotionValue);
            // The bar shows the previous value first. After 1.5 s it is moved up or down by the
            // difference, and the previous value is then updated so the next visit compares
            // against this one.
            if (GameManager.Instance.newEmotionValue > emotionValue)
            {//使用完游戏回到选关侧，数值下降就母婴亲情度减少
              
                StartCoroutine(SubEmotionAbout(GameManager.Instance.newEmotionValue - emotionValue));
            }if (GameManager.Instance.newEmotionValue < emotionValue)
            {//使用完游戏回到选关侧，数值上涨就母婴亲情度增加
                
                StartCoroutine(AddEmotionAbout(emotionValue-GameManager.Instance.newEmotionValue));
            }
            GameManager.Instance.newEmotionValue = emotionValue;
            

        }
        // Integer midpoint of the range; a maximum of 99 gives 50. Values below it play the
        // unhappy animation.
        int middleValue = (GameManager.Instance.NEW_EMOTION_MAX_VALUE +1) / 2;


        
        if (emotionValue <middleValue)
        {
            if(null!=m_obj)
            {
                m_obj.GetComponent<Animator>().Play("lv_unhappy");
            }
        }
        else
        {
            if (null != m_obj)
            {
                m_obj.GetComponent<Animator>().Play("lv_happy");
            }
        }
        // For saved level n from 1 to 5, levels up to n stay tappable, earlier icons are set
        // straight to full colour, and the newest one fades in. Level 0 dims every locked icon to
        // 100/255 grey, and level 6 shows all icons at full colour.
        int curLv = PlayerPrefs.GetInt("MyLv", 0);
        switch(curLv)
        {
            case 0:
                m_lv2M.color = new Color(100f/255f, 100f / 255f, 100f / 255f);
                m_lv3M.color = new Color(100f / 255f, 100f / 255f, 100f / 255f);
                m_lv4M.color = new Color(100f / 255f, 100f / 255f, 100f / 255f);
                m_lv5M.color = new Color(100f / 255f, 100f / 255f, 100f / 255f);
                m_lv6Ar.color = new Color(100f / 255f, 100f / 255f, 100f / 255f);
                m_lv6S.color = new Color(100f / 255f, 100f / 255f, 100f / 255f);
                break;
            case 1: 
                StartCoroutine(LvUnlockBy2To5(m_lv2P, m_lv2M));
                m_isClickLv2 = true;
                break;
            case 2: 
                UnLockLv(m_lv2M);
                StartCoroutine(LvUnlockBy2To5(m_lv3P, m_lv3M));
                m_isClickLv3 = true;
                m_isClickLv2 = true;
                break;
            case 3:
                UnLockLv(m_lv2M);
                UnLockLv(m_lv3M);
                m_isClickLv4 = true;
                m_isClickLv3 = true;
                m_isClickLv2 = true;
                StartCoroutine(LvUnlockBy2To5(m_lv4P, m_lv4M));
                break; 
            case 4: 
                UnLockLv(m_lv2M);
                UnLockLv(m_lv3M);
                UnLockLv(m_lv4M);
                m_isClickLv5 = true;
                m_isClickLv4 = true;
                m_isClickLv3 = true;
                m_isClickLv2 = true;
                StartCoroutine(LvUnlockBy2To5(m_lv5P, m_lv5M));
                 break;
            case 5:
                UnLockLv(m_lv2M);
                UnLockLv(m_lv3M);
                UnLockLv(m_lv4M);
                UnLockLv(m_lv5M);
                m_isClickLv6 = true;
                m_isClickLv5 = true;
                m_isClickLv4 = true;
                m_isClickLv3 = true;
                m_isClickLv2 = true;
                StartCoroutine(LvUnlockBy6());
                break;
            case 6:
                UnLockLv(m_lv2M);
                UnLockLv(m_lv3M);
                UnLockLv(m_lv4M);
                UnLockLv(m_lv5M);
                m_isClickLv6 = true;
                m_isClickLv5 = true;
                m_isClickLv4 = true;
                m_isClickLv3 = true;
                m_isClickLv2 = true;
                m_lv6Ar.color = new Color(1, 1, 1);
                m_lv6S.color = new Color(1, 1, 1);
                break;
        }

    }

    /// <summary>
    /// The 1.5 s wait lets the bar appear at its old value before the change is applied.
    /// </summary>
    IEnumerator AddEmotionAbout(int value)
    {
        yield return new WaitForSeconds(1.5f);
        selectLvUiController.emotionProgress.valueAddByAwalys(value);
    }

    IEnumerator SubEmotionAbout(int value)
    {
        yield return new WaitForSeconds(1.5f);
        selectLvUiController.emotionProgress.valueSubByAwalys(value);
    }

    /// <summary>
    /// Moves curValue one step toward targetValue every 0.1 s and writes curValue/100 as the bar
    /// fill. The flag must point toward the target (1 to rise), because it stops only on an exact
    /// match.
    /// </summary>
    IEnumerator PlayBabyPlay(int targetValue, int curValue, int flag)
    {
        yield return new WaitForSeconds(0.1f);
        if (flag == 1)
           curValue += 1;
        else
            curValue -= 1;
        bar.fillAmount = curValue / 100f;
        GameManager.Instance.emotionProValue = bar.fillAmount;
        Debug.LogError("amount" + bar.fillAmount);
        Debug.LogError("curValue" + curValue+"===="+"targetValue"+targetValue);
        if (curValue!= targetValue) //进度条变动
        {
            StartCoroutine(PlayBabyPlay(targetValue, curValue, flag));
        }
        
    }

    /// <summary>
    /// Fades an icon to white one 1/255 step per call, with a wait of at least 0.01 s between
    /// calls. Starting from the 100/255 grey, that takes 155 steps. On reaching 255 it plays the
    /// unlock sound and the particle system.
    /// </summary>
    IEnumerator LvUnlockBy2To5(ParticleSystem system,Armature mat)
    {
        yield return new WaitForSeconds(0.01f);
        // Truncating r × 255 to int means a colour already at 1 gives 255 and ends the fade at
        // once, without sound or particles.
        int value = (int)(mat.color.r*255);
        if (value < 255)
        {
            value++;
            if (value >= 255)
            {
                value = 255;
            }
            mat.color = new Color(((float)value) / 255f, ((float)value) / 255f, ((float)value) / 255f);
            if (value == 255)
            {
                AudioManager.Instance.PlaySoundEffect("Tools/particle", 1f, 0f);
                system.Play();
            }
            else
            {

                StartCoroutine(LvUnlockBy2To5(system, mat));
            }
        }
    }
    void UnLockLv(Armature mat)
    {
        mat.color =new Color(1, 1, 1);
    }
    /// <summary>
    /// Same fade as LvUnlockBy2To5, applied to both the armature and the sprite of level 6. At the
    /// end it saves "MyLv" as 6, so later visits take the static full-colour branch.
    /// </summary>
    IEnumerator LvUnlockBy6()
    {
        yield return new WaitForSeconds(0.01f);
        int value = (int)(m_lv6Ar.color.r * 255);
        if (value < 255)
        {
            value++;
            if (value >= 255)
            {
                value = 255;
            }
            m_lv6Ar.color = new Color(((float)value) / 255f, ((float)value) / 255f, ((float)value) / 255f);
            m_lv6S.color= new Color(((float)value) / 255f, ((float)value) / 255f, ((float)value) / 255f);
            if (value == 255)
            {
                AudioManager.Instance.PlaySoundEffect("Tools/particle", 1f, 0f);
                m_lv6P.Play();
                PlayerPrefs.SetInt("MyLv", 6);
            }
            else
            {
                StartCoroutine(LvUnlockBy6());
            }
        }
    }

    /// <summary>
    /// One-shot latches: each mood sound plays once on entering its state and is re-armed only when
    /// the matching breath state is reached.
    /// </summary>
    private  bool m_ishappying = false;
    private bool m_isunhappying = false;

    void Update()
    {
        if (m_aniThe.GetCurrentAnimatorStateInfo(0).shortNameHash == m_hash && !m_ishappying)
        {
            AudioManager.Instance.PlaySoundEffect("Voices/laughing_2", 1f, 0f);
            m_ishappying = true;
        }

        if (m_aniThe.GetCurrentAnimatorStateInfo(0).shortNameHash == m_hash3 && m_ishappying)
        {
            m_ishappying = false;
        }

        if (m_aniThe.GetCurrentAnimatorStateInfo(0).shortNameHash == m_hash1 && !m_isunhappying)
        {
            AudioManager.Instance.PlaySoundEffect("Voices/Baby angry 1", 1f, 0f);
            m_isunhappying = true;
        }

        if (m_aniThe.GetCurrentAnimatorStateInfo(0).shortNameHash == m_hash2 && m_isunhappying)
        {
            m_isunhappying = false;
        }
    }
}
