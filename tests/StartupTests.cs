/*
 * These tests drive the game through Game, sending command lines such as wait, click, key and
 * screen, and check the returned screen dumps, the printed Output, live Services state and the
 * saved PlayerPrefs.json. Expected texts come from the repository's own Config and Content JSON
 * files, so a copy change does not break a test. The helpers chain: StartAGame marks the tutorial
 * as done and starts a normal game, JumpAHundredYears moves the clock on, and PlayUntilOver waits
 * until the engine leaves the game. Tests that pass one save folder to two Game instances in turn
 * check what the first run persisted.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Brararia;
using MeshTools;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartupTests
{
	[Fact]
	public void StartUpOpensTheGameViewAndTheMainMenu()
	{
		using (Game game = new Game())
		{
			// The 3 s wait lets start-up finish before the screen is dumped.
			string screen = game.Run("wait 3", "screen");
			Assert.Contains("view GameView", screen);
			Assert.Contains("overlay MainMenu", screen);
			Assert.DoesNotContain("overlay LoadingView", screen);
			Assert.Contains("Title: " + Content("copy_gameTitle"), screen);
			using (JsonDocument config = JsonDocument.Parse(File.ReadAllText(Path.Combine(Game.RepoRoot(), "Assets/Resources/CMS/Config.json.txt"))))
			{
				// The config file's root is an array; its first element's maxBacteria must be the
				// value the loaded Services.Config holds.
				Assert.Equal(config.RootElement[0].GetProperty("maxBacteria").GetInt32(), Services.Config.maxBacteria);
			}
			Assert.DoesNotContain("ERROR", game.Output);
		}
	}

	[Fact]
	public void TheBestScoreShowsOnTheNextMenuOnlyAfterAFinishedGame()
	{
		// One folder is shared by both runs, so the second start reads the best score the first
		// one saved.
		string save = Game.NewFolder();
		int years, months;
		using (Game game = new Game(save))
		{
			// A fresh save has no best score, so the menu leaves the YourLongestFuture line out.
			Assert.DoesNotContain("YourLongestFuture", game.Run("wait 3", "screen"));
			PlayALongGame(game);
			years = Services.Engine.GetYearsLasted();
			months = Services.Engine.GetMonthsLasted();
		}
		using (Game game = new Game(save))
		{
			string screen = game.Run("wait 3", "screen");
			// This is a regex: "months?" accepts both "month" and "months".
			Assert.Matches("YourLongestFuture: " + Content("copy_longestSurvival") + "\\n  Life: " + years + " years " + months + " months?\\n", screen);
		}
	}

	[Fact]
	public void TheDishFillsThenTheResultsShowThisGameTheBestAndTheGraph()
	{
		string save = Game.NewFolder();
		using (Game game = new Game(save))
		{
			game.Run("wait 3");
			// A saved best of 0 years 11 months: a filled dish takes years, which beat it whatever the months.
			Services.Data.SetInt("longestYear", 0);
			Services.Data.SetInt("longestMonth", 11);
			StartAGame(game);
			PlayUntilOver(game);
			// The game ends with the dish full, so the total equals maxBacteria.
			Assert.Equal(Services.Config.maxBacteria, UnityEngine.Object.FindObjectOfType<BacteriaManager>().TotalBacteria);
			string screen = game.Run("screen");
			Assert.Contains("Percentage: 100%", screen);
			Assert.Contains("overlay GameOverView\n  Title: " + Content("title_game_over"), screen);
			// PlayUntilOver already waited 0.5 s, so at 1.5 s the results, due 2.3 s after game
			// over, are not up yet; the next 1.2 s brings the total to 2.7 s.
			Assert.DoesNotContain("ResultsView", game.Run("wait 1", "screen"));

			screen = game.Run("wait 1.2", "screen");
			Assert.DoesNotContain("GameOverView", screen);
			int years = Services.Engine.GetYearsLasted(), months = Services.Engine.GetMonthsLasted();
			Assert.True(years >= 1);
			string date = "Date: " + years + " years " + months + " months?\\n";
			// "[^$]*" spans any lines between the overlay and ScoreBox; the same date then follows
			// both ScoreBox and BestScore, because this game beat the saved best.
			Assert.Matches("overlay ResultsView[^$]*ScoreBox: [^\\n]+\\n  " + date + "  BestScore: [^\\n]+\\n  " + date, screen);
			// The graph's year labels include the current year.
			Assert.Contains("YearsText(Clone): " + DateTime.Now.Year, screen);
			// The rightmost year label shows too.
			Text last = UnityEngine.Object.FindObjectOfType<GraphDisplay>().GetComponentsInChildren<Text>().Where(t => t.name == "YearsText(Clone)").OrderBy(t => t.transform.localPosition.x).Last();
			// The trailing newline makes the dump show the rightmost label's whole text.
			Assert.Contains("YearsText(Clone): " + last.text + "\n", screen);

			// The graph: the resistant layer and one per bacteria colour, each a mesh shown at full size,
			// stacked: at each column a layer's top is at or above the top of the layer before.
			Shape[] layers = UnityEngine.Object.FindObjectOfType<GraphDisplay>().GetComponentsInChildren<Shape>();
			// One layer per graph bacteria colour, plus one for the resistant layer.
			Assert.Equal(Services.Colours.GraphBacteriaColours.Count + 1, layers.Length);
			for (int l = 0; l < layers.Length; l++)
			{
				Assert.True(layers[l].GetComponent<MeshFilter>().sharedMesh.triangles.Length >= 3 && layers[l].transform.localScale == Vector3.one);
				// The l > 0 check skips the first layer, which has none below it; p runs from 1 to
				// two short of the end, so only inner points are compared, with 0.01 allowed for
				// float error.
				for (int p = 1; l > 0 && p < layers[l].Points.Length - 2; p++)
				{
					Assert.True(layers[l].Points[p].y >= layers[l - 1].Points[p].y - 0.01f, "layer " + l + " column " + p);
				}
			}

			// The host writes PlayerPrefs.json into the save folder, with integer keys under
			// "Ints".
			using (JsonDocument saved = JsonDocument.Parse(File.ReadAllText(Path.Combine(save, "PlayerPrefs.json"))))
			{
				Assert.Equal(years, saved.RootElement.GetProperty("Ints").GetProperty("longestYear").GetInt32());
				Assert.Equal(months, saved.RootElement.GetProperty("Ints").GetProperty("longestMonth").GetInt32());
			}
		}
	}

	[Fact]
	public void TheResultsButtonsShareReplayAndContinue()
	{
		using (Game game = new Game())
		{
			game.Run("wait 3");
			PlayALongGame(game);
			game.Run("wait 2.5");
			game.Run("click TwitterButton");
			// The tweet's date is now plus the months lasted, written as the month name in the
			// current culture and the year.
			DateTime end = DateTime.Now.AddMonths(Services.Engine.GetTotalMonthsLasted());
			string tweet = Content("tweet_text").Replace("[DATE]", CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(end.Month) + " " + end.Year).Replace("[LINK]", Content("tweet_link"));
			// The text is percent-escaped as a URL query value, and the trailing newline ends the
			// printed URL.
			Assert.Contains("OpenURL: https://twitter.com/intent/tweet?text=" + Uri.EscapeDataString(tweet) + "\n", game.Output);

			game.Run("click ReplayButton", "wait 1");
			Assert.True(Services.Engine.InGame());
			// A replay starts a new game, so under a year has passed.
			Assert.True(Services.Engine.GetTotalMonthsLasted() < 12);
			Assert.DoesNotContain("overlay", game.Run("screen"));

			JumpAHundredYears(game);
			PlayUntilOver(game);
			// The best score's date shows the saved longestYear.
			Assert.Matches("BestScore: [^\\n]+\\n  Date: " + Services.Data.GetInt("longestYear") + " years", game.Run("wait 2.5", "screen"));
			string screen = game.Run("click ContinueButton", "wait 1", "screen");
			Assert.Contains("overlay MainMenu", screen);
			Assert.Contains("Life: " + Services.Data.GetInt("longestYear") + " years", screen);
			Assert.DoesNotContain("ResultsView", screen);
			Assert.False(Services.Engine.InGame());
		}
	}

	[Fact]
	public void ClearDataWipesTheBestScoreAndAchievementProgress()
	{
		string save = Game.NewFolder();
		using (Game game = new Game(save))
		{
			game.Run("wait 3");
			PlayALongGame(game);
			// Continue leads back to the menu, which now shows the best life.
			Assert.Contains("Life: ", game.Run("wait 2.5", "click ContinueButton", "wait 1", "screen"));
			Assert.Contains("AchievementTotalKey", File.ReadAllText(Path.Combine(save, "PlayerPrefs.json")));

			game.Run("click ClearDataButton");
			string saved = File.ReadAllText(Path.Combine(save, "PlayerPrefs.json"));
			// After the clear, no longest keys and no achievement totals are left in the saved
			// file.
			Assert.DoesNotContain("longest", saved);
			Assert.DoesNotContain("AchievementTotalKey", saved);
			// The totals in memory start again too: the next game played counts as the first.
			Services.Achievements.AddToAchievement(AppConfig.AchievementTypes.GamesPlayed);
			// A single count after the clear gives 1, so the totals held in memory were reset too.
			Assert.Equal(1, Services.Data.GetInt("AchievementTotalKeyRegular"));
		}
		using (Game game = new Game(save))
		{
			Assert.DoesNotContain("YourLongestFuture", game.Run("wait 3", "screen"));
		}
		// A release build has no clear-data button.
		using (Game game = new Game(save, o => Debug.isDebugBuild = false))
		{
			Assert.DoesNotContain("ClearDataButton", game.Run("wait 3", "screen"));
		}
		// isDebugBuild is static and outlives this Game, so it is set back for later tests.
		Debug.isDebugBuild = true;
	}

	[Fact]
	public void EveryLabelShowsItsContentAndTheGameOverFactIsACountedOne()
	{
		using (Game game = new Game())
		{
			game.Run("wait 3");
			CheckLabels(game);
			game.Run("click HelpButton", "wait 1");
			// Colour tags become the text engine's colour codes.
			Assert.Contains("help2", CheckLabels(game));
			// The second Text under the help carousel.
			string help = UnityEngine.Object.FindObjectOfType<HelpView>().transform.Find("Canvas/BG/Carousel").GetComponentsInChildren<Text>()[1].text;
			// The same tag-to-code mapping that CheckLabels applies.
			Assert.Contains("^C492d06ffHold longer^cffff", help);
			game.Run("click CloseButton", "wait 1");

			PlayALongGame(game);
			CheckLabels(game);
			string fact = UnityEngine.Object.FindObjectOfType<CMSRandomTextSwapper>().GetComponent<Text>().text;
			// The game-over fact must be one of the facts counted by scienceFactCount.
			Assert.Contains(fact, CountedFacts());
			game.Run("wait 2.5");
			CheckLabels(game);
			Assert.DoesNotContain("ERROR", game.Output);
		}
	}

	[Fact]
	public void TheRandomFactCanBeEachCountedFactAndNoOther()
	{
		using (Game game = new Game())
		{
			game.Run("wait 3");
			GameObject holder = new GameObject("Fact", typeof(Text), typeof(CMSRandomTextSwapper));
			CMSRandomTextSwapper fact = holder.GetComponent<CMSRandomTextSwapper>();
			// The swapper is given the first fact key and the key that holds the count.
			fact.RandomStart = "sciencefact01";
			fact.RandomEnd = "scienceFactCount";
			// A short wait lets the new components start before Randomise is called.
			game.Run("wait 0.1");
			HashSet<string> shown = new HashSet<string>();
			// Over 400 draws, the set of shown texts must equal the counted facts exactly: each
			// one appears and nothing else does.
			for (int i = 0; i < 400; i++)
			{
				fact.Randomise();
				shown.Add(holder.GetComponent<Text>().text);
			}
			Assert.Equal(new HashSet<string>(CountedFacts()), shown);
		}
	}

	[Fact]
	public void TheBestScoreKeepsTheBetterYearAndMonthPair()
	{
		using (Game game = new Game())
		{
			game.Run("wait 3");
			StartAGame(game);
			GameEngine engine = Services.Engine;
			// Nothing lasted: nothing is saved, so the menu keeps the best hidden.
			engine.SetHighScore();
			Assert.False(Services.Data.HasKey("longestMonth"));

			// Each row is months played, then the expected saved year and month. 16 months saves
			// 1/4; 14 (1/2) is worse, so 1/4 stays; 24 gives 2/0; 23 (1/11) keeps 2/0; 25 gives
			// 2/1.
			int[][] games = { new[] { 16, 1, 4 }, new[] { 14, 1, 4 }, new[] { 24, 2, 0 }, new[] { 23, 2, 0 }, new[] { 25, 2, 1 } };
			foreach (int[] g in games)
			{
				// Restart sets the months lasted back to zero before each row is played.
				engine.Restart();
				for (int i = 0; i < g[0]; i++)
				{
					engine.AdvanceMonth();
				}
				engine.SetHighScore();
				Assert.Equal(g[1], Services.Data.GetInt("longestYear"));
				Assert.Equal(g[2], Services.Data.GetInt("longestMonth"));
			}
		}
	}

	// ---- helpers ----

	private static void StartAGame(Game game)
	{
		// The game's own mark of a finished tutorial, so a normal game starts.
		Services.Data.SetInt("firstPlay", 1);
		// The 1 s wait lets the start click take effect before InGame is checked.
		game.Run("click StartButton", "wait 1");
		Assert.True(Services.Engine.InGame());
	}

	/// <summary>Waits until the lose check ends the game (the dish fills: a few game minutes); the results follow 2.3 s later.</summary>
	private static void PlayUntilOver(Game game)
	{
		// At most 3000 waits of 0.1 s, that is 300 s, before the assertion fails.
		for (int i = 0; i < 3000 && Services.Engine.InGame(); i++)
		{
			game.Run("wait 0.1");
		}
		Assert.False(Services.Engine.InGame());
		// The game-over overlay has animated in.
		game.Run("wait 0.5");
	}

	/// <summary>The debug key 0 moves the clock 100 years on, where strains come fastest: the dish fills in about a game minute.</summary>
	private static void PlayALongGame(Game game)
	{
		StartAGame(game);
		JumpAHundredYears(game);
		PlayUntilOver(game);
	}

	/// <summary>Presses the debug key 0 until a pass of the update loop reads it (not every frame runs one).</summary>
	private static void JumpAHundredYears(Game game)
	{
		// At most five presses.
		for (int i = 0; i < 5 && Services.Engine.GetYearsLasted() < 100; i++)
		{
			game.Run("key Alpha0");
		}
		Assert.True(Services.Engine.GetYearsLasted() >= 100);
	}

	/// <summary>Each content-swapped label of the open views shows its content text; no open text is empty, a key or an error.</summary>
	private static string CheckLabels(Game game)
	{
		List<string> keys = new List<string>();
		foreach (CMSTextSwapper label in UnityEngine.Object.FindObjectsOfType<CMSTextSwapper>())
		{
			// Content colour tags are turned into the text engine's codes, as the label shows
			// them.
			string text = Content(label.ContentID).Replace("[color-black]", "^C492d06ff").Replace("[color-default]", "^cffff");
			Assert.Equal(text, label.GetComponent<Text>().text);
			keys.Add(label.ContentID);
		}
		HashSet<string> names = new HashSet<string>(Enum.GetNames(typeof(CMSConstants.ContentKey)));
		// Matches dump lines indented two spaces and starting with "[word] " or "Name: "; the
		// group holds the shown text.
		foreach (Match line in Regex.Matches(game.Run("screen"), @"^  (?:\[\w+\] |[\w()]+: )(.*)$", RegexOptions.Multiline))
		{
			string text = line.Groups[1].Value;
			// A failure reports the offending line: empty, a bare content key, a MISSING or
			// CMSError text, or a tag left with "[".
			Assert.False(text.Length == 0 || names.Contains(text) || text.Contains("MISSING") || text.Contains("CMSError") || text.Contains("["), line.Value);
		}
		// The content IDs, space-separated, so a caller can check which labels were open.
		return string.Join(" ", keys);
	}

	private static List<string> CountedFacts()
	{
		List<string> facts = new List<string>();
		// Facts are numbered from 1, with keys padded to two digits: sciencefact01, sciencefact02
		// and on.
		for (int i = 1; i <= int.Parse(Content("scienceFactCount")); i++)
		{
			facts.Add(Content("sciencefact" + i.ToString("00")));
		}
		return facts;
	}

	private static string Content(string key)
	{
		// The file is read again on each call, and only the en_GB strings are used.
		using (JsonDocument content = JsonDocument.Parse(File.ReadAllText(Path.Combine(Game.RepoRoot(), "Assets/Resources/CMS/Content.json.txt"))))
		{
			return content.RootElement.GetProperty("en_GB").GetProperty(key).GetString();
		}
	}
}
