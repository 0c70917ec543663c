using DG.Tweening;
using UnityEngine;

/// <summary>
/// The tutorial hand: taps in place at a world position until stopped.
/// </summary>
public class TutorialHandAnim : MonoBehaviour
{
    public void AnimClick(Vector3 position)
    {
        gameObject.SetActive(true);
        transform.position = position;
        TweenFactory.Pulse(gameObject, 1f, 0.8f, 0.3f);
    }

    public void StopAnim()
    {
        transform.DOKill();
        transform.localScale = Vector3.one;
        gameObject.SetActive(false);
    }
}
