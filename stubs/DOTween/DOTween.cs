// Stand-in for DOTween (DG.Tweening): each tween moves its value from where it is to the end value
// over its duration in scaled time, a step every frame, and ends exactly on the end value.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTween
    {
        private class Tween
        {
            public UnityEngine.Object Target;
            public float Duration, Elapsed;
            public Action<float> Apply;
        }

        private static readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(UnityEngine.Object target, float duration, Action<float> apply)
        {
            tweens.Add(new Tween { Target = target, Duration = duration, Apply = apply });
        }

        /// <summary>Called by the player loop once a frame; tweens of destroyed targets are dropped.</summary>
        internal static void Update(float deltaTime)
        {
            foreach (var tween in tweens.ToList())
            {
                if (tween.Target == null)
                {
                    tweens.Remove(tween);
                    continue;
                }
                tween.Elapsed += deltaTime;
                // Progress is linear here, while DOTween's own tweens default to an OutQuad ease.
                // Values in between therefore differ, though both end on the end value.
                float progress = tween.Duration <= 0 ? 1 : Math.Min(1, tween.Elapsed / tween.Duration);
                tween.Apply(progress);
                if (progress >= 1) tweens.Remove(tween);
            }
        }

        internal static void Kill(UnityEngine.Object target) => tweens.RemoveAll(t => ReferenceEquals(t.Target, target));

        internal static void Clear() => tweens.Clear();
    }

    public static class ShortcutExtensions
    {
        private static float Lerp(float from, float to, float t) => t >= 1 ? to : from + (to - from) * t;

        private static Color Lerp(Color from, Color to, float t) => new Color(Lerp(from.r, to.r, t), Lerp(from.g, to.g, t), Lerp(from.b, to.b, t), Lerp(from.a, to.a, t));

        /// <summary>Stops the target's tweens where they are.</summary>
        public static void DOKill(this Component target) => DOTween.Kill(target);

        /// <summary>
        /// This stub returns nothing, while DOTween's shortcut methods return the tween so that it
        /// can be configured or chained.
        /// </summary>
        public static void DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            float from = target.color.a;
            DOTween.Add(target, duration, t => target.color = new Color(target.color.r, target.color.g, target.color.b, Lerp(from, endValue, t)));
        }

        public static void DOFade(this Image target, float endValue, float duration)
        {
            float from = target.color.a;
            DOTween.Add(target, duration, t => target.color = new Color(target.color.r, target.color.g, target.color.b, Lerp(from, endValue, t)));
        }

        public static void DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            var from = target.color;
            DOTween.Add(target, duration, t => target.color = Lerp(from, endValue, t));
        }

        public static void DOColor(this Material target, Color endValue, float duration)
        {
            var from = target.color;
            DOTween.Add(target, duration, t => target.color = Lerp(from, endValue, t));
        }

        /// <summary>Adds its change to the colour, so it blends with other tweens of the same colour.</summary>
        public static void DOBlendableColor(this SpriteRenderer target, Color endValue, float duration)
        {
            var change = endValue - target.color;
            var applied = new Color(0, 0, 0, 0);
            DOTween.Add(target, duration, t =>
            {
                target.color = target.color + change * t - applied;
                applied = change * t;
            });
        }

        public static void DOMoveX(this Transform target, float endValue, float duration)
        {
            float from = target.position.x;
            DOTween.Add(target, duration, t => target.position = new Vector3(Lerp(from, endValue, t), target.position.y, target.position.z));
        }

        public static void DOMoveY(this Transform target, float endValue, float duration)
        {
            float from = target.position.y;
            DOTween.Add(target, duration, t => target.position = new Vector3(target.position.x, Lerp(from, endValue, t), target.position.z));
        }

        /// <summary>Turns the shorter way round.</summary>
        public static void DORotate(this Transform target, Vector3 endValue, float duration)
        {
            var from = target.eulerAngles;
            DOTween.Add(target, duration, t => target.eulerAngles = t >= 1 ? endValue : new Vector3(Mathf.LerpAngle(from.x, endValue.x, t), Mathf.LerpAngle(from.y, endValue.y, t), Mathf.LerpAngle(from.z, endValue.z, t)));
        }

        public static void DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            var from = target.localEulerAngles;
            DOTween.Add(target, duration, t => target.localEulerAngles = t >= 1 ? endValue : new Vector3(Mathf.LerpAngle(from.x, endValue.x, t), Mathf.LerpAngle(from.y, endValue.y, t), Mathf.LerpAngle(from.z, endValue.z, t)));
        }

        public static void DOScale(this Transform target, float endValue, float duration)
        {
            var from = target.localScale;
            DOTween.Add(target, duration, t => target.localScale = new Vector3(Lerp(from.x, endValue, t), Lerp(from.y, endValue, t), Lerp(from.z, endValue, t)));
        }
    }
}
