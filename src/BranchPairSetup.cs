/*
 * Lays out one page of the level map, twenty levels per page. SetLastPos finds the highest
 * unlocked level and the page to show. _StartLoad picks a layout and backgrounds for that page,
 * positions the pooled level buttons, gives them level IDs and modes, places the final gate and
 * starts AddBoxGiftToLevels. Buttons and reward boxes are created once and reused on later pages.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BranchPairSetup : MonoBehaviour
{
    public static BranchPairSetup _instance = null;
    public ScrollRect scrollRect;
    public GameModeList gameModeList;
    public const int MAXLEVEL = 300;

    public static int BtnCounter = 0;
    public static int LoadCounter = 0;

    public GameObject buttonPrefab, CloudTop;
    public RectTransform[] mapList;
    public GameObject CloudWaitLoading;
    public Sprite[] Icons;
    public Sprite[] avatars;
    public GameObject finalGate;
    public GameObject levelRewardBox;
    public List<GameObject> buttons, designButtons;
    public List<GameObject> levelRewardBoxs = new List<GameObject>();
    private bool needReload = true;
    private int giftBoxCount = 0;
    private int highID = -1;

    public LevelMapInfo[] levelMapInfo, levelMapInfoBackup;
    public Image background1;
    public Image background2;

    [HideInInspector]
    public LevelMapInfo currentMapInfo;


    void Awake()
    {
        _instance = this;
    }


    /// <summary>
    /// Layouts repeat by page: with five layouts, page 7 uses layout index 2 and sprites
    /// MapBG/Map3_1 and Map3_2. Unloading unused assets after the swap lets the previous page's
    /// backgrounds be freed.
    /// </summary>
    public void _StartLoad()
    {
        giftBoxCount = 0;
        int me = GlobalData.currentMap;
        int transposition = me % levelMapInfo.Length;
        LevelMapInfo currentMapInfo = levelMapInfo[transposition];
        this.currentMapInfo = currentMapInfo;
        background1.sprite = Resources.Load<Sprite>("MapBG/Map" + (transposition + 1) + "_1");
        background2.sprite = Resources.Load<Sprite>("MapBG/Map" + (transposition + 1) + "_2");
        Resources.UnloadUnusedAssets();
        scrollRect.content.sizeDelta = new Vector2(currentMapInfo.totalMapWidth, currentMapInfo.totalMapHeight);
        mapList[0].sizeDelta = new Vector2(currentMapInfo.totalMapWidth, currentMapInfo.totalMapHeight / 2);
        mapList[0].anchoredPosition = new Vector2(0, -currentMapInfo.totalMapHeight / 2);
        mapList[1].sizeDelta = new Vector2(currentMapInfo.totalMapWidth, currentMapInfo.totalMapHeight / 2);
        mapList[1].anchoredPosition = new Vector2(0, currentMapInfo.totalMapHeight / 4);

        // All reward boxes are hidden here; AddBoxGiftToLevels shows again only those this page
        // needs.
        if (levelRewardBoxs.Count > 0)
        {
            for (int i = 0; i < levelRewardBoxs.Count; ++i)
            {
                GameObject o = levelRewardBoxs[i];
                o.SetActive(false);
            }
        }

        // Needs at least twenty position entries, since the ID loop below reads buttons[0] to
        // buttons[19].
        if (this.buttons.Count <= 0)
        {
            //level buttons
            for (int i = 0; i < currentMapInfo.positionButtons.Length; i++)
            {
                GameObject _btn = (GameObject)Instantiate(buttonPrefab, background2.transform);
                _btn.transform.localScale = Vector3.one;
                _btn.GetComponent<RectTransform>().anchoredPosition3D = currentMapInfo.positionButtons[i];
                buttons.Add(_btn);
            }
        }
        else
        {
            for (int i = 0; i < currentMapInfo.positionButtons.Length; i++)
            {
                buttons[i].transform.localScale = Vector3.one;
                buttons[i].GetComponent<RectTransform>().anchoredPosition3D = currentMapInfo.positionButtons[i];
            }
        }

        // Page 2 holds levels 41 to 60. A level past MAXLEVEL hides its button, and each level's
        // mode comes from gameModeList at index ID - 1.
        int currentID = me * 20 + 1;
        GlobalData.minLevel = currentID;
        int lev = 0;
        for (int ID = currentID; ID < currentID + 20; ID++)
        {
            Button button = buttons[lev].GetComponent<Button>();
            if (ID <= MAXLEVEL && ID >= currentID)
            {
                SelectLevel selectLevel = button.GetComponent<SelectLevel>();
                selectLevel.SetMode(gameModeList.modeList[ID - 1]);

                selectLevel.SetLevel(ID);
                button.gameObject.SetActive(true);
            }
            else
            {
                button.gameObject.SetActive(false);
            }
            lev++;
        }

        // The gate shows when the highest unlocked level is on this page or later: on page 1, a
        // HighestID of 21 gives 40 < 41 and shows it, while 20 hides it.
        if ((GlobalData.currentMap + 1) * 20 < (LevelSelectController.HighestID + 20) )
        {
            finalGate.SetActive(true);
            finalGate.transform.localPosition = this.currentMapInfo.finalGatePos;
        }
        else
        {
            finalGate.SetActive(false);
        }

        StartCoroutine(AddBoxGiftToLevels());
    }

    /// <summary>
    /// Marks levels on this page whose reward exists, is not yet claimed and is at or above the
    /// current reward level. giftBoxCount, reset in _StartLoad, walks the pool in order and creates
    /// a box only when every pooled one is in use; each box is parented to its button at offset
    /// (60, -20).
    /// </summary>
    public IEnumerator AddBoxGiftToLevels()
    {
        if (PelneVia.pelneVia.listUnlockLevelRewards.Count < 0 || LevelSelectController._instance.ignoreLevelReward)
        {
            yield break;
        }

        int currentLevel = PelneVia.pelneVia.GetCurrentRewardLevel();

        for (int i = 0; i < buttons.Count; ++i)
        {
            if (buttons[i].activeInHierarchy == true)
            {
                SelectLevel button = buttons[i].GetComponent<SelectLevel>();

                if(PelneVia.pelneVia.IsLevelHasReward(button.ID) && !PelneVia.pelneVia.IsLevelRewarded(button.ID) && button.ID >= currentLevel )
                {
                    this.giftBoxCount++;

                    GameObject giftBox = null;

                    if (this.giftBoxCount > this.levelRewardBoxs.Count)
                    {
                        giftBox = Instantiate(this.levelRewardBox);
                        this.levelRewardBoxs.Add(giftBox);
                    }
                    else
                    {
                        giftBox = this.levelRewardBoxs[this.giftBoxCount - 1];
                    }

                    giftBox.SetActive(true);
                    giftBox.transform.SetParent(buttons[i].transform, false);
                    giftBox.transform.localPosition = new Vector3(60, -20, -0.5f);

                    button.giftBox = giftBox;
                }
            }
        }
    }

    /// <summary>
    /// Scans all 300 PlayerPrefs flags and keeps the largest level marked unlocked, always counting
    /// level 1. The page is (level - 1) / 20, so level 41 gives page 2 and level 40 gives page 1;
    /// when CurrentID is -1, the highest unlocked level is used.
    /// </summary>
    public void SetLastPos()
    {
        int highID = -1;
        for (int i = 1; i <= MAXLEVEL; i++)
        {
            int lUnlocked = PlayerPrefs.GetInt("LevelUnlocked-" + i, 0);
            if(i == 1)
            {
                lUnlocked = 1;
            }
            if (lUnlocked == 1)
                highID = i;
        }
        LevelSelectController.HighestID = highID;
        if (LevelSelectController.CurrentID == -1)
        {
            GlobalData.currentMap = (highID - 1) / 20;
        }
        else
        {
            GlobalData.currentMap = (LevelSelectController.CurrentID - 1) / 20;
        }

    }
    /// <summary>
    /// Maps a level to its pooled button slot, such as level 45 to slot 4, and writes the ID onto
    /// that button's SelectLevel.
    /// </summary>
    GameObject GetButtonObject(int id, bool checkPos)
    {
        GameObject btn = buttons[(id - 1) % 20].gameObject;
        btn.GetComponent<SelectLevel>().ID = id;
        return btn;
    }

    public static void ResetAllValue()
    {
        BtnCounter = 0;
        LoadCounter = 0;
    }

    /// <summary>
    /// Non-positive IDs return null instead of indexing a negative slot.
    /// </summary>
    public GameObject GetButton(int id, bool checkPos = false)
    {
        if (id <= 0)
            return null;
        return GetButtonObject(id, checkPos);
    }

}
