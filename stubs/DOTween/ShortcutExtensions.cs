// Stand-in for the tween library's shortcut tweens on engine objects; each tween's target is the object it was called on.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Each shortcut gives the tween factory a getter and a setter for one property of its target,
    /// or for one axis or the alpha of it. It tags the tween with that target, which is the key
    /// DOKill passes on to kill by.
    /// </summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.position, v => target.position = v, endValue, duration).SetTarget(target);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.To(() => target.position.y, y =>
            {
                var position = target.position;
                position.y = y;
                target.position = position;
            }, endValue, duration).SetTarget(target);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.To(() => target.localPosition.y, y =>
            {
                var position = target.localPosition;
                position.y = y;
                target.localPosition = position;
            }, endValue, duration).SetTarget(target);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration).SetTarget(target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        // Each axis swings around the start scale at its own pace (spread by randomness, in degrees);
        // vibrato is the number of half swings and fadeOut shrinks them to nothing by the end.
        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10,
            float randomness = 90f, bool fadeOut = true)
        {
            // Unlike DOTween, whose shake moves in random directions, this curve has no
            // randomness, so equal arguments give equal scales on every run.
            return DOTween.Add(() => target.localScale, v => target.localScale = v, (start, p) =>
            {
                if (p >= 1f)
                {
                    return start;
                }
                var amplitude = strength * (fadeOut ? 1f - p : 1f);
                var angle = p * vibrato * Math.PI;
                var spread = randomness / 360.0;
                return start + new Vector3(
                    amplitude * (float)Math.Sin(angle),
                    amplitude * (float)Math.Sin(angle * (1.0 + spread)),
                    amplitude * (float)Math.Sin(angle * (1.0 + 2.0 * spread)));
            }, duration).SetEase(Ease.Linear).SetTarget(target);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return DOTween.To(() => target.sizeDelta, v => target.sizeDelta = v, endValue, duration).SetTarget(target);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return DOTween.To(() => target.anchoredPosition.y, y =>
            {
                var position = target.anchoredPosition;
                position.y = y;
                target.anchoredPosition = position;
            }, endValue, duration).SetTarget(target);
        }

        public static Tweener DOValue(this Slider target, float endValue, float duration)
        {
            return DOTween.To(() => target.value, v => target.value = v, endValue, duration).SetTarget(target);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return DOTween.To(() => target.color, c => target.color = c, endValue, duration).SetTarget(target);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return DOTween.To(() => target.color.a, a =>
            {
                var color = target.color;
                color.a = a;
                target.color = color;
            }, endValue, duration).SetTarget(target);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }
    }
}
