/*
 * Main menu overlay. Setup shows the saved longest survival or hides its panel, wires the
 * leaderboard and achievement buttons, and keeps a data-clearing button only in debug builds. Once
 * shown it kills all bacteria, and closing it by any route starts a game in OnHideComplete; with
 * AUTO_PLAY set it closes itself right after showing.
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
using Brararia.Achievements;



public class MainMenu : SuperbugsView
{
    private Text _longestFutureText;
    private GameObject _longestFuture;
	private GameView _gameView;

	public override void Setup(ViewManagerBase manager)
	{
		_longestFuture = transform.FindChild("Canvas/BG/YourLongestFuture").gameObject;
		_longestFutureText = _longestFuture.transform.FindChild("Life").GetComponent<Text>();
		SetHighScore();

		base.Setup(manager);
		
		// link up buttons
		GetButtonForName("LeaderBoard").AddButtonPressedHandlerNoButton(ShowLeaderBoard);
		GetButtonForName("Achievements").AddButtonPressedHandlerNoButton(ShowAchievements);

		// handle data buttons
		if (Debug.isDebugBuild)
		{
			GetButtonForName("ClearDataButton").AddButtonPressedHandlerNoButton(ClearData);
		}
		else
		{
			// Release builds destroy the button object, so the clear-data action has no button
			// there.
			Destroy(GetButtonForName("ClearDataButton").gameObject);
		}
    }

    private void SetHighScore()
    {
        // Only the month key is checked; when it exists, both month and year are read. Each takes
        // its singular word only for exactly 1, so 0 takes the plural: 2 years and 1 month give
        // the year_plural word after 2 and the month_singular word after 1.
        if (Services.Data.HasKey(AppConfig.LONGEST_DATE_MONTH_KEY))
        {
            int months = Services.Data.GetInt(AppConfig.LONGEST_DATE_MONTH_KEY);
            int years = Services.Data.GetInt(AppConfig.LONGEST_DATE_YEAR_KEY);

            string yearString = years == 1 ? 
                Services.CMS.GetLocalisedString(CMSConstants.ContentKey.year_singular) : 
                Services.CMS.GetLocalisedString(CMSConstants.ContentKey.year_plural);
            
            string monthString = months == 1 ? 
                Services.CMS.GetLocalisedString(CMSConstants.ContentKey.month_singular) : 
                Services.CMS.GetLocalisedString(CMSConstants.ContentKey.month_plural);

            _longestFutureText.text = years + " " + yearString + " " + months + " " + monthString;
        }
        else
        {
            _longestFuture.SetActive(false);
        }
    }
	

	#region ---- HANDLE SHOW / HIDE ----
	
	public override void OnShowStart(SObject data)
	{	 	
	    base.OnShowStart(data);
	}
	
	public override void OnShowComplete()
	{
        Services.Engine.KillAllBacteria();

		if (AppConfig.AUTO_PLAY)
		{
			RequestOverlayClose<MainMenu>();
		}

		base.OnShowComplete();
	}
	#endregion
	
	#region ---- BUTTON HANDLERS ----
	private void ShowLeaderBoard()
	{
		Services.Achievements.ShowLeaderBoard();
	}
	
	private void ShowAchievements()
	{
		Services.Achievements.ShowAchievements();
	}
	

	private void ClearData()
	{
		Services.Data.Clear();
		Services.Data.Save();
		Services.Achievements.Clear();
	}

	
	#endregion
	
	#region ---- HANDLE SHOW / HIDE ----
		
	public override void OnHideStart()
	{
		base.OnHideStart();
	}
	
	public override void OnHideComplete()
	{
		base.OnHideComplete();
		// Runs after the base hide completes, so every close of this overlay starts the game.
		Services.Engine.StartGame();
		

	}
	
	#endregion
	
}
