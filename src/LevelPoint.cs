using DG.Tweening;
using UnityEngine;

/// <summary>
/// A tappable contour point: a star when hit, an empty star for a replayed miss, a pulse while the
/// dot heads for it and a ring that closes onto it as the dot nears.
/// </summary>
public class LevelPoint : MonoBehaviour
{
    public GameObject StarOn;
    public GameObject StarOff;
    public Transform Near;

    [HideInInspector] public LevelViewDataPoint Data;
    [HideInInspector] public bool IsHit;

    private Tweener _pulse;

    public void Init()
    {
        Tween(true);

        IsHit = false;
        transform.localScale = Vector3.one;
        StarOn.SetActive(false);
        StarOff.SetActive(false);
    }

    /// <summary>
    /// false starts the pulse, true stops it and hides the ring.
    /// </summary>
    public void Tween(bool stop)
    {
        if (_pulse != null)
        {
            _pulse.Kill();
            _pulse = null;
            transform.localScale = Vector3.one;
        }

        Near.gameObject.SetActive(false);

        if (!stop)
        {
            _pulse = TweenFactory.Pulse(gameObject, 1f, 1.3f, 0.5f);
        }
    }

    public void SetDistance(float distance)
    {
        Near.gameObject.SetActive(true);
        Near.localScale = Vector3.one * (1f + distance);
    }
}
