/*
 * Holds the lives-system settings; the three values read from PlayerPrefUtils are fetched once,
 * when the class is first initialized.
 */
using UnityEngine;

public static class LMConfig
{
	public static int BASIC_LIFE_SLOTS = PlayerPrefUtils.getBasicLife();

	public static int REFILL_LIFE_SECONDS = (int)PlayerPrefUtils.getReifillALifeSecond();

	public static int UNLIMITED_LIVES_SECONDS = 7200;

	public static int MAX_EXTRA_LIFE_SLOTS = PlayerPrefUtils.getExtraLife();

	public static string TEXT_FULL_LIVES = "Full";

	public static string TEXT_HOURS_LEFT = "hrs";
}
