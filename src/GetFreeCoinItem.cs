/*
 * Pops one free-coin entry into view: the entry grows first, and its button grows only after the
 * entry's tween has fully finished.
 */
using DG.Tweening;
using UnityEngine;

public class GetFreeCoinItem : MonoBehaviour
{
    public GameObject freeCoinBtn;

    public float scaleTime = 0.75f;
    public float scaleDelay = 0.15f;

    public void Init(float delay, AnimationCurve animCurve)
    {
        gameObject.transform.localScale = Vector3.zero;
        freeCoinBtn.transform.localScale = Vector3.zero;
        gameObject.transform.DOScale(1f, scaleTime).SetEase(animCurve).SetDelay(delay);
        // The button waits delay + scaleTime. With delay 0.075 and scaleTime 0.75, the entry grows
        // from 0.075 to 0.825 s and the button from 0.825 to 1.575 s.
        freeCoinBtn.transform.DOScale(1f, scaleTime).SetEase(animCurve).SetDelay(delay + scaleTime);
    }
}
