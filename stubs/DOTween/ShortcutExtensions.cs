// Replacement for DOTween: the shortcut tweens on Transform, RectTransform, Image, SpriteRenderer and ScrollRect, and DOKill.
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;

namespace DG.Tweening
{
    /// <summary>Each shortcut targets its receiver; the snapping arguments are accepted and ignored.</summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform t, Vector3 end, float duration) { return Vec(t, end, duration, () => t.position, v => t.position = v); }
        public static Tweener DOMoveX(this Transform t, float end, float duration) { return Axis(t, 0, end, duration, () => t.position, v => t.position = v); }
        public static Tweener DOMoveY(this Transform t, float end, float duration) { return Axis(t, 1, end, duration, () => t.position, v => t.position = v); }
        /// <summary>
        /// snapping is ignored here. In DOTween, true rounds the tweened values to whole numbers.
        /// </summary>
        public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration, bool snapping = false) { return Vec(t, end, duration, () => t.localPosition, v => t.localPosition = v); }
        public static Tweener DOLocalMoveX(this Transform t, float end, float duration) { return Axis(t, 0, end, duration, () => t.localPosition, v => t.localPosition = v); }
        public static Tweener DOLocalMoveY(this Transform t, float end, float duration) { return Axis(t, 1, end, duration, () => t.localPosition, v => t.localPosition = v); }
        public static Tweener DOScale(this Transform t, Vector3 end, float duration) { return Vec(t, end, duration, () => t.localScale, v => t.localScale = v); }
        public static Tweener DOScale(this Transform t, float end, float duration) { return t.DOScale(new Vector3(end, end, end), duration); }
        public static Tweener DOScaleX(this Transform t, float end, float duration) { return Axis(t, 0, end, duration, () => t.localScale, v => t.localScale = v); }
        public static Tweener DOScaleY(this Transform t, float end, float duration) { return Axis(t, 1, end, duration, () => t.localScale, v => t.localScale = v); }
        public static Tweener DORotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast) { return Rot(t, end, duration, mode, () => t.eulerAngles, v => t.eulerAngles = v); }
        public static Tweener DOLocalRotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast) { return Rot(t, end, duration, mode, () => t.localEulerAngles, v => t.localEulerAngles = v); }

        /// <summary>numJumps hops of height jumpPower (local y) while moving to end; a Sequence whose target is t.</summary>
        public static Sequence DOLocalJump(this Transform t, Vector3 end, float jumpPower, int numJumps, float duration)
        {
            var seq = DOTween.Sequence();
            seq.target = t;
            seq.Append(DOTween.Make(t, duration, () =>
            {
                var s = t.localPosition;
                return f =>
                {
                    float p = f * numJumps;
                    p -= (float)Math.Floor(p);
                    t.localPosition = s + (end - s) * f + new Vector3(0f, jumpPower * 4f * p * (1f - p), 0f);
                };
            }).SetEase(Ease.Linear));
            return seq;
        }

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 end, float duration, bool snapping = false) { return Vec(t, end, duration, () => t.anchoredPosition, v => t.anchoredPosition = v); }
        public static Tweener DOAnchorPosX(this RectTransform t, float end, float duration) { return Float(t, end, duration, () => t.anchoredPosition.x, x => t.anchoredPosition = new Vector2(x, t.anchoredPosition.y)); }
        public static Tweener DOAnchorPosY(this RectTransform t, float end, float duration) { return Float(t, end, duration, () => t.anchoredPosition.y, y => t.anchoredPosition = new Vector2(t.anchoredPosition.x, y)); }

        public static Tweener DOFade(this Image image, float end, float duration) { return Alpha(image, () => image.color, c => image.color = c, end, duration); }
        public static Tweener DOFade(this SpriteRenderer sr, float end, float duration) { return Alpha(sr, () => sr.color, c => sr.color = c, end, duration); }

        public static Tweener DOHorizontalNormalizedPos(this ScrollRect sr, float end, float duration) { return Float(sr, end, duration, () => sr.horizontalNormalizedPosition, x => sr.horizontalNormalizedPosition = x); }

        /// <summary>Kills every running tween whose target is c; their OnComplete never fires.</summary>
        public static void DOKill(this Component c)
        {
            foreach (var t in DOTweenComponent.tweens.ToArray()) if (ReferenceEquals(t.target, c)) t.Kill();
        }

        static Tweener Vec(Component c, Vector3 end, float duration, Func<Vector3> get, Action<Vector3> set)
        {
            return DOTween.Make(c, duration, () => { var s = get(); return f => set(s + (end - s) * f); });
        }

        // Only one axis moves; the others are read again each frame, so X and Y tweens can run together.
        static Tweener Axis(Component c, int axis, float end, float duration, Func<Vector3> get, Action<Vector3> set)
        {
            return Float(c, end, duration, () => axis == 0 ? get().x : get().y, x => { var v = get(); if (axis == 0) v.x = x; else v.y = x; set(v); });
        }

        internal static Tweener Float(object target, float end, float duration, Func<float> get, Action<float> set)
        {
            return DOTween.Make(target, duration, () => { float s = get(); return f => set(s + (end - s) * f); });
        }

        internal static Tweener Alpha(object target, Func<Color> get, Action<Color> set, float end, float duration)
        {
            return Float(target, end, duration, () => get().a, a => { var c = get(); c.a = a; set(c); });
        }

        // Fast turns each axis the short way; FastBeyond360 goes straight to the given angles, so 360 is a full turn.
        static Tweener Rot(Transform t, Vector3 end, float duration, RotateMode mode, Func<Vector3> get, Action<Vector3> set)
        {
            return DOTween.Make(t, duration, () =>
            {
                var s = get();
                var d = end - s;
                if (mode == RotateMode.Fast) d = new Vector3(Short(d.x), Short(d.y), Short(d.z));
                return f => set(s + d * f);
            });
        }

        static float Short(float a) { return ((a % 360f) + 540f) % 360f - 180f; }
    }
}
