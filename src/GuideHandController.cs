/*
 * Animates the tutorial hand: Drag holds it at 0.8 scale while pressed and 1 when released, and
 * Click pulses it between 1 and 0.8 until the next Drag kills the tween.
 */
using DG.Tweening;
using UnityEngine;

public class GuideHandController : MonoBehaviour
{
    public void Drag(bool pressed)
    {
        transform.DOKill();
        transform.localScale = Vector3.one * (pressed ? 0.8f : 1f);
    }

    public void Click()
    {
        transform.localScale = Vector3.one;
        transform.DOScale(Vector3.one * 0.8f, 0.4f).SetLoops(-1, LoopType.Yoyo);
    }
}
