/*
 * Drives the map's feature-unlock tutorials for the potion and quest functions.
 * InitFunctionBoosterData must run first; it reads the unlock levels that both the locked popup
 * text and the Check methods compare against. The Check methods return true at most once per
 * feature, because they store a PlayerPrefs flag the first time the player's highest level reaches
 * the unlock level. A tutorial is a coroutine that spawns each step prefab in turn, points the
 * hand at it, and advances on two outside signals: TriggerNextStep, then TriggerReadyForNextStep.
 * onTutorialProcess stays true from start to finish so other code can tell a tutorial is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using MiniJSON;

public class MapTutorialController : MonoBehaviour
{
    public static MapTutorialController instance;
    [HideInInspector]
    public int levelToUnlockPotion;
    [HideInInspector]
    public int levelToUnlockQuest;

    public Image lockedImage;
    public Image unlockedImage;

    public Text lockedDescription;
    public Text unlockedDescription;

    public Button questBtn;
    public Button potionBtn;

    public GameObject tutorialLockedPopup;
    public GameObject tutorialUnlockedPopup;
    public GameObject tutorialBackground;

    public GameObject[] potionTutorialSteps;
    public GameObject[] questTutorialSteps;

    public RectTransform handObj;
    public Vector2[] handPotionTutPositions;
    public Vector2[] handQuestTutPositions;

    public AnimationCurve animCurve;
    public float scaleTime = 0.75f;
    public float scaleDelay = 0.15f;

    private bool isOpening = false;
    private bool isClosing = false;

    private MapTutorialType currentTutorialType;

    private const string SHOW_QUEST_TUTORIAL = "show_quest_tutorial";
    private const string SHOW_POTION_TUTORIAL = "show_potion_tutorial";

    private bool stepFinish = false;
    private bool readyForNextStep = false;

    public Sprite[] questTutPopupSprites;
    public Sprite[] potionTutPopupSprites;
    public Sprite[] questIconSprites;
    public Sprite[] potionIconSprites;

    /// <summary>
    /// Set true when an unlocked tutorial starts, and false only at the end of a step coroutine.
    /// </summary>
    public bool onTutorialProcess { get; private set; }

    void Awake()
    {
        instance = this;
        onTutorialProcess = false;
    }


    /// <summary>
    /// Expects a JSON object holding integer-like "potion" and "quest" entries. A missing key
    /// throws from the dictionary lookup. Until this runs, both unlock levels are 0.
    /// </summary>
    public void InitFunctionBoosterData()
    {
        var unlockFunctions = PlayerPrefUtils.getUnlockFunctionBooster();
        var unlockData = Json.Deserialize(unlockFunctions) as Dictionary<string, object>;
        levelToUnlockPotion = int.Parse(unlockData["potion"].ToString());
        levelToUnlockQuest = int.Parse(unlockData["quest"].ToString());
    }

    public void OpenTutorialLockedPopup(MapTutorialType type)
    {
        // Types other than Potion and Quest keep whatever sprite and text were shown last.
        switch (type)
        {
            case MapTutorialType.Potion:
                lockedImage.sprite = potionTutPopupSprites[0];
                lockedDescription.text = string.Format("<color=white>You need to complete</color>\n<size=32>Level {0}</size>\n<color=white>to unlock this function</color>", levelToUnlockPotion);
                break;
            case MapTutorialType.Quest:
                lockedImage.sprite = questTutPopupSprites[0];
                lockedDescription.text = string.Format("<color=white>You need to complete</color>\n<size=32>Level {0}</size>\n<color=white>to unlock this function</color>", levelToUnlockQuest);
                break;
        }

        tutorialLockedPopup.transform.localScale = Vector3.zero;
        tutorialLockedPopup.SetActive(true);
        tutorialBackground.SetActive(true);
        isOpening = true;
        tutorialLockedPopup.transform.DOScale(1f, scaleTime).SetEase(animCurve);
    }

    /// <summary>
    /// The isClosing guard ignores repeated taps while the shrink animation runs. Both flags are
    /// cleared only when it completes.
    /// </summary>
    public void CloseTutorialLockedPopup()
    {
        if (isClosing)
        {
            return;
        }
        isClosing = true;
        tutorialLockedPopup.transform.DOScale(0f, scaleTime).SetEase(Ease.InBack).OnComplete(() =>
        {
            isClosing = false;
            isOpening = false;
            tutorialBackground.SetActive(false);
            tutorialLockedPopup.SetActive(false);
        });
    }

    /// <summary>
    /// Starts the step coroutine directly. The unlocked popup is not shown or scaled on this path.
    /// </summary>
    public void OpenTutorialUnLockedPopup(MapTutorialType type)
    {
        onTutorialProcess = true;
        currentTutorialType = type;

        switch (currentTutorialType)
        {
            case MapTutorialType.Potion:
                StartCoroutine(StartPotionTutorialStepByStep());
                break;
            case MapTutorialType.Quest:
                StartCoroutine(StartQuestTutorialStepByStep());
                break;
        }
    }

    public void CloseTutorialUnLockedPopup()
    {
        if (isClosing)
        {
            return;
        }
        isClosing = true;
        // After the popup finishes closing, the tutorial for the stored type starts, so closing is
        // what triggers the steps on this path.
        tutorialUnlockedPopup.transform.DOScale(0f, scaleTime).SetEase(Ease.InBack).OnComplete(() =>
        {
            isClosing = false;
            isOpening = false;
            tutorialBackground.SetActive(false);
            tutorialUnlockedPopup.SetActive(false);

            switch (currentTutorialType)
            {
                case MapTutorialType.Potion:
                    StartCoroutine(StartPotionTutorialStepByStep());
                    break;
                case MapTutorialType.Quest:
                    StartCoroutine(StartQuestTutorialStepByStep());
                    break;
            }
        });
    }

    public bool IsAlreadyShowQuestTutorial()
    {
        return PlayerPrefs.GetInt(SHOW_QUEST_TUTORIAL, 0) == 1;
    }

    public bool IsAlreadyShowPotionTutorial()
    {
        return PlayerPrefs.GetInt(SHOW_POTION_TUTORIAL, 0) == 1;
    }

    /// <summary>
    /// The flag is written as soon as the level check passes, so only the first qualifying call
    /// returns true.
    /// </summary>
    public bool CheckShowQuestTutorial()
    {
        if (IsAlreadyShowQuestTutorial())
        {
            return false;
        }
        if (LevelSelectController.HighestID < levelToUnlockQuest)
        {
            return false;
        }
        PlayerPrefs.SetInt(SHOW_QUEST_TUTORIAL, 1);
        return true;
    }

    public bool CheckShowPotionTutorial()
    {
        if (IsAlreadyShowPotionTutorial())
        {
            return false;
        }
        if (LevelSelectController.HighestID < levelToUnlockPotion)
        {
            return false;
        }
        // The flag is stored before the "Potion" check. A player who already has a "Potion" key
        // gets false now and on every later call, so the potion tutorial never shows for them.
        PlayerPrefs.SetInt(SHOW_POTION_TUTORIAL, 1);
        var potionAvailable = PlayerPrefs.GetInt("Potion", -1);
        if (potionAvailable != -1)
        {
            return false;
        }
        return true;
    }

    public void TriggerNextStep()
    {
        stepFinish = true;
    }

    public void TriggerReadyForNextStep()
    {
        readyForNextStep = true;
    }

    /// <summary>
    /// handPotionTutPositions needs one entry per step and at least two entries, because index 1 is
    /// used after the loop.
    /// </summary>
    public IEnumerator StartPotionTutorialStepByStep()
    {
        var step = 0;
        while(step < potionTutorialSteps.Length)
        {
            // Both signals are cleared at the top of each step. A ready signal that arrives while
            // a step is still running is not cleared again, so it still releases the wait after
            // that step.
            stepFinish = false;
            readyForNextStep = false;
            GameObject currentStepObj = Instantiate(potionTutorialSteps[step], transform);
            // The copy is placed at the prefab's own stored world position rather than where
            // instantiation under this transform would put it.
            currentStepObj.transform.position = potionTutorialSteps[step].transform.position;
            currentStepObj.transform.SetAsLastSibling();
            tutorialBackground.SetActive(true);
            handObj.anchoredPosition = handPotionTutPositions[step];
            handObj.gameObject.SetActive(true);
            // Moving the hand last after the step object keeps it drawn on top of that step.
            handObj.transform.SetAsLastSibling();
            while(!stepFinish)
            {
                yield return null;
            }
            tutorialBackground.SetActive(false);
            handObj.gameObject.SetActive(false);
            Destroy(currentStepObj);
            step++;
            // This wait also applies after the final step, so the tutorial does not end until the
            // ready signal comes.
            while(!readyForNextStep)
            {
                yield return null;
            }
        }
        // After all steps, the hand stays at position 1 until the next primary mouse press,
        // checked once per frame.
        handObj.anchoredPosition = handPotionTutPositions[1];
        handObj.gameObject.SetActive(true);
        var touchForNextStep = false;
        while (!touchForNextStep)
        {
            if (Input.GetMouseButtonDown(0))
            {
                touchForNextStep = true;
            }
            yield return null;
        }
        handObj.gameObject.SetActive(false);
        onTutorialProcess = false;
    }

    /// <summary>
    /// Same flow as the potion tutorial, but the step keeps its instantiated position, and the
    /// tutorial ends right after the last ready signal with no final hand prompt.
    /// </summary>
    public IEnumerator StartQuestTutorialStepByStep()
    {
        var step = 0;
        while (step < questTutorialSteps.Length)
        {
            stepFinish = false;
            readyForNextStep = false;
            GameObject currentStepObj = Instantiate(questTutorialSteps[step], transform);
            currentStepObj.transform.SetAsLastSibling();
            tutorialBackground.SetActive(true);
            handObj.anchoredPosition = handQuestTutPositions[step];
            handObj.gameObject.SetActive(true);
            handObj.transform.SetAsLastSibling();
            while (!stepFinish)
            {
                yield return null;
            }
            tutorialBackground.SetActive(false);
            handObj.gameObject.SetActive(false);
            Destroy(currentStepObj);
            step++;
            while (!readyForNextStep)
            {
                yield return null;
            }
        }
        onTutorialProcess = false;
    }

    /// <summary>
    /// Waits for the whole gift-opening sequence to finish, then refreshes the quest list,
    /// re-checks the quest notice, and clears the quest controller's gift-busy flag. The flag is
    /// cleared last so no new gift claim can start midway.
    /// </summary>
    public IEnumerator GetTutorialQuestGift(List<GiftData> giftDatas, QuestItemData questData)
    {
        yield return GiftManager.instance.StartCoroutine(GiftManager.instance.StartGetGiftsProcess(CartController.cartcontroller.giftBg, CartController.cartcontroller.tapToOpenImg, giftDatas, false));
        QuestController.instance.ShowAllQuestItem();
        LevelSelectController._instance.StartCoroutine(LevelSelectController._instance.CheckQuestNotify());
        QuestController.instance.getGiftProcessing = false;
    }
}
