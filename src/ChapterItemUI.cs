/*
 * Labels one chapter button with its 20-level range and locks it past the unlocked levels;
 * clicking it switches GlobalData to that chapter.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChapterItemUI : MonoBehaviour {
	public Image chapterIcon;
	public Text chapterLevel;

	private int chapterNum;

	public void InitUI(int chapterNum){
		this.chapterNum = chapterNum;
		// Chapter 0 covers levels 1-20 and chapter 14 covers 281-300; end never goes above 300.
		int start = (chapterNum * 20) + 1;
		int end = start + 20 - 1;
		if (end > 300) {
			end = 300;
		}
		chapterLevel.text =  "Level " + start + "-" + end;
		// Locked when the chapter's first level is above HighestID: with HighestID 25, chapter 1
		// (21-40) is open and chapter 2 (41-60) is locked.
		if (((chapterNum + 1) * 20) >= LevelSelectController.HighestID + 20) {
			chapterIcon.sprite = LevelSelectController._instance.chapterController.chapterIcons [1];
			GetComponent<Button> ().interactable = false;
		} else {
			chapterIcon.sprite = LevelSelectController._instance.chapterController.chapterIcons [0];
			GetComponent<Button> ().interactable = true;
		}
	}

	public void OnChapterClick(){
		if (GlobalData.currentMap == chapterNum)
			return;
		GlobalData.currentMap = chapterNum;
		GlobalData.minLevel = chapterNum * 20 + 1;
		LevelSelectController._instance.LoadMap (true);
		LevelSelectController._instance.chapterController.CloseChapterImmediately ();
	}
}
