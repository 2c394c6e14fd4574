using UnityEngine;

/// <summary>
/// Session state shared by every page. Made on first use and kept across scene loads.
/// </summary>
public class GameManager : MonoBehaviour
{
    static GameManager s_instance;

    public static GameManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                var go = new GameObject("GameManager");
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<GameManager>();
            }
            return s_instance;
        }
    }

    /// <summary>1 blackboy, 2 blackgirl, 3 bcg002_whiteboy, 4 bcg002_whitegirl.</summary>
    public int curBabyId = 1;
    /// <summary>Mood, one of the gauge marks 0..9.</summary>
    public int newEmotionValue;
    public int NEW_EMOTION_MIN_VALUE = 0;
    public int NEW_EMOTION_MAX_VALUE = 9;
    public int EMOTION_MAX_VALUE = 9;
    /// <summary>True until the map has been entered once in this run.</summary>
    public bool isFirstInGmae = true;
    public float emotionProValue;
    /// <summary>True while stickers can be dragged; false while the pen draws.</summary>
    public bool m_isCanDoit = true;
    public GameObject savedBoy;
    public GameObject savedGirl;
}
