/*
 * Holds app-wide settings: compile-time constants such as the frame rate that
 * BaseAppController.ApplyConfig applies, preference key names, leaderboard identifiers and an
 * achievement type list. It also holds static flags that, unlike the constants, any code can
 * change at run time.
 */
using UnityEngine;

public class AppConfig {

	public const int TARGET_HIGH_FRAMERATE = 30;
	public const int MAX_PERCENT = 100;
	public const int MIN_BACTERIA_TO_END_GAME_WITH = 100;
	public const float DEFAULT_BACTERIA_RADIUS = .5f;

	public enum AchievementTypes
	{
		BacteriaDestroyed,
		TimeSurvived,
		AntibioticsResearched,
		GamesPlayed,
		EscapeFromBrink,
		BoardClear,
		Tutorial,
		ReistanceIsUseless,
		HowToPlay,
		About,
		UpHill,
		BugBlast,
		LastDrop,
		ScrimpAndSave,
		SharingIsCaring
	}
	public const string FIRST_TIME_PLAY_KEY = "firstPlay";
	public static bool DRAW_VISUALS = true;
	public static bool USE_GAME_CENTER = true;
	public static bool DEBUG_DRAW = false;

	public static bool RECORD_PLAY = false;
	public static bool AUTO_PLAY = false;

	public const string LONGEST_DATE_MONTH_KEY = "longestMonth";
	public const string LONGEST_DATE_YEAR_KEY = "longestYear";

	public const string googlePlayLeaderboardID = "GOOGLE_PLAY_LEADERBOARD_ID";
	public const string appleLeaderboardID = "yearslastedleaderboard";

}
