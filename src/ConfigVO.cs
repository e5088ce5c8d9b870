/*
 * Plain data holders for game settings. AllConfigSheets bundles one ConfigVO with lists of level
 * and achievement records. ConfigVO is a flat set of public int and float fields with no
 * behaviour, grouped by its comments into global, antibiotic, score graph, initial, achievement
 * and difficulty settings. LevelVO holds one float and one int. No field has an initializer, so
 * any value that is not supplied stays at the C# default of 0 or 0.0, and the lists stay null
 * until assigned.
 */
using System.Collections.Generic;

public class AllConfigSheets
{
	public ConfigVO Config;
	public List<LevelVO> Levels;
	public List<AchievementsVO> Achievements;
}

public class ConfigVO
{
	//Global Config
	public int updatesPerSecond;
	
	//Antibiotics
	public int antibioticSupplyAmount;
	public int antibioticSupplyRefillRate;
	public int antibioticDamageRate;
	public int antibioticSupplyReleaseRate;
	public float antibioticStartRadius;
	public float antibioticMaxRadius;
	public int researchTime;
	public int globalSpawnRate;
	/// <summary>
	/// Range settings come as Min/Max pairs (spawn rate, virulence, endurance, research, heal
	/// rate), and nothing in this class checks that Min does not exceed Max.
	/// </summary>
	public float spawnRateMin;
	public float spawnRateMax;
	public int baseVirulence;
	public float virulenceMin;
	public float virulenceMax;
	public int baseEndurance;
	public float enduranceMin;
	public float enduranceMax;
	public int baseResistance;
	public int inherentResistanceRate;
	public int acquiredResistanceRate;
	public int selectiveResistanceRate;
	public int resistanceAmount;
	public int maximumResistance;
	/// <summary>
	/// The two removal amounts form an int range in the same way, again with no ordering check.
	/// </summary>
	public int minResistanceToRemoveOnNewAntibiotic;
	public int maxResistanceToRemoveOnNewAntibiotic;
	public float researchMin;
	public float researchMax;
	public int maxBacteria;
	/// <summary>
	/// Each of the three flash tiers pairs an int percentage with a float speed, and the class
	/// enforces no order between the tier percentages.
	/// </summary>
	public int percentAtWhichToFlashBacteriaBarTierOne;
	public float flashSpeedTierOne;
	public int percentAtWhichToFlashBacteriaBarTierTwo;
	public float flashSpeedTierTwo;
	public int percentAtWhichToFlashBacteriaBarTierThree;
	public float flashSpeedTierThree;
	public int numberStartingStrain;
	public int maxMembersStartingStrain;
	public int minMembersStartingStrain;
	public float timeForAntibioticRingToShrink;
	
	//Score graph
	public int graphDurationReal;
	public int graphDurationGame;
	
	//Initial settings
	public int tutorialStartHealth;
	public int clearedBonusMonths;
	public int clearedBonusMonthsIncrement;
	public int tutorialClearedBonusMonths;
	
	//Achievement Reqs
	public int achievementBrinkUpperLimit;
	public int achievementBrinkEscapeLimit;
	public int achievementBrinkTimeLimit;
	public int achievementResistanceIsUselessTarget;
	public int achievementUphillBattleTarget;
	public int achievementLastDropTarget;
	public int achievementLastDropTimeTarget;
	public int achievementScrimpTarget;
	public int achievementScrimpTimeTarget;
	public int achievementBugBlastTarget;

	//Difficulty modifers
	public int bacteriaHealRateMin;
	public int bacteriaHealRateMax;
	public int maxBacteriaInRangeToAffect;
	/// <summary>
	/// These three increases line up one to one with numberStartingStrain, maxMembersStartingStrain
	/// and minMembersStartingStrain above.
	/// </summary>
	public int increaseNumberStartingStrain;
	public int increaseMaxMembersStartingStrain;
	public int increaseMinMembersStartingStrain;
}

public class LevelVO
{
	public float bestRange;
	public int maxCombo;
}
