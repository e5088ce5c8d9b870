/*
 * A view whose only behaviour beyond its base class is recording progress toward the About
 * achievement.
 */
using Brararia;
using Scaffolding;

public class AboutThePrizeView : SuperbugsView
{
	public AboutThePrizeView()
	{
	}

	public override void Setup(ViewManagerBase manager)
	{
		base.Setup(manager);
	}

	public override void OnShowStart(SObject data)
	{
		base.OnShowStart(data);
	}

	public override void OnShowComplete()
	{
		// This runs on every completed show, so each repeat visit adds to the achievement again.
		Services.Achievements.AddToAchievement(AppConfig.AchievementTypes.About);
		base.OnShowComplete();
	}

	public override void OnHideStart()
	{
		base.OnHideStart();
	}

	public override void OnHideComplete()
	{
		base.OnHideComplete();
	}
}
