/*
 * Holds one achievement definition: its identifiers, trigger type, target and tracking flags.
 */
using System;

public class AchievementsVO
{
	public string Key;
	public string GooglePlayKey;
	public AppConfig.AchievementTypes Type;
	public string Name;
    public int Target;
	public bool RunningTotal;
	public bool AchieveInTutorial;
	public bool Cumulative;
}
