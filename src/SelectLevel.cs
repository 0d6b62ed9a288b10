/*
 * One level button of the map. BranchPairSetup gives it its mode and level number when a page is
 * laid out; SetLevel shows the number, the stars won (LevelStar-n) and whether the level is
 * unlocked (LevelUnlocked-n, level 1 always), and marks the button of the level just unlocked
 * for the squirrel to move to. A tap on an unlocked level queues its confirm-play dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectLevel : MonoBehaviour
{
    public int ID;
    public GameObject giftBox;

    public Text levelText;
    public GameObject[] stars;
    public GameObject lockIcon;

    private GlobalData.GameMode mode;
    private bool unlocked;

    public void SetMode(GlobalData.GameMode mode)
    {
        this.mode = mode;
    }

    public void SetLevel(int level)
    {
        ID = level;
        giftBox = null;
        unlocked = level == 1 || PlayerPrefs.GetInt("LevelUnlocked-" + level, 0) == 1;
        int star = PlayerPrefs.GetInt("LevelStar-" + level, 0);

        levelText.text = level.ToString();
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].SetActive(unlocked && i < star);
        }
        lockIcon.SetActive(!unlocked);
        GetComponent<Button>().interactable = unlocked;

        if (ID == LevelSelectController.NewUnlockedLevel)
        {
            LevelSelectController.NewButton = gameObject;
            LevelSelectController.newButtonID = ID;
        }
    }

    public void OnLevelClick()
    {
        if (!unlocked)
        {
            return;
        }
        GlobalData.gameMode = mode;
        LevelSelectController.ShowPlayDialog(ID);
    }
}
