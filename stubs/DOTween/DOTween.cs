// Stand-in for the tween library's DOTween entry point: generic tweens, kill by target, and the frame loop that runs them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return Add(getter, setter, (s, p) => p == 1f ? endValue : s + (endValue - s) * p, duration);
        }

        public static Tweener To(Func<Vector2> getter, Action<Vector2> setter, Vector2 endValue, float duration)
        {
            return Add(getter, setter, (s, p) => p == 1f ? endValue : s + (endValue - s) * p, duration);
        }

        public static Tweener To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            return Add(getter, setter, (s, p) => p == 1f ? endValue : s + (endValue - s) * p, duration);
        }

        public static Tweener To(Func<Color> getter, Action<Color> setter, Color endValue, float duration)
        {
            return Add(getter, setter, (s, p) => p == 1f ? endValue : Color.Lerp(s, endValue, p), duration);
        }

        /// <summary>
        /// In this stub only tweens whose target is this very object are killed, unlike DOTween,
        /// whose Kill also matches tweens by id.
        /// </summary>
        public static int Kill(object target, bool complete = false)
        {
            var killed = 0;
            foreach (var tween in TweenRunner.Live.ToArray())
            {
                if (tween.Active && ReferenceEquals(tween.Target, target))
                {
                    tween.Kill(complete);
                    killed++;
                }
            }
            return killed;
        }

        internal static Tweener Add<T>(Func<T> getter, Action<T> setter, Func<T, float, T> evaluate, float duration)
        {
            var tween = new TweenerCore<T>(getter, setter, evaluate, duration);
            TweenRunner.Enqueue(tween);
            return tween;
        }
    }

    internal sealed class TweenRunner : MonoBehaviour
    {
        private static TweenRunner _current;
        private readonly List<Tween> _tweens = new List<Tween>();

        internal static List<Tween> Live
        {
            get { return _current == null ? new List<Tween>() : _current._tweens; }
        }

        internal static void Enqueue(Tween tween)
        {
            if (_current == null)
            {
                var holder = new GameObject("[Tweens]");
                DontDestroyOnLoad(holder);
                _current = holder.AddComponent<TweenRunner>();
            }
            _current._tweens.Add(tween);
        }

        private void Update()
        {
            foreach (var tween in _tweens.ToArray())
            {
                if (tween.Active)
                {
                    tween.Step(Time.deltaTime);
                }
            }
            _tweens.RemoveAll(tween => !tween.Active);
        }
    }
}
