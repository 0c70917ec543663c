// Stand-in for the tween library's tween types and settings: a tween's value computed from its elapsed time.
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// A tween adds each frame's time to its elapsed total, splits that into a loop index and a
    /// fraction, mirrors odd loops under Yoyo, eases the fraction and passes it to Apply.
    /// TweenerCore reads its start value on the first Apply and then sets the value evaluated from
    /// that start.
    /// </summary>
    public delegate void TweenCallback();

    /// <summary>
    /// Only Linear and OutQuad exist in this stub, while DOTween offers many more eases; OutQuad is
    /// the default in both.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutQuad
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public abstract class Tween
    {
        internal object Target;
        internal Ease Ease = Ease.OutQuad;
        internal int Loops = 1;
        internal LoopType LoopType;
        internal TweenCallback OnUpdateCallback;
        internal TweenCallback OnCompleteCallback;
        internal bool Active = true;
        private readonly float _duration;
        private float _elapsed;

        internal Tween(float duration)
        {
            _duration = duration;
        }

        public void Kill(bool complete = false)
        {
            if (!Active)
            {
                return;
            }
            if (complete && Loops > 0)
            {
                Finish();
            }
            Active = false;
        }

        internal abstract void Apply(float progress);

        internal void Step(float deltaTime)
        {
            if (Target is UnityEngine.Object unityTarget && unityTarget == null)
            {
                Active = false;
                return;
            }
            _elapsed += deltaTime;
            if (_duration <= 0 || (Loops > 0 && _elapsed >= _duration * Loops))
            {
                Finish();
                return;
            }
            var loop = (int)(_elapsed / _duration);
            if (Set(Progress(loop, _elapsed / _duration - loop)))
            {
                Call(OnUpdateCallback);
            }
        }

        private void Finish()
        {
            if (!Set(Progress(Math.Max(Loops, 1) - 1, 1f)))
            {
                return;
            }
            Call(OnUpdateCallback);
            if (Active)
            {
                Active = false;
                Call(OnCompleteCallback);
            }
        }

        private float Progress(int loop, float time)
        {
            var x = LoopType == LoopType.Yoyo && loop % 2 == 1 ? 1f - time : time;
            return Ease == Ease.OutQuad ? x * (2f - x) : x;
        }

        private bool Set(float progress)
        {
            var applied = false;
            Engine.Invoke(() =>
            {
                Apply(progress);
                applied = true;
            });
            if (!applied)
            {
                Active = false;
            }
            return applied;
        }

        private static void Call(TweenCallback callback)
        {
            if (callback != null)
            {
                Engine.Invoke(() => callback());
            }
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener(float duration) : base(duration)
        {
        }
    }

    internal sealed class TweenerCore<T> : Tweener
    {
        private readonly Func<T> _getter;
        private readonly Action<T> _setter;
        private readonly Func<T, float, T> _evaluate;
        private T _start;
        private bool _started;

        internal TweenerCore(Func<T> getter, Action<T> setter, Func<T, float, T> evaluate, float duration) : base(duration)
        {
            _getter = getter;
            _setter = setter;
            _evaluate = evaluate;
        }

        internal override void Apply(float progress)
        {
            if (!_started)
            {
                _start = _getter();
                _started = true;
            }
            _setter(_evaluate(_start, progress));
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.Ease = ease;
            return tween;
        }

        public static T SetLoops<T>(this T tween, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            tween.Loops = loops == 0 ? 1 : loops;
            tween.LoopType = loopType;
            return tween;
        }

        public static T OnUpdate<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.OnUpdateCallback = action;
            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.OnCompleteCallback = action;
            return tween;
        }

        public static T SetTarget<T>(this T tween, object target) where T : Tween
        {
            tween.Target = target;
            return tween;
        }
    }
}
