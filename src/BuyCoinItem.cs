/*
 * Pops a coin shop entry in from zero scale with DOTween, then pops its buy button in after it and
 * hands the button back to its Animator.
 */
using UnityEngine;
using DG.Tweening;

public class BuyCoinItem : MonoBehaviour {
    public GameObject buyCoinBtn;
    public Animator buyCoinBtnAnim;
    public float scaleTime = 0.75f;
    public float scaleDelay = 0.15f;

    void Awake() {
        buyCoinBtnAnim = buyCoinBtn.GetComponent<Animator>();
    }

    public void Init(float delay, AnimationCurve animCurve) {
        gameObject.transform.localScale = Vector3.zero;
        buyCoinBtn.transform.localScale = Vector3.zero;
        // The Animator stays off while the tween runs and is turned back on only in OnComplete.
        buyCoinBtnAnim.enabled = false;
        gameObject.transform.DOScale(1, scaleTime).SetEase(animCurve).SetDelay(delay);
        // The button starts at delay + scaleTime, e.g. 0.2 + 0.75 = 0.95 s, once the item has
        // finished growing.
        buyCoinBtn.transform.DOScale(1, scaleTime).SetEase(animCurve).SetDelay(delay + scaleTime).OnComplete(() => {
            buyCoinBtnAnim.enabled = true;
        });
    }


}
