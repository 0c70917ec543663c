using System;
using DG.Tweening;

namespace Belvolix.Core
{
    /// <summary>
    /// Runs an action once after a delay, on the frame loop.
    /// </summary>
    public static class DelayedCall
    {
        public static void To(Action action, float seconds)
        {
            float elapsed = 0f;

            DOTween.To(() => elapsed, x => elapsed = x, seconds, seconds).OnComplete(() => action());
        }
    }
}
