/*
 * While active, spins a fixed part's wheel clockwise without end, one turn every two seconds;
 * turning it off stops the wheel where it is.
 */
using DG.Tweening;
using UnityEngine;

public class StaticWheel : MonoBehaviour
{
    public void SetState(bool isActive)
    {
        transform.DOKill();
        if (isActive)
        {
            transform.DORotate(Vector3.forward * -360f, 2f).SetRelative().SetEase(Ease.Linear).SetLoops(-1);
        }
    }
}
