// Plain stand-in for DOTween (DG.Tweening): linear moves in scaled time, not the package.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        internal static List<(UnityEngine.Object target, Func<float, bool> step)> tweens = new();
        internal static void Add(UnityEngine.Object target, float duration, Action<float> set)
        {
            float t = 0;
            tweens.Add((target, dt => { t += dt; set(t / duration); return t >= duration; }));
        }
        internal static void Step(float dt) => tweens.RemoveAll(tw => !tw.target || tw.step(dt));
        public static void Kill(object target) => tweens.RemoveAll(tw => (object)tw.target == target);
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// Moves linearly and returns nothing; DOTween's own shortcut eases with OutQuad by default
        /// and returns the tween.
        /// </summary>
        public static void DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            var start = target.anchoredPosition;
            DOTween.Add(target, duration, k => target.anchoredPosition = Vector2.Lerp(start, endValue, k));
        }
        public static void DOScale(this Transform target, Vector3 endValue, float duration)
        {
            var start = target.localScale;
            DOTween.Add(target, duration, k => target.localScale = Vector3.Lerp(start, endValue, k));
        }
    }
}
