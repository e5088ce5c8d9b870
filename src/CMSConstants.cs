/// <summary>
/// Groups the enums of the content system for text keys, languages and worksheets. Each is stored
/// by integer value, so the order of members matters.
/// </summary>
public static class CMSConstants
{
	#warning Be careful when reordering enum values, because those are the serialized values. 
    /// <summary>
    /// Values count up from none at 0, so button_mainMenu_start is 1 and button_mainMenu_help is 2.
    /// Inserting a key anywhere shifts every later value and breaks data saved with the old
    /// numbers.
    /// </summary>
    public enum ContentKey
    {
        /// <summary>
        /// As value 0, none is what an unset serialized field of this type reads as.
        /// </summary>
        none,
        button_mainMenu_start,
        button_mainMenu_help,
        button_game_pause,
        button_pauseView_resume,
        button_pauseView_help,
        button_pauseView_quit,
        button_areYouSure_yes,
        button_areYouSure_no,
        button_gameOver_continue,
        button_resultsView_replay,
        button_findOutMore,
        button_continue,
        buttons_about,
        button_longitudeLink,
        button_shareScore,
        buttons_replayTutorial,
        buttons_close,
        button_share,
        button_replay,
        button_restart,
        title_areYouSure,
        title_replayTutorial,
        tweet_text,
        tweet_link,
        website_URL,
        title_pause_menu,
        title_results,
        title_game_over,
        title_help,
        title_about_the_prize,
        UI_takeover,
        UI_nextGeneration,
        month_singular,
        month_plural,
        year_singular,
        year_plural,
        copy_gameTitle,
        copy_game_subtitle,
        copy_longestSurvival,
        copy_bacteriaBarTitle,
        copy_antibioticBarTitle,
        copy_newGenerationTitile,
        copy_newGenerationDiscovered,
        copy_gameOverCopy,
		copy_gameOverCopy2,
        copy_gameOverMessagesCount,
        copy_aboutThePrize,
        copy_graph_bacteria,
        copy_graph_100percent,
        copy_score_youSurvived,
        copy_score_years,
        copy_score_months,
        copy_score_best,
        copy_board_cleared,
        copy_month_added,
        copy_antibiotics_available,
        copy_gameDevelopedBy,
        copy_upgradeAntibiotic,
        copy_errorTitle,
        copy_errorMessage,
        copy_androidService,
        copy_iosService,
		/// <summary>
		/// These two sit after copy_iosService rather than beside their first versions, which
		/// leaves every earlier value unchanged.
		/// </summary>
		copy_newGenerationTitile2,
		copy_newGenerationDiscovered2,

        /// <summary>
        /// The count entry sits just before the unbroken block sciencefact01 to sciencefact65, so
        /// sciencefactN equals scienceFactCount plus N.
        /// </summary>
        scienceFactCount,
        sciencefact01,
        sciencefact02,
        sciencefact03,
        sciencefact04,
        sciencefact05,
        sciencefact06,
        sciencefact07,
        sciencefact08,
        sciencefact09,
        sciencefact10,
        sciencefact11,
        sciencefact12,
        sciencefact13,
        sciencefact14,
        sciencefact15,
        sciencefact16,
        sciencefact17,
        sciencefact18,
        sciencefact19,
        sciencefact20,
        sciencefact21,
        sciencefact22,
        sciencefact23,
        sciencefact24,
        sciencefact25,
        sciencefact26,
        sciencefact27,
        sciencefact28,
        sciencefact29,
        sciencefact30,
        sciencefact31,
        sciencefact32,
        sciencefact33,
        sciencefact34,
        sciencefact35,
        sciencefact36,
        sciencefact37,
        sciencefact38,
        sciencefact39,
        sciencefact40,
        sciencefact41,
        sciencefact42,
        sciencefact43,
        sciencefact44,
        sciencefact45,
        sciencefact46,
        sciencefact47,
        sciencefact48,
        sciencefact49,
        sciencefact50,
        sciencefact51,
        sciencefact52,
        sciencefact53,
        sciencefact54,
        sciencefact55,
        sciencefact56,
        sciencefact57,
        sciencefact58,
        sciencefact59,
        sciencefact60,
        sciencefact61,
        sciencefact62,
        sciencefact63,
        sciencefact64,
        sciencefact65,
		
		/// <summary>
		/// Eleven numbered tips follow in order, then firsttimetipFailed as a twelfth entry.
		/// </summary>
		firsttimetip1,
		firsttimetip2,
		firsttimetip3,
		firsttimetip4,
		firsttimetip5,
		firsttimetip6,
		firsttimetip7,
		firsttimetip8,
		firsttimetip9,
		firsttimetip10,
		firsttimetip11,
		firsttimetipFailed,
		
		/// <summary>
		/// Seven help entries end the enum, so keys appended after help7 move no existing value.
		/// </summary>
		help1,
		help2,
		help3,
		help4,
		help5,
		help6,
		help7,
	}
	
	#warning Be careful when reordering enum values, because those are the serialized values. 
	/// <summary>
	/// Only en_GB exists, pinned to 0, which is also the default of the type.
	/// </summary>
	public enum Language
	{
		en_GB = 0,
	}
	
	#warning Be careful when reordering enum values, because those are the serialized values. 
	/// <summary>
	/// none is 0, then Buttons is 1, Copy 2, ScienceFacts 3, FirstTimePlayTips 4 and HelpContent 5.
	/// </summary>
	public enum Worksheet
	{
		none = 0,
		Buttons,
		Copy,
		ScienceFacts,
		FirstTimePlayTips,
		HelpContent,
	}
}
