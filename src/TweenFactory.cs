using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shared looping tweens.
/// </summary>
public static class TweenFactory
{
    /// <summary>
    /// An endless scale pulse between from and to; its target is the transform, so
    /// transform.DOKill() stops it.
    /// </summary>
    public static Tweener Pulse(GameObject gameObject, float from = 1f, float to = 1.2f, float duration = 0.5f)
    {
        var transform = gameObject.transform;
        transform.localScale = Vector3.one * from;

        return transform.DOScale(to, duration).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
    }

    public static Tweener Tint(Graphic graphic, Color to, float duration, int loops)
    {
        // A tint still running is completed first, so its colour is back where it started.
        graphic.DOKill(true);

        return Tint(graphic, graphic.color, to, duration, loops);
    }

    /// <summary>
    /// The colour goes from `from` to `to` and back, loops times, and ends on `from`.
    /// </summary>
    public static Tweener Tint(Graphic graphic, Color from, Color to, float duration, int loops)
    {
        graphic.DOKill(true);
        graphic.color = from;

        return graphic.DOColor(to, duration).SetEase(Ease.Linear).SetLoops(loops * 2, LoopType.Yoyo);
    }
}
