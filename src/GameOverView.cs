using DG.Tweening;
using Scaffolding;

public class GameOverView : SuperbugsView
{
	private const float TIME_TILL_NEXT_VIEW = 2f;
	
	public GameOverView()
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
		base.OnShowComplete();

		// Send the user to results view either immediately in DEBUG mode or after feedback seen for 2 seconds in RELEASE build

		if (AppConfig.AUTO_PLAY)
		{
			MoveToResults();
		}
		else
		{
			// Invoke finds the method by name, so renaming MoveToResults stops the move without a
			// compile error.
			Invoke("MoveToResults", TIME_TILL_NEXT_VIEW);
		}
	}

	void MoveToResults()
	{
		this.RequestOverlay<ResultsView>();
		this.RequestOverlayClose<GameOverView>();
	}

	public override void OnHideStart()
	{
		// Credited on hide, so it counts whatever closes this view.
		Brararia.Services.Achievements.AddToAchievement(AppConfig.AchievementTypes.GamesPlayed);
		base.OnHideStart();
	}

	public override void OnHideComplete()
	{
		base.OnHideComplete();
	}
}
