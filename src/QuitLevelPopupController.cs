/*
 * Shows the confirmation popup for leaving a level. If leaving would cost nothing, it skips the
 * popup and returns to the map. It handles the open and close scale animations, guarded by
 * isOpening and isClosing flags. QuitToMainMenu takes a life, may show a fullscreen ad, and goes
 * home.
 */
using DG.Tweening;
using UnityEngine;
using static PelneVia;

public class QuitLevelPopupController : MonoBehaviour
{
    public static QuitLevelPopupController instance;

    public AnimationCurve animCurve;
    public GameObject backgroundBG;
    public GameObject enableLife;
    public GameObject disableLife;

    private bool isOpening;
    private bool isClosing;
    public float scaleTime = 0.75f;

    /// <summary>
    /// The static instance is assigned in Start, so other scripts can reach it only after this
    /// object's first frame.
    /// </summary>
    public void Start()
    {
        instance = this;
    }

    public void OpenQuitLevelPopup()
    {
        if (isOpening) return;

        // When no life can be lost, either because the game disallows it or because unlimited
        // lives are active, the player goes straight to the map without confirmation.
        if (!GameManager.m_instance.CanLoseLife || LivesManager.instance.IsInUnlimitedLivesTime())
        {
            StateController.state.GoToMapFromSetting();
            return;
        }

        // Chooses between the two life graphics by the stored heart count. Zero or fewer hearts
        // shows the disabled version.
        int hearts = PlayerPrefUtils.getHeartFunction();
        if (hearts > 0)
        {
            enableLife.SetActive(true);
            disableLife.SetActive(false);
        }
        else
        {
            enableLife.SetActive(false);
            disableLife.SetActive(true);
        }

        this.gameObject.transform.localScale = Vector3.zero;
        this.gameObject.SetActive(true);
        backgroundBG.SetActive(true);
        isOpening = true;
        this.gameObject.transform.DOScale(1, scaleTime).SetEase(animCurve);
    }

    public void CloseQuitLevelPopup()
    {
        if (isClosing) return;
        isClosing = true;

        // Both flags and the background are reset only when the shrink tween ends, and then the
        // pause state is restored, so closing returns the player to the pause menu.
        this.gameObject.transform.DOScale(0, scaleTime).SetEase(Ease.InBack).OnComplete(() =>
        {
            isClosing = false;
            isOpening = false;
            backgroundBG.SetActive(false);
            this.gameObject.SetActive(false);
            StateController.state.PauseOn();
        });
    }

    public void QuitToMainMenu()
    {
        if (LivesManager.instance.CanLooseLife())
        {
            LivesManager.instance.LooseOneLife();
        }

        bool isShow = false;
        // The fullscreen ad runs when the configured list equals Constant.strNull, or when the
        // last played level appears in the parsed list.
        string levelShowFromList = PlayerPrefUtils.getValueFromString(Constant.strLose, Constant.strLevelShowFullscreen, Constant.strLevelShowFullscreenDefault);

        if (Constant.strNull.Equals(levelShowFromList))
        {
            isShow = true;
        }
        else
        {
            var level = PlayerPrefUtils.getIntValue(Constant.strLastLevelPlay, 1).ToString();
            var arrLevel = PelneVia.pelneVia.parseString2List(levelShowFromList);
            if (arrLevel != null && arrLevel.Contains(level))
            {
                isShow = true;
            }
        }

        if (GameManager.m_instance != null && isShow)
        {
            GameManager.m_instance.ShowFullScreenFC("quit_game");
        }
        StateController.state.DoAction((int)Constant.ACTION_ID.HOME_ACTION_ID);
    }
}
