/*
 * Runs the popup shown before a level is played. OpenConfirmPlayPopup zeroes every part and picks
 * either the mission image or a gift image. It picks the gift only when some reward level is above
 * the chosen level and LevelSelectController is not ignoring rewards. It then scales the parts in
 * on a fixed schedule. CloseConfirmPlayPopup scales out only the background and returns the
 * duration, so callers can wait for it.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ConfirmPlayPopupController : MonoBehaviour
{
    public GameObject popupBG;
    public GameObject backgroundBG;
    public GameObject titleBG;
    public GameObject titleText;
    public GameObject coinItem;
    public GameObject missionImg;
    public GameObject rewardImg;
    public GameObject starBackground;
    public GameObject[] stars;
    public Text levelRewardTxt;
    public GameObject[] boosters;
    public GameObject playBtn;

    public GameObject handObj;

    public AnimationCurve animCurve;

    /// <summary>
    /// These are public, so they can be tuned per scene in the inspector.
    /// </summary>
    public float scaleTime = 0.75f;
    public float scaleDelay = 0.15f;

    public void OpenConfirmPlayPopup(int level)
    {
        backgroundBG.transform.localScale = Vector3.zero;
        backgroundBG.SetActive(true);
        titleBG.transform.localScale = Vector3.zero;
        titleText.transform.localScale = Vector3.zero;
        coinItem.transform.localScale = Vector3.zero;
        missionImg.transform.localScale = Vector3.zero;
        rewardImg.transform.localScale = Vector3.zero;
        starBackground.transform.localScale = Vector3.zero;
        playBtn.transform.localScale = Vector3.zero;

        playBtn.GetComponent<Animator>().enabled = false;
        handObj.SetActive(false);

        // This is true only when PelneVia.pelneVia exists and its highest reward level is above
        // level. For example, a highest reward level of 12 with level 10 gives true.
        bool haveLevelReward = false;
        if (PelneVia.pelneVia != null && PelneVia.pelneVia.GetHighestRewardLevel() > level)
        {
            haveLevelReward = true;
        }
        if (haveLevelReward && !LevelSelectController._instance.ignoreLevelReward)
        {
            missionImg.SetActive(false);
            rewardImg.SetActive(true);
            // The text names the current reward level, not the highest one used in the check
            // above.
            int currentRewardLevel = PelneVia.pelneVia.GetCurrentRewardLevel();
            levelRewardTxt.text = "Complete level " + currentRewardLevel + " to claim this gift box";
        }
        else
        {
            missionImg.SetActive(true);
            rewardImg.SetActive(false);
        }

        // Stars and boosters are zeroed here but never activated. Other code decides which ones
        // are active.
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].transform.localScale = Vector3.zero;
        }
        for (int i = 0; i < boosters.Length; i++)
        {
            boosters[i].transform.localScale = Vector3.zero;
        }

        popupBG.SetActive(true);
        gameObject.SetActive(true);

        backgroundBG.transform.DOScale(1, scaleTime).SetEase(animCurve);
        titleBG.transform.DOScale(1, scaleTime).SetEase(animCurve).SetDelay(scaleDelay);
        titleText.transform.DOScale(1, scaleTime).SetEase(animCurve).SetDelay(scaleDelay * 1.75f);
        coinItem.transform.DOScale(1, scaleTime).SetEase(animCurve).SetDelay(scaleDelay * 2.5f);
        // This mirrors the condition at the top, so the image that scales in is the one that was
        // made visible.
        if (!haveLevelReward || LevelSelectController._instance.ignoreLevelReward)
        {
            missionImg.transform.DOScale(1, scaleTime).SetEase(animCurve).SetDelay(scaleDelay * 3.25f);
        }
        else//rewardImg
        {
            // The gift image grows to twice the size of the other parts.
            rewardImg.transform.DOScale(2, scaleTime).SetEase(animCurve).SetDelay(scaleDelay * 3.25f);
        }
        starBackground.transform.DOScale(1, scaleTime).SetEase(animCurve).SetDelay(scaleDelay * 4);
        // The schedule is background 0 s, title 0.15 s, title text 0.2625 s, coin 0.375 s, image
        // 0.4875 s, star background 0.6 s, and stars and boosters 0.75 s. The delay ignores
        // timescale.
        DOVirtual.DelayedCall(scaleDelay * 5, delegate
        {
            for (int i = 0; i < stars.Length; i++)
            {
                // Inactive stars and boosters are skipped and keep zero scale until a later open.
                if (stars[i].activeInHierarchy)
                {
                    stars[i].transform.DOScale(1, scaleTime).SetEase(animCurve);
                }
            }
            for (int i = 0; i < boosters.Length; i++)
            {
                if (boosters[i].activeInHierarchy)
                {
                    boosters[i].transform.DOScale(1, scaleTime).SetEase(animCurve);
                }
            }
            // The play button starts one more step after the stars. Its animator and the hand turn
            // on only once it is fully shown.
            playBtn.transform.DOScale(1, scaleTime).SetEase(animCurve).SetDelay(scaleDelay).OnComplete(delegate
            {
                playBtn.GetComponent<Animator>().enabled = true;
                handObj.SetActive(true);
            });
        }, true);
    }
    /// <summary>
    /// Only the background shrinks, taking scaleTime (0.75 s by default). The other parts keep
    /// their scale until the next open zeroes them.
    /// </summary>
    public float CloseConfirmPlayPopup()
    {
        backgroundBG.transform.DOScale(0, scaleTime).SetEase(Ease.InBack).OnComplete(delegate {
            popupBG.SetActive(false);
            this.gameObject.SetActive(false);
        });
        return scaleTime;
    }
}
