/*
 * State shared between the scenes: the level being played (kept in PlayerPrefs under
 * last_level_play), the map page shown, the mode of the level chosen on the map, the boosters
 * ticked before play, the popup a push message asks for, and the count of wheel spins by video.
 * GetLevelData reads a level file into a MapData.
 */
using System.Collections.Generic;

public static class GlobalData
{
	// The order is the index of the goal icons and of the music tracks (GameManager).
	public enum GameMode
	{
		CLASSIC, HIT, SAVE, WHEEL, TIMED
	}

	public enum Auto_Open_Popup
	{
		NONE, LUCKY_WHEEL, POTION, QUEST, SALE_OFF, DAILY_TASK
	}

	public enum StartGame_With_Booster
	{
		NONE, AIM_BOOSTER
	}

	public static int currentMap = 0;

	public static int minLevel = 1;

	public static GameMode gameMode = GameMode.CLASSIC;

	public static List<CoinManager.BoosterType> SelectedBoosters = new List<CoinManager.BoosterType>();

	public static int numberTurnWheelByVideo = 0;

	public static Auto_Open_Popup autoOpenPopup = Auto_Open_Popup.NONE;

	public static StartGame_With_Booster startGameWithBooster = StartGame_With_Booster.NONE;

	public static int GetCurrentLevel()
	{
		return PlayerPrefUtils.getIntValue(Constant.strLastLevelPlay, 1);
	}

	public static void SetCurrentLevel(int level)
	{
		PlayerPrefUtils.setIntValue(Constant.strLastLevelPlay, level);
	}

	// The level as analytics text: 7 gives "07", 42 gives "42".
	public static string GetCurrentLevel2()
	{
		return PlayerPrefUtils.getLastLevelPlay();
	}

	public static MapData GetLevelData(int level)
	{
		MapData mapData = new MapData();
		mapData.LoadData(level);
		return mapData;
	}
}
