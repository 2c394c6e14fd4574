/*
 * Makes this object visible and bobs it 0.1 units up and down every half second, forever.
 */
using UnityEngine;
using DG.Tweening;

public class ArrowMove : MonoBehaviour {
    void Start()
    {
        gameObject.SetActive(true);
        float a = gameObject.transform.position.y;
        gameObject.transform.DOMoveY(a + 0.1f, 0.5f).SetLoops(-1, LoopType.Yoyo);
    }

    void Update()
    {
    }
}
