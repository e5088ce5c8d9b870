/*
 * Results overlay showing this run's survival time, the saved best and an animated graph. Setup
 * runs the base setup first, then sizes the graph from its GraphBox rect, builds it, and hands it
 * the year-text and antibiotic-marker objects before deactivating them. Once shown it registers
 * the Twitter, replay and continue handlers, animates the graph and slides a mask to reveal
 * percentages; with AUTO_PLAY it closes and replays immediately.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Scaffolding;
using Scaffolding.Analytics;
using Brararia;
using Brararia.Analytics;
using Brararia.Platform;
using Brararia.Achievements;

public class ResultsView : SuperbugsView
{
	private const int GRAPH_START_PADDING = 5;
	private const int GRAPH_TOP_PADDING = 40;
    private const int GRAPH_WIDTH_PADDING = 5;

	private Text _survivedDate;
	private Text _bestDate;
	private GraphDisplay _graph;
 	private RectTransform _graphBox;
	private RectTransform _graphReveal;

	public override void Setup(ViewManagerBase manager)
	{
		base.Setup(manager);

		_survivedDate = transform.FindChild("Canvas/BG/ScoreBox/Date").GetComponent<Text>();
		_bestDate = transform.FindChild("Canvas/BG/BestScore/Date").GetComponent<Text>();
		_graph = transform.FindChild ("Canvas/BG/Graph").GetComponent<GraphDisplay>();
		_graphBox = transform.FindChild ("Canvas/BG/Graph/GraphBox").GetComponent<RectTransform>();
		_graphReveal = transform.FindChild ("Canvas/BG/Graph/MaskReveal").GetComponent<RectTransform>();

		// set graph sizing from rect
		_graph.GraphStartX = _graphBox.anchoredPosition.x + GRAPH_START_PADDING;
		_graph.GraphStarty = _graphBox.anchoredPosition.y + GRAPH_START_PADDING;
		_graph.GraphWidth = _graphBox.sizeDelta.x - GRAPH_WIDTH_PADDING;
		_graph.GraphHeight = _graphBox.sizeDelta.y - GRAPH_TOP_PADDING;

		_graph.CreateGraph();
		GameObject yearTexts = transform.FindChild("Canvas/BG/Graph/YearsText").gameObject;
		_graph.CreateYearTexts(yearTexts);
		GameObject resistanceMarkers = transform.FindChild ("Canvas/BG/Graph/AntibioticIcon").gameObject;
		_graph.CreateAntibioticMarkers (resistanceMarkers);
		yearTexts.SetActive(false);
		resistanceMarkers.SetActive(false);

		SetSurvivedText();
		SetBestText();
	}

	void SetSurvivedText()
	{
		_survivedDate.text = GetResultText (Services.Engine.GetMonthsLasted(), Services.Engine.GetYearsLasted());
	}

	void SetBestText()
	{
		// Reads the best from the same save keys that MainMenu uses for its longest survival.
		_bestDate.text = GetResultText (Services.Data.GetInt(AppConfig.LONGEST_DATE_MONTH_KEY), Services.Data.GetInt(AppConfig.LONGEST_DATE_YEAR_KEY));
	}

	string GetResultText(int months, int years)
	{
		// Each unit takes its singular word only for exactly 1, so 3 years and 0 months yield 3,
		// the year_plural word, 0, then the month_plural word.
		string yearText = (years) == 1 ? Services.CMS.GetLocalisedString(CMSConstants.ContentKey.year_singular) : Services.CMS.GetLocalisedString(CMSConstants.ContentKey.year_plural);
		string monthText = (months) == 1 ? Services.CMS.GetLocalisedString(CMSConstants.ContentKey.month_singular) : Services.CMS.GetLocalisedString(CMSConstants.ContentKey.month_plural);

		return (years.ToString () + " " + yearText + " " + months.ToString() + " " + monthText );
	}

	#region ---- HANDLE SHOW / HIDE ----
	
	public override void OnShowStart(SObject data)
	{	 	
		base.OnShowStart(data);
	}
	
	public override void OnShowComplete()
	{
		base.OnShowComplete();

		if (AppConfig.AUTO_PLAY)
		{
			RequestOverlayClose<ResultsView>();
			ReplayPressed();
		}
		
		AddButtonPressedHandler("TwitterButton", Tweet);
		AddButtonPressedHandler("ReplayButton", ReplayPressed);
		AddButtonPressedHandler("ContinueButton", ContinuePressed);

		// animate line graph
		_graph.AnimateGraph();

		// reveal percentages
		_graphReveal.DOLocalMoveX(_graphReveal.anchoredPosition.x + _graphReveal.sizeDelta.x, 3f).SetEase(Ease.InOutQuad);
	}
	#endregion
	
	#region ---- BUTTON HANDLERS ----
	
	private void ReplayPressed()
	{
		Services.Engine.StartGame();
	}
	
	
	private void Tweet()
	{
        string tweetString = Services.CMS.GetLocalisedString(CMSConstants.ContentKey.tweet_text);
        // The [DATE] and [LINK] placeholders in the localised template are replaced with the
        // engine's high-score string and the localised link.
        tweetString = tweetString.Replace("[DATE]", Services.Engine.GetHighScoreString());
        tweetString = tweetString.Replace("[LINK]", Services.CMS.GetLocalisedString(CMSConstants.ContentKey.tweet_link));
        Services.Twitter.Tweet(tweetString);
		
		Services.Analytics.TrackTweetSent();
		Services.Achievements.AddToAchievement(AppConfig.AchievementTypes.SharingIsCaring);
	}
	
	void ContinuePressed()
	{
		RequestOverlay<MainMenu>();
		RequestOverlayClose<ResultsView>();
	}
	
	#endregion
	
	#region ---- HANDLE SHOW / HIDE ----
		
	public override void OnHideStart()
	{
		_graph.Hide();

		base.OnHideStart();
	}
	
	public override void OnHideComplete()
	{
		base.OnHideComplete();
	}
	
	#endregion
	
}
