/*
 * Slides a UI element in to x 0 with an overshoot, holds it for one second, then slides it back to
 * the x it had at Awake. DOKill lets a new call restart a running slide.
 */
using DG.Tweening;
using UnityEngine;

public class ComboSlide : MonoBehaviour
{
    private float outPositionX;

    void Awake()
    {
        outPositionX = GetComponent<RectTransform>().anchoredPosition.x;
    }

    public void Slide()
    {
        RectTransform rectTransform = GetComponent<RectTransform>();
        rectTransform.DOKill();
        rectTransform.DOAnchorPosX(0, 0.4f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            rectTransform.DOAnchorPosX(outPositionX, 0.4f).SetDelay(1f);
        });
    }
}
