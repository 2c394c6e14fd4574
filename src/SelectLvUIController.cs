/*
 * Holds the emotion progress bar that SelectLvManager reads and animates.
 */
using UnityEngine;

public class SelectLvUIController : MonoBehaviour {

    /// <summary>
    /// 进度条
    /// </summary>
    public EmotionProgress emotionProgress;

    void Start () {
	}
	
	void Update () {
	}
}
