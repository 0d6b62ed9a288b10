/*
 * Decides, one popup type at a time, whether the level-select screen should open a popup by
 * itself. Every check first applies the same guard: the level-select controller exists,
 * currOpenPopupType is None, the type is not yet in listPopupAlreadyOpened, the rating and
 * sale-off popups are closed and TriggerPopupSession is true. Only then does it test its own timer
 * or progress data. Both fields are static and so are shared across scene loads, and any exception
 * is logged and treated as false.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupSessionManager : MonoBehaviour
{
	public static PopupSessionManager Instance;

	public static PopupSessionType currOpenPopupType = PopupSessionType.None;
	public static List<PopupSessionType> listPopupAlreadyOpened = new List<PopupSessionType> (); //danh sach cac popup se auto open trong 1 session (trong 1 lan vao game)

	#region Unity Callbacks
	/// <summary>
	/// The first copy persists across scenes and later copies are destroyed immediately.
	/// </summary>
	private void Awake ()
	{
		if (Instance == null) {
			Instance = this;
			DontDestroyOnLoad (gameObject);
		} else {
			DestroyImmediate (gameObject);
		}
	}

	#endregion
	public bool CheckLuckyWheelPopup ()
	{
		try {
			if (LevelSelectController._instance == null || currOpenPopupType != PopupSessionType.None || listPopupAlreadyOpened.Contains (PopupSessionType.LuckyWheel) || LevelSelectController._instance.ratingGameController.isOpening ||  LevelSelectController._instance.saleOffPopup.isOpening ||!VGSceneManager.instance.TriggerPopupSession) {
				return false;
			}

			long curTime = System.DateTime.Now.Ticks;
			// The 10000000L literal turns seconds into ticks using long arithmetic. Example: an
			// interval of 1800 s gives 18,000,000,000 ticks. A start stored 1000 s ago leaves
			// 8,000,000,000 ticks of waiting, so the check is false. With no start stored, the
			// elapsed time is the whole tick count, so the popup is due.
			long waitingTime = LuckyWheelManager.Instance.intervalTime * 10000000L - (curTime - LuckyWheelManager.Instance.GetSpinWaitingTime ());

			if (waitingTime <= 0) {
				return true;
			}
			return false;
		} catch (System.Exception ex) {
			Debug.LogException (ex);
			return false;
		}
	}

	public bool CheckQuestPopup ()
	{
		try {
			if (LevelSelectController._instance == null || currOpenPopupType != PopupSessionType.None || listPopupAlreadyOpened.Contains (PopupSessionType.Quest) || LevelSelectController._instance.ratingGameController.isOpening || LevelSelectController._instance.saleOffPopup.isOpening || !VGSceneManager.instance.TriggerPopupSession) {
				return false;
			}

			if (QuestManager.instance.listQuestItemInprogress.Count == 0) {
				return false;
			}
			List<QuestItemData> listQuestData = QuestManager.instance.listQuestItemData;
			List<QuestItemInprogress> questsInprogress = QuestManager.instance.listQuestItemInprogress;
			int numberOfQuestCompleted = 0;
			for (int i = 0; i < questsInprogress.Count; i++) {
				QuestItemData quest = listQuestData.Find (x => x.level == questsInprogress [i].level);
				// A quest counts as complete only when the progress bubble count equals the target
				// exactly; progress without a matching data entry is skipped.
				if (quest != null && quest.bubbleNumber == questsInprogress [i].currentBubbleNumber) {
					numberOfQuestCompleted++;
				}
			}

			// Both conditions are needed: at least one completed quest, and a highest level at or
			// above the quest unlock level.
			if (numberOfQuestCompleted > 0 && LevelSelectController.HighestID >= MapTutorialController.instance.levelToUnlockQuest) {
				return true;
			}
			return false;
		} catch (System.Exception ex) {
			Debug.LogException (ex);
			return false;
		}
	}

	public bool CheckPotionPopup ()
	{
		try {
			if (LevelSelectController._instance == null || currOpenPopupType != PopupSessionType.None || listPopupAlreadyOpened.Contains (PopupSessionType.Potion) || LevelSelectController._instance.ratingGameController.isOpening || LevelSelectController._instance.saleOffPopup.isOpening || !VGSceneManager.instance.TriggerPopupSession) {
				return false;
			}

			int potionIdx = PlayerPrefs.GetInt ("Potion", -1);
			if (potionIdx == -1) {
				return false;
			}

			// The FinishQuickly flag makes the potion due at once and skips the timer.
			bool isFinishQuickly = PlayerPrefs.GetInt ("FinishQuickly", 0) == 1 ? true : false;
			if (isFinishQuickly) {
				return true;
			}

			long curTime = System.DateTime.Now.Ticks;
			long startGetPotionTime = curTime;
			string startGetPotionTimeStr = PlayerPrefs.GetString ("START_GET_POTION", string.Empty);
			// When no start is stored, the first check writes the current time, so the timer
			// begins at that check and this call sees zero elapsed.
			if (string.IsNullOrEmpty (startGetPotionTimeStr)) {
				PlayerPrefs.SetString ("START_GET_POTION", curTime.ToString ());
			} else {
				startGetPotionTime = long.Parse (startGetPotionTimeStr);
			}

			int potionTime = PlayerPrefs.GetInt ("PotionTime", 0);
			// Example: a PotionTime of 600 makes the potion due 6,000,000,000 ticks after the
			// start, and a PotionTime of 0 makes it due at once.
			if (curTime >= startGetPotionTime + potionTime * 10000000L) {
				return true;
			}
			return false;
		} catch (System.Exception ex) {
			Debug.LogException (ex);
			return false;
		}
	}

	public bool CheckDailyGiftPopup ()
	{
		try {
			if (LevelSelectController._instance == null || currOpenPopupType != PopupSessionType.None || listPopupAlreadyOpened.Contains (PopupSessionType.DailyGift) || LevelSelectController._instance.ratingGameController.isOpening || LevelSelectController._instance.saleOffPopup.isOpening || !VGSceneManager.instance.TriggerPopupSession) {
				return false;
			}

			// Nothing is offered until DailyGiftManager has finished its own initialisation. After
			// that, either readiness or an autoOpenPopup of DAILY_TASK (the daily_task push) returns true.
			if (DailyGiftManager.Instance != null && DailyGiftManager.Instance.isInitedData) {
				if (DailyGiftManager.Instance.readyForDailyGift || GlobalData.autoOpenPopup == GlobalData.Auto_Open_Popup.DAILY_TASK) {
					return true;
				}
			}
			return false;
		} catch (System.Exception ex) {
			Debug.LogException (ex);
			return false;
		}
	}
}
