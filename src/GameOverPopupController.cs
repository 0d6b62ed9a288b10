/*
 * Shows the game-over popup with the score. The heart animation appears only when lives are
 * limited and the heart function is on. The replay-with-booster button is interactable only when a
 * booster video is available. WatchVideoToReplayWithBooster checks lives before it starts the
 * video.
 */
using UnityEngine;
using DG.Tweening;

public class GameOverPopupController : MonoBehaviour
{
    public GameObject backgroundBG;
    public GameObject titleBG;
    public GameObject scoreText;
    public UnityEngine.UI.Text score;
    public GameObject replayBtn;
    public GameObject replayWithBoosterBtn;
    public GameObject exitBtn;
    
    public GameObject heartAnimation;

    public AnimationCurve animCurve;

    float scaleTime = 0.75f;
    float scaleDelay = 0.15f;
    float fadeinTime = 1f;

    public void OpenGameOverPopup(int scorenum)
    {
        int heartFunction = PlayerPrefUtils.getHeartFunction();
        // The heart animation is hidden during unlimited lives or when getHeartFunction returns
        // zero or less. The null check on heartAnimation makes it optional.
        if ((LivesManager.instance != null && LivesManager.instance.IsInUnlimitedLivesTime()) || heartFunction <= 0)
        {
            if (heartAnimation != null)
            {
                heartAnimation.SetActive(false);
            }
        }
        else if (heartAnimation != null)
        {
            heartAnimation.SetActive(true);
        }

        if (!VideoController.instance.isVideoAvailableForNeedABooster())
        {
            replayWithBoosterBtn.GetComponent<UnityEngine.UI.Button>().interactable = false;
        }
        else
        {
            replayWithBoosterBtn.GetComponent<UnityEngine.UI.Button>().interactable = true;
        }

        backgroundBG.transform.localScale = Vector3.zero;
        titleBG.transform.localScale = Vector3.zero;
        scoreText.transform.localScale = Vector3.zero;
        replayBtn.transform.localScale = Vector3.zero;
        replayWithBoosterBtn.transform.localScale = Vector3.zero;
        exitBtn.transform.localScale = Vector3.zero;

        replayWithBoosterBtn.GetComponent<Animator>().enabled = false;

        score.text = scorenum.ToString();

        gameObject.SetActive(true);

        // Unlike the other popups, every other part waits the full 0.75 s for the background to
        // finish and then scales in together.
        backgroundBG.transform.DOScale(1, scaleTime).SetEase(animCurve).OnComplete(delegate {
            titleBG.transform.DOScale(1, scaleTime).SetEase(animCurve);
            scoreText.transform.DOScale(1, scaleTime).SetEase(animCurve);
            replayBtn.transform.DOScale(1, scaleTime).SetEase(animCurve);
            exitBtn.transform.DOScale(1, scaleTime).SetEase(animCurve);
            replayWithBoosterBtn.transform.DOScale(1, scaleTime).SetEase(animCurve).OnComplete(delegate {
                // The animator turns on only if a video is still available once the button is
                // fully shown.
                replayWithBoosterBtn.GetComponent<Animator>().enabled = VideoController.instance.isVideoAvailableForNeedABooster();
            });
        });
    }
    public void WatchVideoToReplayWithBooster()
    {
        int heartFunction = PlayerPrefUtils.getHeartFunction();
        // When the player has no lives and the heart function is on, the more-heart popup opens
        // instead and no video plays.
        if (!LivesManager.instance.CanPlay() && heartFunction > 0)
        {
            StateController.state.moreHeartPopup.OpenMoreHeartPopup();
            return;
        }
        // When no video is available nothing happens and no event is sent.
        if (VideoController.instance.isVideoAvailable())
        {
            VideoController.instance.WatchVideo(VideoController.VIDEO_TYPE.GAME_OVER_REPLAY_WITH_BOOSTER);

            string[] paramNames = new string[2] { "level", "action" };
            string[] paramValues = new string[2] { GlobalData.GetCurrentLevel2(), "video"};
            PelneVia.pelneVia.SendEventWithMoreParam("game_over_replay",paramNames,paramValues);
        }
    }
}
