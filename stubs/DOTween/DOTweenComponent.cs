// Replacement for DOTween: the hidden component whose Update advances every running tween.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace DG.Tweening.Core
{
    /// <summary>Made on the first tween; when it is gone (a reset world) the next tween makes a new one.</summary>
    internal class DOTweenComponent : MonoBehaviour
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent instance;

        internal static DOTweenComponent Get()
        {
            if (instance == null)
            {
                tweens.Clear();
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<DOTweenComponent>();
            }
            return instance;
        }

        internal static T Add<T>(T t) where T : Tween
        {
            Get();
            t.born = Time.frameCount;
            tweens.Add(t);
            return t;
        }

        internal static IEnumerator WaitFor(Tween t)
        {
            while (t.active) yield return null;
        }

        // A tween first moves in the frame after its creation. One whose callback throws is killed; the others
        // still advance, then the first exception goes on to the engine.
        void Update()
        {
            Exception error = null;
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.born == Time.frameCount) continue;
                try
                {
                    if (t.TargetGone()) { t.Kill(); continue; }
                    t.elapsed += Time.deltaTime;
                    if (!t.Goto(t.elapsed)) continue;
                    t.Kill();
                    if (t.onComplete != null) t.onComplete();
                }
                catch (Exception e)
                {
                    t.Kill();
                    if (error == null) error = e;
                }
            }
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }
    }
}
