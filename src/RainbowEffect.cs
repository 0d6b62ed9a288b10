/*
 * Pulses a rainbow sprite and a star-flare sprite with DOTween. Each call first kills any running
 * tweens on both sprites and restores their starting alpha and unit scale. It then tweens each
 * sprite's scale and alpha toward its own targets, using its own duration and ease, repeated loop
 * times.
 */
using UnityEngine;
using DG.Tweening;

public class RainbowEffect : MonoBehaviour
{
    /// <summary>
    /// Passed to SetLoops for all four tweens. In DOTween, -1 repeats forever, and each cycle
    /// restarts from the values set by the reset.
    /// </summary>
    public int loop;

    public float rEffectTime;
    public float rScaleTo;
    public float rAlphaTo;
    public Ease rEaseType;
    public SpriteRenderer rainbow;

    public float sEffectTime;
    public float sScaleTo;
    public float sStartAlpha;
    public float sAlphaTo;
    public Ease sEaseType;
    public SpriteRenderer starFlare;

    public void StartRainbowEffect()
    {
        // The rainbow always starts fully opaque, while the star flare starts at sStartAlpha.
        ResetSpriteParam(rainbow, 1, 1);
        ResetSpriteParam(starFlare, sStartAlpha, 1);

        rainbow.transform.DOScale(rScaleTo, rEffectTime).SetLoops(loop).SetEase(rEaseType);
        rainbow.DOFade(rAlphaTo, rEffectTime).SetLoops(loop).SetEase(rEaseType);

        starFlare.transform.DOScale(sScaleTo, sEffectTime).SetLoops(loop).SetEase(sEaseType);
        starFlare.DOFade(sAlphaTo, sEffectTime).SetLoops(loop).SetEase(sEaseType);
    }

    void ResetSpriteParam(SpriteRenderer sprite, float startAlpha, float startScale)
    {
        // The scale tweens target the transform and the fade tweens target the renderer, so both
        // are killed. Otherwise a repeated call would leave old tweens fighting the new ones over
        // the same values.
        sprite.transform.DOKill();
        sprite.DOKill();
        Color color = sprite.color;
        color.a = startAlpha;
        sprite.color = color;

        // The scale is applied evenly on every axis, so a startScale of 1 gives (1, 1, 1).
        Vector3 scale = sprite.transform.localScale;
        scale = Vector3.one * startScale;
        sprite.transform.localScale = scale;
    }


}
