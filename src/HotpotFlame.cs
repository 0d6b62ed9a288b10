/*
 * Hides the flame's sprite and Animator every time the object is enabled, then shows both after
 * startDelay seconds. When disableOnEndAnimation is set, it hides the sprite again once the
 * FireBurst clip's length has passed. Missing references are taken from components on the same
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HotpotFlame : MonoBehaviour
{
    public Animator flameAnim;
    public SpriteRenderer flameSprite;
    public float startDelay;
    public bool disableOnEndAnimation;

    private void OnEnable()
    {
        if (flameAnim == null)
        {
            flameAnim = GetComponent<Animator>();
        }

        if (flameSprite == null)
        {
            flameSprite = GetComponent<SpriteRenderer>();
        }

        // Both stay off during the delay, so nothing shows or plays until the coroutine turns them
        // back on.
        flameAnim.enabled = false;
        flameSprite.enabled = false;

        StartCoroutine(StartFlameAnim());
    }

    IEnumerator StartFlameAnim()
    {
        yield return new WaitForSeconds(startDelay);

        flameSprite.enabled = true;
        flameAnim.enabled = true;

        if (disableOnEndAnimation == true)
        {
            float time = 0;
            var ac = flameAnim.runtimeAnimatorController;
            // If no clip is named FireBurst, time stays 0 and the sprite hides on the next frame.
            // Only the sprite is hidden; the Animator stays enabled.
            for (int i = 0; i < ac.animationClips.Length; i++)
            {
                if (ac.animationClips[i].name == "FireBurst")
                {
                    time = ac.animationClips[i].length;
                }
            }
            yield return new WaitForSeconds(time);
            flameSprite.enabled = false;
        }
    }
}
