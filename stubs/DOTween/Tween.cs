// Replacement for DOTween: tweens, sequences, their settings and the static DOTween entry points.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Plugins;

namespace DG.Tweening
{
    public enum Ease { Linear, InCubic, OutCubic, InOutCubic, InBack, OutBack, OutQuad }
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast, FastBeyond360 }

    /// <summary>A running tween. Time is counted from its creation: first the delay, then the loops.</summary>
    public abstract class Tween
    {
        internal object target;
        internal float delay, duration, elapsed;
        internal int born;
        internal int loops = 1, loop;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal Action onComplete, onUpdate;
        internal bool active = true, begun, done;

        /// <summary>Stops the tween where it is; its OnComplete never fires.</summary>
        public void Kill() { active = false; DOTweenComponent.tweens.Remove(this); }

        /// <summary>A yield instruction that ends once the tween has completed or was killed.</summary>
        public YieldInstruction WaitForCompletion() { return DOTweenComponent.Get().StartCoroutine(DOTweenComponent.WaitFor(this)); }

        internal virtual bool TargetGone() { var o = target as UnityEngine.Object; return !ReferenceEquals(o, null) && o == null; }

        /// <summary>Shows the state at time e since creation; true when that is the end of the last loop.</summary>
        internal bool Goto(float e)
        {
            if (e < delay) return false;
            e -= delay;
            if (!begun) { begun = true; Begin(); }
            bool end = loops >= 0 && e >= duration * loops;
            int li = end ? loops - 1 : duration > 0 ? (int)(e / duration) : 0;
            if (li != loop) { loop = li; NewLoop(); }
            Render(end ? duration : e - li * duration, li, end);
            if (onUpdate != null) onUpdate();
            return end;
        }

        internal virtual void Begin() { }
        internal virtual void NewLoop() { }
        internal abstract void Render(float t, int loopIndex, bool end);
    }

    /// <summary>A tween of one value: the start is read when it begins, then eased toward the end.</summary>
    public class Tweener : Tween
    {
        internal Func<Action<float>> setup;
        Action<float> apply;

        internal override void Begin() { apply = setup(); }

        internal override void Render(float t, int loopIndex, bool end)
        {
            float f = duration > 0 ? t / duration : 1f;
            if (loopType == LoopType.Yoyo && loopIndex % 2 == 1) f = 1f - f;
            apply(EaseFunctions.Evaluate(ease, f));
        }
    }

    /// <summary>Tweens played one after another. It owns them: they do not run on their own.</summary>
    public class Sequence : Tween
    {
        readonly List<Tween> children = new List<Tween>();
        readonly List<float> offsets = new List<float>();

        public Sequence Append(Tween t)
        {
            DOTweenComponent.tweens.Remove(t);
            children.Add(t);
            offsets.Add(duration);
            duration += t.delay + t.duration * Math.Max(t.loops, 1);
            return this;
        }

        internal override bool TargetGone() { return base.TargetGone() || children.Exists(c => c.TargetGone()); }

        internal override void NewLoop() { foreach (var c in children) c.done = false; }

        internal override void Render(float t, int loopIndex, bool end)
        {
            for (int i = 0; i < children.Count; i++)
            {
                var c = children[i];
                if (c.done) continue;
                if (!end && t < offsets[i]) return;
                if (!c.Goto(end ? float.PositiveInfinity : t - offsets[i])) return;
                c.done = true;
                if (c.onComplete != null) c.onComplete();
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnComplete<T>(this T t, Action action) where T : Tween { t.onComplete = action; return t; }
        public static T OnUpdate<T>(this T t, Action action) where T : Tween { t.onUpdate = action; return t; }
        /// <summary>Tweens play by themselves; this only returns the tween.</summary>
        public static T Play<T>(this T t) where T : Tween { return t; }
    }

    public static class DOTween
    {
        public static Sequence Sequence() { return DOTweenComponent.Add(new Sequence()); }

        /// <summary>A float tween with no target, from a given start value.</summary>
        public static Tweener To(Action<float> setter, float startValue, float endValue, float duration)
        {
            return ShortcutExtensions.Float(null, endValue, duration, () => startValue, setter);
        }

        /// <summary>Tweens only the alpha of a colour; the start alpha is read when the tween begins.</summary>
        public static Tweener ToAlpha(Func<Color> getter, Action<Color> setter, float endValue, float duration)
        {
            return ShortcutExtensions.Alpha(null, getter, setter, endValue, duration);
        }

        internal static Tweener Make(object target, float duration, Func<Action<float>> setup)
        {
            return DOTweenComponent.Add(new Tweener { target = target, duration = duration, setup = setup });
        }
    }

    /// <summary>The editor-made tween component of DOTween Pro; here it is only a component.</summary>
    public class DOTweenAnimation : MonoBehaviour { }
}

namespace DG.Tweening.Plugins
{
    /// <summary>The eases, from their formulas; f runs from 0 to 1.</summary>
    internal static class EaseFunctions
    {
        const float S = 1.70158f;

        internal static float Evaluate(Ease ease, float f)
        {
            float g = f - 1f;
            switch (ease)
            {
                case Ease.Linear: return f;
                case Ease.InCubic: return f * f * f;
                case Ease.OutCubic: return g * g * g + 1f;
                case Ease.InOutCubic: return f < 0.5f ? 4f * f * f * f : 4f * g * g * g + 1f;
                case Ease.InBack: return f * f * ((S + 1f) * f - S);
                case Ease.OutBack: return g * g * ((S + 1f) * g + S) + 1f;
                default: return 1f - (1f - f) * (1f - f);
            }
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>Only lets `using DG.Tweening.Plugins.Options;` resolve.</summary>
    internal static class NamespaceAnchor { }
}
