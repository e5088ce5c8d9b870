/*
 * Help overlay built around a paged carousel. Setup restores the page index saved under
 * CarouselKey, the next and previous buttons move it by one, and OnHideStart writes the current
 * index back and saves, so the next opening resumes on that page. Showing records an analytics
 * view and counts toward the HowToPlay achievement.
 */
using UnityEngine;
using UnityEngine.UI;
using Scaffolding;
using Scaffolding.Analytics;
using Scaffolding.Animations;
using Scaffolding.Visuals;
using Brararia;
using Brararia.Analytics;
using Brararia.Platform;
using Brararia.Games;
using Brararia.Achievements;



public class HelpView : SuperbugsView
{
	private const string CAROUSEL_STEP_KEY	= "CarouselKey";
												   
	private GameCarousel _carousel;
	private ScaffoldingUGUIButton _nextButton;
	private ScaffoldingUGUIButton _previousButton;
	private ScaffoldingUGUIButton _replayTutorialButton;
	
	public override void Setup(ViewManagerBase manager)
	{
		_carousel = transform.FindChild("Canvas/BG/Carousel").GetComponent<GameCarousel>();
		// The fourth argument is the index that OnHideStart stored, read back from save data.
		_carousel.Setup(2, Camera.main, Camera.main, Services.Data.GetInt(CAROUSEL_STEP_KEY), true, true, false);

		_nextButton = transform.FindChild("Canvas/BG/NextButton").GetComponent<ScaffoldingUGUIButton>();
		_previousButton = transform.FindChild("Canvas/BG/PreviousButton").GetComponent<ScaffoldingUGUIButton>();
		_replayTutorialButton = transform.FindChild("Canvas/BG/ReplayTutorialButton").GetComponent<ScaffoldingUGUIButton>();
		
		base.Setup(manager);

		_nextButton.AddButtonPressedHandlerNoButton(NextButtonPressed);
		_previousButton.AddButtonPressedHandlerNoButton(PreviousButtonPressed);
		_replayTutorialButton.AddButtonPressedHandlerNoButton(ReplayTutorialButtonPressed);

	}
	
	#region ---- HANDLE SHOW / HIDE ----
	
	public override void OnShowStart(SObject data)
	{
		Services.Analytics.TrackHelpViewed();
		Services.Achievements.AddToAchievement(AppConfig.AchievementTypes.HowToPlay);
		base.OnShowStart(data);
	}
	
	public override void OnShowComplete()
	{
		// Interaction is switched on only once the show transition has finished.
		_carousel.SetCanInteract(true);

		base.OnShowComplete();
	}

	void NextButtonPressed()
	{
		//call game carousel and display next
		_carousel.Advance(1);
	}

	void PreviousButtonPressed()
	{
		//call game carousel and display previous
		_carousel.Advance(-1);
	}

	void ReplayTutorialButtonPressed()
	{
		// Mid-game the choice goes to the confirmation popup, which is sent SHOW_TUTORIAL as true
		// before it is requested. From the main menu the tutorial replays at once.
		if (Services.Engine.InGame())
		{
			SObject data = new SObject ();
			data.AddBool (AreYouSurePopup.SHOW_TUTORIAL, true);
			SendDataToView<AreYouSurePopup> (data);
			RequestOverlay<AreYouSurePopup> ();
		}
		else
		{
			// main menu is open

			Services.Engine.ReplayTutorial();
			// Both overlays are closed, and MainMenu.OnHideComplete then calls StartGame.
			RequestOverlayClose<HelpView>();
			RequestOverlayClose<MainMenu>();
		}
	}
	
	public override void OnHideStart()
	{
		Services.Data.SetInt(CAROUSEL_STEP_KEY, _carousel.GetCurrentIndex());
		Services.Data.Save();
		base.OnHideStart();
	}
	
	public override void OnHideComplete()
	{	
		base.OnHideComplete();
	}

	#endregion
}
