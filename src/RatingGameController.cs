/*
 * Runs the in-game rating prompt from a JSON config that holds a support email, a subject, a body
 * and a comma-separated list of prompt levels. checkRatingGame tells callers whether the current
 * level should show the prompt. The "level_rated" preference holds either the levels already
 * prompted or "-1" once the player has rated. The rating popup leads to the app store for 5 stars
 * or to a feedback popup for 4 stars, and the feedback popup can open a mailto link.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using MiniJSON;
using UnityEngine;
using static PelneVia;

public class RatingGameController : MonoBehaviour
{
    public bool isOpening;
    public GameObject ratingPopup;
    public GameObject feedBackPopup;
    public GameObject background;
    private string email;
    private string title;
    private string body;
    string[] levels;

    public RatingGameController()
    {

    }

    /// <summary>
    /// Loads the prompt config. Empty data leaves levels null, which makes OpenRatingGame and
    /// checkRatingGame do nothing. Errors are logged, not thrown.
    /// </summary>
    public void init()
    {
        try
        {
            string result = PlayerPrefUtils.getRatingGameData();
            if (string.IsNullOrEmpty(result))
            {
                return;
            }

            var data = Json.Deserialize(result) as Dictionary<string, object>;
            email = data["email"].ToString();
            title = data["title"].ToString();
            body = data["body"].ToString();
            var sLevels = data["level"].ToString();
            levels = sLevels.Split(new char[] { ',' });
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Records the current level as prompted before showing the popup, so checkRatingGame will not
    /// offer it again.
    /// </summary>
    public void OpenRatingGame()
    {
        if (levels == null || levels.Length == 0)
        {
            return;
        }

        if (isOpening) return;
        setShowRated4CurrentLevel();
        ratingPopup.SetActive(true);
        feedBackPopup.SetActive(false);
        background.SetActive(true);
        this.gameObject.SetActive(true);
        isOpening = true;

        ratingPopup.transform.localScale = Vector3.zero;
        ratingPopup.transform.DOScale(1, 0.4f).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// Shrinks whichever popup is active and clears the state when the tween completes. If neither
    /// popup is active, nothing happens and isOpening keeps its value.
    /// </summary>
    public void ClosePopup()
    {
        if (ratingPopup.activeSelf)
        {
            ratingPopup.transform.DOScale(0, 0.4f).SetEase(Ease.InBack).OnComplete(() =>
            {
                isOpening = false;
                this.gameObject.SetActive(false);
                background.SetActive(false);
                isOpening = false;
            });
        }
        else if (feedBackPopup.activeSelf)
        {
            feedBackPopup.transform.DOScale(0, 0.4f).SetEase(Ease.InBack).OnComplete(() =>
            {
                isOpening = false;
                this.gameObject.SetActive(false);
                background.SetActive(false);
                isOpening = false;
            });
        }
    }

    /// <summary>
    /// A 4-star choice still marks the game as rated, which stops all future prompts. It then swaps
    /// the rating popup for the feedback popup once the shrink tween ends.
    /// </summary>
    public void openFeedBack()
    {
        setRatedGame();
        sendEventRateStar("4", GlobalData.GetCurrentLevel2());
        ratingPopup.transform.DOScale(0, 0.4f).SetEase(Ease.InBack).OnComplete(() =>
        {
            ratingPopup.SetActive(false);
            feedBackPopup.SetActive(true);
            feedBackPopup.transform.localScale = Vector3.zero;
            feedBackPopup.transform.DOScale(1, 0.4f).SetEase(Ease.OutBack);
        });
    }

    /// <summary>
    /// Returns false once the player has rated ("-1") or when the current level is already in the
    /// prompted list. Otherwise it returns true only if the level is one of the configured prompt
    /// levels. Both comparisons trim, so "3, 5" matches level 5.
    /// </summary>
    public bool checkRatingGame()
    {
        bool isShow = false;

        try
        {
            if (levels == null || levels.Length == 0)
            {
                return false;
            }

            string listLevelRated = PlayerPrefUtils.getStringValue("level_rated", string.Empty);

            if (listLevelRated.Equals("-1"))
                return false;

            string[] arrLevel = listLevelRated.Split(new char[] { ',' });
            string level = GlobalData.GetCurrentLevel().ToString();

            if (arrLevel != null && arrLevel.Length > 0)
            {
                foreach (var ratedLevel in arrLevel)
                {
                    if (level.Trim().Equals(ratedLevel.Trim())) //current level is rated
                    {
                        return false;
                    }
                }
            }

            if (levels != null)
            {
                foreach (var promptLevel in levels)
                {
                    if (level.Trim().Equals(promptLevel.Trim()))
                    {
                        return true;
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        return isShow;
    }

    public void SendEmail()
    {
        setLostFocus();
        ClosePopup();
        string escapedTitle = MyEscapeURL(title);
        string escapedBody = MyEscapeURL(body);
        // Builds a mailto link with the escaped subject and body. This path does not mark the game
        // as rated.
        Application.OpenURL("mailto:" + email + "?subject=" + escapedTitle + "&body=" + escapedBody);
    }

    private string MyEscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    /// <summary>
    /// Tells whichever of GameManager or LevelSelectController exists that focus will be lost
    /// because an external app opens.
    /// </summary>
    private void setLostFocus()
    {
        if (GameManager.m_instance != null)
        {
            GameManager.m_instance.setLostFocusBecause(VGMonoBehaviour.LOST_FOCUS_BECAUSE.RATING_APP);
        }

        if (LevelSelectController._instance != null)
        {
            LevelSelectController._instance.setLostFocusBecause(VGMonoBehaviour.LOST_FOCUS_BECAUSE.RATING_APP);
        }
    }

    public void ratingGame()
    {
        setLostFocus();
        setRatedGame();
        sendEventRateStar("5", GlobalData.GetCurrentLevel2());
        ClosePopup();
        Application.OpenURL(PlayerPrefUtils.getAndroidAppUrl());
    }

    /// <summary>
    /// "-1" replaces the whole prompted-level list and stops any future prompt.
    /// </summary>
    private void setRatedGame()
    {
        try
        {
            PlayerPrefUtils.setStringValue("level_rated", "-1");
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Appends the current level to the comma-separated list. For example, "3" becomes "3,7" when
    /// level 7 is shown.
    /// </summary>
    private void setShowRated4CurrentLevel()
    {
        try
        {
            string listLevelRated = PlayerPrefUtils.getStringValue("level_rated", string.Empty);

            string level = GlobalData.GetCurrentLevel().ToString();

            if (string.IsNullOrEmpty(listLevelRated))
            {
                listLevelRated = level;
            }
            else
            {
                listLevelRated = listLevelRated + "," + level;
            }

            PlayerPrefUtils.setStringValue("level_rated", listLevelRated);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    private void sendEventRateStar(string star, string level)
    {

        string[] keys = {
                            "action",
                            "level",
                            "star"
                        };
        string[] values = {
                            "complete",
                            level,
                            star
                          };
        pelneVia.SendEventWithMoreParam("rate_game", keys, values);
    }
}
