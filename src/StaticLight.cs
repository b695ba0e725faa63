/*
 * Fades a fixed part's light in or out over half a second, replacing any fade still running.
 */
using DG.Tweening;
using UnityEngine;

public class StaticLight : MonoBehaviour
{
    public void SetState(bool isActive)
    {
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.DOKill();
        spriteRenderer.DOFade(isActive ? 1 : 0, 0.5f);
    }
}
