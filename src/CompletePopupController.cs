/*
 * Plays the level-complete popup. OpenCompleteGamePopup first shrinks every part to zero scale and
 * then activates the object. It then scales the parts back in with staggered delays, reveals only
 * the earned stars, and shows the booster button's animator and hand only if a booster video is
 * available. WatchVideoToNextLevelWithBooster starts that video and sends an event tagged with the
 * current level.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class CompletePopupController : MonoBehaviour
{
    public GameObject popupBG;
    public GameObject backgroundBG;
    public GameObject titleBG;
    public GameObject titleText;
    public GameObject[] stars;
    public GameObject starBackground;
    public GameObject scoreTxt;
    public GameObject continueBtn;
    public GameObject continueWithBoosterBtn;
    public GameObject handObj;

    public AnimationCurve animCurve;

    /// <summary>
    /// With these values the background starts at 0 s, the title at 0.15 s, the title text at
    /// 0.2625 s and the star background at 0.375 s. The score and stars follow at 0.525 s.
    /// </summary>
    float scaleTime = 0.75f; 
    float scaleDelay = 0.15f;
    float scaleValue = 1f;
    int count=0;

    // Use this for initialization
    void Start()
    {
        count++;    
    }

    public void OpenCompleteGamePopup(int countStar, bool showAds)
    {
        // The button is set back to interactable on every open, because the popup is reused. It is
        // then disabled again if no video is available.
        continueWithBoosterBtn.GetComponent<Button>().interactable = true;
        if (!VideoController.instance.isVideoAvailableForNeedABooster())
        {
            continueWithBoosterBtn.GetComponent<Button>().interactable = false;
        }

        // Scales are zeroed before SetActive, so nothing shows at full size before its tween
        // starts.
        backgroundBG.transform.localScale = Vector3.zero;
        titleBG.transform.localScale = Vector3.zero;
        titleText.transform.localScale = Vector3.zero;
        starBackground.transform.localScale = Vector3.zero;
        scoreTxt.transform.localScale = Vector3.zero;
        continueBtn.transform.localScale = Vector3.zero;
        continueWithBoosterBtn.transform.localScale = Vector3.zero;

        // The animator stays off until the button finishes scaling in. The completion callback at
        // the end turns it on only when a video is available.
        continueWithBoosterBtn.GetComponent<Animator>().enabled = false;

        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].transform.localScale = Vector3.zero;
        }

        gameObject.SetActive(true);

        backgroundBG.transform.DOScale(scaleValue, scaleTime).SetEase(animCurve);
        titleBG.transform.DOScale(scaleValue, scaleTime).SetEase(animCurve).SetDelay(scaleDelay);
        titleText.transform.DOScale(scaleValue, scaleTime).SetEase(animCurve).SetDelay(scaleDelay * 1.75f);
        starBackground.transform.DOScale(scaleValue, scaleTime).SetEase(animCurve).SetDelay(scaleDelay * 2.5f);
        // The true argument makes the delay ignore Time.timeScale, so the reveal still runs while
        // the game is paused.
        DOVirtual.DelayedCall(scaleDelay * 3.5f, delegate
        {
            float delay = 0f;
            scoreTxt.transform.DOScale(scaleValue, scaleTime).SetEase(animCurve);
            int lamstarfx = 0;
            // The congratulation effect is placed at stars[1], so the stars array needs at least
            // two entries.
            Instantiate(PrefabManager.getInstacne().effCongratPrefab, stars[1].transform.position, Quaternion.identity);
            // countStar must not exceed stars.Length. Stars beyond countStar stay at zero scale.
            // With 3 stars the delays are 0, 0.15 and 0.30 s, and delay ends at 0.45 s.
            for (int i = 0; i < countStar; i++)
            {
                stars[i].SetActive(true);
                stars[i].transform.DOScale(1, scaleTime).SetEase(animCurve).SetDelay(scaleDelay * i).OnComplete(delegate {
                    // lamstarfx counts finished tweens rather than using i. Because the delays
                    // rise with i, the tweens finish in star order, and each effect lands on the
                    // next star.
                    Instantiate(PrefabManager.getInstacne().effStarPrefab, stars[lamstarfx].transform.position, Quaternion.identity);
                    lamstarfx++;
                    
                }); ;
                delay += scaleDelay;
            }
            // The buttons wait until the stars have started. With countStar 0 they scale in at
            // once.
            continueBtn.transform.DOScale(scaleValue, scaleTime).SetEase(animCurve).SetDelay(delay);
            continueWithBoosterBtn.transform.DOScale(scaleValue, scaleTime).SetEase(animCurve).SetDelay(delay).
                OnComplete(delegate {    
                    // Video availability is checked again here because it can change during the
                    // animation.
                    continueWithBoosterBtn.GetComponent<Animator>().enabled = VideoController.instance.isVideoAvailableForNeedABooster();
                    handObj.SetActive(VideoController.instance.isVideoAvailableForNeedABooster());
                });
        }, true);
    }
    public void WatchVideoToNextLevelWithBooster()
    {
        // Nothing happens when no video is available.
        if (VideoController.instance.isVideoAvailable())
        {
            VideoController.instance.WatchVideo(VideoController.VIDEO_TYPE.NEXT_LEVEL_WITH_BOOSTER);

            string[] eventparams1 = new string[2] { "level", "action" };
            string[] evenParam2 = new string[2] { GlobalData.GetCurrentLevel2(), "video" };
            PelneVia.pelneVia.SendEventWithMoreParam("game_complete_next", eventparams1, evenParam2);
        }
    }
}
