/*
 * xUnit tests that check the game's services through the Game harness: the bacteria and antibiotic
 * colour palettes, achievement reports and saved totals, monthly stats, content parsing and texts,
 * start-up order, and the pooling of bacteria. Most tests open the menu through Menu, which can
 * mark the first play as done so that StartButton skips the tutorial. Tests that report
 * achievements sign a test Play Games platform in, and sign it out in a finally block so later
 * tests start signed out. The start-up test builds its own objects inside Engine.Build, with
 * Engine.Reset before and after it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Brararia;
using GooglePlayGames;
using Scaffolding;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The rules the jobs rest on in the services: colours, achievements, stats, content, start-up and pooling.
/// </summary>
public class ServicesTests
{
	[Fact]
	public void BacteriaColoursStayUniqueUntilThePaletteIsEmptyAndComeBackOnce()
	{
		using (Game game = Menu(false))
		{
			GameColours colours = Services.Colours;
			// size is the whole palette, so drawing one colour per id from 0 to size - 1 should
			// leave the free list BacteriaColours empty.
			int size = colours.AllBacteriaColours.Count;
			List<Color> taken = new List<Color>();
			for (int id = 0; id < size; id++)
			{
				taken.Add(colours.GetUnusedBacteriaColor(id));
			}
			Assert.Equal(size, taken.Distinct().Count());
			Assert.Empty(colours.BacteriaColours);
			// Asking again for id 0 gives back the colour it already holds; no new colour is
			// drawn.
			Assert.Equal(taken[0], colours.GetUnusedBacteriaColor(0));
			// With the palette empty a new strain shares a colour in use and keeps it; returned, it stays out of the palette.
			Color shared = colours.GetUnusedBacteriaColor(size);
			Assert.Contains(shared, taken);
			Assert.All(Enumerable.Range(0, 20), i => Assert.Equal(shared, colours.GetUnusedBacteriaColor(size)));
			colours.ReturnBacteriaColor(size, shared);
			Assert.Empty(colours.BacteriaColours);
			// The same colour is returned twice, yet after one new strain takes it the palette is
			// empty again, so it was added back only once.
			colours.ReturnBacteriaColor(2, taken[2]);
			colours.ReturnBacteriaColor(2, taken[2]);
			Assert.Equal(taken[2], colours.GetUnusedBacteriaColor(size + 1));
			Assert.Empty(colours.BacteriaColours);
		}
	}

	[Fact]
	public void AntibioticColoursCycleAndWrapToTheFirst()
	{
		using (Game game = Menu(false))
		{
			GameColours colours = Services.Colours;
			List<Color> cycle = colours.AntibioticColours;
			// The reset makes the cycle start at index 0 whatever the menu drew before.
			colours.ResetAntibioticColours();
			Assert.Equal(cycle[0], colours.GetNextAntibioticColour());
			// Each GetUnusedAntibioticColor advances the cycle, current matches the colour just
			// handed out, and next looks one step ahead modulo the count.
			for (int i = 0; i < cycle.Count; i++)
			{
				Assert.Equal(cycle[i], colours.GetUnusedAntibioticColor());
				Assert.Equal(cycle[i], colours.GetCurrentAntibioticColour());
				Assert.Equal(cycle[(i + 1) % cycle.Count], colours.GetNextAntibioticColour());
			}
			Assert.Equal(cycle[0], colours.GetUnusedAntibioticColor());
		}
	}

	[Fact]
	public void RunningTotalsAreSavedBelowTheTargetAndCollectOnceAtIt()
	{
		using (Game game = Menu(false))
		{
			// While signed in for the test, reported progress is recorded in
			// PlayGamesPlatform.Instance.ReportedProgress, which Reported reads.
			PlayGamesPlatform.SignInForTest(true);
			try
			{
				// Board clears: Clear Dish unlocks on one, Spotless counts to 3.
				string[] reports = { "ach_example_10=100", "ach_example_10=100", "ach_example_10=100 ach_example_11=100", "ach_example_10=100 ach_example_11=100" };
				int[] totals = { 1, 2, 2, 2 };
				for (int i = 0; i < reports.Length; i++)
				{
					Services.Achievements.AddToAchievement(AppConfig.AchievementTypes.BoardClear);
					Assert.Equal(reports[i], Reported());
					Assert.Equal(totals[i], Services.Data.GetInt("AchievementTotalKeySpotless"));
				}
				Assert.Equal(1, Services.Data.GetInt("AchievementKeySpotless"));
				Assert.Equal(1, Services.Data.GetInt("AchievementKeyClear Dish"));
			}
			finally
			{
				PlayGamesPlatform.SignInForTest(false);
			}
		}
	}

	[Fact]
	public void TheTutorialCountsOnlyItsOwnAchievements()
	{
		using (Game game = Menu(false))
		{
			// The first-play flag is not set here, so starting goes into the tutorial.
			game.Run("click StartButton", "wait 1");
			Assert.True(Services.Engine.IsInTutorial());
			PlayGamesPlatform.SignInForTest(true);
			try
			{
				Services.Achievements.AddToAchievement(AppConfig.AchievementTypes.BacteriaDestroyed);
				// Only this one id is reported, and neither destroyed-count total gets a saved
				// key.
				Assert.Equal("ach_example_01=100", Reported());
				Assert.False(Services.Data.HasKey("AchievementTotalKeyColony Crusher"));
				Assert.False(Services.Data.HasKey("AchievementTotalKeyClean Sweep"));
			}
			finally
			{
				PlayGamesPlatform.SignInForTest(false);
			}
		}
	}

	[Fact]
	public void AGameStartResetsOnlyTheCumulativeTotals()
	{
		using (Game game = Menu(true))
		{
			// Three kills are counted while still on the menu, before any game has started.
			for (int i = 0; i < 3; i++)
			{
				Services.Achievements.AddToAchievement(AppConfig.AchievementTypes.BacteriaDestroyed);
			}
			Assert.Equal(3, Services.Data.GetInt("AchievementTotalKeyClean Sweep"));
			game.Run("click StartButton", "wait 1");
			Assert.False(Services.Engine.IsInTutorial());
			Services.Achievements.AddToAchievement(AppConfig.AchievementTypes.BacteriaDestroyed);
			// Starting the game set Clean Sweep back to 0, so one more kill makes 1. Colony
			// Crusher kept the three menu kills, which with this one makes 4.
			Assert.Equal(1, Services.Data.GetInt("AchievementTotalKeyClean Sweep"));
			Assert.Equal(4, Services.Data.GetInt("AchievementTotalKeyColony Crusher"));
		}
	}

	[Fact]
	public void MonthStatsCountTheDishByColourAndEachAntibioticOnce()
	{
		using (Game game = Menu(true))
		{
			game.Run("click StartButton", "wait 10", "click PauseButton");
			BaseBacteria[] dish = Object.FindObjectsOfType<BaseBacteria>();
			// Two cells of one strain with at least two members are made resistant, so that one
			// colour has both resistant and plain cells.
			foreach (BaseBacteria b in dish.GroupBy(b => b.TypeID).First(g => g.Count() > 1).Take(2))
			{
				b.Resistance = Services.Config.maximumResistance;
				b.CheckIfResistant(false);
			}
			// Twice into one month, as strains sharing a colour do: the counts add up.
			BacteriaManager manager = Object.FindObjectOfType<BacteriaManager>();
			manager.TrackAllBacteriaTypes(999);
			manager.TrackAllBacteriaTypes(999);
			StatObject month = Services.Tracker.GetStats()[999];
			Assert.Equal(2 * dish.Length, month.AliveTotal);
			Assert.Equal(2 * dish.Count(b => b.IsResistant()), month.ResistantTotal);
			// Strains are keyed by the palette index of their original colour. Plain cells count
			// under AliveBacteria and resistant ones under ResistantBacteria, which may have no
			// entry for a colour without resistant cells.
			foreach (IGrouping<int, BaseBacteria> strain in dish.GroupBy(b => Services.Colours.AllBacteriaColours.IndexOf(b.OriginalColor)))
			{
				Assert.Equal(2 * strain.Count(b => !b.IsResistant()), month.AliveBacteria[strain.Key]);
				Assert.Equal(2 * strain.Count(b => b.IsResistant()), month.ResistantBacteria.GetValueOrDefault(strain.Key));
			}

			int created = Services.Tracker.GetAntibioticsCreatedInSession();
			// Creating and using an antibiotic in the same month key sets both flags, and the
			// session count rises by one.
			Services.Tracker.TrackAntibioticCreated(1000);
			Services.Tracker.TrackAntibioticUsed(1000);
			Assert.True(Services.Tracker.GetStats()[1000].CreatedAntibiotic && Services.Tracker.GetStats()[1000].UsedAntibiotic);
			Assert.Equal(created + 1, Services.Tracker.GetAntibioticsCreatedInSession());

			// A new game clears the months; the session counts carry on.
			game.Run("click RestartButton", "wait 1");
			Assert.False(Services.Tracker.GetStats().ContainsKey(999));
			// Two games: the first start and the restart.
			Assert.Equal(2, Services.Tracker.GetGamesPlayedInSession());
			Assert.Equal(created + 1, Services.Tracker.GetAntibioticsCreatedInSession());
		}
	}

	[Fact]
	public void SheetsFillFieldsByNameAndADownloadReplacesEachNamedSheet()
	{
		using (Game game = Menu(false))
		{
			CMSProxy cms = (CMSProxy)Services.CMS;
			string rows = "[{\"Name\":\"a\",\"Scores[0]\":1,\"Scores[1]\":2,\"Scores[2]\":3,\"Weights[About]\":0.5,\"Weights[BugBlast]\":2,\"Type\":\"LastDrop\",\"Unknown\":7},{\"Name\":\"b\"}]";
			// LoadListFromJSON is non-public, so it is reached by reflection with the row type as
			// its generic argument. Indexed column names fill array slots and dictionary entries
			// keyed by enum name, Type is read from its enum name, and the Unknown column is
			// ignored.
			List<ServicesSheetRow> list = (List<ServicesSheetRow>)typeof(CMSProxy).GetMethod("LoadListFromJSON", BindingFlags.NonPublic | BindingFlags.Instance)
				.MakeGenericMethod(typeof(ServicesSheetRow)).Invoke(cms, new object[] { rows });
			Assert.Equal(new[] { 1, 2, 3 }, list[0].Scores);
			Assert.Equal(0.5f, list[0].Weights[AppConfig.AchievementTypes.About]);
			Assert.Equal(2f, list[0].Weights[AppConfig.AchievementTypes.BugBlast]);
			Assert.Equal(AppConfig.AchievementTypes.LastDrop, list[0].Type);
			Assert.Equal("b", list[1].Name);
			// A row without Scores columns leaves the array null, and Weights keeps its empty
			// initialiser.
			Assert.Null(list[1].Scores);
			Assert.Empty(list[1].Weights);

			ConfigVO config = cms.GetConfigVO();
			string download = "{\"Levels\":[{\"bestRange\":9,\"maxCombo\":3}],\"Achievements\":[{\"Name\":\"X\",\"Type\":\"About\",\"Target\":2,\"RunningTotal\":true}],\"Notes\":[{}]}";
			// The download names Levels and Achievements, and these replace the current lists. It
			// names no config sheet, so the same ConfigVO instance is kept.
			typeof(CMSProxy).GetMethod("LoadConfigFromJSON", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cms, new object[] { download });
			Assert.Equal(9f, cms.GetLevels().Single().bestRange);
			AchievementsVO achievement = cms.GetAchievements().Single();
			Assert.True(achievement.Type == AppConfig.AchievementTypes.About && achievement.Target == 2 && achievement.RunningTotal);
			Assert.Same(config, cms.GetConfigVO());
		}
	}

	[Fact]
	public void TextsTurnColourTagsIntoCodesAndMissingKeysIntoMarkers()
	{
		using (Game game = Menu(false))
		{
			ICMS cms = Services.CMS;
			Assert.Contains("antibiotics. ^C492d06ffHold longer^cffff for", cms.GetLocalisedString("help2"));
			Assert.Equal(cms.GetLocalisedString("help2"), CMSProxy.GetLocalisedStringStatic("help2"));
			Assert.Equal("! MISSING !", cms.GetLocalisedString("no_such_key"));
			Assert.Equal("! MISSING !", cms.GetLocalisedString(CMSConstants.ContentKey.none));
			// A key of the list the content has no text for.
			Assert.Equal("! MISSING !", cms.GetLocalisedString("sciencefact65"));
			// For a listed key with no text, the static lookup returns "CMSError" while the
			// instance lookup returns the missing marker. For an unknown key, both return the
			// marker and an error is logged.
			Assert.Equal("CMSError", CMSProxy.GetLocalisedStringStatic("sciencefact65"));
			Assert.Equal("! MISSING !", CMSProxy.GetLocalisedStringStatic("no_such_key"));
			Assert.Contains("ERROR: The supplied key 'no_such_key' does not exist", game.Output);
		}
	}

	[Fact]
	public void NextLanguageWrapsToTheFirstAndRedrawsTheLabels()
	{
		using (Game game = Menu(false))
		{
			// One step from the starting language lands on en_GB, and the next frame shows the
			// Play label drawn again without errors.
			Services.CMS.NextLanguage();
			Assert.Equal(CMSConstants.Language.en_GB, Services.CMS.GetCurrentLanguage());
			Assert.Contains("[StartButton] Play", game.Run("wait 0.1", "screen"));
			Assert.DoesNotContain("ERROR", game.Output);
		}
	}

	[Fact]
	public void StartUpSetsItemsUpInListOrderAndCompletesOnceAfterTheLast()
	{
		// The engine is reset on both sides so that the objects built by hand here do not mix with
		// any other test's.
		Engine.Reset();
		try
		{
			List<string> log = new List<string>();
			ViewManager views = null;
			ServicesStartupStep late = null;
			Engine.Build(() =>
			{
				Engine.CreatingPrefabs = true;
				AbstractView prefab = new GameObject("Probe", typeof(RectTransform), typeof(ServicesProbeView)).GetComponent<AbstractView>();
				Engine.CreatingPrefabs = false;
				views = new GameObject("Views", typeof(RectTransform), typeof(ViewManager)).GetComponent<ViewManager>();
				views.ViewPrefabs = new List<AbstractView> { prefab };
				views.StartingOverlay = prefab;
				late = Controller(log, "A", "B later", "C");
			});
			// Setup ran in list order. B is deferred, so the load is not complete and the starting
			// overlay is not open yet.
			Assert.Equal("A B C", string.Join(" ", log));
			Assert.Empty(views.OpenOverlays);
			// Finishing the deferred step completes the start-up once, and only then does the
			// starting overlay open.
			late.Finish();
			Assert.Equal("A B C done", string.Join(" ", log));
			Assert.Single(views.OpenOverlays);
			// Items that all complete in their Setup complete the start-up once.
			Engine.Build(() => Controller(log, "D", "E"));
			Assert.Equal("A B C done D E done", string.Join(" ", log));
		}
		finally
		{
			Engine.Reset();
		}
	}

	[Fact]
	public void KilledBacteriaGoBackToThePoolWithTheirColoursAndTheDishRefills()
	{
		using (Game game = Menu(true))
		{
			game.Run("click StartButton", "wait 10", "click PauseButton");
			BaseBacteria[] first = Object.FindObjectsOfType<BaseBacteria>();
			Services.Engine.KillAllBacteria();
			// Killed cells are kept but deactivated, and every colour goes back into the free
			// palette.
			Assert.All(first, b => Assert.True(b != null && !b.gameObject.activeSelf));
			Assert.Equal(Services.Colours.AllBacteriaColours.Count, Services.Colours.BacteriaColours.Count);
			// The cleared dish refills from the pool, and no instance is handed out twice.
			game.Run("click ResumeButton", "wait 3");
			BaseBacteria[] second = Object.FindObjectsOfType<BaseBacteria>();
			Assert.NotEmpty(second);
			// FindObjectsOfType finds only active objects, so a count equal to the total shows
			// that no pooled instance is active twice.
			Assert.Equal(Services.Engine.TotalBacteria(), second.Length);

			// A new scene pools its own bacteria.
			SceneManager.LoadScene(0);
			game.Run("wait 3", "click StartButton", "wait 3");
			BaseBacteria[] third = Object.FindObjectsOfType<BaseBacteria>();
			Assert.NotEmpty(third);
			Assert.Equal(Services.Engine.TotalBacteria(), third.Length);
			// After the scene reloads, the first instances are destroyed, and Unity's overloaded
			// equality compares them equal to null.
			Assert.All(first, b => Assert.True(b == null));
		}
	}

	private static Game Menu(bool played)
	{
		Game game = new Game();
		if (played)
		{
			// With the first-play key set, StartButton starts a game rather than the tutorial.
			Services.Data.SetInt(AppConfig.FIRST_TIME_PLAY_KEY, 1);
		}
		game.Run("wait 3");
		return game;
	}

	private static string Reported()
	{
		return string.Join(" ", PlayGamesPlatform.Instance.ReportedProgress.Select(p => p.Key + "=" + p.Value));
	}

	/// <summary>
	/// A controller whose items log their Setup; a name ending in " later" completes only on Finish.
	/// </summary>
	private static ServicesStartupStep Controller(List<string> log, params string[] names)
	{
		BaseAppController controller = new GameObject("App").AddComponent<BaseAppController>();
		controller.StartupItems = new List<AbstractStartupObject>();
		// "done" in the log marks the completion event, so the tests can see it fire once and in
		// what order.
		controller.EventLoadComplete += () => log.Add("done");
		ServicesStartupStep late = null;
		foreach (string name in names)
		{
			ServicesStartupStep step = new GameObject(name.Split(' ')[0]).AddComponent<ServicesStartupStep>();
			step.Log = log;
			step.Deferred = name.EndsWith(" later");
			// Keeps the last deferred step for the caller to finish; the result is null when no
			// name ends in " later".
			late = step.Deferred ? step : late;
			controller.StartupItems.Add(step);
		}
		return late;
	}
}

public class ServicesStartupStep : AbstractStartupObject
{
	public List<string> Log;
	public bool Deferred;

	public override void Setup(BaseAppController controller)
	{
		base.Setup(controller);
		// The logged name is the GameObject's name, which holds only the first word of the given
		// name, so "B later" logs as "B".
		Log.Add(name);
		if (!Deferred)
		{
			// A deferred step stays incomplete until Finish calls SetupComplete.
			SetupComplete();
		}
	}

	public void Finish()
	{
		SetupComplete();
	}
}

public class ServicesProbeView : AbstractView
{
}

public class ServicesSheetRow
{
	public string Name;
	public int[] Scores;
	/// <summary>
	/// Initialised here, so a row with no Weights columns reads as an empty dictionary rather than
	/// null.
	/// </summary>
	public Dictionary<AppConfig.AchievementTypes, float> Weights = new Dictionary<AppConfig.AchievementTypes, float>();
	public AppConfig.AchievementTypes Type;
}
