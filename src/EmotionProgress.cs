/*
 * Moves a UI pointer between ten marks, p1 to p10, standing for an emotion level 0 to 9, with
 * m_curEmotionValue as the current index into m_pointerList. Init snapshots the marks' world
 * positions. The add methods read m_pointerList.Count without a null check, so Init must run
 * before them. Moves either snap the pointer or tween only its Y, and each move first kills any
 * running pointer tween. Random targets come from the integer UnityEngine.Random.Range, which
 * excludes its upper bound.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class EmotionProgress : MonoBehaviour
{
    public Image pointer;
    public RectTransform p1;
    public RectTransform p2;
    public RectTransform p3;
    public RectTransform p4;
    public RectTransform p5;
    public RectTransform p6;
    public RectTransform p7;
    public RectTransform p8;
    public RectTransform p9;
    public RectTransform p10;

    /// <summary>
    /// World positions in mark order, with index 0 as p1; they are refreshed only when Init runs.
    /// </summary>
    private List<Vector3> m_pointerList;

    public int m_curEmotionValue;
    /// <summary>
    /// Set by UnHappLimite and never cleared in this class, so that method acts at most once per
    /// component.
    /// </summary>
    private bool m_isPlay;

    /// <summary>
    /// If this is set before Start, Start skips Init and the random starting value.
    /// </summary>
    public bool m_isInit;

    private void Start()
    {
        if(!m_isInit)
        {
            Init();
            InitEmotionValue();
        }
    }

    public void Init()
    {
        m_pointerList = new List<Vector3>();
        m_pointerList.Clear();
        m_pointerList.Add(p1.position);
        m_pointerList.Add(p2.position);
        m_pointerList.Add(p3.position);
        m_pointerList.Add(p4.position);
        m_pointerList.Add(p5.position);
        m_pointerList.Add(p6.position);
        m_pointerList.Add(p7.position);
        m_pointerList.Add(p8.position);
        m_pointerList.Add(p9.position);
        m_pointerList.Add(p10.position);
    }

    public void ValueByAwalys(int value)
    {
        // Rerunning Init refreshes the positions, so this works even when Start was skipped.
        Init();
        if (value < 0 || value > 9)
        {
            return;
        }
        m_curEmotionValue = value;
        if (value >= 0 && m_pointerList != null && value < m_pointerList.Count)
        {
            Vector3 target = m_pointerList[value];
            pointer.transform.DOKill();
            pointer.transform.position = target;
        }
    }

    public void valueSubByAwalys(int value = 1)
    {
        var curValue = m_curEmotionValue;
        // Clamped at 0, but the tween below still lasts value seconds: current 1 minus 3 takes 3
        // seconds to reach mark 0.
        var targetValue = curValue - value;
        if (targetValue <= 0)
        {
            targetValue = 0;
        }
        m_curEmotionValue = targetValue;
        if (targetValue >= 0 && m_pointerList != null && targetValue < m_pointerList.Count)
        {
            pointer.transform.DOKill();
            pointer.transform.DOMoveY(m_pointerList[targetValue].y, value);
        }
    }

    public void valueAddByAwalys(int value = 1)
    {
        var curValue = m_curEmotionValue;
        var targetValue = curValue + value;
        // Clamped at the last index: current 8 plus 3 gives 11, which is stored as 9.
        if (targetValue >= m_pointerList.Count)
        {
            targetValue = m_pointerList.Count - 1;
        }
        m_curEmotionValue = targetValue;
        if (targetValue >= 0 && m_pointerList != null && targetValue < m_pointerList.Count)
        {
            Vector3 target = m_pointerList[targetValue];
            pointer.transform.DOKill();
            pointer.transform.DOMoveY(target.y, value);
        }
    }

    public void InitEmotionValue()
    {
        // Range(1, 3) yields 1 or 2, and the pointer is placed there without a tween.
        int rnd1 = UnityEngine.Random.Range(1, 3);
        m_curEmotionValue = rnd1;
        if (rnd1 >= 0 && m_pointerList != null && rnd1 < m_pointerList.Count)
        {
            Vector3 target = m_pointerList[rnd1];
            pointer.transform.position = target;
        }
    }

    public void SubValue()
    {
        int rnd1 = UnityEngine.Random.Range(1, 3);
        var curValue = m_curEmotionValue;
        var targetValue = curValue - rnd1;
        if (targetValue <= 0)
        {
            targetValue = 0;
        }
        m_curEmotionValue = targetValue;
        if (targetValue >= 0 && m_pointerList != null && targetValue < m_pointerList.Count)
        {
            pointer.transform.DOKill();
            pointer.transform.DOMoveY(m_pointerList[targetValue].y, rnd1);
        }
    }

    public void AddValue()
    {
        // A step of 1 or 2, also used as the tween duration in seconds.
        int rnd1 = UnityEngine.Random.Range(1, 3);
        var curValue = m_curEmotionValue;
        var targetValue = curValue + rnd1;
        if (targetValue >= m_pointerList.Count)
        {
            targetValue = m_pointerList.Count - 1;
        }
        m_curEmotionValue = targetValue;
        if (targetValue >= 0 && m_pointerList != null && targetValue < m_pointerList.Count)
        {
            Vector3 target = m_pointerList[targetValue];
            pointer.transform.DOKill();
            pointer.transform.DOMoveY(target.y, rnd1);
        }
    }

    public void GoToHappy()
    {
        // Only acts from marks 0..4. Range(5, 9) yields 5..8, and the duration equals the
        // distance, so moving from 2 to 7 takes 5 seconds. The index updates at once.
        if (m_curEmotionValue < 5)
        {
            int rnd1 = UnityEngine.Random.Range(5, 9);
            float endValue = rnd1 - m_curEmotionValue;
            if (rnd1 >= 0 && m_pointerList != null && rnd1 < m_pointerList.Count)
            {
                Vector3 target = m_pointerList[rnd1];
                m_curEmotionValue = rnd1;
                pointer.transform.DOKill();
                pointer.transform.DOMoveY(target.y, endValue).OnComplete(()=> 
                {
                });
            }
        }
    }

    public void GoTOUnHappy()
    {
        if (m_curEmotionValue >= 5)
        {
            // Range(0, 4) yields 0..3, so moving from 7 to 1 takes 6 seconds. The index changes
            // only in OnComplete, so a DOKill before then leaves it at the old value.
            int rnd1 = UnityEngine.Random.Range(0, 4);
            float endValue = m_curEmotionValue - rnd1;
            if (rnd1 >= 0 && m_pointerList != null && rnd1 < m_pointerList.Count)
            {
                Vector3 target = m_pointerList[rnd1];
                pointer.transform.DOKill();
                pointer.transform.DOMoveY(target.y, endValue).OnComplete(() =>
                {
                    m_curEmotionValue = rnd1;
                });
            }
        }
    }

    public void UnHappLimite()
    {
        if (!m_isPlay)
        {
            m_isPlay = true;
            if (m_curEmotionValue >= 5)
            {
                // For current 8, Range(5, 8) yields 5..7. The duration is the target index itself,
                // not the distance.
                int rnd1 = UnityEngine.Random.Range(5, m_curEmotionValue);
                // This if takes the next if as its body and skips a move onto the current mark.
                if(rnd1 != m_curEmotionValue)
                if (rnd1 >= 0 && m_pointerList != null && rnd1 < m_pointerList.Count)
                {
                    pointer.transform.DOKill();
                    pointer.transform.DOMoveY(m_pointerList[rnd1].y, rnd1).OnComplete(()=> 
                    {
                        m_curEmotionValue = rnd1;
                    });
                }
            }
        }
    }
}
